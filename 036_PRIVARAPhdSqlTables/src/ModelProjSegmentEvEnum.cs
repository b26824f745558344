namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Events that are possible concerning 
    /// </summary>
    public enum ModelProjSegmentEvEnum
    {
        /// <summary>
        /// A model was added
        /// </summary>
        ModelProjSegmentListAdded = 0,
        /// <summary>
        /// Model was changed
        /// </summary>
        ModelProjSegmentListChanged,
        /// <summary>
        /// Model was deleted.
        /// </summary>
        ModelProjSegmentListDeleted


    }
}
