using System.Collections.Generic;

namespace PRIVARA.ViewModels.CaseList
{
    /// <summary>
    /// Case List Sort Direction
    /// </summary>
    public enum CaseListSortDirection
    {
        /// <summary>
        /// Ascending
        /// </summary>
        Ascending,

        /// <summary>
        /// Descending
        /// </summary>
        Descending,

        /// <summary>
        /// None
        /// </summary>
        None
    }
}
