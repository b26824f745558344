/*
 * Pairs a break-point label with a column label as two settable strings.
 */
namespace PRIVARA.PhdSql.CaseList
{
    class RptBrkPointLabels
    {
        #region Properties
        internal string BrkPointLabel { get; set; }
        internal string ColumnLabel { get; set; }
        #endregion
    }
}
