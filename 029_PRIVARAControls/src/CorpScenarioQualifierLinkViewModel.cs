namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Singleton list of the corporate scenario-to-qualifier links edited on the scenario qualifier
    /// link form.
    /// </summary>
    public sealed class CorpScenarioQualifierLinkViewModel : PhdBaseViewModel<CorpScenarioQualifierLinkCl>
    {
        private static CorpScenarioQualifierLinkViewModel _instance;

        public static CorpScenarioQualifierLinkViewModel Instance => _instance ?? (_instance = new CorpScenarioQualifierLinkViewModel());

        private CorpScenarioQualifierLinkViewModel()
        {
            WorkStruct = new CorpScenarioQualifierLinkCl();
            ViewModelName = "CorpScenarioQualifierLink";
        }
    }
}
