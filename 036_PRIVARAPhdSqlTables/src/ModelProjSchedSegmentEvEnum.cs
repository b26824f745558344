namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Events that are possible concerning model deck segment editor
    /// </summary>
    public enum ModelProjSchedSegmentEvEnum
    {
        /// <summary>
        /// A segment list was added
        /// </summary>
        ModelProjSchedSegmentListAdded = 0,
        /// <summary>
        /// segment list was changed
        /// </summary>
        ModelProjSchedSegmentListChanged,
        /// <summary>
        /// segment list  was deleted.
        /// </summary>
        ModelProjSchedSegmentListDeleted

    }
}
