namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// This class uses the event manager routines to add events that can be used to update lists or cause other actions.
    /// </summary>
    public enum FilterDayAndTestEvEnum
    {
        /// <summary>
        /// Identifiers raised through the event manager when the filter day list changes.
        /// </summary>
        FilterDayAndTestListAdded,
        FilterDayAndTestListChanged,
        FilterDayAndTestListDeleted
    }
}
