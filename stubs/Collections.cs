// Stand-in for Script#'s core collections (mscorlib of Script#): Dictionary, Dictionary<K,V> and
// List<T> with JavaScript meaning. They shadow the BCL types: a missing key or an index out of
// range reads null/default instead of throwing, List<T> takes its items as params, and the
// non-generic Dictionary is a plain JS object built from name/value pairs.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.InteropServices.JavaScript;
using System.Html;

namespace System.Collections
{
    public class Dictionary : IEnumerable
    {
        readonly OrderedDictionary _items = new OrderedDictionary();

        public Dictionary() { }

        /// <summary>Keys and values alternate; an enum key stands for its script name.</summary>
        public Dictionary(params object[] nameValuePairs)
        {
            for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
                this[KeyOf(nameValuePairs[i])] = nameValuePairs[i + 1];
        }

        static string KeyOf(object key) => key is Enum e ? JsBridge.ScriptName(e) : key.ToString();

        public object this[string key]
        {
            get => _items.Contains(key) ? _items[key] : null;
            set => _items[key] = value;
        }

        public void Add(string key, object value) => this[key] = value;
        public void Remove(string key) => _items.Remove(key);
        public Generic.List<string> Keys
        {
            get { var r = new Generic.List<string>(); foreach (string k in _items.Keys) r.Add(k); return r; }
        }
        public IEnumerator GetEnumerator() => _items.GetEnumerator();

        public static Dictionary FromJs(JSObject o)
        {
            var d = new Dictionary();
            foreach (var k in JsBridge.Keys(o)) d[k] = JsBridge.Get(o, k);
            return d;
        }

        static Generic.Dictionary<string, T> Typed<T>(Dictionary d)
        {
            var r = new Generic.Dictionary<string, T>();
            foreach (string k in d._items.Keys) r[k] = (T)d[k];
            return r;
        }
        public static implicit operator Generic.Dictionary<string, string>(Dictionary d) => Typed<string>(d);
        public static implicit operator Generic.Dictionary<string, MagicWheel.SavedGrid>(Dictionary d) => Typed<MagicWheel.SavedGrid>(d);
    }
}

namespace System.Collections.Generic
{
    public class List<T> : Collection<T>
    {
        public List() { }
        public List(params T[] items) { foreach (var x in items) Add(x); }
        // As a JS array's loop: by index, so setting an item while looping is fine.
        public new IEnumerator<T> GetEnumerator() { for (var i = 0; i < Count; i++) yield return base[i]; }

        public new T this[int index]
        {
            // Out of range this reads default(T), so a list of ints gives 0 where the script array
            // gives undefined.
            get => index >= 0 && index < Count ? base[index] : default;
            set
            {
                while (Count <= index) Add(default);
                base[index] = value;
            }
        }
    }

    public class Dictionary<TKey, TValue> : IDictionary
    {
        readonly OrderedDictionary _items = new OrderedDictionary();

        public TValue this[TKey key]
        {
            get => _items.Contains(key) ? (TValue)_items[key] : default;
            set => _items[key] = value;
        }
        public ICollection<TKey> Keys { get { var r = new List<TKey>(); foreach (TKey k in _items.Keys) r.Add(k); return r; } }
        public int Count => _items.Count;
        public void Add(TKey key, TValue value) => _items[key] = value;
        public bool ContainsKey(TKey key) => _items.Contains(key);
        public bool Remove(TKey key) { bool had = _items.Contains(key); _items.Remove(key); return had; }
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            foreach (DictionaryEntry e in _items) yield return new KeyValuePair<TKey, TValue>((TKey)e.Key, (TValue)e.Value);
        }
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
        IDictionaryEnumerator IDictionary.GetEnumerator() => _items.GetEnumerator();
        object IDictionary.this[object key] { get => _items[key]; set => _items[key] = value; }
        ICollection IDictionary.Keys => _items.Keys;
        ICollection IDictionary.Values => _items.Values;
        bool IDictionary.IsFixedSize => false;
        bool IDictionary.IsReadOnly => false;
        void IDictionary.Clear() => _items.Clear();
        void IDictionary.Add(object key, object value) => _items[key] = value;
        bool IDictionary.Contains(object key) => _items.Contains(key);
        void IDictionary.Remove(object key) => _items.Remove(key);
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
    }
}
