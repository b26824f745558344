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

        /// <summary>
        /// Splits a trailing number off a name: "New Rate Time 3" gives ("New Rate Time", 3); a
        /// name without one gives (the name, 0).
        /// </summary>
        public static (string name, int number) GetNameNumber(this string value)
        {
            if (value == null) return (null, 0);
            var space = value.LastIndexOf(' ');
            if (space > 0 && int.TryParse(value.Substring(space + 1), out var number) && number >= 0)
                return (value.Substring(0, space).TrimEnd(), number);
            return (value, 0);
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
