/*
 * Numbers three fields 0 to 2; priorValue is 2.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CasePriorHistoryColId
    {
        casePriorHistoryId,
        caseProductId,
        priorValue
    }
}
