/*
 * Adds, strips and checks the "Phd_" database-name prefix using case-insensitive comparisons. Each
 * method treats "PhdReports" as a special case, and AddPhdToName also passes four other reserved
 * names through unchanged.
 */
namespace PRIVARA.Constants
{
    public static class DatabasePrefix
    {
        public const string DbPrefix = "Phd_";
        private static int PrefixLength = 4;
        /// <summary>
        /// Null or empty input is returned as is. For example, "sales" becomes "Phd_sales", while
        /// "PHD_sales" and "phdusers" come back unchanged.
        /// </summary>
        public static string AddPhdToName(string label)
        {
            if (label == null || label == string.Empty) return label;

            if (label.ToUpper().CompareTo("PhdReports".ToUpper()) == 0) return label;
            if (label.ToUpper().CompareTo("PhdUsers".ToUpper()) == 0) return label;
            if (label.ToUpper().CompareTo("PhdRules".ToUpper()) == 0) return label;
            if (label.ToUpper().CompareTo("PhdDefaults".ToUpper()) == 0) return label;
            if (label.ToUpper().CompareTo("PhdBaseline".ToUpper()) == 0) return label;

            var temp = label.Trim().ToUpper();

            // The test runs on the trimmed copy, but the untrimmed label is what gets returned, so
            // " Phd_a" keeps its leading space.
            if (temp.Length >= PrefixLength && string.Compare(temp.Substring(0, PrefixLength), DbPrefix, true) == 0) return label;

            if (temp.CompareTo(DbPrefix.ToUpper()) == 0) return "Phd_Phd";

            return DbPrefix + label;
        }

        /// <summary>
        /// Remove the Phd_ from the database name.
        /// </summary>
        /// <param name="label"> - The original PhDb name.</param>
        /// <returns>The database name without the phd_ prefix.</returns>
        public static string RemovePhdFromName(string label)
        {
            if (label.ToUpper().CompareTo("PhdReports".ToUpper()) == 0) // For now block this.
                return label;

            var temp = label.Trim();

            // For example, " Phd_Sales" yields "Sales", taken from the trimmed copy. A name of
            // four characters or fewer, such as "Phd_" alone, is returned unchanged.
            if (temp.Length <= PrefixLength || temp.ToUpper().Substring(0, PrefixLength) != DbPrefix.ToUpper()) return label;

            return temp.Substring(PrefixLength, temp.Length - PrefixLength);
        }

        public static bool IsValidPhdDatabase(string label)
        {
            if (label.ToUpper().CompareTo("PhdReports".ToUpper()) == 0) return false;

            var temp = label.Trim().ToUpper();

            // At least one character must follow the prefix, so "Phd_" alone is invalid while
            // "phd_x" is valid.
            return temp.Length > PrefixLength && temp.Substring(0, PrefixLength) == DbPrefix.ToUpper();
        }
    }
}
