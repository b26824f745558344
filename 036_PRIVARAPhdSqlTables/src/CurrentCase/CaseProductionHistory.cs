namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Enumeration of columns that can be returned by the stored procedures associated with calculations
    /// </summary>
    public enum CaseProductionEnum
    {
        /// <summary>
        /// column position of error string - is used to check for errors when received
        /// </summary>
        None = -1,
        /// <summary>
        /// column position of case production pk
        /// </summary>
        caseProdId,
        /// <summary>
        /// column position of corp Scenario
        /// </summary>
        corpScenarioId,
        /// <summary>
        /// column position of corp date
        /// </summary>
        productionMonth,
        /// <summary>
        /// column position of first calculation
        /// </summary>
        productionAmount ,
        /// <summary>
        /// Status, calculated or original
        /// </summary>
        status
    }
    /// <summary>
    /// Enumeration of columns that can be returned by the stored procedures associated with calculations
    /// </summary>
    public enum CaseTestHistEnum
    {
        /// <summary>
        /// column position of error string - is used to check for errors when received
        /// </summary>
        None = -1,
        /// <summary>
        /// column position of case production pk
        /// </summary>
        caseProdId,
        /// <summary>
        /// column position of corp Scenario
        /// </summary>
        corpScenarioId,
        /// <summary>
        /// column position of corp date
        /// </summary>
        productionMonth,
        /// <summary>
        /// column position of first calculation
        /// </summary>
        productionAmount,
        /// <summary>
        /// column position of Case Id Source
        /// </summary>
        sourceCaseId

        ,
        /// <summary>
        /// Status, calculated or original
        /// </summary>
        status

    }
}
