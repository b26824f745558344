/*
 * Groups fixed message strings under the nested static class CurrentUser, so callers refer to them
 * as EventModifiers.CurrentUser members; being const, each string is compiled into the callers
 * that use it, so changing its text means rebuilding those callers.
 */
namespace PRIVARA.Common.Events
{
    public class EventModifiers
    {
        public static class CurrentUser
        {
            public const string ProjectionQualifier_Changed = "ProjectionQualifier Changed";
            public const string Case_Changed = "Case Changed";
            public const string View_Changed = "View Changed";
            public const string Scenario_Changed = "Scenario Changed";
            public const string Project_Changed = "Project Changed";
            public const string EcoEngine_CaseLoad = "EcoEngine cannot load case";
            public const string EcoEngine_ProjectLoad = "EcoEngine cannot load project";
            public const string EcoEngine_DidNotStart = "EcoEngine did not start";
        } 
    }
}
