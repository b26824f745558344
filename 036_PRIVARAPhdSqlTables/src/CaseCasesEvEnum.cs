namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// This class uses the event manager routines to add events that can be used to update lists or cause other actions.
    /// </summary>
    public enum CaseCasesEvEnum
    {
        /// <summary>
        /// Identifiers raised through the event manager when the case list changes.
        /// </summary>
        CaseCasesListAdded,
        CaseCasesListChanged,
        CaseCasesListDeleted
    }
}
