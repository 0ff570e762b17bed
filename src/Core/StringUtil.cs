using System;
using System.Collections.Generic;
using System.Globalization;

namespace telroVex.Core
{
    /// <summary>
    /// 文字列ユーティリティ
    /// </summary>
    public static class StringUtil
    {
        /// <summary>
        /// The whitespace-separated tokens of s, with no empty ones.
        /// </summary>
        public static List<string> StringToStringsWithSpace(this string s)
        {
            return new List<string>(s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// True and value set when s parses as an integer (invariant culture); otherwise false and
        /// value left as it was.
        /// </summary>
        public static bool TryStrToInt(this string s, ref int value)
        {
            int v;
            if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) return false;
            value = v;
            return true;
        }

        /// <summary>
        /// True and value set when s parses as a real number (invariant culture); otherwise false
        /// and value left as it was.
        /// </summary>
        public static bool TryStrToDouble(this string s, ref double value)
        {
            double v;
            if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return false;
            value = v;
            return true;
        }
    }
}
