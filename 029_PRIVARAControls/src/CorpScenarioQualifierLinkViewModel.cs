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

        /// <summary>Drops the shared list, so the next use reads it again.</summary>
        public static void Clear()
        {
            _instance?.Dispose(true);
            _instance = null;
        }

        private CorpScenarioQualifierLinkViewModel()
        {
            WorkStruct = new CorpScenarioQualifierLinkCl();
            ViewModelName = "CorpScenarioQualifierLink";
        }
    }
}
