using System.Collections.Generic;

namespace PRIVARA.ViewModels.CaseList
{
    /// <summary>
    /// One sort or group field of a case list report.
    /// </summary>
    public class SortFieldViewModel
    {
        /// <summary>
        /// Gets or sets the sequence for the item
        /// </summary>
        public int Sequence { get; set; }

        /// <summary>
        /// Gets or sets the display name of the field
        /// </summary>
        public string ColumnLabel { get; set; }

        /// <summary>
        /// Gets or sets the sort direction for the item
        /// </summary>
        public CaseListSortDirection SortDirection { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the column creates a new group
        /// </summary>
        public bool IsGroup { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a page break should be inserted
        /// between groups
        /// </summary>
        public bool Place { get; set; }

        /// <summary>
        /// Gets or sets a the collection of subtotal fields for the column item
        /// </summary>
        public IList<SubTotalViewModel> SubTotalFields { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field should show a sum
        /// </summary>
        public bool IsSum { get; set; }

        /// <summary>
        /// Gets or sets the index of the column in the grid
        /// </summary>
        public int ColumnIndex { get; set; }
    }
}
