/*
 * Two fields: productionMonth is 0 and productionAmount is 1.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CaseMonthlyProductListColId
    {
        productionMonth,
        productionAmount
    }
}
