namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Events that are possible concerning 
    /// </summary>
    public enum ModelProjectionEvEnum
    {
        /// <summary>
        /// A model was added
        /// </summary>
        ModelProjectionListAdded = 0,
        /// <summary>
        /// Model was changed
        /// </summary>
        ModelProjectionListChanged,
        /// <summary>
        /// Model was deleted.
        /// </summary>
        ModelProjectionListDeleted
    }
}
