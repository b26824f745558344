using System;
using System.Globalization;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Number helpers used by the product value lookups.
    /// </summary>
    internal static class NumericExtensions
    {
        /// <summary>True when the value is zero (within double.Epsilon).</summary>
        public static bool NumberEqualsZero<T>(this T value) where T : IConvertible
        {
            return Math.Abs(value.ToDouble(CultureInfo.InvariantCulture)) < double.Epsilon;
        }

        /// <summary>The whole-number part of the value.</summary>
        public static double Truncate(this double value)
        {
            return Math.Truncate(value);
        }
    }
}
