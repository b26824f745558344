namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Events that are possible concerning rule sets
    /// </summary>
    public enum RuleSetEvEnum
    {
        /// <summary>
        /// A rule set was added
        /// </summary>
        RuleSetListAdded = 0,
        /// <summary>
        /// Rule set was changed
        /// </summary>
        RuleSetListChanged,
        /// <summary>
        /// Rule set was deleted.
        /// </summary>
        RuleSetListDeleted
    }
}
