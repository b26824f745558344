using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIVARA.Core.Extensions;

/// <summary>
/// Extension methods for Enums
/// </summary>
public static class EnumExtensions
{
    /// <summary>
    /// Gets all values from the Enum
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns>IEnumerable&lt;T&gt;.</returns>
    public static IEnumerable<T> Get<T>()
    {
        // T must be an enum type, or GetValues throws; aliases with the same value are all
        // returned.
        return Enum.GetValues(typeof(T)).Cast<T>();
    }
}
