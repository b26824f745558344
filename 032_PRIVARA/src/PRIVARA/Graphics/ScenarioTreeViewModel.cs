using System.Linq;
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Bindings for the scenarios/qualifiers tab of the graph properties dialog. The display list
    /// holds the active graph's own scenario tree items, so checks made here are what the graph
    /// draws.
    /// </summary>
    public class ScenarioTreeViewModel : NotifiableDataViewModel, IGraphPropertyViewModel
    {
        private static ScenarioTreeViewModel _instance;
        private bool _isDirty;
        private bool _scenarioQualifierTreeIsEnabled = true;
        private int _checkCount;

        public static ScenarioTreeViewModel Instance => _instance ?? (_instance = new ScenarioTreeViewModel());

        public SortableObservableCollection<ScenarioTreeCl> ScenarioQualifierDisplayList { get; } = new SortableObservableCollection<ScenarioTreeCl>();

        public bool IsDirty
        {
            get => _isDirty;
            set { _isDirty = value; OnPropertyChanged(nameof(IsDirty)); }
        }

        public bool ScenarioQualifierTreeIsEnabled
        {
            get => _scenarioQualifierTreeIsEnabled;
            set { _scenarioQualifierTreeIsEnabled = value; OnPropertyChanged(nameof(ScenarioQualifierTreeIsEnabled)); }
        }

        /// <summary>
        /// Number of qualifiers checked in the tree.
        /// </summary>
        public int CheckCount
        {
            get => _checkCount;
            private set { _checkCount = value; OnPropertyChanged(nameof(CheckCount)); }
        }

        /// <summary>
        /// Fills the display list from the active graph's scenario tree.
        /// </summary>
        public void LoadData()
        {
            ScenarioQualifierDisplayList.Clear();
            IsDirty = false;

            var graph = GraphManager.ActiveGraph;
            if (graph?.CaseData == null)
                return;

            foreach (var scenario in graph.CaseData.ScenarioTreeList.ScenarioTreeList)
                ScenarioQualifierDisplayList.Add(scenario);

            UpdateCheckCount();
        }

        public void UpdateCheckCount()
        {
            CheckCount = ScenarioQualifierDisplayList.Where(s => s.QualifierList != null)
                .Sum(s => s.QualifierList.Count(q => q.IsSelected));
        }

        public void Initialize()
        {
        }

        public GraphPropertyViewModelSaveFlag SaveChanges()
        {
            if (!IsDirty)
                return GraphPropertyViewModelSaveFlag.SaveSuccessful;

            IsDirty = false;
            return GraphPropertyViewModelSaveFlag.RebuildGraph;
        }

        public bool CanSaveChanges()
        {
            return true;
        }

        public bool TabHasError(out string error)
        {
            error = string.Empty;
            return false;
        }

        public void ReloadProductList()
        {
        }
    }
}
