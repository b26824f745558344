/*
 * Hosts the product configuration dialog, where users assign products to phase configurations,
 * edit product formulas, manage product details and maintain oil equivalence ratios. Selection
 * moves from the phase configuration grid into the view model, then into the products grid through
 * ResetDefaultProduct, and on to the formula editor through UpdateFormulaEditor. Static fields
 * keep the last product, the last phase configuration, the current tab and the delete-prompt
 * choice across instances. The constructor wires the commands and dialog locks, Loaded handlers
 * restore the selection, and the closing and closed handlers validate and then save every view
 * model. Dispose must run to release the event and singleton subscriptions.
 */
namespace PRIVARA.Controls
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using Common;
    using Constants;
    using Core;
    using Core.Extensions;
    using Infragistics.Windows.DataPresenter;
    using Infragistics.Windows.DataPresenter.Events;
    using Infragistics.Windows.Selection;
    using PHD.EcoEngine;
    using PhdSql.Framework.Dal;
    using PhdSql.Tables.CurrentCase;
    using Resources.Properties;
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Tables;
    using ViewModels;
    using ViewModels.Classes;
    using ViewModels.Dialog;
    using Custom_Controls;
    using Behaviors;
    using PRIVARA.Behaviors;
    using Utilities;

    public partial class UcProductConfiguration : UserControl, IDisposableComponent
    {
        /// <summary>
        /// Product id to reselect when the dialog reopens or the product grid reloads; -1 and other
        /// non-positive values mean nothing is remembered. It is static, so it outlives each
        /// instance.
        /// </summary>
        private static int _lastSelectedProduct = -1;
        /// <summary>
        /// Phase configuration id passed to SelectRecord; SelectRecord only tries it first when it
        /// is positive.
        /// </summary>
        private static int _lastSelectedPhaseConfiguration = -1;
        /// <summary>
        /// Static, so once the user turns the delete prompt off, it stays off for every later
        /// deletion in the process.
        /// </summary>
        private static bool _showDeleteConfirmation = true;
        /// <summary>
        /// The handlers are kept in fields so Dispose can hand the same delegate instances back to
        /// removeEventHandler.
        /// </summary>
        private Func<object, PhdEventArgs<string>, bool> _onPhaseAdded;
        private Func<object, PhdEventArgs<string>, bool> _onPhaseAdding;

        /// <summary>
        /// Index 2 of MainTabControl is the ratios tab; the double-click handler uses this to send
        /// products to the ratios view model instead of the phase configuration.
        /// </summary>
        private bool OilEquivalenceRatiosTabIsSelected { get { return _currentDialogTab == 2; } }

        /// <summary>
        /// Static, so it survives across instances; OnTabControlSelectionChanged resets it to 0
        /// when the tab control is not loaded yet.
        /// </summary>
        private static int _currentDialogTab;
        /// <summary>
        /// Set by OnPhaseAdding and OnPhaseAdded, and consumed by the next cell presenter
        /// initialisation, which then starts edit mode on the new row.
        /// </summary>
        private bool _inEdit;
        /// <summary>
        /// True only while a deferred StartEditMode is pending; during that time
        /// ResetDefaultProduct leaves the products grid source alone.
        /// </summary>
        private bool _ignoreSelectionChange;
        /// <summary>
        /// Remembers whether the products side pane was expanded before the formula editor
        /// collapsed it, so hiding the editor can restore it.
        /// </summary>
        private bool _productsListIsExpanded = true;
        protected localEventCl LclEvent;
        /// <summary>
        /// Set in the constructor so that OnPhaseDataGridSelectionChanged ignores the first
        /// selection event raised while the grid loads.
        /// </summary>
        private bool _loading;

        public OilEquivalenceViewModel OilEquivalenceRatiosViewModel { get; set; }

        #region Commands

        public DelegateCommand<ModelPhaseConfigProductsCl> DeleteConfiguredProductCommand { get; set; }
        public DelegateCommand DeleteSelectedConfiguredProductsCommand { get; set; }
        public DelegateCommand SelectAllConfiguredProductsCommand { get; set; }

        public DelegateCommand DeleteSelectedPhaseConfigCommand { get; set; }

        public DelegateCommand SelectAllPhaseConfigCommand { get; set; }

        public DelegateCommand CopyPhaseConfigCommand { get; set; }

        public DelegateCommand AddProductCommand { get; set; }
        public ICommand DropProductCommand { get; set; }

        #region CanExecutes/Executed

        /// <summary>
        /// Enabled only when a product is given and the selected phase configuration holds at least
        /// two products, so a configuration is never emptied this way; with 2 products one can go,
        /// and with 1 the command is disabled.
        /// </summary>
        private bool DeleteConfiguredProductCanExecute(ModelPhaseConfigProductsCl product)
        {
            if (product == null) return false;
            var phaseConfig = GetSelectedPhaseConfiguration();
            if (phaseConfig == null || phaseConfig.Products.Count <= 1) return false;
            return true;
        }

        private void DeleteConfiguredProductExecuted(ModelPhaseConfigProductsCl product)
        {
            // The prompt's ref flag starts as false, because inside this branch it is the negation
            // of true; if the dialog sets it to true, the static field flips and later deletions
            // skip the prompt.
            if (_showDeleteConfirmation)
            {
                var showConfirmation = !_showDeleteConfirmation;
                var str = string.Format(UIResources.DeletePhaseConfigurationProductPrompt, product.Label);
                var deletePhaseConfigurationProductTitle = UIResources.DeletePhaseConfigurationProductTitle;
                var mbResult = DialogService.Instance.ShowApprovedConfirmationDialog(
                                    str,
                                    deletePhaseConfigurationProductTitle,
                                     PrivaraMessageBoxButtons.YesNo,
                                    ref showConfirmation);

                // Only No and Cancel abort; any other result goes on to delete.
                if ((mbResult == PrivaraDialogResults.No) ||
                    (mbResult == PrivaraDialogResults.Cancel))
                {
                    return;
                }

                _showDeleteConfirmation = !showConfirmation;
            }

            ModelPhaseConfigurationViewModel.Instance.DeleteProductConfiguration(product, GetSelectedPhaseConfiguration());
            // Product counts changed, so all three product commands re-query CanExecute, and
            // SelectPhaseProduct(-1) falls back to the first remaining row.
            DeleteConfiguredProductCommand.RaiseCanExecuteChanged();
            DeleteSelectedConfiguredProductsCommand.RaiseCanExecuteChanged();
            SelectAllConfiguredProductsCommand.RaiseCanExecuteChanged();
            SelectPhaseProduct(-1);
        }

        /// <summary>
        /// Same minimum-of-two rule as the single delete, plus at least one selected row in the
        /// products grid.
        /// </summary>
        private bool DeleteConfiguredProductsCanExecute()
        {
            if (PhaseProductsDataGrid.SelectedItems.Count <= 0) return false;
            var phaseConfig = GetSelectedPhaseConfiguration();
            if (phaseConfig == null || phaseConfig.Products.Count <= 1) return false;
            return true;
        }

        private void DeleteSelectedConfiguredProductsExecuted()
        {
            // Only rows that are ModelPhaseConfigProductsCl are kept; any other selected items are
            // skipped.
            var products = new List<ModelPhaseConfigProductsCl>();
            foreach (var selecteditem in PhaseProductsDataGrid.SelectedItems)
            {
                var product = selecteditem as ModelPhaseConfigProductsCl;
                if (product != null)
                {
                    products.Add(product);
                }
            }

            if (products.Count == 0) return;

            // A single selection goes through the single-product path, so its prompt names the
            // product label instead of showing the generic multi-delete text.
            if (products.Count == 1)
            {
                DeleteConfiguredProductExecuted(products.First());
                return;
            }

            // Uses the same static prompt flag and ref handshake as the single delete, so turning
            // the prompt off in either dialog affects both.
            if (_showDeleteConfirmation)
            {
                var showConfirmation = !_showDeleteConfirmation;
                var str = UIResources.DeleteSelectedPhaseConfigurationProductsPrompt;
                var deleteSelectedPhaseConfigurationProductsTitle = UIResources.DeleteSelectedPhaseConfigurationProductsTitle;
                var mbResult = DialogService.Instance.ShowApprovedConfirmationDialog(
                                    str,
                                    deleteSelectedPhaseConfigurationProductsTitle,
                                     PrivaraMessageBoxButtons.YesNo,
                                    ref showConfirmation);
                if ((mbResult == PrivaraDialogResults.No) ||
                    mbResult == PrivaraDialogResults.Cancel)
                {
                    return;
                }

                _showDeleteConfirmation = !showConfirmation;
            }

            // All kept products go to the view model in one call, and then the commands and the
            // product selection are refreshed as in the single delete.
            ModelPhaseConfigurationViewModel.Instance.DeleteProductsConfiguration(products, GetSelectedPhaseConfiguration());
            DeleteConfiguredProductCommand.RaiseCanExecuteChanged();
            DeleteSelectedConfiguredProductsCommand.RaiseCanExecuteChanged();
            SelectAllConfiguredProductsCommand.RaiseCanExecuteChanged();
            SelectPhaseProduct(-1);
        }

        private bool SelectAllConfiguredProductsCommandCanExecute()
        {
            var phaseConfig = GetSelectedPhaseConfiguration();
            // Enabled when a phase configuration is selected and it has any products.
            return phaseConfig != null && phaseConfig.Products.Any();
        }

        private void SelectAllConfiguredProductsCommandExecuted()
        {
            PhaseProductsDataGrid.SelectAll();
        }

        /// <summary>
        /// Builds the same filtered list as the executed handler: only DataRecords holding a
        /// ModelPhaseConfigurationCl that the view model allows to be removed. The command is
        /// enabled if at least one such record is selected.
        /// </summary>
        private bool DeleteSelectedPhaseConfigCanExecute()
        {
            if (PhaseDataGrid.SelectedItems.Records.Count == 0) return false;
            var phaseConfigs = new List<ModelPhaseConfigurationCl>();
            foreach (var record in PhaseDataGrid.SelectedItems.Records)
            {
                var phaseConfigRecord = record as DataRecord;
                if (phaseConfigRecord == null || !(phaseConfigRecord.DataItem is ModelPhaseConfigurationCl)) continue;
                var phaseConfig = (ModelPhaseConfigurationCl)phaseConfigRecord.DataItem;
                if (!ModelPhaseConfigurationViewModel.Instance.CanRemovePhaseConfig(phaseConfig)) continue;
                phaseConfigs.Add(phaseConfig);
            }

            return phaseConfigs.Any();
        }

        private void DeleteSelectedPhaseConfigExecuted()
        {
            // Non-removable configurations in the selection are skipped without notice, so a mixed
            // selection removes only the allowed ones.
            var phaseConfigs = new List<ModelPhaseConfigurationCl>();
            foreach (var record in PhaseDataGrid.SelectedItems.Records)
            {
                var phaseConfigRecord = record as DataRecord;
                if (phaseConfigRecord == null || !(phaseConfigRecord.DataItem is ModelPhaseConfigurationCl)) continue;
                var phaseConfig = (ModelPhaseConfigurationCl)phaseConfigRecord.DataItem;
                if (!ModelPhaseConfigurationViewModel.Instance.CanRemovePhaseConfig(phaseConfig)) continue;

                phaseConfigs.Add(phaseConfig);
            }

            if (!phaseConfigs.Any()) return;
            ModelPhaseConfigurationViewModel.Instance.RemovePhaseConfigs(phaseConfigs);
            // The phase grid contents changed, so every command that depends on its records
            // re-queries CanExecute.
            CopyPhaseConfigCommand.RaiseCanExecuteChanged();
            SelectAllPhaseConfigCommand.RaiseCanExecuteChanged();
            DeleteSelectedPhaseConfigCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Only DataRecords count, so a grid that holds only other record kinds disables Select
        /// All.
        /// </summary>
        private bool SelectAllPhaseConfigCanExecute() => PhaseDataGrid.Records.Any(r => r is DataRecord);
        private void SelectAllPhaseConfigExecuted()
        {
            // Marks each data record selected one by one; other record kinds are skipped.
            foreach (var record in PhaseDataGrid.Records)
            {
                if (record is DataRecord phaseConfigRecord)
                {
                    phaseConfigRecord.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// selectedPhase is set by the right-click handler on a row presenter, so copying needs a
        /// prior right-click on a configuration.
        /// </summary>
        private bool CopyPhaseConfigCanExecute() => selectedPhase != null;
        private void CopyPhaseConfigExecuted()
        {
            // selectedPhase is cleared after the copy, so a later copy needs another right-click
            // to pick its source.
            ModelPhaseConfigurationViewModel.Instance.CopyPhaseConfig(selectedPhase, "");
            selectedPhase = null;
        }
        #endregion

        #endregion

        public UcProductConfiguration()
        {
            // Paired with DecrementLoading at the end of the constructor, so the setup below runs
            // while the configuration class is marked as loading.
            ModelPhaseConfigurationCl.IncrementLoading();
            InitializeComponent();

            // Reads the default of the design-mode property's metadata, which is true inside a
            // designer; in that case none of the runtime wiring below is done.
            if ((bool) DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof (DependencyObject)).DefaultValue)
                return;

            // Setting up commands
            LclEvent = new localEventCl();
            // Registers the add callbacks by event name with the local event object; Dispose
            // removes them again.
            _onPhaseAdded = OnPhaseAdded;
            LclEvent.addEventItem("PhaseConfig_Added", _onPhaseAdded);

            _onPhaseAdding = OnPhaseAdding;
            LclEvent.addEventItem("PhaseConfig_Adding", _onPhaseAdding);

            AddProductCommand = new DelegateCommand(AddProductCommandExecuted);
            AddProductButton.Command = AddProductCommand;

            // Not assigned to a control here; it is exposed as a property so bindings can route
            // product drops to OnProductDragDrop, guarded by CanProductDragDrop.
            DropProductCommand = new DelegateCommand<DropCommandParameterNew>(OnProductDragDrop, CanProductDragDrop);

            DeleteConfiguredProductCommand = new DelegateCommand<ModelPhaseConfigProductsCl>(
                                                                                DeleteConfiguredProductExecuted,
                                                                                DeleteConfiguredProductCanExecute);
            DeleteSelectedConfiguredProductsCommand = new DelegateCommand(
                                                                        DeleteSelectedConfiguredProductsExecuted,
                                                                        DeleteConfiguredProductsCanExecute);

            // Each command built below is also pushed onto its context menu item or button here;
            // Dispose clears most of these assignments again.
            DeletePhaseConfigProductsRowMenuItem.Command = DeleteSelectedConfiguredProductsCommand;

            SelectAllConfiguredProductsCommand = new DelegateCommand(
                                                                   SelectAllConfiguredProductsCommandExecuted,
                                                                   SelectAllConfiguredProductsCommandCanExecute);

            SelectAllPhaseConfigProductsMenuItem.Command = SelectAllConfiguredProductsCommand;

            DeleteSelectedPhaseConfigCommand = new DelegateCommand(
                                                                    DeleteSelectedPhaseConfigExecuted,
                                                                    DeleteSelectedPhaseConfigCanExecute);

            DeletePhaseDataRowMenuItem.Command = DeleteSelectedPhaseConfigCommand;
            RemovePhaseConfigButton.Command = DeleteSelectedPhaseConfigCommand;

            SelectAllPhaseConfigCommand = new DelegateCommand(
                                                                   SelectAllPhaseConfigExecuted,
                                                                   SelectAllPhaseConfigCanExecute);

            SelectAllPhaseDataMenuItem.Command = SelectAllPhaseConfigCommand;

            CopyPhaseConfigCommand = new DelegateCommand(
                                                        CopyPhaseConfigExecuted,
                                                        CopyPhaseConfigCanExecute);
            CopyPhaseDataMenuItem.Command = CopyPhaseConfigCommand;

            // The copy menu item's parameter is bound to CurrentItem, but the executed handler
            // works from selectedPhase.
            CopyPhaseDataMenuItem.SetBinding(ButtonBase.CommandParameterProperty, new Binding("CurrentItem"));

            // Set the last selected product/products
            CorpProductViewModel.Instance.PropertyChanged += OnSelectedProductChanged;

            // Stays true until the first phase grid selection change, which the selection handler
            // then ignores.
            _loading = true;

            // Setting phase config to selected case by default.
            var currentCasePhaseConfigId = CurrentCaseCl.Instance.ModelPhaseConfig.ModelPhaseConfigurationId;
            // The current case's configuration is preferred only when case information is loaded,
            // its id is non-zero and the id exists in WorkList; otherwise the first WorkList entry
            // is used. An empty WorkList leaves the selection unchanged.
            if (CurrentCaseClass.CurrentCaseClassInstance.CaseGenInfo.Count > 0 &&
                currentCasePhaseConfigId != 0 &&
                ModelPhaseConfigurationViewModel.Instance.WorkList.Any(x => x.ModelPhaseConfigurationId == currentCasePhaseConfigId))
            {
                ModelPhaseConfigurationViewModel.CurrentPhaseConfiguration = currentCasePhaseConfigId;
                ModelPhaseConfigurationViewModel.Instance.SelectedItem = ModelPhaseConfigurationViewModel.Instance.WorkList.FirstOrDefault(
                                                                                                    x => x.ModelPhaseConfigurationId == currentCasePhaseConfigId);
            }
            else
            {
                var phaseConfig = ModelPhaseConfigurationViewModel.Instance.WorkList.FirstOrDefault();
                if (phaseConfig != null)
                {
                    ModelPhaseConfigurationViewModel.CurrentPhaseConfiguration = phaseConfig.ModelPhaseConfigurationId;
                    ModelPhaseConfigurationViewModel.Instance.SelectedItem = phaseConfig;
                }
            }

            // Seeds the remembered configuration so SelectRecord can reselect this row once the
            // phase grid loads.
            _lastSelectedPhaseConfiguration = ModelPhaseConfigurationViewModel.CurrentPhaseConfiguration;

            // Fills the phase products grid from the configuration chosen above.
            ResetDefaultProduct(ModelPhaseConfigurationViewModel.Instance.SelectedItem);

            // If the selected product is null, the overload falls back to the detail product, then
            // the first product with display attributes.
            SelectProductinGrid(CorpProductViewModel.Instance.SelectedProduct);

            CorpProductViewModel.Instance.FilterString = String.Empty;

            // A new ratios view model per instance; WindowClosedHandler saves it.
            OilEquivalenceRatiosViewModel = new OilEquivalenceViewModel();

            // Set the ratiosDataGrid DataContext
            RatiosDataGrid.DataContext = OilEquivalenceRatiosViewModel;

            // Remove any existing behaviors
            if (DialogLockBehavior.HasBehavior(this))
            {
                DialogLockBehavior.DetachFromElement(this);
            }

            if (DialogLockBehavior.HasBehavior(AttributesGrid))
            {
                DialogLockBehavior.DetachFromElement(AttributesGrid);
            }
            if (DialogLockBehavior.HasBehavior(FirstTabHeaderGrid))
            {
                DialogLockBehavior.DetachFromElement(FirstTabHeaderGrid);
            }
            if (DialogLockBehavior.HasBehavior(PhaseDataGrid))
            {
                DialogLockBehavior.DetachFromElement(PhaseDataGrid);
            }
            if (DialogLockBehavior.HasBehavior(FormulaEditorGrid))
            {
                DialogLockBehavior.DetachFromElement(FormulaEditorGrid);
            }
            if (DialogLockBehavior.HasBehavior(MainView))
            {
                DialogLockBehavior.DetachFromElement(MainView);
            }
            if (DialogLockBehavior.HasBehavior(OERGrid))
            {
                DialogLockBehavior.DetachFromElement(OERGrid);
            }
            if (DialogLockBehavior.HasBehavior(ProductTabGrid))
            {
                DialogLockBehavior.DetachFromElement(ProductTabGrid);
            }
            if (DialogLockBehavior.HasBehavior(GridPanel))
            {
                DialogLockBehavior.DetachFromElement(GridPanel);
            }
            if (DialogLockBehavior.HasBehavior(SidePanelGrid))
            {
                DialogLockBehavior.DetachFromElement(SidePanelGrid);
            }
            // Locks attach unless the user is a power user and the database is already in
            // single-user mode. For example, a power user outside single-user mode gets the locks
            // and, from the next block, also keeps the single-user button visible.
            if (!CurrentUserClass.Instance.IsPowerUser ||
                !PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
            {
                DialogLockBehavior.AttachToElement(this, "InSingleUser", CurrentUserClass.Instance);
                DialogLockBehavior.AttachToElement(GridPanel, "InSingleUser", CurrentUserClass.Instance);
                DialogLockBehavior.AttachToElement(SidePanelGrid, "InSingleUser", CurrentUserClass.Instance);
                DialogLockBehavior.AttachToElement(AttributesGrid, "InSingleUser", CurrentUserClass.Instance);
                DialogLockBehavior.AttachToElement(FirstTabHeaderGrid, "InSingleUser", CurrentUserClass.Instance);
                DialogLockBehavior.AttachToElement(PhaseDataGrid, "InSingleUser", CurrentUserClass.Instance);
                DialogLockBehavior.AttachToElement(FormulaEditorGrid, "InSingleUser", CurrentUserClass.Instance);
                DialogLockBehavior.AttachToElement(MainView, "InSingleUser", CurrentUserClass.Instance);
                DialogLockBehavior.AttachToElement(OERGrid, "InSingleUser", CurrentUserClass.Instance);
                DialogLockBehavior.AttachToElement(ProductTabGrid, "InSingleUser", CurrentUserClass.Instance);
            }

            // Hides the single-user prompt and shows the context menus for everyone except a power
            // user who is not yet in single-user mode; ButtonBase_OnClick makes the same change
            // when that user switches.
            if (!CurrentUserClass.Instance.IsPowerUser ||
                PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
            {
                SingleUserText.Visibility = Visibility.Collapsed;
                SingleUserButton.Visibility = Visibility.Collapsed;
                PhaseConfigProductsContextMenu.Visibility = Visibility.Visible;
                PhaseDataGridContextMenu.Visibility = Visibility.Visible;
            }

            ModelPhaseConfigurationCl.DecrementLoading();
        }

        /// <summary>
        /// Undoes the constructor's wiring. The PropertyChanged unsubscription matters most: the
        /// singleton view model would otherwise keep this control reachable through its handler.
        /// </summary>
        public void Dispose()
        {
            DialogLockBehavior.DetachFromElement(this);

            // Removes the stored delegates before disposing the event object, then nulls them so a
            // second Dispose skips this block.
            if (LclEvent != null)
            {
                LclEvent.removeEventHandler(_onPhaseAdded);
                LclEvent.removeEventHandler(_onPhaseAdding);
                LclEvent.Dispose();

                _onPhaseAdded = null;
                _onPhaseAdding = null;
                LclEvent = null;
            }

            // Clearing the DataContexts detaches the grids and the formula editor from the shared
            // view models.
            DataContext = null;
            PhaseDataGrid.DataContext = null;
            FormulaEditorGrid.DataContext = null;

            AddProductCommand = null;
            DeleteConfiguredProductCommand = null;
            DeleteSelectedConfiguredProductsCommand = null;
            DeletePhaseConfigProductsRowMenuItem.Command = null;
            SelectAllConfiguredProductsCommand = null;
            SelectAllPhaseConfigProductsMenuItem.Command = null;

            DeleteSelectedPhaseConfigCommand = null;
            DeletePhaseDataRowMenuItem.Command = null;

            SelectAllPhaseConfigCommand = null;
            CopyPhaseConfigCommand = null;
            SelectAllPhaseDataMenuItem.Command = null;

            // Set the last selected product/products
            CorpProductViewModel.Instance.PropertyChanged -= OnSelectedProductChanged;

            // Removes the behaviors and custom cell presenter styles attached to the grids.
            Custom_Controls.DialogWindow.DetachBehaviors(ProductsDataGrid);
            Custom_Controls.DialogWindow.DetachBehaviors(RatiosDataGrid);
            Custom_Controls.DialogWindow.DetachBehaviors(PhaseProductsDataGrid);

            Custom_Controls.DialogWindow.RemoveCustomCellValuePresenterStyles(ProductsDataGrid);
            Custom_Controls.DialogWindow.RemoveCustomCellValuePresenterStyles(PhaseDataGrid);
        }

        #region EventHandlers

        /// <summary>
        /// Runs after layout is built: binds the host's secondary title to the selected
        /// configuration name, applies the expand toggle, and restores the last product.
        /// </summary>
        private void OnProductConfigurationLoaded(object sender, RoutedEventArgs e)
        {
            // Guards against the Loaded event firing before the named grid exists.
            if (ProductsDataGrid == null) return;
            var dialogHostControl = PHDWinWPFHelper.GetVisualParent<Controls.UcDialogHostControl>(this);
            if (dialogHostControl != null)
            {
                dialogHostControl.SetSecondaryTitleBinding("SelectedPhaseConfigurationName", ModelPhaseConfigurationViewModel.Instance);
            }

            // Set Expand button state
            if (ExpandButton.IsChecked == true)
            {
                ProductsDataGrid.Records.ExpandAll(true);
            }
            else
            {
                ProductsDataGrid.Records.CollapseAll(true);
            }

            // Restores the remembered product only if it is positive and still present in the
            // filtered products view; the first match sets both the selected and the detail
            // product.
            if (_lastSelectedProduct > 0 && CorpProductViewModel.Instance.ProductsView != null)
            {
                foreach (var item in CorpProductViewModel.Instance.ProductsView)
                {
                    var prod = item as CorpProductCl;
                    if (prod == null || prod.CorpProductId != _lastSelectedProduct) continue;
                    CorpProductViewModel.Instance.SelectedProduct = prod;
                    CorpProductViewModel.Instance.SelectedDetailProduct = prod;
                    break;
                }
            }

            // validate phase config labels

            foreach (var phase in ModelPhaseConfigurationViewModel.Instance.WorkList)
            {
                phase.ValidatePhaseConfig();
            }
        }

        /// <summary>
        /// Chooses a phase row in three steps: the given id when a configuration is remembered,
        /// then the view model's current configuration, then the first record. For example, a
        /// remembered id that was deleted falls through to the current configuration.
        /// </summary>
        private void SelectRecord(int phase)
        {
            Record rowToSelect = null;
            if (_lastSelectedPhaseConfiguration > 0)
            {
                // select currently selected record
                rowToSelect = GetPhaseConfigRecordById(phase);
            }

            if (rowToSelect == null)
            {
                rowToSelect = GetPhaseConfigRecordById(ModelPhaseConfigurationViewModel.CurrentPhaseConfiguration);
            }

            if (rowToSelect == null && PhaseDataGrid.Records.Any())
            {
                rowToSelect = PhaseDataGrid.Records[0];
            }

            if (rowToSelect == null) return;

            // Clears the old selection first so only the chosen row ends up selected, then
            // activates it and syncs the product row to the selected product.
            PhaseDataGrid.SelectedItems.Records.Clear();

            rowToSelect.IsActive = true;
            PhaseDataGrid.ActiveRecord = rowToSelect;
            rowToSelect.IsSelected = true;
            SelectPhaseProduct(CorpProductViewModel.Instance.SelectedProduct);
        }

        /// <summary>
        /// Reselects only when records exist and none is active, so a row the user already
        /// activated is not overridden.
        /// </summary>
        private void OnRecordsInViewChanged(object sender, RecordsInViewChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            if (PhaseDataGrid.Records.Count <= 0) return;
            if (PhaseDataGrid.ActiveRecord != null) return;
            SelectRecord(_lastSelectedPhaseConfiguration);
        }

        private void OnPhaseDataGridLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            // The default view of WorkList is the one view WPF shares for that collection, so
            // sorting or currency there also shows up wherever else the collection is bound
            // through its default view.
            PhaseDataGrid.DataContext = CollectionViewSource.GetDefaultView(ModelPhaseConfigurationViewModel.Instance.WorkList);
            if (PhaseDataGrid.Records.Count <= 0) return;
            SelectRecord(_lastSelectedPhaseConfiguration);
        }

        /// <summary>
        /// Linear scan of the top-level records for a configuration with the given id; returns null
        /// when none matches.
        /// </summary>
        private Record GetPhaseConfigRecordById(int phaseConfigId)
        {
            // select the selectedPhaseConfig or the CurrentPhaseConfig in UIRow.
            foreach (var record in PhaseDataGrid.Records)
            {
                var phaseConfigRecord = record as DataRecord;
                if (phaseConfigRecord != null && phaseConfigRecord.DataItem is ModelPhaseConfigurationCl &&
                    (((ModelPhaseConfigurationCl)phaseConfigRecord.DataItem).ModelPhaseConfigurationId == phaseConfigId))
                {
                    return phaseConfigRecord;
                }
            }

            return null;
        }

        private void OnProductsDataGridDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-click adding is active only in database mode.
            if (!ViewManager.InDatabaseMode) return;

            try
            {
                var record = ProductsDataGrid.SelectedItems.FirstOrDefault() as DataRecord;
                if (record == null || !(record.DataItem is CorpProductCl)) return;

                // On the ratios tab the product goes to the ratios list and the phase
                // configuration is not touched.
                if (OilEquivalenceRatiosTabIsSelected)
                {
                    OilEquivalenceRatiosViewModel.AddProduct((CorpProductCl)record.DataItem);
                    return;
                }

                // The formula editor is closed before adding, so the main view and product grid
                // are visible again.
                if (FormulaEditorGrid.Visibility == Visibility.Visible)
                {
                    ShowHideFormulaEditor(false);
                }

                AddProductRow((CorpProductCl)record.DataItem);
            }
            catch
            {
                // ignored
            }
            finally
            {
                e.Handled = true;
            }
        }

        private void AddProductCommandExecuted()
        {
            // Clears the product filter before opening the products dialog so it starts with an
            // unfiltered list.
            CorpProductViewModel.Instance.FilterString = String.Empty;
            var productDialog = new ProductsDialogViewModel();
            DialogService.Instance.Show(productDialog);
            // DialogResult is read right after Show returns, and formula tokens are refreshed only
            // when the result is Yes.
            if (productDialog.DialogResult == PrivaraDialogResults.Yes)
            {
                FormulaEditor.RefreshTokens();
            }
        }

        private void OnPhaseDataGridSelectionChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            // Consumes the flag set in the constructor, so only the first selection event after
            // construction is skipped.
            if (_loading)
            {
                _loading = false;
                return;
            }

            CopyPhaseConfigCommand.RaiseCanExecuteChanged();
            SelectAllPhaseConfigCommand.RaiseCanExecuteChanged();
            DeleteSelectedPhaseConfigCommand.RaiseCanExecuteChanged();

            // Switching configuration closes an open formula editor first, so it never edits a
            // formula from the previous configuration.
            if (FormulaEditorGrid.Visibility == Visibility.Visible)
            {
                ShowHideFormulaEditor(false);
            }

            // Takes the first selected record's configuration and falls back to the active record;
            // if both are missing, null is pushed to the view model and the products grid is
            // cleared.
            ModelPhaseConfigurationCl item = null;

            if (PhaseDataGrid.SelectedItems.Any())
            {
                var record = PhaseDataGrid.SelectedItems.First() as DataRecord;
                if (record != null)
                {
                    item = record.DataItem as ModelPhaseConfigurationCl;
                }
            }

            if (item == null && PhaseDataGrid.ActiveRecord != null)
            {
                var record = PhaseDataGrid.ActiveRecord as DataRecord;
                if (record != null)
                {
                    item = record.DataItem as ModelPhaseConfigurationCl;
                }
            }

            if (item != null)
            {
                _lastSelectedPhaseConfiguration = item.ModelPhaseConfigurationId;
            }

            ModelPhaseConfigurationViewModel.Instance.SelectedItem = item;

            ResetDefaultProduct(ModelPhaseConfigurationViewModel.Instance.SelectedItem);

            e.Handled = true;
        }

        private ModelPhaseConfigurationCl GetSelectedPhaseConfiguration()
        {
            return ModelPhaseConfigurationViewModel.Instance.SelectedItem;
        }

        /// <summary>
        /// Rebinds the phase products grid to the configuration's products, refreshes engine
        /// formulas and the formula editor when the configuration changed, updates cumulative
        /// labels and reselects a product. A null argument means the view model's current
        /// selection.
        /// </summary>
        private void ResetDefaultProduct(ModelPhaseConfigurationCl selectedItem = null, bool forceReload = false)
        {
            // Set the selected item if we don't already have it passed in.
            if (selectedItem == null)
            {
                selectedItem = GetSelectedPhaseConfiguration();
            }

            // Set the dataGrid's item source
            PhaseProductsDataGrid.DataContext = this;

            if (CurrentUserClass.Instance.InSingleUser)
            {
                PhaseProductsDataGrid.IsReadOnly = false;
            }

            // forceReload only gets past the outer test; the inner test still requires a null
            // selection or a different Products collection before the engine and formula editor
            // are refreshed.
            if (forceReload ||
                (PhaseProductsDataGrid.ItemsSource != null ||
                 selectedItem != null))
            {
                // Check to see if we've switched to another phase config.
                if (selectedItem == null ||
                    PhaseProductsDataGrid.ItemsSource != selectedItem.Products)
                {
                    UpdateEcoEngine(selectedItem);
                    // Runs before ItemsSource is replaced, so it first saves the formula of the
                    // product still selected in the old list.
                    UpdateFormulaEditor();
                }
            }

            // Removing before the work and adding at the end keeps exactly one subscription, and
            // stops the source swap and programmatic selection below from running the
            // user-selection handler.
            PhaseProductsDataGrid.SelectionChanged -= PhaseProductsDataGridSelectionChanged;
            if (selectedItem != null)
            {
                // When a major-phase product exists, each product's projection label with basis id
                // 2 is renamed after it; for example, a major product labelled Oil gives "Cum
                // Oil".
                var majorphase = selectedItem.Products.FirstOrDefault(x => x.IsMajorPhase);
                if (majorphase != null)
                {
                    // Update Cum Label for all items to match majorProduct
                    foreach (var item in selectedItem.Products)
                    {
                        var labelProjBasis = item.ProjectionLabelsWorkList
                                                .FirstOrDefault(pl => pl.LabelProjectionBasisId == 2);
                        if (labelProjBasis != null)
                        {
                            labelProjBasis.Label = "Cum " + majorphase.Label;
                        }
                    }
                }

                // Finally setting our row's itemsource
                PhaseProductsDataGrid.ItemsSource = selectedItem.Products;

                // try to select the last selected product.
                CorpProductCl defaultProduct = null;
                // A remembered product is preferred, but it is looked up only when the
                // configuration has products; otherwise, or if it is not found, the first WorkList
                // product is used. Setting SelectedProduct also fires OnSelectedProductChanged,
                // which updates the remembered id.
                if (_lastSelectedProduct > 0 && CorpProductViewModel.Instance.WorkList.Any())
                {
                    if (selectedItem.Products.Any())
                    {
                        defaultProduct =
                            CorpProductViewModel.Instance.WorkList.FirstOrDefault(
                                 p => p.CorpProductId == _lastSelectedProduct);
                    }

                    if (defaultProduct == null)
                    {
                        defaultProduct = CorpProductViewModel.Instance.WorkList.First();
                    }

                    CorpProductViewModel.Instance.SelectedProduct = defaultProduct;
                    SelectPhaseProduct(defaultProduct);
                }
                else if (CorpProductViewModel.Instance.SelectedProduct != null)
                {
                    // With nothing remembered, the row for the currently selected product is
                    // selected instead, if there is one.
                    SelectPhaseProduct(CorpProductViewModel.Instance.SelectedProduct);
                }
            }
            else
            {
                // While a deferred StartEditMode is pending, the grid keeps its old source instead
                // of being cleared.
                if (!_ignoreSelectionChange)
                {
                    PhaseProductsDataGrid.ItemsSource = null;
                }
            }
            PhaseProductsDataGrid.SelectionChanged += PhaseProductsDataGridSelectionChanged;

        }

        // Updates the eco engine with the phase configuration's products and reads their formulas back.
        private void UpdateEcoEngine(ModelPhaseConfigurationCl selectedItem = null)
        {
            // we only need to call this if we're in SingleUserMode
            if (!CurrentUserClass.Instance.InSingleUser) return;

            // Let's look for the selectedItem first.
            if (selectedItem == null)
            {
                selectedItem = GetSelectedPhaseConfiguration();
            }

            if (selectedItem == null ||
                selectedItem.Products == null ||
                !selectedItem.Products.Any())
            {

                return;
            }

            // Else, we need to update the CSEco stuff.
            for (var i = 0; i < selectedItem.Products.Count; i++)
            {
                // Reset the Formulas
                selectedItem.Products[i].Formulas.ForEach(x => x.Formula = string.Empty);
            }

            // Converting our CSEco settings to engine copy, so that the values will be set properly.
            var settings = selectedItem.Products.Select(x => (PhaseConfigProduct)x).ToList();
            CaseEco.Instance.UpdatePhaseConfig(ref settings);

            // Go back over our settings to save the formulas

            foreach (var setting in settings)
            {
                // Each returned setting's string form is written into the first formula of each
                // product with the same CorpProductId; products without formulas are skipped.
                selectedItem.Products.Where(y => y.CorpProductId == setting.CorpProductId && y.Formulas.Any()).ForEach(
                                                                                                    x => x.Formulas[0].Formula = setting.StringForm);
            }
        }

        /// <summary>
        /// Adds a product to the selected configuration and saves it at once. Null, disabled, cash
        /// and test products are ignored, as is any call with no configuration selected.
        /// </summary>
        private void AddProductRow(CorpProductCl productRow)
        {
            if (@productRow == null || !@productRow.IsEnabled || @productRow.TypeOf == (int)Product_TypesEnum.Cash || @productRow.TypeOf == (int)Product_TypesEnum.TestProduct)
            {
                return;
            }

            var modelPhaseConfig = GetSelectedPhaseConfiguration();
            if (modelPhaseConfig == null)
            {
                return;
            }

            CorpProductViewModel.Instance.SelectedProduct = @productRow;
            ModelPhaseConfigurationViewModel.Instance.AddProductConfiguration(@productRow, modelPhaseConfig);
            modelPhaseConfig.Dirty = RecordStatus.Change;
            // The save runs before the try block, so only failures from the grid reload below are
            // caught and logged.
            modelPhaseConfig.Save();

            try
            {
                // Setting the remembered id first makes ResetDefaultProduct select the new row;
                // forceReload lets it pass the outer test even when the grid had no source.
                _lastSelectedProduct = @productRow.CorpProductId;
                ResetDefaultProduct(modelPhaseConfig, forceReload: true);
            }
            catch (ConstraintException e)
            {
                // Constraint violations are logged with their own message; every other exception
                // is logged generically, and neither is rethrown.
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "UcProductConfiguration.AddProductRow", new StackFrame(0, true).GetFileLineNumber(),
                    string.Format("The product could not be added because of a constraint on the database.\n{0}", e.ExceptionInfo(true)));
            }
            catch (Exception e)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "UcProductConfiguration.AddProductRow", new StackFrame(0, true).GetFileLineNumber(),
                    string.Format("The product could not be added\n{0}", e.ExceptionInfo(true)));
            }
        }

        /// <summary>
        /// Saves the formula being edited and then binds the editor to the selected product's first
        /// formula. Only a product with a formula projection basis or a formula history basis gets
        /// a formula; any other product leaves the editor with a null context.
        /// </summary>
        private void UpdateFormulaEditor()
        {
            // First, we need to save any changes to the currentFormula
            SaveCurrentFormula();

            // Next, update the formulaEditorGrid
            ModelProductFormulaCl formula = null;
            var ppc = PhaseProductsDataGrid.SelectedItem as ModelPhaseConfigProductsCl;
            if (ppc != null)
            {
                if (ppc.ProjectionBasis == (int)ProjectionBasisEnum.Formula ||
                    ppc.HistoryBasis == (int)History_BasisEnum.Hist_Form)
                {
                    // A product switched to a formula basis with no formula row gets an empty one
                    // marked for insert, so the editor always has something to bind to.
                    if (!ppc.Formulas.Any())
                    {
                        // create our ModelProductFormula
                        var mpf = new ModelProductFormulaCl(ppc.ModelPhaseConfigProductsId)
                        {
                            Dirty = RecordStatus.Insert,
                            Formula = string.Empty,
                            CorpProductId = ppc.CorpProductId,
                            Parent = ppc,
                        };
                        ppc.Formulas.Add(mpf);
                    }

                    ppc.UpdateFormulaDisplays();
                    formula = ppc.Formulas.First();
                }
            }

            // check the datacontext to see if changed
            if (FormulaEditorGrid.DataContext != formula)
            {
                FormulaEditorGrid.DataContext = formula;
                FormulaLabel.DataContext = ppc;
                FormulaEditor.RefreshTokens();
            }
        }

        private void ProjectionBasisComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only changes that follow a mouse-down on the products grid are acted on; changes
            // raised while binding or templating are ignored.
            if (!ManualChange) return;
            var context = (ModelPhaseConfigProductsCl)((FrameworkElement)sender).DataContext;

            if (context == null || ((ComboBox)sender).SelectedValue == null)
            {
                e.Handled = true;
                return;
            }
            // SelectedValue is cast straight to int, so the combo box must use integer values.
            context.ProjectionBasis = (int)((ComboBox)sender).SelectedValue;

            // An empty RemovedItems means a first selection rather than a change, so the value is
            // stored but the formula editor is left as is.
            if (e.RemovedItems.Count <= 0)
            {
                e.Handled = true;
                return;
            }
            UpdateFormulaEditor();
            e.Handled = true;
        }

        private void HistoryBasisComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same ManualChange gate and first-selection rule as the projection basis handler,
            // applied to the history basis.
            if (!ManualChange) return;

            var context = (ModelPhaseConfigProductsCl)((FrameworkElement)sender).DataContext;

            if (context == null || ((ComboBox)sender).SelectedValue == null)
            {
                e.Handled = true;
                return;
            }
            context.HistoryBasis = (int)((ComboBox)sender).SelectedValue;

            if (e.RemovedItems.Count <= 0)
            {
                e.Handled = true;
                return;
            }
            UpdateFormulaEditor();
            e.Handled = true;
        }

        /// <summary>
        /// Persists the formula bound to the editor; clean formulas are skipped. For example, a
        /// changed formula that fails validation is not saved and stays dirty, while one emptied by
        /// the user is marked for delete and saved.
        /// </summary>
        private void SaveCurrentFormula()
        {
            var formula = FormulaEditor.DataContext as ModelProductFormulaCl;
            if (formula == null || formula.Dirty == RecordStatus.Clean)
            {
                return;
            }

            // need to validate
            if (!formula.Validated && !string.IsNullOrEmpty(formula.Formula))
            {
                formula.Validate();
            }

            if (string.IsNullOrEmpty(formula.Formula))
            {
                // Remove it from our collection.
                formula.Dirty = RecordStatus.Delete;
                formula.Save();
                return;
            }

            if (formula.Validated)
            {
                formula.Save();
            }
        }

        /// <summary>
        /// The delete command is refreshed for every selection change, even those the rest of the
        /// handler ignores.
        /// </summary>
        private void PhaseProductsDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DeleteSelectedConfiguredProductsCommand.RaiseCanExecuteChanged();
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                e.Handled = true;
                return;
            }

            // The flag from the mouse-down is consumed here, so the next programmatic selection
            // change stops at the early return.
            if (ManualChange)
            {
                ManualChange = false;
            }
            else
            {
                e.Handled = true;
                return;
            }

            // Set our formula if the clicked row is an equation
            if (PhaseProductsDataGrid.SelectedItems.Count > 0)
            {
                // Set the last selected productId
                if (PhaseProductsDataGrid.SelectedItem is ModelPhaseConfigProductsCl activeProduct)
                {
                    _lastSelectedProduct = activeProduct.CorpProductId;
                }
            }

            // After a user click, the formula editor follows the new row and the row backgrounds
            // are repainted for the new selection.
            UpdateFormulaEditor();
            UpdateRowHighlightStates();
            e.Handled = true;
        }

        /// <summary>
        /// Set by a mouse-down on the products grid and cleared by the next selection change there;
        /// the basis combo box handlers also test it.
        /// </summary>
        protected bool ManualChange { get; set; }
        #endregion

        #region UI Handlers

        /// <summary>
        /// Closes the dialog, clears the view model's phase-changed flag if set, and runs the
        /// engine update again for the current configuration.
        /// </summary>
        private void CloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DialogService.Instance.CloseDialogView(this);
            if (ModelPhaseConfigurationViewModel.Instance.CurrentPhaseChanged)
            {
                ModelPhaseConfigurationViewModel.Instance.CurrentPhaseChanged = false;
            }

            // Reset the EcoEngine.

            UpdateEcoEngine(null);
        }

        /// <summary>
        /// Validation works through static flags: each is set to true before the commit, and a
        /// commit path that sets it to false cancels the close.
        /// </summary>
        public void WindowClosingHandler(object sender, CancelEventArgs e)
        {
            ModelPhaseConfigurationViewModel.CheckProductsAreValidOnClose = true;
            // Commits any pending edit in the phase grid, so its validation runs before the flag
            // is checked.
            PhaseDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
            if (!ModelPhaseConfigurationViewModel.CheckProductsAreValidOnClose)
            {
                e.Cancel = true;
                return;
            }

            // check if the user is currently editing a product name and make sure it is valid
            if (ProductEditBox.IsFocused)
            {
                CorpProductCl.CheckProductsAreValidOnClose = true;
                // push the bound data
                var txtExpression = ProductEditBox.GetBindingExpression(TextBox.TextProperty);
                if (txtExpression != null)
                {
                    txtExpression.UpdateSource();
                    if (!CorpProductCl.CheckProductsAreValidOnClose)
                    {
                        e.Cancel = true;
                    }
                }
            }

            // Clears the phase grid selection on every path through the handler.
            PhaseDataGrid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
        }

        /// <summary>
        /// Saves in order: the open formula, the product view model, the phase configuration view
        /// model, each product that is dirty or has a dirty display attribute, and finally the oil
        /// equivalence ratios.
        /// </summary>
        public void WindowClosedHandler(object sender, EventArgs e)
        {
            SaveCurrentFormula();

            // Save the entire CorpProductViewModel
            CorpProductViewModel.Instance.Save();

            // Save the entire ModelPhaseConfigurationModel
            ModelPhaseConfigurationViewModel.Instance.Save();

            // Save every product that has been modified.
            foreach (
                CorpProductCl product in
                    CorpProductViewModel.Instance.WorkList.Where(
                                                                 p =>
                                                                  p.Dirty != RecordStatus.Clean ||
                                                                  p.DisplayAttributes.Any(d => d.Dirty != RecordStatus.Clean))
                                        .ToList())
            {
                product.Save();
            }

            // Save the oil eqv ratios
            OilEquivalenceRatiosViewModel.Save();
        }

        /// <summary>
        /// Keeps _lastSelectedProduct in step with the shared product view model. A null selection
        /// or an id of 0 or less leaves it unchanged, because the lifted comparison with null is
        /// false.
        /// </summary>
        private void OnSelectedProductChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "SelectedProduct") return;

            if (CorpProductViewModel.Instance.SelectedProduct?.CorpProductId > 0)
            {
                _lastSelectedProduct = CorpProductViewModel.Instance.SelectedProduct.CorpProductId;
            }
        }

        private void OnProductsDataGridSelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            // Selection changes in the products grid matter only on the products tab, index 1.
            if (MainTabControl.SelectedIndex != 1) return;
            SelectFromProductsGrid(MainTabControl.SelectedIndex);
        }

        /// <summary>
        /// Syncs the shared view model to the tab being shown. Tab 1 takes the product from the
        /// products grid's selection or active record and sets the detail product. Tab 0 maps the
        /// selected phase product row to its product and sets SelectedProduct. Any other index
        /// changes nothing.
        /// </summary>
        private void SelectFromProductsGrid(int tabIndex)
        {
            CorpProductCl product = null;
            if (tabIndex == 1)
            {
                // get product
                if (ProductsDataGrid.SelectedItems.Any())
                {
                    var record = ProductsDataGrid.SelectedItems.First() as DataRecord;
                    if (record != null)
                    {
                        product = record.DataItem as CorpProductCl;
                    }
                }

                if (product == null && ProductsDataGrid.ActiveRecord != null)
                {
                    var record = ProductsDataGrid.ActiveRecord as DataRecord;
                    if (record != null)
                    {
                        product = record.DataItem as CorpProductCl;
                    }
                }

                if (product != null)
                {
                    if (product != CorpProductViewModel.Instance.SelectedDetailProduct)
                    {
                        CorpProductViewModel.Instance.SelectedDetailProduct = product;
                    }

                    // Tab 1 returns here, so it never changes SelectedProduct, only the detail
                    // product and the remembered id.
                    _lastSelectedProduct = CorpProductViewModel.Instance.SelectedDetailProduct.CorpProductId;
                }

                return;
            }

            // The phase configuration tab
            if (tabIndex == 0 && PhaseProductsDataGrid.SelectedItems.Count > 0)
            {
                if (PhaseProductsDataGrid.SelectedItem is ModelPhaseConfigProductsCl ppc)
                {
                    // Set the selected product.
                    product = CorpProductViewModel.Instance.GetProductById(ppc.CorpProductId);
                }
            }



            if (product == null) return;
            if (product != CorpProductViewModel.Instance.SelectedProduct)
            {
                CorpProductViewModel.Instance.SelectedProduct = product;
            }

            _lastSelectedProduct = CorpProductViewModel.Instance.SelectedProduct.CorpProductId;
        }

        /// <summary>
        /// Selects the phase product row for a product id, or the first row when the id is 0 or
        /// less or not found. For example, -1 clears the selection and picks row 0. The row is then
        /// scrolled into view.
        /// </summary>
        private void SelectPhaseProduct(int productId)
        {
            // deselect the currently selected product
            PhaseProductsDataGrid.SelectedItems.Clear();
            PhaseProductsDataGrid.SelectedItem = null;
            if (PhaseProductsDataGrid.Items.Count <= 0) return;

            // select the productId
            if (productId > 0)
            {
                // For a positive id, every row's IsSelection flag is rewritten: true for the match
                // and false for the rest.
                foreach (var item in PhaseProductsDataGrid.Items)
                {
                    var row = item as ModelPhaseConfigProductsCl;
                    if (row == null) continue;
                    if (row.CorpProductId != productId)
                    {
                        row.IsSelection = false;
                    }
                    else
                    {
                        // Select this one!
                        PhaseProductsDataGrid.SelectedItem = item;
                        row.IsSelection = true;
                    }
                }
            }

            if (PhaseProductsDataGrid.SelectedItems.Count <= 0 || PhaseProductsDataGrid.SelectedItem == null)
            {
                PhaseProductsDataGrid.SelectedItem = PhaseProductsDataGrid.Items[0];
            }

            if (PhaseProductsDataGrid.SelectedItem == null) return;
            if (PhaseProductsDataGrid.SelectedItem is ModelPhaseConfigProductsCl ppc)
            {
                ppc.IsSelection = true;
            }
            PhaseProductsDataGrid.ScrollIntoView(PhaseProductsDataGrid.SelectedItem);
        }

        /// <summary>
        /// A null product maps to -1, which selects the first row.
        /// </summary>
        private void SelectPhaseProduct(CorpProductCl product)
        {
            SelectPhaseProduct(product?.CorpProductId ?? -1);
        }

        private void SelectProductinGrid(int productId)
        {
            // get the product
            var product = CorpProductViewModel.Instance.GetProductById(productId);

            if (product == null) return;
            SelectProductinGrid(product);
        }

        /// <summary>
        /// With no product given, it falls back in order to the detail product, the selected
        /// product, then the first product that has display attributes; it returns if none exists.
        /// </summary>
        private void SelectProductinGrid(CorpProductCl product)
        {
            if (product == null)
            {
                if (CorpProductViewModel.Instance.SelectedDetailProduct != null)
                {
                    product = CorpProductViewModel.Instance.SelectedDetailProduct;
                }
                else if (CorpProductViewModel.Instance.SelectedProduct != null)
                {
                    product = CorpProductViewModel.Instance.SelectedProduct;
                }
                else
                {
                    product = CorpProductViewModel.Instance.WorkList.FirstOrDefault(x => x.DisplayAttributes.Count > 0);

                }
                if (product == null) return;
            }

            CorpProductViewModel.Instance.SelectedDetailProduct = product;

            // The true argument makes the lookup search nested records as well, so a product under
            // a collapsed parent can still be found, brought into view and selected.
            var dataRecord = ProductsDataGrid.GetRecordFromDataItem(product, true);
            if (dataRecord == null) return;
            ProductsDataGrid.BringDataItemIntoView(dataRecord, true);
            dataRecord.IsActive = true;
            dataRecord.IsSelected = true;
        }

        private void ExpandMenuItemClick(object sender, RoutedEventArgs e)
        {
            if (ProductsDataGrid == null) return;
            ProductsDataGrid.Records.ExpandAll(true);
        }

        private void ContractMenuItemClick(object sender, RoutedEventArgs e)
        {
            if (ProductsDataGrid == null) return;
            ProductsDataGrid.Records.CollapseAll(true);
        }

        /// <summary>
        /// Expands every item in the attributes list; the direct cast expects each item to be a
        /// CorpProductDisplayCl.
        /// </summary>
        private void ToggleButtonChecked(object sender, RoutedEventArgs e)
        {
            if (AttributesList == null) return;
            foreach (var item in AttributesList.Items)
            {
                ((CorpProductDisplayCl)item).IsExpanded = true;
            }
        }

        private void ToggleButtonUnchecked(object sender, RoutedEventArgs e)
        {
            if (AttributesList == null) return;
            foreach (var item in AttributesList.Items)
            {
                ((CorpProductDisplayCl)item).IsExpanded = false;
            }
        }

        /// <summary>
        /// Runs once after a phase is added: it clears _inEdit and queues StartEditMode on the
        /// dispatcher, so editing starts after the new cell has been set up. _ignoreSelectionChange
        /// covers the gap until that queued call runs.
        /// </summary>
        private void PhaseDataGridInitializeCellValuePresenter(
                                                                object sender,
                                                                InitializeCellValuePresenterEventArgs e)
        {
            if (!_inEdit) return;
            _inEdit = false;

            // start edit mode
            _ignoreSelectionChange = true;
            Dispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        PhaseDataGrid.ExecuteCommand(DataPresenterCommands.StartEditMode);
                        _ignoreSelectionChange = false;
                    }));
        }

        private bool OnPhaseAdding(object arg, PhdEventArgs<string> e)
        {
            _inEdit = true;
            return true;
        }

        /// <summary>
        /// Scrolls to the new configuration's record, selects and activates it, makes its Label
        /// cell active and arms _inEdit so the label opens for editing. It returns true only when
        /// the Label cell is missing; it returns false when it arms the edit and on all other
        /// exits.
        /// </summary>
        private bool OnPhaseAdded(object arg, PhdEventArgs<string> e)
        {
            if (!(e.Data is ModelPhaseConfigurationCl newItem)
                || PhaseDataGrid == null) return false;

            var phaseRecord = PhaseDataGrid.GetRecordFromDataItem(newItem, true) as DataRecord;
            if (phaseRecord == null) return false;

            Utils.ScrollRecordIntoView(PhaseDataGrid, phaseRecord);

            phaseRecord.IsSelected = true;
            phaseRecord.IsActive = true;

            var selectedCell = phaseRecord.Cells["Label"];
            if (selectedCell == null) return true;
            PhaseDataGrid.ActiveCell = selectedCell;
            _inEdit = true;
            return false;
        }

        /// <summary>
        /// Allows a drop only in single-user mode, for an enabled product that is not cash or test,
        /// onto a selected configuration that does not already contain it, so drops never create
        /// duplicates. A list payload is judged by its first element alone.
        /// </summary>
        private bool CanProductDragDrop(DropCommandParameterNew parameter)
        {
            if (parameter == null ||
                parameter.Data == null ||
                parameter.TargetObject == null ||
                !PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
            {
                return false;
            }

            // Get source object
            CorpProductCl product = null;

            if (parameter.Data is IList)
            {
                var temp = (IList)parameter.Data;

                if (temp.Count > 0)
                {
                    product = temp[0] as CorpProductCl;
                }
            }
            else
            {
                product = parameter.Data as CorpProductCl;
            }

            if (product == null ||
                !product.IsEnabled ||
                product.TypeOf == (int)Product_TypesEnum.Cash ||
                product.TypeOf == (int)Product_TypesEnum.TestProduct)
            {
                return false;
            }

            // Get target object
            var modelPhaseConfig = GetSelectedPhaseConfiguration();
            if (modelPhaseConfig == null)
            {
                return false;

            }
            return !modelPhaseConfig.ContainsProduct(product.CorpProductId);
        }

        private void PhaseProductsDataGridPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Delete key with a selected row goes further; the later check lets Delete
            // reach a cell that is being edited instead of removing the row.
            if (e.Key != Key.Delete || PhaseProductsDataGrid == null || PhaseProductsDataGrid.SelectedItem == null)
            {
                return;
            }
            var product = PhaseProductsDataGrid.SelectedItem as ModelPhaseConfigProductsCl;
            var cell = (e.OriginalSource as DependencyObject)?.TryFindParent<DataGridCell>();
            // Applies the same minimum-of-two rule as the delete command.
            if ((cell != null && cell.IsEditing) || !DeleteConfiguredProductCanExecute(product))
            {
                return;
            }
            DeleteConfiguredProductExecuted(product);
        }

        private void PhaseProductsDataGridMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the next products-grid selection change and basis combo box change as
            // user-made.
            ManualChange = true;
        }

        /// <summary>
        /// Takes the first element of a list payload or the item itself; AddProductRow repeats the
        /// product-type checks, but duplicates are rejected only by CanProductDragDrop.
        /// </summary>
        private void OnProductDragDrop(DropCommandParameterNew parameter)
        {
            if (parameter == null
                || parameter.Data == null
                || parameter.TargetObject == null)
            {
                return;
            }

            CorpProductCl product = null;

            if (parameter.Data is IList)
            {
                var temp = (IList)parameter.Data;

                if (temp.Count > 0)
                {
                    product = temp[0] as CorpProductCl;
                }
            }
            else
            {
                product = parameter.Data as CorpProductCl;
            }

            if (product != null)
            {
                AddProductRow(product);
            }
        }

        private void ListBoxItemRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled stops the list from scrolling on its own when an item
            // gets focus.
            e.Handled = true;
        }

        /// <summary>
        /// Sizes the special attribute label to the width left after the tab headers, the combo box
        /// and the margins. For example, a 900 wide control with 370 of headers, a 200 wide combo
        /// box and 20 of margins leaves 310: below 32 the label collapses, above MaxWidth it
        /// auto-sizes, otherwise it gets 310.
        /// </summary>
        private void OnTabControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double tabHeaderWidths = 0;
            foreach (var item in MainTabControl.Items)
            {
                if (!(item is TabItem)) continue;
                tabHeaderWidths += ((TabItem)item).ActualWidth;
            }

            // Before layout the headers report zero width, so a fixed 370 is used instead.
            if (tabHeaderWidths.NumberEqualsZero())
            {
                tabHeaderWidths = 370;
            }

            var calcWidth = MainTabControl.ActualWidth - (tabHeaderWidths + SpecialAttributeCombo.ActualWidth + SpecialAttributeLabel.Margin.Left + SpecialAttributeLabel.Margin.Right + PhaseConfigurationAttributeCombo.Margin.Left + PhaseConfigurationAttributeCombo.Margin.Right);
            if (calcWidth < 32)
            {
                SpecialAttributeLabel.Width = Double.NaN;
                SpecialAttributeLabel.Visibility = Visibility.Collapsed;
                return;
            }

            if (calcWidth > SpecialAttributeLabel.MaxWidth)
            {
                SpecialAttributeLabel.Width = Double.NaN;
            }
            else
            {
                SpecialAttributeLabel.Width = calcWidth;
            }
            SpecialAttributeLabel.Visibility = Visibility.Visible;
        }

        private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Events that arrive before the tab control is loaded reset the remembered tab to 0
            // and stop there.
            if (!(sender is TabControl tbControl) || !tbControl.IsLoaded)
            {
                _currentDialogTab = 0;
                e.Handled = true;
                return;
            }

            // The phase configuration combo box and the host's secondary title follow only tab 0;
            // on other tabs the title binding is set without a source object.
            PhaseConfigurationAttributeCombo.Visibility = tbControl.SelectedIndex == 0 ? Visibility.Visible : Visibility.Collapsed;
            var dialogHostControl = PHDWinWPFHelper.GetVisualParent<Controls.UcDialogHostControl>(this);
            if (tbControl.SelectedIndex == 0)
            {
                if (dialogHostControl != null)
                {
                    dialogHostControl.SetSecondaryTitleBinding("SelectedPhaseConfigurationName", ModelPhaseConfigurationViewModel.Instance);
                }
            }
            else
            {
                if (dialogHostControl != null)
                {
                    dialogHostControl.SetSecondaryTitleBinding("SelectedPhaseConfigurationName");
                }
            }

            // SelectionChanged also bubbles up from selectors inside the tabs, so an unchanged
            // index ends the handler before the view and selection are reapplied.
            if (_currentDialogTab == tbControl.SelectedIndex)
            {
                e.Handled = true;
                return;
            }

            _currentDialogTab = tbControl.SelectedIndex;
            // Switches the shared products view to suit the new tab, then syncs the selected
            // product from that tab's grid.
            CorpProductViewModel.Instance.ApplyPhaseConfigurationsProductsView(_currentDialogTab);

            SelectFromProductsGrid(_currentDialogTab);

            if (_currentDialogTab != 1)
            {
                e.Handled = true;
                return;
            }

            var currentConfig = GetSelectedPhaseConfiguration();
            if (currentConfig == null)
            {
                e.Handled = true;
                return;
            }

            // Grab our fresh labels
            foreach (var product in currentConfig.Products)
            {
                product.UpdateLabel();
            }

            e.Handled = true;
        }

        private void OnTabControlLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is TabControl tbControl)) return;
            CorpProductViewModel.Instance.ApplyPhaseConfigurationsProductsView(tbControl.SelectedIndex);
        }

        /// <summary>
        /// Toggles the formula editor. Closing it saves through UpdateFormulaEditor first. Opening
        /// it rebinds when no formula is bound or the clicked button belongs to another formula,
        /// and records the text so Cancel can restore it.
        /// </summary>
        private void ToggleFormulEditView_Click(object sender, RoutedEventArgs e)
        {
            if (FormulaEditorGrid.Visibility == Visibility.Visible)
            {
                UpdateFormulaEditor();
                ShowHideFormulaEditor(false);
                return;
            }

            // Check our formula editor context
            if (!(FormulaEditorGrid.DataContext is ModelProductFormulaCl formula) ||
                (sender as Button)?.DataContext != FormulaEditorGrid.DataContext)
            {
                UpdateFormulaEditor();
                formula = FormulaEditorGrid.DataContext as ModelProductFormulaCl;
            }

            // Stops when the selected product has no formula basis and so no formula to edit.
            if (formula == null) return;
            // store the old formula before editing
            FormulaEditor.OriginalFormula = formula.Formula;
            ShowHideFormulaEditor(true);
        }

        private void OnFormulaCancel(object sender, RoutedEventArgs e)
        {
            if (FormulaEditorGrid.Visibility == Visibility.Visible)
            {
                // Check our formula editor context
                if (FormulaEditorGrid.DataContext is ModelProductFormulaCl formula)
                {
                    // A null saved value restores empty text; the editor text is then reloaded
                    // from the formula before it is hidden.
                    formula.Formula = FormulaEditor.OriginalFormula ?? string.Empty;
                    FormulaEditor.SetFormulaEditorText();
                }
                ShowHideFormulaEditor(false);
            }
        }

        /// <summary>
        /// Showing collapses the products side pane and hides the main view behind the editor;
        /// hiding refreshes formula displays for formula-based products and restores the pane's
        /// earlier expansion.
        /// </summary>
        private void ShowHideFormulaEditor(bool show)
        {
            if (show)
            {
                _productsListIsExpanded = MainLayoutWithProductsSidePane.IsExpanded;
                MainLayoutWithProductsSidePane.IsExpanded = false;
                FormulaEditorGrid.Visibility = Visibility.Visible;
                MainView.Visibility = Visibility.Hidden;
                FormulaEditor.SetFocus();
            }
            else
            {
                var ppc = PhaseProductsDataGrid.SelectedItem as ModelPhaseConfigProductsCl;
                if (ppc != null && (ppc.ProjectionBasis == (int)ProjectionBasisEnum.Formula ||
                    ppc.HistoryBasis == (int)History_BasisEnum.Hist_Form))
                {
                    ppc.UpdateFormulaDisplays();
                }

                //Otherwise restore it to its previous state
                MainLayoutWithProductsSidePane.IsExpanded = _productsListIsExpanded;
                FormulaEditorGrid.Visibility = Visibility.Hidden;
                MainView.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Activates and selects the clicked record whether the sender is the record itself or its
        /// presenter.
        /// </summary>
        private void ProdListMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is DataRecord)
            {
                ((DataRecord)sender).IsSelected = true;
                ((DataRecord)sender).IsActive = true;
            }

            if (!(sender is DataRecordPresenter presenter)) return;
            presenter.DataRecord.IsActive = true;
            presenter.DataRecord.IsSelected = true;
        }

        /// <summary>
        /// Switches to single-user mode after offering to save an unsaved case. Yes saves, No
        /// cancels the switch and other answers continue. goSingle is read right after CheckForSave
        /// returns, so a No only counts if the callback has run by then.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var goSingle = true;

            if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
            {
                CaseUtilities.Instance.CheckForSave(result =>
                {
                    if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
                    {
                        switch (result)
                        {
                            case PrivaraDialogResults.Yes:
                                CurrentCaseCl.Instance.Save();
                                break;
                            case PrivaraDialogResults.No:
                                goSingle = false;
                                break;
                            default:
                                break;
                        }
                    }
                }, true);
            }
            if (goSingle)
            {
                // The UI changes are wrapped in a MouseManager transaction; the prompt is hidden,
                // the menus are shown and input mode is entered only when not already in database
                // mode.
                MouseManager.StartTransaction();
                SingleUserText.Visibility = Visibility.Collapsed;
                SingleUserButton.Visibility = Visibility.Collapsed;
                PhaseConfigProductsContextMenu.Visibility = Visibility.Visible;
                PhaseDataGridContextMenu.Visibility = Visibility.Visible;

                if (!ViewManager.InDatabaseMode)
                {
                    ViewManager.EnterSingleUserInputMode();
                }
                MouseManager.EndTransaction();
            }
        }

        /// <summary>
        /// Detaches all ten locks the constructor may attach, whereas Dispose detaches only the one
        /// on the control itself.
        /// </summary>
        private void UcProductConfiguration_OnUnloaded(object sender, RoutedEventArgs e)
        {
            DialogLockBehavior.DetachFromElement(this);
            DialogLockBehavior.DetachFromElement(SidePanelGrid);
            DialogLockBehavior.DetachFromElement(GridPanel);
            DialogLockBehavior.DetachFromElement(AttributesGrid);
            DialogLockBehavior.DetachFromElement(FirstTabHeaderGrid);
            DialogLockBehavior.DetachFromElement(PhaseDataGrid);
            DialogLockBehavior.DetachFromElement(FormulaEditorGrid);
            DialogLockBehavior.DetachFromElement(MainView);
            DialogLockBehavior.DetachFromElement(OERGrid);
            DialogLockBehavior.DetachFromElement(ProductTabGrid);
        }

        private Brush _rowHighlightBrush;
        /// <summary>
        /// Looked up lazily and cached; if the resource is not found, null is returned and the
        /// lookup is tried again on the next read.
        /// </summary>
        public Brush RowHighlightBrush
        {
            get
            {
                if (_rowHighlightBrush == null)
                {
                    _rowHighlightBrush = TryFindResource("GridRowHoverBrush") as Brush;
                }

                return _rowHighlightBrush;
            }
        }

        private Brush _rowSelectedBrush;
        public Brush RowSelectedBrush
        {
            get
            {
                if (_rowSelectedBrush == null)
                {
                    _rowSelectedBrush = TryFindResource("GridRowSelectedBackgroundBrush") as Brush;
                }

                return _rowSelectedBrush;
            }
        }

        /// <summary>
        /// Hover paints every cell in the row, but only for unselected cells, so a selected row
        /// keeps its selected color.
        /// </summary>
        private void OnDataGridCellMouseEnter(object sender, MouseEventArgs e)
        {
            if (!(sender is DataGridCell cell) || cell.IsSelected) return;
            HighlightCellRow(cell, RowHighlightBrush);
        }

        private void OnDataGridCellMouseLeave(object sender, MouseEventArgs e)
        {
            if (!(sender is DataGridCell cell)) return;
            // On leave, the row goes back to the selected brush or to transparent, depending on
            // the cell's own selection state.
            var brush = cell.IsSelected ? RowSelectedBrush : Brushes.Transparent;
            HighlightCellRow(cell, brush);

        }

        /// <summary>
        /// Repaints each row from its selection state; rows without a generated container, such as
        /// virtualized ones, get null from ContainerFromIndex and are skipped.
        /// </summary>
        private void UpdateRowHighlightStates()
        {
            for (var i = 0; i < PhaseProductsDataGrid.Items.Count; i++)
            {
                if (PhaseProductsDataGrid.ItemContainerGenerator.ContainerFromIndex(i) is DataGridRow gridRow)
                {
                    HighlightRow(gridRow);
                }
            }
        }

        private void ProductEditBox_IsHitTestVisibleChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Keeps the name box read-only whenever it cannot be hit-tested.
            ProductEditBox.IsReadOnly = !ProductEditBox.IsHitTestVisible;
        }

        private void HighlightRow(DataGridRow gridRow)
        {
            var brush = gridRow.IsSelected ? RowSelectedBrush : Brushes.Transparent;

            var panel = gridRow.FindVisualChild<DataGridCellsPanel>();
            HighlightRow(panel, brush);
        }

        private void HighlightCellRow(DataGridCell gridCell, Brush brush)
        {
            var panel = gridCell.TryFindParent<DataGridCellsPanel>();
            HighlightRow(panel, brush);
        }

        /// <summary>
        /// Paints each cell in the panel rather than the row, so the brush covers the whole row; a
        /// null panel is ignored.
        /// </summary>
        private void HighlightRow(DataGridCellsPanel panel, Brush brush)
        {
            if (panel == null) return;
            foreach (var item in panel.Children)
            {
                if (!(item is DataGridCell cell)) continue;
                cell.Background = brush;
            }
        }

        /// <summary>
        /// The configuration under the last right-click, kept for the copy command; the handler
        /// casts directly, so the record must hold a ModelPhaseConfigurationCl.
        /// </summary>
        private ModelPhaseConfigurationCl selectedPhase;
        private void OnDataGridPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is DataRecordPresenter dp)) return;
            selectedPhase = (ModelPhaseConfigurationCl)dp.DataRecord.DataItem;
        }

        #endregion
    }
}
