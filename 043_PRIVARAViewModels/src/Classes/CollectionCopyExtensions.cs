using System.Collections.Generic;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Shallow copies of lists and dictionaries: a new collection holding the same items.
    /// </summary>
    public static class CollectionCopyExtensions
    {
        public static List<T> Copy<T>(this List<T> source)
        {
            return new List<T>(source);
        }

        public static Dictionary<TKey, TValue> Copy<TKey, TValue>(this Dictionary<TKey, TValue> source)
        {
            return new Dictionary<TKey, TValue>(source, source.Comparer);
        }
    }
}
