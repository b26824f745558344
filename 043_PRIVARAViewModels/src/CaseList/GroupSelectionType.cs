namespace PRIVARA.ViewModels.CaseList
{
    /// <summary>
    /// Group Selection Types
    /// </summary>
   public enum GroupSelectionType
    {
        /// <summary>
        /// Select
        /// </summary>
        Select,

        /// <summary>
        /// Add
        /// </summary>
        Add,

        /// <summary>
        /// AddRange
        /// </summary>
        AddRange
    }
}
