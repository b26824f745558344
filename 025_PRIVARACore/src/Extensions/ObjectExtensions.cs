namespace PRIVARA.Core.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// True for a null reference or an empty Nullable; a plain value type is never null.
        /// </summary>
        public static bool IsNull<T>(this T obj)
        {
            return obj == null;
        }

        public static bool IsNotNull<T>(this T obj)
        {
            return obj != null;
        }

        /// <summary>
        /// Two nulls are equal; otherwise the first value's Equals decides.
        /// </summary>
        public static bool NullSafeEquals<T>(this T obj, T other)
        {
            return Equals(obj, other);
        }

        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
