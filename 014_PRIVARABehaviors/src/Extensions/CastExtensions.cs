namespace PRIVARA.Core.Extensions
{
    public static class CastExtensions
    {
        /// <summary>
        /// The object as a T, or null when it is null or not a T.
        /// </summary>
        public static T As<T>(this object obj) where T : class
        {
            return obj as T;
        }
    }
}
