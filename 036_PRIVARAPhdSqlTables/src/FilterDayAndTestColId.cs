/*
 * Numbers three fields 0 to 2; numberOfDays is 2.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum FilterDayAndTestColId
    {
        filterDaysId,
        label,
        numberOfDays
    }
}
