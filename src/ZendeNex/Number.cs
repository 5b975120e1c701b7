using System.Globalization;
using System.Text.RegularExpressions;

namespace ZendeNex
{
    /// <summary>JavaScript's parseInt; an int can't hold NaN, so what doesn't parse gives 0.</summary>
    public static class Number
    {
        /// <summary>The leading integer: "32px" gives 32, "12.9" gives 12.</summary>
        public static int ParseInt(this string s)
        {
            var m = Regex.Match(s ?? "", @"^\s*[-+]?\d+");
            return m.Success ? ParseInt(double.Parse(m.Value, CultureInfo.InvariantCulture)) : 0;
        }

        /// <summary>Truncated toward zero.</summary>
        public static int ParseInt(double d)
        {
            return double.IsFinite(d) ? (int)d : 0;
        }
    }
}
