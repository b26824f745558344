/*
 * Chooses whether a query returns all rows or only distinct ones.
 */
namespace VisualQueryBuilder.Enums
{
    public enum QueryRestrictionType
    {
        All,
        Distinct
    }
}
