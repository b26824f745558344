using System.Collections.Generic;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// An expanded group-by row of a grid, named by the values of its group levels from the top
    /// down; two items stand for the same row when their keys match.
    /// </summary>
    public class GroupDataItemViewModel
    {
        public IList<string> Path { get; set; }

        /// <summary>The path joined into one string, e.g. "Oil/Well 1".</summary>
        public string Key => Path == null ? string.Empty : string.Join("/", Path);
    }
}
