namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Events that are possible concerning 
    /// </summary>
    public enum ReportCategoryEvEnum
    {
        /// <summary>
        /// A model was added
        /// </summary>
        ReportCategoryListAdded = 0,
        /// <summary>
        /// Model was changed
        /// </summary>
        ReportCategoryListChanged,
        /// <summary>
        /// Model was deleted.
        /// </summary>
        ReportCategoryListDeleted
    }
}
