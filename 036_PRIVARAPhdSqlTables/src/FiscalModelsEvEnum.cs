namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// This class uses the event manager routines to add events that can be used to update lists or cause other actions.
    /// </summary>
    public enum FiscalModelsEvEnum
    {
        /// <summary>
        /// Identifiers raised through the event manager when the fiscal model list changes.
        /// </summary>
        FiscalModelsListAdded,
        FiscalModelsListChanged,
        FiscalModelsListDeleted
    }
}
