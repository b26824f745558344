/*
 * Keeps a single checkbox in step with the active graph's ShowIncrRecomp flag. Initialize copies
 * the flag in and refreshes the enabled state; SaveChanges writes it back, marks the graphs dirty
 * and asks for a rebuild only when the value changed.
 */
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Bindings for the linked data tab of the graph properties dialog: whether the active graph
    /// also draws the linked incremental or recompletion cases of the current case.
    /// </summary>
    public class LinkedDataViewModel : NotifiableDataViewModel, IGraphPropertyViewModel
    {
        private static LinkedDataViewModel _instance;
        private bool _linkedDataCheckboxChecked;

        /// <summary>
        /// Created on first read and then reused, so Initialize must run before each showing to
        /// drop a stale value.
        /// </summary>
        public static LinkedDataViewModel Instance => _instance ?? (_instance = new LinkedDataViewModel());

        public bool CaseIsIncremental => GraphManager.CurrentCaseData?.IsIncremental ?? false;

        public bool CaseIsRecompletion => GraphManager.CurrentCaseData?.IsRecompletionCase ?? false;

        /// <summary>
        /// Linked data can be shown only for incremental and recompletion cases.
        /// </summary>
        public bool LinkedDataCheckboxEnabled => CaseIsIncremental || CaseIsRecompletion;

        public bool LinkedDataCheckboxChecked
        {
            get => _linkedDataCheckboxChecked;
            set
            {
                _linkedDataCheckboxChecked = value;
                OnPropertyChanged(nameof(LinkedDataCheckboxChecked));
            }
        }

        public void Initialize()
        {
            LinkedDataCheckboxChecked = GraphManager.ActiveGraph?.GraphData.ShowIncrRecomp ?? false;
            // The enabled state is computed from the current case and has no setter, so it is
            // raised here to refresh after the case changes.
            OnPropertyChanged(nameof(LinkedDataCheckboxEnabled));
        }

        public GraphPropertyViewModelSaveFlag SaveChanges()
        {
            var graph = GraphManager.ActiveGraph;
            if (graph == null)
                return GraphPropertyViewModelSaveFlag.SaveFailed;

            // When the value is unchanged, this reports success without setting IsDirty or forcing
            // a rebuild.
            if (graph.GraphData.ShowIncrRecomp == LinkedDataCheckboxChecked)
                return GraphPropertyViewModelSaveFlag.SaveSuccessful;

            graph.GraphData.ShowIncrRecomp = LinkedDataCheckboxChecked;
            GraphManager.IsDirty = true;
            // The graph must be rebuilt to add or remove the linked cases' series.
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
