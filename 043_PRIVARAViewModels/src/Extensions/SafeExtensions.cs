using System.Collections.Generic;
using System.Linq;

namespace PRIVARA.Common
{
    public static class SafeStringExtensions
    {
        /// <summary>
        /// The string trimmed; null stays null instead of throwing.
        /// </summary>
        public static string SafeTrim(this string value)
        {
            return value?.Trim();
        }
    }
}

namespace PRIVARA.Core.Extensions
{
    public static class WrapExtensions
    {
        /// <summary>
        /// A sequence holding just the item, or an empty one when the item is null.
        /// </summary>
        public static IEnumerable<T> WrapInEnumerable<T>(this T item)
        {
            return item == null ? Enumerable.Empty<T>() : new[] { item };
        }
    }
}
