/*
 * Extension methods that wrap a sequence in this namespace's custom enumerables. The shown
 * wrappers read nothing from the source until GetEnumerator is called, so each method here only
 * builds an object.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.Core.Extensions
{
    public static class LinqExtensions
    {
        public static IEnumerable<T> WhenEnumerating<T>(this IEnumerable<T> collection, Action beforeEnumerating = null, Action afterEnumerating = null)
        {
            return new PreAndPostExecutionsEnumerable<T>(collection, beforeEnumerating, afterEnumerating);
        }

        public static IEnumerable<T> CacheEnumeration<T>(this IEnumerable<T> collection)
        {
            return new CacheEnumeration<T>(collection);
        }

        public static IEnumerable<T> TakeUntil<T>(this IEnumerable<T> collection, T item, bool includeMatchingElement = false)
        {
            // Turns the item into a NullSafeEquals predicate and defers to the predicate overload.
            return collection.TakeUntil(x => item.NullSafeEquals(x), includeMatchingElement);
        }

        public static IEnumerable<T> TakeUntil<T>(this IEnumerable<T> collection, Func<T,bool> predicate, bool includeMatchingElement = false)
        {
            return new TakeUntilEnumerable<T>(collection, predicate, includeMatchingElement);
        }

        /// <summary>
        /// For [1,2,3,4,5] split at 3 the Enumerator yields 2,1, then 4,5: earlier elements come
        /// nearest first, and the split element itself is consumed but not yielded.
        /// </summary>
        public static IEnumerable<T> OrderByNearestPreviousFrom<T>(this IEnumerable<T> collection, T splitPoint)
        {
            return new NearestPreviousEnumerable<T>(collection, splitPoint);
        }

        /// <summary>
        /// Same ordering as OrderByNearestPreviousFrom, but the split point is the first element
        /// the predicate accepts.
        /// </summary>
        public static IEnumerable<T> NearestPrevious<T>(this IEnumerable<T> collection, Func<T,bool> splitPointPredicate)
        {
            return new NearestPreviousEnumerable<T>(collection, splitPointPredicate);
        }
    }
}
