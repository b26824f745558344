namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// A case named by groups.compareEconomicTypes as already held by another group of the same
    /// economic type.
    /// </summary>
    public class duplicateGrpCases
    {
        public int caseId;
        public string caseName;
    }
}
