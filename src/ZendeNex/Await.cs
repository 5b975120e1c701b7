using System;
using System.Collections.Generic;

namespace ZendeNex
{
    /// <summary>
    /// An async chain: each step gets this awaiter and the chain goes on when it calls Done().
    /// Done() on an awaiter with no steps left ends it, handing Result to the awaiter it was
    /// committed to.
    /// </summary>
    public class Await
    {
        readonly List<Action<Await>> _steps = new List<Action<Await>>();
        int _next;
        Await _parent;
        public object Result;

        /// <summary>A new awaiter nobody waits on.</summary>
        public static Await AsyncAw
        {
            get { return new Await(); }
        }

        Await Add(Action<Await> step) { _steps.Add(step); return this; }

        public Await AddDx(Action<Await> fn) { return Add(aw => { fn(aw); aw.Done(); }); }
        public Await AddDl(Action<Await> fn) { return Add(fn); }
        public Await AddAw(Action<Await> fn) { return Add(aw => fn(new Await { _parent = aw })); }
        public Await AddAw<T1, T2>(Action<Await, T1, T2> fn, T1 a, T2 b) { return AddAw(aw => fn(aw, a, b)); }
        public Await AddFn<T>(Action<T> fn, T arg) { return AddDx(aw => fn(arg)); }
        public Await WaitDx(Func<bool> test) { return Add(aw => Snsb.WaitOn(aw.Done, test)); }

        public void Commit() { Done(); }

        public void Commit(Await parent)
        {
            _parent = parent;
            Done();
        }

        public void Done()
        {
            if (_next < _steps.Count) _steps[_next++](this);
            else if (_next++ == _steps.Count && _parent != null)
            {
                _parent.Result = Result;
                _parent.Done();
            }
        }
    }
}
