/*
 * Criteria for matching cases, with explicit values 0 to 4.
 */
namespace PRIVARA.ViewModels.MergeWizard
{
    public enum MatchCriteriaEnum
    {
        CaseName = 0,
        ClassificationCats = 1,
        Field = 2,
        Reservoir = 3,
        IdCode = 4
    }
}
