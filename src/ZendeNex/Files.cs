using System;
using System.Serialization;

namespace ZendeNex
{
    public static class Files
    {
        /// <summary>The POST data of a request: the object's set properties by name (lists stay lists).</summary>
        public static object Data(object o)
        {
            var d = new Dictionary();
            foreach (var p in o.GetType().GetProperties())
            {
                var v = p.GetValue(o);
                if (v != null) d[p.Name] = v;
            }
            return d;
        }
    }

    public static class Rx
    {
        /// <summary>A script object (Dictionary, object[]) recast as the .NET type t.</summary>
        public static object ReCast(object o, Type t)
        {
            return Json.ParseAs(Json.Stringify(o), t);
        }
    }
}
