/*
 * Plain data holder for a CorpScenarioId with its Label and Abbr.
 */
namespace PRIVARA.PhdSql.CaseList.ReportGroups
{
    public class ScenarioSelect
    {
        public int CorpScenarioId;
        public string Label;
        public string Abbr;
    }
}
