namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Enumeration of columns that can be returned by the stored procedures associated with calculations
    /// </summary>
    public enum CaseDailyProductionEnum
    {
        /// <summary>
        /// column position of error string - is used to check for errors when received
        /// </summary>
        None = -1,
        /// <summary>
        /// column position of case
        /// </summary>
        CaseId,
        /// <summary>
        /// column position of corp product
        /// </summary>
        ProductId,
        /// <summary>
        /// column position of corp Scenario
        /// </summary>
        corpScenarioId,
        /// <summary>
        /// column position of corp date
        /// </summary>
        productionDay,
        /// <summary>
        /// column position of first calculation
        /// </summary>
        productionAmount ,
        /// <summary>
        /// Status, calculated or original
        /// </summary>
        status
    }
    
}
