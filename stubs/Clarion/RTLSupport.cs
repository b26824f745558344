// Stands in for the Clarion.NET runtime: RTLSupport and ClaUtils, the helpers the Clarion.NET
// compiler calls for Clarion's comparisons and conversions. Strings compare with trailing spaces ignored;
// values compare as numbers when both are numbers, else as strings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Clarion
{
    public static class RTLSupport
    {
        public static readonly CultureInfo ClaCulture = CultureInfo.InvariantCulture;

        public static bool StringEqual(string a, string b) { return string.CompareOrdinal(RTLProcs.CLIP(a), RTLProcs.CLIP(b)) == 0; }
        public static bool StringNotEqual(string a, string b) { return !StringEqual(a, b); }

        public static void ModOffset(ref uint offset, int size) { offset += (uint)size; }

        public static bool CastNumToBool(int v) { return v != 0; }
        public static bool CastNumToBool(double v) { return v != 0; }
        public static int CastBoolToLong(bool v) { return v ? 1 : 0; }
        public static string CastBoolToString(bool v) { return v ? "1" : "0"; }

        /// <summary>A Clarion string to a number: 0 when the text (blanks aside) is not a number.</summary>
        public static double CastStringToReal(string s)
        {
            double d;
            return double.TryParse((s ?? "").Trim(), NumberStyles.Float, ClaCulture, out d) ? d : 0;
        }
        public static int CastStringToLong(string s) { return (int)CastStringToReal(s); }

        public static string CastObjectToString(object o) { return o == null || o is DBNull ? "" : Convert.ToString(o, ClaCulture); }
        public static int CastObjectToInt(object o) { return o == null || o is DBNull ? 0 : o is string s ? CastStringToLong(s) : Convert.ToInt32(o, ClaCulture); }
        public static object CastClaStringToObject(ClaString s) { return s == null ? null : s.ToString(); }

        public static decimal ConvertToBigNumber(int v) { return v; }
        public static decimal ConvertToBigNumber(double v) { return (decimal)v; }
        public static bool NumEqual(decimal a, decimal b) { return a == b; }
        public static bool NumGreaterThan(decimal a, decimal b) { return a > b; }
        public static bool NumGreaterThanOrEquals(decimal a, decimal b) { return a >= b; }
        public static bool NumLessThanOrEquals(decimal a, decimal b) { return a <= b; }

        public static IEnumerator<T> GetTypedEnumerator<T>(IEnumerator e)
        {
            while (e.MoveNext()) yield return (T)e.Current;
        }

        /// <summary>Clarion's operators on values of any type.</summary>
        public static class ClaOperators
        {
            private static bool IsNumber(object o, out decimal d)
            {
                d = 0;
                if (o == null || o is DBNull) return true;
                if (o is ClaString || o is string)
                    return decimal.TryParse(o.ToString().Trim(), NumberStyles.Float, ClaCulture, out d);
                if (o is bool b) { d = b ? 1 : 0; return true; }
                if (o is Enum || o is IConvertible)
                {
                    try { d = Convert.ToDecimal(o, ClaCulture); return true; }
                    catch (Exception) { return false; }
                }
                return false;
            }

            private static int Compare(object a, object b)
            {
                decimal x, y;
                if (IsNumber(a, out x) && IsNumber(b, out y)) return x.CompareTo(y);
                return string.CompareOrdinal(RTLProcs.CLIP(CastObjectToString(a)), RTLProcs.CLIP(CastObjectToString(b)));
            }

            private static decimal Number(object o)
            {
                decimal d;
                return IsNumber(o, out d) ? d : (decimal)CastStringToReal(CastObjectToString(o));
            }

            public static bool ClaValueEquality(object a, object b) { return Compare(a, b) == 0; }
            public static bool ClaValueInequality(object a, object b) { return Compare(a, b) != 0; }
            public static bool ClaLessThanOrEqual(object a, object b) { return Compare(a, b) <= 0; }
            public static object ClaMultiply(object a, object b) { return Number(a) * Number(b); }
            public static object ClaModulus(object a, object b) { return Number(a) % Number(b); }
        }
    }

    public static class ClaUtils
    {
        /// <summary>The number with its fraction cut off (no rounding), as T.</summary>
        public static T IntNoRoundToNumericTypeValue<T>(double v) { return (T)Convert.ChangeType(Math.Truncate(v), typeof(T), CultureInfo.InvariantCulture); }
    }
}
