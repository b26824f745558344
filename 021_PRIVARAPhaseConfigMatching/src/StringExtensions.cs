using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIVARA.Common
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns the label as is when no existing label matches it (trimmed, case-insensitive);
        /// otherwise appends the first free number in the iteration format (e.g. "_{0}"), cutting
        /// the label so the result stays within maxLength.
        /// </summary>
        public static string GetUniqueLabel(this string label, IEnumerable<string> existingLabels, string iterationFormat, int maxLength)
        {
            var taken = new HashSet<string>((existingLabels ?? Enumerable.Empty<string>()).Where(l => l != null).Select(l => l.Trim()), StringComparer.OrdinalIgnoreCase);
            var baseLabel = label ?? string.Empty;
            if (baseLabel.Length > maxLength)
                baseLabel = baseLabel.Substring(0, maxLength);
            if (!taken.Contains(baseLabel.Trim()))
                return baseLabel;

            for (int i = 1; ; i++)
            {
                var suffix = string.Format(iterationFormat, i);
                var stem = baseLabel.Length + suffix.Length > maxLength ? baseLabel.Substring(0, Math.Max(0, maxLength - suffix.Length)) : baseLabel;
                var candidate = stem + suffix;
                if (!taken.Contains(candidate.Trim()))
                    return candidate;
            }
        }
    }
}
