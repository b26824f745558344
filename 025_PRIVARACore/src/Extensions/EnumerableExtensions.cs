using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIVARA.Core.Extensions;

/// <summary>
/// Various extensions for collections
/// </summary>
public static class EnumerableExtensions
{
    /// <summary>
    /// Wrapper for an each
    /// </summary>
    /// <typeparam name="T">The value type</typeparam>
    /// <param name="items">The items.</param>
    /// <param name="action">The action.</param>
    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        // A null sequence is a no-op; a null action is not checked.
        if (items.IsNull()) return;

        foreach (var item in items)
            action(item);
    }

    /// <summary>
    /// Adds the item to the beginning of an IEnumerable
    /// </summary>
    /// <typeparam name="T1">Type of collection to be returned</typeparam>
    /// <typeparam name="T2">Type of item to unifiy</typeparam>
    /// <param name="collection">The collection.</param>
    /// <param name="obj">The item to union.</param>
    /// <returns>IEnumerable&lt;T1&gt;.</returns>
    public static IEnumerable<T1> Prepend<T1, T2>(this IEnumerable<T1> collection, T2 obj) where T2 : T1
    {
        // Union removes duplicates, so an item already in the collection, or repeated in it,
        // appears only once.
        return new T1[] { obj }.Union(collection);
    }

    /// <summary>
    /// Adds the item to the end of an IEnumerable
    /// </summary>
    /// <typeparam name="T1">Type of collection to be returned</typeparam>
    /// <typeparam name="T2">Type of item to unifiy</typeparam>
    /// <param name="collection">The collection.</param>
    /// <param name="obj">The item to union.</param>
    /// <returns>IEnumerable&lt;T1&gt;.</returns>
    public static IEnumerable<T1> Append<T1, T2>(this IEnumerable<T1> collection, T2 obj) where T2 : T1
    {
        // Union removes duplicates, so an item already present is not added again and repeats in
        // the collection collapse.
        return collection.Union(new T1[] { obj }.AsEnumerable());
    }
    /// <summary>
    /// Returns a union of two generic IEnumerables
    /// </summary>
    /// <typeparam name="T">The type of IEnumerable.</typeparam>
    /// <param name="items">The items.</param>
    /// <param name="newItems">The items.</param>
    /// <returns>A union of two generic IEnumerables1&gt;.</returns>
    public static IEnumerable<T> Append<T>(this IEnumerable<T> items, IEnumerable<T> newItems)
    {
        // Union removes duplicates across and within both sequences.
        return items.Union(newItems);
    }

    /// <summary>
    /// Wrapper for an each for a dictionary
    /// </summary>
    /// <typeparam name="K">The key of the dictionary</typeparam>
    /// <typeparam name="V">The value of the dictionary</typeparam>
    /// <param name="dictionary">The dictionary.</param>
    /// <param name="action">The action.</param>
    public static void ForEach<K, V>(this IEnumerable<KeyValuePair<K, V>> dictionary, Action<K, V> action)
    {
        // Unlike the single-argument ForEach, a null source is not handled here.
        foreach (var pair in dictionary)
            action(pair.Key, pair.Value);
    }
}
