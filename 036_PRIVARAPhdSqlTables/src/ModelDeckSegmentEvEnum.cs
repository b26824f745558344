namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Events that are possible concerning model deck segment editor
    /// </summary>
    public enum ModelDeckSegmentEvEnum
    {
        /// <summary>
        /// A segment list was added
        /// </summary>
        ModelDeckSegmentListAdded = 0,
        /// <summary>
        /// segment list was changed
        /// </summary>
        ModelDeckSegmentListChanged,
        /// <summary>
        /// segment list  was deleted.
        /// </summary>
        ModelDeckSegmentListDeleted

    }
}
