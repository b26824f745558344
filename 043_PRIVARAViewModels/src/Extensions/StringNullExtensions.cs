namespace PRIVARA.ViewModels
{
    public static class StringNullExtensions
    {
        /// <summary>
        /// True for a null or empty string, as string.IsNullOrEmpty.
        /// </summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
