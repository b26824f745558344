using System;

namespace PRIVARA.Core.Extensions
{
    public static class StringComparisonExtensions
    {
        /// <summary>
        /// Ordinal comparison that ignores case; two nulls are equal.
        /// </summary>
        public static bool EqualsIgnoringCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }
    }
}
