/*
 * Plain value type holding CorpScenarioId, Label, Abbr and the AllCases flag.
 */
namespace PRIVARA.ViewModels.MergeWizard
{
    public struct MergeSourceFullScenarioStruc
    {
        public int CorpScenarioId;
        public string Label { get; set; }
        public string Abbr;
        public bool AllCases;
    }
}
