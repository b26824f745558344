using System.Collections.Generic;
using System.ComponentModel;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.IncRec;
using System;

namespace PRIVARA.ViewModels.RiskTree
{
    public class RiskTreeViewModel : IncRecViewModelBase<RiskViewModel>
    {
        #region --Members-------------------------------------------------
        private static int _instanceCount;
        private readonly string _interactionKey;
        private RiskTreeDataHelper? _data;
        private KeyValuePair<object, string> _incrementalToEdit;
        #endregion

        #region --Properties----------------------------------------------
        public static RiskTreeViewModel? Instance { get; private set; }

        /// <summary>
        /// Each open form increments the count and shares one view model; only the first open
        /// creates it.
        /// </summary>
        public static RiskTreeViewModel OnFormOpened()
        {
            _instanceCount++;
            if (Instance == null)
            {
                Instance = new RiskTreeViewModel();
            }
            return Instance;
        }

        /// <summary>
        /// Close calls are counted down, and the count is clamped at zero so an extra close cannot
        /// push it negative. The view model is disposed only when the last open form closes, so the
        /// next open builds a fresh one.
        /// </summary>
        public static void OnFormClosed()
        {
            _instanceCount--;
            if (_instanceCount < 0) { _instanceCount = 0; }
            if (_instanceCount == 0 && Instance != null)
            {
                Instance.DisposeViewModel();
                Instance = null;
            }
        }

        private RiskTreeViewModel()
        {
            // A new key is generated per instance, so a rebuilt view model never shares its
            // interaction key with a disposed one.
            _interactionKey = Guid.NewGuid().ToString();
            Initialize();
        }

        private void DisposeViewModel()
        {
            Dispose(true);
        }

        protected override void Dispose(bool native)
        {
            base.Dispose(native);
        }

        /// <summary>
        /// Other layers in the framework can initiate the editing of the Incremental property for specific data rows. 
        /// </summary>
        public KeyValuePair<object, string> IncrementalToEdit
        {
            get { return _incrementalToEdit; }
            set
            {
                _incrementalToEdit = value;
                OnPropertyChanged(nameof(IncrementalToEdit));
            }
        }
        #endregion

        public override string InteractionKey => _interactionKey;

        //The IncrementalRecomplete class can serve several similar case list editors, in which the wording on a confirmation
        //question should vary. The class isn't concerned itself with the wording, but a derived class must override the property
        //to provide the specific text.
        protected override string DeleteCaseConfirmation => UIResources.IncRecDeleteCaseConfirmation;
        protected override string DeleteBranchConfirmation => UIResources.RiskTreeDeleteBranchConfirmation;
        protected override string DeleteChildConfirmation => UIResources.RiskTreeDeleteChildCaseConfirmation;
        protected override string DeleteAllCasesConfirmation => UIResources.RiskTreeDeleteAllCasesConfirmation;
        protected override string DeleteSelectedCasesConfirmation => UIResources.IncRecDeleteSelectedCasesConfirmation;

        protected override IncRecDataHelperBase<RiskViewModel> GetDataHelper()
        {
            // The typed helper is kept so this class can reach risk-specific members that the base
            // return type does not expose.
            _data = new RiskTreeDataHelper();
            return _data;
        }

        protected override object GetCacheData(RiskViewModel viewModel)
        {
            // Only the case's own risk is cached; inherited and combined values are recalculated
            // from it.
            return viewModel?.Incremental;
        }

        protected override void UpdateFromCachedData(RiskViewModel viewModel, object data)
        {
            // Cached values that are neither double nor int are ignored rather than converted, so
            // a missing (null) cache entry leaves the case unchanged.
            if (viewModel == null || (!(data is double) && !(data is int))) { return; }
            viewModel.Incremental = Convert.ToDouble(data);
        }

        protected override void FlatCasePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            base.FlatCasePropertyChanged(sender, e);
            // Only a change to the case's own risk marks the screen dirty; other property changes
            // do not.
            if (e.PropertyName != nameof(RiskViewModel.Incremental)) { return; }
            IsDirty = true;
        }

        //We want to automatically edit register events, even though normally single-clicking a cell won't start the editing operation.
        protected override void OnCaseLinkLevelChanged(IncRecDataRowViewModel? viewModel)
        {
            base.OnCaseLinkLevelChanged(viewModel);
            if (viewModel == null)
            {
                return;
            }

            // Editing starts only when a case leaves link level 3, not when it enters it.
            if (viewModel.LastLinkLevel == IncRecConstants.BaseLinkLevel && viewModel.LinkLevel != IncRecConstants.BaseLinkLevel)
            {
                // The assignment is queued on the dispatcher so it runs after the current
                // link-level change has finished.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    //This goes through two levels of change to ensure both the viewmodel and the
                    //IncrementalRecomplete window are notified. Very specific, but the only way it works.
                    IncrementalToEdit = new KeyValuePair<object, string>(null, null);
                    IncrementalToEdit = new KeyValuePair<object, string>(viewModel, "RiskOfCase");
                }));
            }
        }
    }
}
