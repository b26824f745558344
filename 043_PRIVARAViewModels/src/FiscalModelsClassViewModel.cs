/*
 * Presents a tree of fiscal models as a single shared WPF view model, and lets the user edit each
 * model's cash formulas, static variables, tranches and balance pools. Instance builds the object
 * once, registers its event-manager handlers and calls InitializeFiscalModels. That call loads the
 * tree into _workList, attaches filters and change handlers to every nested collection, then
 * creates the commands. When a model or formula is edited, added, removed or dragged,
 * OnModelPropertyChanged and OnChildModelsCollectionChanged push the change into the data-layer
 * structures through UpdateStruc/setById and into CaseEco. ChildModels and ChildModelsView point
 * at an alternate qualifier list when one is set, otherwise at _workList. Filtering by text, by
 * applied-only and by the selected tab is done by nested collection-view filters, which the
 * refresh helpers re-run from the leaves up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.Common.Events;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Core.Extensions;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.ScenarioManager;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels
{
    public class FiscalModelsClassViewModel : PhdBaseViewModel<FiscalModelsCl>
    {
        #region ctor
        /// <summary>
        /// Maps a corp product id to the Id of the top-level model of the first branch, in WorkList
        /// order, whose tree holds a formula for that product. BuildFormulaHeaders fills it during
        /// Load and adds only missing keys, so an existing entry is never replaced.
        /// FormulaInAnotherBranch reads it.
        /// </summary>
        private Dictionary<int, int> FormulaHeaders = new Dictionary<int, int>();
        /// <summary>
        /// Root-first chain from the top-level model down to SelectedFiscalModel, rebuilt by
        /// BuildSelectedModelTree whenever the selection changes.
        /// </summary>
        private List<FiscalModelsCl> _selectedModelTree = new List<FiscalModelsCl>();
        private ObservableCollection<object> _expandedModels;
        private ObservableCollection<object> _selectedModels;
        private ObservableCollection<object> _selecteModelsForForms;
        /// <summary>
        /// Tri-state expand/collapse request for the whole tree. The setter raises PropertyChanged
        /// only when the value actually changes, null transitions included.
        /// </summary>
        private bool? _expansionState;
        /// <summary>
        /// Pairs an object with the name of the property to put into edit mode;
        /// PutModelIntoEditMode sets it to a new model and "Label".
        /// </summary>
        private KeyValuePair<object, string> _itemToEdit;
        /// <summary>
        /// When non-null, replaces _workList as the source of ChildModels and ChildModelsView;
        /// BuildAltCashTemplateList sets it from a qualifier and clears it for no qualifier.
        /// </summary>
        private SortableObservableCollection<FiscalModelsCl> _altChildModels;
        private string _filterText;
        private bool _onlyApplied;
        /// <summary>
        /// True while the Instance getter is constructing and initializing the shared object, so
        /// other code can tell that initialization is in progress.
        /// </summary>
        public static bool Initializing;
        /// <summary>
        /// Volatile so the first null check in Instance, made outside the lock, sees a fully
        /// published reference before the locked second check.
        /// </summary>
        private static volatile FiscalModelsClassViewModel _csVm;
        private static readonly object StopLock = new object();
        public static phdBaseListCl<FiscalModelsStruc> DalList;
        /// <summary>
        /// The event-manager callbacks are kept in fields so the same delegate instances can later
        /// be passed to removeEventHandler in Dispose and OnLoginComplete.
        /// </summary>
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private Func<object, PhdEventArgs<string>, bool> _onImportCompleted;
        private Func<object, PhdEventArgs<string>, bool> _onStaticVariableRemoved;
        private Func<object, PhdEventArgs<string>, bool> _onLoginComplete;
        private Func<object, PhdEventArgs<string>, bool> _onOnlyApplied;
        private Func<object, PhdEventArgs<string>, bool> _onStaticVariableLabelChanged;
        private Action<object, PhdEventArgs<string>> _onProductLabelChanged;
        /// <summary>
        /// Ids of the models that were expanded before a reload. RetainExpansion fills it,
        /// RestoreExpansion reapplies it, and InitializeFiscalModels discards it afterwards.
        /// </summary>
        private List<int> retainedModels;

        /// <summary>
        /// Only sets the work structure and name; event registration, loading and command creation
        /// happen in the Instance getter, so a directly constructed object has no tree or commands.
        /// </summary>
        public FiscalModelsClassViewModel()
        {
            WorkStruct = new FiscalModelsCl();
            ViewModelName = "FiscalModelsClass";
        }

        #endregion
        #region Notes Data
        public const string DeleteInteractionKey = "CashFormulaDeleteKey";
        /// <summary>
        /// Source of temporary negative ModelCashTemplateIds for models created or copied in this
        /// session; each use post-decrements, so the first new model gets -5, the next -6, and so
        /// on.
        /// </summary>
        private int _nextId = -5;
        private ISelectedModel _selectedModelForNotes;
        private ObservableCollection<ISelectedModel> _modelsListForNotes;
        private SortableObservableCollection<FiscalModelsCl> _selectedPools;

        private void InitializeDataForNotesEditor()
        {
            
        }
        /// <summary>
        /// Walks up from the selected model through Parent while ParentId &gt; 0, inserting each
        /// ancestor at index 0, so the list ends root-first: C under B under A gives [A, B, C]. A
        /// node with ParentId &lt;= 0 is treated as the top and ends the walk.
        /// </summary>
        private void BuildSelectedModelTree()
        {
            if (SelectedFiscalModel == null)
            {
                SelectedModelTree = new List<FiscalModelsCl>();
                return;
            }

            // A fresh list is assigned through the setter, rather than mutating the old one, so
            // bindings receive a SelectedModelTree change notification.
            SelectedModelTree = new List<FiscalModelsCl>();
            SelectedModelTree.Add(SelectedFiscalModel);
            FiscalModelsCl tempNode = SelectedFiscalModel;
            while (tempNode.ParentId > 0)
            {
                tempNode = (FiscalModelsCl)tempNode.Parent;
                SelectedModelTree.Insert(0, tempNode);

            }
        }

        /// <summary>
        /// Builds the same root-first chain for the notes panel but follows ISelectedModel.Parent
        /// until null, rather than testing ParentId. Setting the property to null first forces
        /// bindings to drop the old list before the new one arrives.
        /// </summary>
        private void SetModelsListForNotes()
        {
            if (SelectedModelForNotes == null)
                return;

            ISelectedModel model = SelectedModelForNotes;

            ModelsListForNotes = null;
            ModelsListForNotes = new ObservableCollection<ISelectedModel>
                                     {
                                         SelectedModelForNotes
                                     };
            while (model.Parent != null)
            {
                ModelsListForNotes.Insert(0, model.Parent);
                model = model.Parent;
            }
        }

        /// <summary>
        /// Visible only while no cash formula is selected; EditorVisibility is the inverse, so
        /// exactly one of the notes and editor panels shows.
        /// </summary>
        public Visibility NotesVisibility
        {
            get
            {
                if (_selectedModelCashFormula == null)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Writes the backing field directly because the SelectedModelForNotes setter ignores null;
        /// it also clears the IsSelected flag of the previous item and drops the pool chain and
        /// notes list.
        /// </summary>
        public void ClearSelectedModelForNotes()
        {
            if (_selectedModelForNotes != null)
                _selectedModelForNotes.IsSelected = false;
            _selectedModelForNotes = null;
            SelectedPools = null;
            ModelsListForNotes = null;
            RaisePropertyChanged("SelectedModelForNotes");
            RaisePropertyChanged("ModelsListForNotes");
        }

        public ISelectedModel SelectedModelForNotes
        {
            get
            {
                return _selectedModelForNotes;
            }
            set
            {
                // Null is ignored here; deselection goes through ClearSelectedModelForNotes
                // instead.
                if (value == null) return;
                if (_selectedModelForNotes != value)
                {
                    if (_selectedModelForNotes != null)
                    {
                        _selectedModelForNotes.IsSelected = false;
                    }
                    _selectedModelForNotes = value;
                    SelectedModelForNotes.IsSelected = true;
                    // SelectedPools is rebuilt as the chain from the selected model upward that
                    // excludes the top-level model, since only nodes with ParentId > 0 are
                    // inserted. For A (top) > B > C with C selected, it becomes [B, C]; selecting
                    // A leaves it empty.
                    if (SelectedPools == null)
                        SelectedPools = new SortableObservableCollection<FiscalModelsCl>();
                    else
                        SelectedPools.Clear();
                    // The value must be a FiscalModelsCl; the cast throws for any other
                    // ISelectedModel implementation.
                    FiscalModelsCl fm = (FiscalModelsCl)SelectedModelForNotes;
                    if (fm.ParentId > 0)
                    {
                        fm.ClearSV();
                        SelectedPools.Insert(0, fm);
                    }
                    while (fm.ParentId > 0)
                    {
                        FiscalModelsCl tempFm = (FiscalModelsCl)fm.Parent;
                        if (tempFm.ParentId > 0)
                            SelectedPools.Insert(0, tempFm);
                        fm = tempFm;
                    }
                }
                // Raised even when the same value is assigned again, so bound views re-read the
                // selection.
                RaisePropertyChanged("SelectedModelForNotes");
            }
        }

        public ObservableCollection<ISelectedModel> ModelsListForNotes
        {
            get { return _modelsListForNotes; }
            set
            {
                _modelsListForNotes = value;
                RaisePropertyChanged("ModelsListForNotes");
            }
        }
        #endregion

        #region forms Data

        private ISelectedModel _selectedModelForForms;
        private ObservableCollection<ISelectedModel> _modelsListForForms;
        /// <summary>
        /// Same root-first chain as the notes list, built from SelectedModelForForms by following
        /// Parent until null; an extra PropertyChanged is raised after the inserts.
        /// </summary>
        private void SetModelsListForForms()
        {
            if (SelectedModelForForms == null)
                return;

            ISelectedModel model = SelectedModelForForms;

            ModelsListForForms = null;
            ModelsListForForms = new ObservableCollection<ISelectedModel>
                                     {
                                         SelectedModelForForms
                                     };
            while (model.Parent != null)
            {
                ModelsListForForms.Insert(0, model.Parent);
                model = model.Parent;
            }
            RaisePropertyChanged("ModelsListForForms");
        }

        public ISelectedModel SelectedModelForForms
        {
            get
            {
                return _selectedModelForForms;
            }
            set
            {
                if (value == null)
                    return;
                // Clears IsSelected on the previously chosen item before marking the new one, so
                // selections made through this setter leave at most one item flagged.
                if (_selectedModelForForms != value)
                {
                    if (_selectedModelForForms != null)
                    {
                        _selectedModelForForms.IsSelected = false;
                    }
                    _selectedModelForForms = value;
                    _selectedModelForForms.IsSelected = true;
                }
                RaisePropertyChanged("SelectedModelForForms");
            }
        }

        public ObservableCollection<ISelectedModel> ModelsListForForms
        {
            get { return _modelsListForForms; }
            set
            {
                _modelsListForForms = value;
                RaisePropertyChanged("ModelsListForForms");
            }
        }
        #endregion

        #region Available Cash Formulas
        private ICommand _deleteProductCommand;
        private ICommand _addProductCommand;
        /// <summary>
        /// Creates a new cash-formula product with a label made unique from "Cash Formula" and
        /// marked for insert. It adds the product to the available list, registers it with CaseEco
        /// and fires CashTemplates.Added. Any exception is logged at debug level and swallowed, so
        /// a failure leaves the list unchanged only if it occurs before the Add.
        /// </summary>
        private void AddProductExecuted()
        {
            try
            {
                var label = CorpProductCl.GetUniquelabel("Cash Formula", null);
                var struc = new CorpProductStruc { Label = label, Status = RecordStatus.Insert };
                // A property cannot be passed by ref, so the product list goes to
                // AddCashFormulaProduct through a local variable.
                var prodList = DalProdList;
                var newProd = (CorpProductCl)CorpProductClass.CorpProductClassInstance.AddCashFormulaProduct(CurrentCaseCl.Instance.CorpConventionId, struc, ref prodList);
                _availFormulasList.Add(newProd);
                CaseEco.Instance.UpdateCorpProduct(newProd.CorpProductId, (Product_TypesEnum)newProd.TypeOf, newProd.CorrectedLabel, ActionType.Add);
                EventMgr.Fire(EventList.CashTemplates.Added, this, new PhdEventArgs<string>("CashTemplates Added", newProd));
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "FiscalModelsClassViewModel.AddProductExecuted", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
        }

        private bool AddProductCanExecute()
        {
            return true;
        }

        public ICommand AddProductCommand
        {
            // Created on first access and then reused; the setter lets a view or test substitute
            // another command.
            get { return _addProductCommand ?? (_addProductCommand = new DelegateCommand(AddProductExecuted, AddProductCanExecute)); }
            set { _addProductCommand = value; }
        }

        public ICommand DeleteProductCommand
        {
            get { return _deleteProductCommand ?? (_deleteProductCommand = new DelegateCommand<CorpProductCl>(DeleteProductExecuted, DeleteProductCanExecute)); }
            set { _deleteProductCommand = value; }
        }

        /// <summary>
        /// Products with DoNotDelete &gt; 0 are ignored. Otherwise the product is marked for delete
        /// and removed from the visible list only when UpdateProduct reports success, so a failed
        /// save leaves it listed.
        /// </summary>
        private void DeleteProductExecuted(CorpProductCl pProd)
        {
            try
            {
                if (pProd.DoNotDelete > 0)
                    return;

                pProd.Dirty = RecordStatus.Delete;
                if (UpdateProduct(pProd))
                    _availFormulasList.Remove(pProd);
                RaisePropertyChanged("AvailableFormulasList");
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "FiscalModelsClassViewModel.DeleteProductExecuted", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
            
        }

        private bool DeleteProductCanExecute(CorpProductCl pProd)
        {
            // The in-use check searches the shared Instance tree, not ChildModels of this object.
            if (pProd.DoNotDelete > 0 || IsProductInUse(pProd, Instance.ChildModels))
                return false;// cant delete 'Reference' or 'Investment', but need to create as Corp Prods are undeletable
            return true;
        }

        /// <summary>
        /// Depth-first search returning true at the first model whose FormulaList references the
        /// product. An empty collection gives false, and the loop stops as soon as any subtree
        /// reports use.
        /// </summary>
        private bool IsProductInUse(CorpProductCl pProd, IEnumerable<FiscalModelsCl> childModels)
        {
            var result = false;
            foreach (var mdl in childModels)
            {
                if (mdl.FormulaList.Any(y => y.CorpProductId == pProd.CorpProductId))
                    return true;
                result = IsProductInUse(pProd, mdl.ChildModels);
                if (result)
                    break;
            }
            return result;
        }

        private SortableObservableCollection<CorpProductCl> _availFormulasList;
        public ListCollectionView AvailableFormulasList
        {
            get
            {
                // The product filter is attached lazily the first time the view is read and the
                // list exists, inside DeferRefresh so the view refreshes only once. When the list
                // is null an empty one is created, and the filter is attached on the next read.
                if (_availFormulasList != null && _availFormulasList.CollectionView.Filter == null)
                {
                    using (_availFormulasList.CollectionView.DeferRefresh())
                        _availFormulasList.CollectionView.Filter = AvailableProductFilter;
                }
                else if(_availFormulasList == null)
                {
                    _availFormulasList = new SortableObservableCollection<CorpProductCl>();
                }
                return _availFormulasList.CollectionView;
            }
            
        }

        public string ProductFilterString
        {
            get => _productFilterString;
            // The view refresh is skipped while the grid is adding or editing a row, because
            // ListCollectionView.Refresh throws InvalidOperationException during an open add or
            // edit transaction; the new filter then takes effect on the next refresh.
            set
            {
                if (_productFilterString == value)
                    return;
                _productFilterString = value;
                RaisePropertyChanged("ProductFilterString");
                if (AvailableFormulasList.IsAddingNew || AvailableFormulasList.IsEditingItem)
                    return;
                AvailableFormulasList.Refresh();
            }
        }

        private string _productFilterString;

        /// <summary>
        /// Case-insensitive substring match made by upper-casing both sides; an empty or null
        /// filter shows every product. For example "cash" matches "Cash Formula".
        /// </summary>
        private bool AvailableProductFilter(object item)
        {
            var p = (CorpProductCl)item;
            return string.IsNullOrEmpty(_productFilterString) || p.Label.ToUpper().Contains(_productFilterString.ToUpper());
        }

        private PropertyChangedEventHandler _handler;
        /// <summary>
        /// Rebuilds the available-formula list from the data layer. It keeps only Pseudo-type
        /// products with a nonzero id, skips duplicate ids, sorts by label and refreshes the view.
        /// The list instance is replaced first, so the filter is re-attached by the next
        /// AvailableFormulasList read.
        /// </summary>
        public void GetAvailableFormulas()
        {
            _availFormulasList = new SortableObservableCollection<CorpProductCl>();
            bool lockTaken = false;
            try
            {
                // Monitor.Enter with ref lockTaken makes the finally block release the lock only
                // if it was acquired, even if Enter itself throws.
                System.Threading.Monitor.Enter(CorpProductClass.CorpProductClassInstance, ref lockTaken);
                DalProdList = CorpProductClass.CorpProductClassInstance.GetCashFromulaProducts();
            }
            finally
            {
                if (lockTaken) System.Threading.Monitor.Exit(CorpProductClass.CorpProductClassInstance);
            }
            // Sorts the data-layer list ordinally; the order shown to the user comes from the
            // label sort applied after filtering.
            DalProdList.Sort((x, y) => string.CompareOrdinal(x.Label, y.Label));
            for(var i = 0; i < DalProdList.Count; i++)
            {
                var csp = DalProdList[i];
                // Id 0 is excluded and an id already present is skipped, so each product appears
                // once even if the data list repeats it.
                if (csp.CorpProductId != 0 && csp.TypeOf == Product_TypesEnum.Pseudo && 
                    !_availFormulasList.Any(x => x.CorpProductId == csp.CorpProductId))
                    _availFormulasList.Add((CorpProductCl)csp);
            }
            _availFormulasList.Sort(s => s.Label, ListSortDirection.Ascending);
            AvailableFormulasList.Refresh();
            RaisePropertyChanged("AvailableFormulasList");
        }
        #endregion

        #region View Parts

        public Visibility AddModelVisiblity
        {
            get
            {
                // IsElevatedUser is fixed at true, so visibility here depends only on OnlyApplied:
                // adding models is hidden in applied-only mode.
                if (!IsElevatedUser || OnlyApplied)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public bool CanAddModel => IsElevatedUser && !OnlyApplied;

        public bool CanAddForm => IsElevatedUser && !OnlyApplied;

        public bool IsElevatedUser => true;

        /// <summary>
        /// Reads the alternate qualifier list when one is set, but the setter always writes
        /// _workList, so assigning while an alternate list is active does not change what the
        /// getter returns.
        /// </summary>
        public SortableObservableCollection<FiscalModelsCl> ChildModels { get => _altChildModels ?? _workList; private set => _workList = value; }

        /// <summary>
        /// CollectionViewSource.GetDefaultView returns the same view object for the same
        /// collection, so filters attached to it persist across reads until the underlying
        /// collection changes.
        /// </summary>
        public ListCollectionView ChildModelsView => (ListCollectionView)(_altChildModels != null ? CollectionViewSource.GetDefaultView(_altChildModels) : CollectionViewSource.GetDefaultView(ChildModels));

        public IEnumerable<ModelCashFormulaCl> FormulaList { get; private set; }

        public ICollectionView FormulaListView => CollectionViewSource.GetDefaultView(FormulaList);

        /// <summary>
        /// Tab index to panel mapping: 0 cash formulas, 1 or 4 static variables, 2 tranches, 3
        /// balance pools.
        /// </summary>
        public Visibility CashFormulasVisibility
        {
            get
            {
                if (!IsElevatedUser || _selectedTab != 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility StaticVariablesVisibility
        {
            get
            {
                // && binds tighter than ||, so this reads !IsElevatedUser || (tab is neither 1 nor
                // 4), and the panel shows on tab 1 or tab 4.
                if (!IsElevatedUser || _selectedTab != 1 && _selectedTab != 4)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility TrancheVisibility
        {
            get
            {
                if (!IsElevatedUser || _selectedTab != 2)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility BalancePoolVisibility
        {
            get
            {
                if (!IsElevatedUser || _selectedTab != 3)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }


        public int SelectedTab
        {
            get
            {
                return _selectedTab;
            }
            set
            {
                // After announcing the new panel visibilities, the top view is refreshed, because
                // ModelFilter re-refreshes every model's formula and static-variable views and
                // those filters read SelectedTab. The refresh is skipped while this view model's
                // own Dirty status is Insert.
                _selectedTab = value;
                RaisePropertyChanged("SelectedTab");
                RaisePropertyChanged("CashFormulasVisibility");
                RaisePropertyChanged("StaticVariablesVisibility");
                RaisePropertyChanged("TrancheVisibility");
                RaisePropertyChanged("BalancePoolVisibility");
                if (Dirty == RecordStatus.Insert) return;
                SafeRefresh(ChildModelsView);
            }
        }

        /// <summary>
        /// Commits a pending grid edit before refreshing, since Refresh throws while a
        /// ListCollectionView is adding or editing, and swallows any remaining exception so a
        /// failed refresh never reaches the caller.
        /// </summary>
        public static void SafeRefresh(ICollectionView collection)
        {
            if (collection is ListCollectionView view)
            {
                if (view.IsAddingNew || view.IsEditingItem)
                {
                    view.CommitEdit();
                }
            }
            try
            {
                collection.Refresh();
            }
            catch { }
        }

        public ObservableCollection<MenuItemViewModel> AddMenuItemsForRootModel { get; set; }


        public ObservableCollection<object> SelectedModels
        {
            // Created lazily. SelectedItemsCollectionChanged is attached only to the collection
            // present when InitializeDataForModelHierarchy runs, so a collection assigned later
            // through this setter receives no handler.
            get => _selectedModels ?? (_selectedModels = new ObservableCollection<object>());
            set
            {
                _selectedModels = value;
                RaisePropertyChanged("SelectedModels");
            }
        }

        public ObservableCollection<object> SelectedModelsForForms
        {
            get => _selecteModelsForForms ?? (_selecteModelsForForms = new ObservableCollection<object>());
            set
            {
                _selecteModelsForForms = value;
                RaisePropertyChanged("SelectedModelsForForms");
            }
        }

        /// <summary>
        /// Marks the model selected, points the notes selection at it (the notes setter ignores
        /// null), rebuilds both ancestor chains, and adds it to SelectedModels if absent. That add
        /// raises SelectedItemsCollectionChanged, which sees SelectedFiscalModel already equal to
        /// the item and does not assign it again.
        /// </summary>
        public FiscalModelsCl SelectedFiscalModel
        {
            get { return _selectedFiscalModel; }
            set
            {
                _selectedFiscalModel = value;
                if (_selectedFiscalModel != null)
                    _selectedFiscalModel.IsSelected = true;
                SelectedModelForNotes = value;
                SetModelsListForNotes();
                BuildSelectedModelTree();

                // Uses Instance rather than this; during construction _csVm is assigned before
                // InitializeFiscalModels runs, so Instance returns this same object instead of
                // building another.
                if (_selectedFiscalModel != null && !Instance.SelectedModels.Contains(_selectedFiscalModel))
                    Instance.SelectedModels.Add(_selectedFiscalModel);
                RaisePropertyChanged("SelectedFiscalModel");
            }
        }

        public bool OnlyApplied
        {
            get => _onlyApplied;
            // ModelFilter reads OnlyApplied, so the whole tree is refreshed. Turning the mode on
            // selects the first in-use model that FindApplied finds, which may be null.
            set
            {
                _onlyApplied = value;
                RefreshFiscalModelAndAllChildModels(ChildModelsView);
                RaisePropertyChanged("OnlyApplied");
                RaisePropertyChanged("AddModelVisiblity");
                RaisePropertyChanged("CanAddModel");
                RaisePropertyChanged("WorkList");
                RaisePropertyChanged("TemplatesView");
                RaisePropertyChanged("TemplatesVisibility");

                if (value)
                    SelectedFiscalModel = this.FindApplied();
            }
        }

        public string FilterText
        {
            get => _filterText;
            // Equal values are ignored. After the recursive refresh, an empty filter collapses the
            // tree. A non-empty filter sets ExpansionState to false and then true, so two change
            // notifications are raised and the tree re-expands to show matches even if it was
            // already expanded.
            set
            {
                if (_filterText == value)
                    return;
                _filterText = value;
                RaisePropertyChanged("FilterText");
                RefreshFiscalModelAndAllChildModels(ChildModelsView);
                if (string.IsNullOrEmpty(_filterText))
                    ExpansionState = false;
                else
                {
                    ExpansionState = false;
                    ExpansionState = true;
                }
            }
        }

        public ICommand AddFiscalFormCommand { get; private set; }
        public ICommand EditFiscalFormCommand { get; private set; }
        public ICommand DeleteFiscalFormCommand { get; private set; }

        public ICommand AddFiscalModelCommand { get; private set; }

        public ICommand AddNewBranchFiscalModelCommand { get; private set; }

        public ICommand CopyBranchFiscalModelCommand { get; private set; }

        public ICommand DeleteFiscalModelOrCashFormulaCommand { get; private set; }

        public ICommand DeleteStaticVariableCommand { get; private set; }

        public ICommand DeleteSelectedFiscalModelCommand { get; private set; }

        public ICommand DropItemsCommand { get; private set; }

        public ICommand ToggleAllExpandedCommand { get; private set; }

        public ICommand ExportCommand { get; private set; }
        public ICommand ImportCommand { get; private set; }
        public ICommand SaveModelsCommand { get; private set; }
        public ICommand CancelModelsCommand { get; private set; }

        /// <summary>
        /// Creates the tree commands and then the root "add" menu, which must come after because
        /// its items hold references to the add and copy commands. The drop command is wired to
        /// DropStatVarExecute. Cancel reuses Save's can-execute, so both are enabled only while
        /// ModelsChanged is true.
        /// </summary>
        private void InitializeCommandsForModelHierarchy()
        {
            AddFiscalModelCommand = new DelegateCommand<FiscalModelsCl>(AddFiscalModelExecute,
                                                                        AddFiscalModelCanExecute);
            AddFiscalFormCommand = new DelegateCommand<FiscalModelsCl>(AddFiscalFormExecute, AddFiscalFormCanExecute);
            EditFiscalFormCommand = new DelegateCommand<ViewFormsCl>(EditFiscalFormExecute, EditFiscalFormCanExecute);
            DeleteFiscalFormCommand = new DelegateCommand<ViewFormsCl>(DeleteFiscalFormExecute, DeleteFiscalFormCanExecute);
            AddNewBranchFiscalModelCommand = new DelegateCommand(AddNewBranchFiscalModelCommandExecute,
                                                                 AddNewBranchFiscalModelCommandCanExecute);
            CopyBranchFiscalModelCommand = new DelegateCommand(CopyBranchFiscalModelCommandExecute,
                                                               CopyBranchFiscalModelCommandCanExecute);
            DeleteFiscalModelOrCashFormulaCommand = new DelegateCommand<object>(DeleteFiscalModelOrCashFormula,
                                                                                DeleteFiscalModelOrCashFormulaCanExecute);
            DeleteStaticVariableCommand = new DelegateCommand<object>(DeleteStaticVariable, DeleteStaticVariableCanExecute);
            DropItemsCommand = new DelegateCommand<DropCommandParameterNew>(DropStatVarExecute, DropItemsCanExecute);
            ToggleAllExpandedCommand = new DelegateCommand<bool>(ToggleAllExpandedExecute);
            ExportCommand = new DelegateCommand<FiscalModelsCl>(ExportModelExecute);
            ImportCommand = new DelegateCommand(ImportModelExecute);
            SaveModelsCommand = new DelegateCommand(SaveModelsExecute, SaveModelsCanExecute);
            CancelModelsCommand = new DelegateCommand(CancelModelsExecute, SaveModelsCanExecute);
            RaisePropertyChanged("ToggleAllExpandedCommand");
            CreateAddMenuItemsForRootModel();
        }

        public bool ModelsChanged
        {
            get => _modelsChanged;
            // When set to true, a label sort of _workList is queued on the dispatcher, so it runs
            // after the current handler finishes rather than while the collection may still be
            // changing; PropertyChanged is raised only on this path.
            set
            {
                _modelsChanged = value;
                if (!value) return;

                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
                {
                    _workList.Sort(cmbox => cmbox.Label, ListSortDirection.Ascending);
                    return null;
                }), null);

                RaisePropertyChanged("ModelsChanged");
            }
        }

        private bool SaveModelsCanExecute()
        {
            return _modelsChanged;
        }

        /// <summary>
        /// Persists nothing itself, since each edit was already pushed through UpdateStruc/setById
        /// in the change handlers. It re-announces ChildModels, refreshes the view and clears the
        /// changed flag, which disables Save and Cancel.
        /// </summary>
        private void SaveModelsExecute()
        {
            RaisePropertyChanged("ChildModels");
            SafeRefresh(ChildModelsView);
            ModelsChanged = false;
        }

        /// <summary>
        /// Handlers are detached before reloading because InitializeFiscalModels attaches them
        /// again; skipping the detach would leave the old models still wired to this view model.
        /// </summary>
        private void CancelModelsExecute()
        {
            RemoveAllEventHandlersForModelHierarchy();
            InitializeFiscalModels();
            ModelsChanged = false;
        }

        #region Export Case Data
        /// <summary>
        /// Export and import only raise events on the current case's event manager; a null model is
        /// ignored, and import sends no data.
        /// </summary>
        private void ExportModelExecute(FiscalModelsCl fmodel)
        {
            if (fmodel != null)
                CurrentCaseCl.Instance.EventMgr.Fire(EventList.CashModel.Export, this, new PhdEventArgs<string>("ExportModelRequested", fmodel));
        }

        private void ImportModelExecute()
        {
            CurrentCaseCl.Instance.EventMgr.Fire(EventList.CashModel.Import, this, new PhdEventArgs<string>("ImportModelRequested", null));
        }

        #endregion
        /// <summary>
        /// Resets the selection collections and attaches ModelFilter to the top view, then
        /// ApplyFilter attaches filters to every nested view. _handler must be assigned before
        /// AddPropertyChangeHandlerForAllModels, because that method subscribes the value _handler
        /// holds at call time.
        /// </summary>
        private void InitializeDataForModelHierarchy()
        {
            ExpandedModels = new ObservableCollection<object>();
            SelectedModels = new ObservableCollection<object>();
            SelectedModelsForForms = new ObservableCollection<object>();
            ChildModelsView.Filter = ModelFilter;
            ApplyFilter(ChildModelsView);
            ChildModelsView.MoveCurrentToFirst();
            _handler = OnModelPropertyChanged;
            SelectedModels.CollectionChanged += SelectedItemsCollectionChanged;
            SelectedModelsForForms.CollectionChanged += SelectedItemsForFormsCollectionChanged;
            AddPropertyChangeHandlerForAllModels(ChildModels);
            ExpansionState = false;
        }

        private void BeforeChildModelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        private bool processingCollectionChanged = false;

        /// <summary>
        /// Keeps the data-layer structures in step with adds and removes in any watched model
        /// collection. Everything is ignored while the loading counter is above zero, so bulk loads
        /// and branch copies that raise it are not persisted twice. Items that are not
        /// FiscalModelsCl, such as formulas, pools and tranches from the other watched lists, are
        /// skipped by the type test.
        /// </summary>
        private void OnChildModelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Loading > 0) return;
            processingCollectionChanged = true;
            try
            {
                #region PopulateTreeGrid
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (var item in e.NewItems)
                    {
                        if (item is FiscalModelsCl fmc)
                        {
                            // Clean items are already persisted. Non-insert items, such as models
                            // moved by drag-drop, are linked into their parent's structure
                            // children, looking the parent up again by label when needed, and then
                            // saved without the new-model steps below.
                            if (fmc.Dirty == RecordStatus.Clean)
                                continue;
                            if (fmc.Dirty != RecordStatus.Insert)
                            {
                                if (fmc.Parent != null)
                                {
                                    if (!(fmc.Parent is FiscalModelsCl parentFmc))
                                        continue;
                                    var parent = (FiscalModelsStruc)parentFmc;
                                    if (parent.childModels != null)
                                    {
                                        var child = (FiscalModelsStruc)fmc;
                                        if (!parent.childModels.Contains(child))
                                        {
                                            parent = FiscalModelsClass.FiscalModelsClassInstance.getByLabel(parent); 
                                            if (!parent.childModels.Contains(child))
                                                parent.childModels.Add(child);
                                        }
                                    }
                                }
                                fmc.UpdateStruc(FiscalModelsClass.FiscalModelsClassInstance.setById(fmc), true);
                                continue;
                            }

                            // Unsubscribe-then-subscribe leaves exactly one subscription on the
                            // new model's children, even if the handler was already attached.
                            fmc.ChildModels.CollectionChanged -= OnChildModelsCollectionChanged;
                            fmc.ChildModels.CollectionChanged += OnChildModelsCollectionChanged;
                            if (fmc.Parent != null)
                            {
                                if (!(fmc.Parent is FiscalModelsCl parentFmc))
                                    continue;
                                var parent = (FiscalModelsStruc)parentFmc;
                                if (parent.childModels != null)
                                {
                                    var child = (FiscalModelsStruc)fmc;
                                    if (!parent.childModels.Contains(child))
                                    {
                                        parent.childModels.Add(child);
                                    }
                                }
                            }
                            else
                            {
                                // A model without a parent is top-level, so its structure goes
                                // into the data layer's root list instead of a parent's
                                // childModels.
                                FiscalModelsClass.FiscalModelsClassInstance.returnList.Add(fmc);
                            }
                            fmc.UpdateStruc(FiscalModelsClass.FiscalModelsClassInstance.setById(fmc), true);
                            fmc.RefreshIsLeafModel();
                        }
                    }
                    return;
                }
                #endregion
                #region StopPopulatingTreeGrid
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    foreach (var item in e.OldItems)
                    {
                        if (item is FiscalModelsCl fmc)
                        {
                            // Only removals marked for delete touch the data layer; a model
                            // detached for a move keeps its status, and its removal is ignored
                            // here.
                            if (fmc.Dirty != RecordStatus.Delete) continue;
                            var par = fmc.Parent as FiscalModelsCl;
                            // The former parent may now have no children, so its leaf flag is
                            // recomputed before the delete is saved.
                            par?.RefreshIsLeafModel();

                            fmc.ChildModels.CollectionChanged -= OnChildModelsCollectionChanged;
                            try
                            {
                                // Saves the delete; if it throws, the catch below restores the
                                // model. When the deleted model was selected, selection moves to
                                // the first top-level model, if there is one.
                                FiscalModelsClass.FiscalModelsClassInstance.setById(fmc);
                                if (SelectedFiscalModel != fmc)
                                    continue;
                                var model = ChildModels.FirstOrDefault();
                                if (model == null)
                                    continue;

                                model.IsSelected = true;
                                model.IsSelection = true;
                                SelectedFiscalModel = ChildModels.FirstOrDefault();
                            }
                            catch (Exception ex)
                            {
                                // On a failed delete the model is marked Clean and its
                                // re-insertion is queued on the dispatcher, so the parent
                                // collection is changed again only after this handler has
                                // returned. Top-level models, which have no parent, are not
                                // re-added.
                                fmc.Dirty = RecordStatus.Clean;
                                var list = par != null ? par.ChildModels : ChildModels;
                                if (list == null)
                                    continue;

                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
                                {
                                    //wait until processing of collection changed is complete
                                    do
                                    { }
                                    while (processingCollectionChanged);

                                    try
                                    {
                                        if (par == null) return null;
                                        fmc.ChildModels.CollectionChanged += OnChildModelsCollectionChanged;
                                        par.ChildModels.Add(fmc);
                                        fmc.BaseChanged();
                                        par.RefreshIsLeafModel();
                                        par.ChildModels.Sort(x => x.Label, ListSortDirection.Ascending);

                                        RaisePropertyChanged("ChildModels");
                                    }
                                    catch (Exception ec)
                                    {
                                        LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0,
                                                        "FiscalModelsClassViewModel.OnChildModelsCollectionChanged",
                                                        new StackFrame(0, true).GetFileLineNumber(), ec.Message);
                                    }
                                    finally
                                    {
                                        // An exception naming the
                                        // FK_ModelCashTemp_ModelCashTemplate constraint is shown
                                        // to the user as an in-use message; any other failure is
                                        // only logged.
                                        if (ex.Message.Contains("FK_ModelCashTemp_ModelCashTemplate"))
                                            LogCl.Instance.Show(fmc.Label + " is in use and cannot be deleted.");
                                        else
                                            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0,
                                                "FiscalModelsClassViewModel.OnChildModelsCollectionChanged",
                                                new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
                                    }
                                    return null;
                                }), null);
                            }
                        }
                    }
                    return;
                }
                #endregion
            }
            finally
            {
                processingCollectionChanged = false;
            }
        }

        /// <summary>
        /// Recursively subscribes _handler to item property changes and
        /// OnChildModelsCollectionChanged to collection changes. This covers the given collection
        /// and, for every model in it, its child, formula, pool and tranche lists, so edits
        /// anywhere in the tree reach the persistence handlers.
        /// </summary>
        private void AddPropertyChangeHandlerForAllModels(SortableObservableCollection<FiscalModelsCl> childModels)
        {
            childModels.AddPropertyHandler(_handler);
            childModels.CollectionChanged += OnChildModelsCollectionChanged;
            foreach (var cm in childModels)
            {
                cm.ChildModels.AddPropertyHandler(_handler);
                cm.ChildModels.CollectionChanged += OnChildModelsCollectionChanged;

                cm.FormulaList.AddPropertyHandler(_handler);
                cm.FormulaList.CollectionChanged += OnChildModelsCollectionChanged;

                cm.PoolList.AddPropertyHandler(_handler);
                cm.PoolList.CollectionChanged += OnChildModelsCollectionChanged;

                cm.TrancheList.AddPropertyHandler(_handler);
                cm.TrancheList.CollectionChanged += OnChildModelsCollectionChanged;
                AddPropertyChangeHandlerForAllModels(cm.ChildModels);
            }
        }

        /// <summary>
        /// Mirror of AddPropertyChangeHandlerForAllModels: removes the same subscriptions from the
        /// same collections, recursively.
        /// </summary>
        private void RemovePropertyChangeHandlerForAllModels(SortableObservableCollection<FiscalModelsCl> childModels)
        {
            childModels.RemoveHandler(_handler);
            childModels.CollectionChanged -= OnChildModelsCollectionChanged;
            foreach (var cm in childModels)
            {
                cm.ChildModels.RemoveHandler(_handler);
                cm.ChildModels.CollectionChanged -= OnChildModelsCollectionChanged;

                cm.FormulaList.RemoveHandler(_handler);
                cm.FormulaList.CollectionChanged -= OnChildModelsCollectionChanged;

                cm.PoolList.RemoveHandler(_handler);
                cm.PoolList.CollectionChanged -= OnChildModelsCollectionChanged;

                cm.TrancheList.RemoveHandler(_handler);
                cm.TrancheList.CollectionChanged -= OnChildModelsCollectionChanged;

                RemovePropertyChangeHandlerForAllModels(cm.ChildModels);
            }
        }

        /// <summary>
        /// Detaches tree handlers before clearing and disposing the work list, so clearing does not
        /// run the collection handler against wired models. It then disposes the form and note
        /// chains, removes the case-change and import handlers, disposes the local event object,
        /// and calls the base.
        /// </summary>
        protected override void Dispose(bool native)
        {
            if (_workList != null)
            {
                RemovePropertyChangeHandlerForAllModels(_workList);
                _workList.Clear();
                _workList.Dispose();
            }

            _modelsListForForms?.ForEach(m => m.Dispose());
            _modelsListForNotes?.ForEach(m => m.Dispose());
            RemoveAllEventHandlersForModelHierarchy();

            LclEvent?.removeEventHandler(_onCaseChanging);
            LclEvent?.removeEventHandler(_onImportCompleted);
            LclEvent?.Dispose();

            base.Dispose(native);
        }

        /// <summary>
        /// Works on ChildModels, so it detaches from the alternate qualifier list instead of
        /// _workList while one is active.
        /// </summary>
        private void RemoveAllEventHandlersForModelHierarchy()
        {
            ChildModels.RemoveHandler(_handler);
            ChildModels.CollectionChanged -= OnChildModelsCollectionChanged;
            RemovePropertyChangeHandlerForAllModels(ChildModels);
        }

        /// <summary>
        /// Persists edits raised by any model or formula in the tree. Selection, error-display and
        /// antecedent-visibility changes are ignored, as is an empty property name, which WPF uses
        /// to mean that all properties changed.
        /// </summary>
        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected" ||
                e.PropertyName == "ErrorVisible" ||
                e.PropertyName == "AntecedentsVisibility" ||
                e.PropertyName == string.Empty) return;
            var formChanged = sender as ModelCashFormulaCl;
            if (formChanged != null)
            {
                // For formulas, UI-state and editor-only properties are ignored. A change of Dirty
                // to Delete is saved immediately. Every other property is saved and pushed to
                // CaseEco, with failures logged.
                switch (e.PropertyName)
                {
                    case "ControlState":
                    case "ErrorVisible":
                    case "HasDataError":
                    case "LastError":
                    case "BaseClass":
                    case "DividerVisibility":
                    case "EnableDisplayUnit":
                    case "IsSelected":
                    case "Formula":
                    case "ErrorPosition":
                    case "AntecedentsVisibility":
                    case "DependentsVisibility":
                    case "ValidString":
                        break;
                    case "Dirty":
                        if (formChanged.Dirty == RecordStatus.Delete)
                        {
                            formChanged.UpdateStruc(ModelCashFormulaClass.ModelCashFormulaClassInstance.setById(formChanged));
                            ModelsChanged = true;
                        }
                        break;
                    default:
                        // Validated is saved only when the formula is not Clean and is now valid.
                        // For example, Validated raised on a Clean formula is skipped, while
                        // Validated true on a Changed one is saved.
                        if (e.PropertyName == "Validated" && (formChanged.Dirty == RecordStatus.Clean || !formChanged.Validated))
                            break;
                        formChanged.UpdateStruc(ModelCashFormulaClass.ModelCashFormulaClassInstance.setById(formChanged));
                        if (!CaseEco.Instance.UpdateCashFormula((ModelCashFormulaStruc)formChanged, ActionType.Update))
                            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "FiscalModelsClassViewModel.OnModelPropertyChanged", new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
                        // Switching SumAcrossCases on also switches it on for every formula in the
                        // same parent model whose label is among this formula's antecedents,
                        // saving each one; switching it off leaves the antecedents alone.
                        if (e.PropertyName == "SumAcrossCases" && formChanged.SumAcrossCases && formChanged.Antecedents.Any())
                        {
                            var toList = formChanged.Parent.FormulaList.Where(f => formChanged.Antecedents.Contains(f.Label)).ToList();
                            foreach (var f in toList)
                            {
                                f.SumAcrossCases = formChanged.SumAcrossCases;
                                f.UpdateStruc(ModelCashFormulaClass.ModelCashFormulaClassInstance.setById(f));
                                if (!CaseEco.Instance.UpdateCashFormula((ModelCashFormulaStruc)f, ActionType.Update))
                                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "FiscalModelsClassViewModel.OnModelPropertyChanged", new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
                            }
                        }
                        ModelsChanged = true;
                        break;
                }
            }

            // Formulas are not FiscalModelsCl, so after the formula switch the method returns
            // here; from this point only model changes are handled.
            var modelChanged = sender as FiscalModelsCl;
            if (modelChanged == null) return;
            switch (e.PropertyName)
            {
                case "IsApplied":
                    // The case–template link in CaseEco is updated only for templates with a
                    // positive id; unsaved models carry the negative ids from _nextId and are
                    // skipped.
                    if(modelChanged.ModelCashTemplateId > 0)
                        if (!CaseEco.Instance.UpdateCaseCashTemplateLink(modelChanged.ModelCashTemplateId, modelChanged.IsApplied ? ActionType.Add : ActionType.Delete))
                            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "FiscalModelsClassViewModel.OnChildModelsColelctionChanged", new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
                    if (modelChanged.IsApplied)
                        CurrentCaseCl.Instance.ListChanged(null, null); //needed to initial refresh ecl on model applied
                    // The checked/unchecked event is fired through the dispatcher so listeners run
                    // after the current property-change chain has finished.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
                    {
                        if (!modelChanged.IsApplied)
                        {
                            PhdEventArgs<string> ea = new PhdEventArgs<string>("Model Unchecked", modelChanged.Id);
                            EventMgr.Fire("FiscalModelUnchecked", this, ea);
                        }
                        else
                        {
                            PhdEventArgs<string> ea = new PhdEventArgs<string>("Model Checked", modelChanged.Id);
                            EventMgr.Fire("FiscalModelChecked", this, ea);
                        }
                        return null;
                    }), null);
                    break;
                case "Label":
                    // A renamed model is made unique among its siblings before being saved, and
                    // the static-variable view model is told so its copy of the label follows.
                    modelChanged.SetUniqueLabel(GetUniqueLabel(modelChanged));
                    modelChanged.UpdateStruc(FiscalModelsClass.FiscalModelsClassInstance.setById(modelChanged), true);
                    MctStaticVariablesViewModel.Instance.UpdateModel(modelChanged);
                    ModelsChanged = true;
                    break;
                case "DeleteToolTip":
                case "VariablesList":
                case "MctStaticVariableList":
                case "ParentId":
                case "TreePath":
                case "IsSelected":
                case "IsExpanded":
                case "IsSelection":
                case "IsLeafModel":
                case "StaticVariableList":
                case "FiscalFormsList":
                    break;
                default:
                    // Any other model property is saved to the data layer as it changes.
                    modelChanged.UpdateStruc(FiscalModelsClass.FiscalModelsClassInstance.setById(modelChanged), true);
                    break;
            }
        }

        /// <summary>
        /// Keeps at most one applied model in a branch besides the changed one. It collects the
        /// applied models under the top-level ancestor, without descending below an applied model,
        /// removes the changed model, and un-applies the first of the rest. FromRemoval is raised
        /// around that change so handlers can tell it apart from a user action; the top-level model
        /// itself is not part of the search.
        /// </summary>
        public void EnsureSingleModelInBranchIsApplied(FiscalModelsCl modelChanged)
        {
            var appliedModelsInBranch = new List<FiscalModelsCl>();
            GetAllAppliedModelsInBranchOfModel(GetBranchModel(modelChanged), appliedModelsInBranch);
            appliedModelsInBranch.Remove(modelChanged);
            if (appliedModelsInBranch.Count > 0)
            {
                appliedModelsInBranch[0].FromRemoval = true;
                appliedModelsInBranch[0].IsApplied = false;
                appliedModelsInBranch[0].FromRemoval = false;
            }
        }

        /// <summary>
        /// Returns the model found by template id, its ancestors inserted before it so the list
        /// reads root-first, then its descendants. The id must exist in the tree, because the
        /// lookup result is dereferenced without a null check.
        /// </summary>
        public List<FiscalModelsCl> GetAllApplicableToModel(int pModelId)
        {
            var listOfModelsInBranch = new List<FiscalModelsCl>();
            var modelInBranch = GetModelById(pModelId);
            FiscalModelsCl temp;
            if (listOfModelsInBranch.All(x => x.ModelCashTemplateId != modelInBranch.ModelCashTemplateId))
                listOfModelsInBranch.Add(modelInBranch);
            if (modelInBranch.Parent != null)
            {
                var index = listOfModelsInBranch.IndexOf(modelInBranch);
                temp = (FiscalModelsCl)modelInBranch.Parent;
                while (temp != null)
                {
                    listOfModelsInBranch.Insert(index, temp);
                    temp = (FiscalModelsCl)temp.Parent;
                }
            }

            if (modelInBranch.ChildModels.Count > 0)
                GetAllModelsInBranchOfModel(modelInBranch, listOfModelsInBranch);

            return listOfModelsInBranch;
        }

        /// <summary>
        /// Adds each descendant, depth-first, whose ModelCashTemplateId is not already in the list.
        /// </summary>
        private void GetAllModelsInBranchOfModel(FiscalModelsCl model, List<FiscalModelsCl> listOfModelsInBranch)
        {
            FiscalModelsCl temp;
            foreach (var modelInBranch in model.ChildModels)
            {
                if (listOfModelsInBranch.All(x => x.ModelCashTemplateId != modelInBranch.ModelCashTemplateId))
                    listOfModelsInBranch.Add(modelInBranch);

                if (modelInBranch.Parent != null)
                {
                    var index = listOfModelsInBranch.IndexOf(modelInBranch);
                    temp = (FiscalModelsCl)modelInBranch.Parent;

                    while (temp != null)
                    {
                        if (listOfModelsInBranch.All(x => x.ModelCashTemplateId != modelInBranch.ModelCashTemplateId))
                            listOfModelsInBranch.Insert(index, temp);
                        temp = (FiscalModelsCl)temp.Parent;
                    }
                }

                if (modelInBranch.ChildModels.Count > 0)
                    GetAllModelsInBranchOfModel(modelInBranch, listOfModelsInBranch);
            }
        }

        /// <summary>
        /// An empty list when nothing is selected; otherwise the selected model with its ancestors
        /// inserted before it, root-first, followed by the applied models found below it.
        /// </summary>
        public List<FiscalModelsCl> GetAllApplicableToSelectedModel()
        {
            var listOfModelsInBranch = new List<FiscalModelsCl>();
            if (SelectedFiscalModel == null) return listOfModelsInBranch;
            var model = SelectedFiscalModel;

            listOfModelsInBranch.Add(model);
            if (model.Parent != null)
            {
                var index = listOfModelsInBranch.IndexOf(model);
                FiscalModelsCl temp = (FiscalModelsCl)model.Parent;

                while (temp != null)
                {
                    listOfModelsInBranch.Insert(index, temp);
                    temp = (FiscalModelsCl)temp.Parent;
                }
            }

            if (model.ChildModels.Count > 0)
                GetAllApplicableModelsInBranchOfModel(model, listOfModelsInBranch);

            return listOfModelsInBranch;
        }

        private void GetAllApplicableToSelectedModel(FiscalModelsCl model, List<FiscalModelsCl> listOfModelsInBranch)
        {
            foreach (var modelInBranch in model.ChildModels)
            {
                listOfModelsInBranch.Add(modelInBranch);
                if (modelInBranch.ChildModels.Count > 0)
                    GetAllApplicableToSelectedModel(modelInBranch, listOfModelsInBranch);
            }
        }

        /// <summary>
        /// Walks the top-level models: applied ones are added, and every top-level model without a
        /// parent has its subtree searched for applied descendants.
        /// </summary>
        public List<FiscalModelsCl> GetAllAppliedModels()
        {
            var listOfModelsInBranch = new List<FiscalModelsCl>();
            foreach (var modelInBranch in WorkList)
            {
                if (modelInBranch.IsApplied)
                    listOfModelsInBranch.Add(modelInBranch);
                if (modelInBranch.Parent != null)
                {
                    var index = listOfModelsInBranch.IndexOf(modelInBranch);
                    var temp = (FiscalModelsCl)modelInBranch.Parent;
                    while (temp != null)
                    {
                        listOfModelsInBranch.Insert(index, temp);
                        temp = (FiscalModelsCl)temp.Parent;
                    }
                }
                else if (modelInBranch.ChildModels.Count > 0)
                    GetAllApplicableModelsInBranchOfModel(modelInBranch, listOfModelsInBranch);
            }

            return listOfModelsInBranch;
        }

        /// <summary>
        /// An applied descendant is added and its whole ancestor chain is inserted in front of it,
        /// without checking what the list already holds; descent stops at an applied model, and
        /// only unapplied models are searched further.
        /// </summary>
        private void GetAllApplicableModelsInBranchOfModel(FiscalModelsCl model, List<FiscalModelsCl> listOfModelsInBranch)
        {
            foreach (var modelInBranch in model.ChildModels)
            {
                if (modelInBranch.IsApplied)
                {
                    listOfModelsInBranch.Add(modelInBranch);
                    if (modelInBranch.Parent != null)
                    {
                        var index = listOfModelsInBranch.IndexOf(modelInBranch);
                        var temp = (FiscalModelsCl)modelInBranch.Parent;
                        while (temp != null)
                        {
                            listOfModelsInBranch.Insert(index, temp);
                            temp = (FiscalModelsCl)temp.Parent;
                        }
                    }
                }
                else
                {
                    if (modelInBranch.ChildModels.Count > 0)
                        GetAllApplicableModelsInBranchOfModel(modelInBranch, listOfModelsInBranch);
                }
            }
        }

        /// <summary>
        /// Collects applied descendants and stops descending at each applied model, so an applied
        /// model hides any applied models beneath it.
        /// </summary>
        private void GetAllAppliedModelsInBranchOfModel(FiscalModelsCl model, List<FiscalModelsCl> listOfModelsInBranch)
        {
            foreach (var modelInBranch in model.ChildModels)
            {
                if (modelInBranch.IsApplied)
                    listOfModelsInBranch.Add(modelInBranch);
                else
                {
                    if (modelInBranch.ChildModels.Count > 0)
                        GetAllAppliedModelsInBranchOfModel(modelInBranch, listOfModelsInBranch);
                }
            }
        }

        /// <summary>
        /// Reacts only to the first added item. A formula selects itself and sets the backing field
        /// of the owning model directly, which skips the model setter's chain rebuilding. A model
        /// clears the formula selection and, if it differs from the current model, becomes the new
        /// selection while the static-variable panel's expansion is carried over.
        /// </summary>
        private void SelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null || e.NewItems.Count == 0)
                return;
            var selMod = e.NewItems[0] as ModelCashFormulaCl;
            if (selMod != null)
            {
                SelectedModelCashFormula = selMod;
                _selectedFiscalModel = _selectedModelCashFormula.Parent as FiscalModelsCl;
            }
            else
            {
                SelectedModelCashFormula = null;
                var selFm = e.NewItems[0] as FiscalModelsCl;
                if (SelectedFiscalModel != selFm)
                {
                    List<int> parentIds = null;
                    // Captures the ParentIds of the expanded static-variable rows, or the
                    // expand-all state, before the selection change rebuilds that panel.
                    var isAll = MctStaticVariablesViewModel.Instance.AllExpanded;
                    if (!isAll && MctStaticVariablesViewModel.Instance.ExpandedItems.Any())
                    {
                        foreach (var exMod in MctStaticVariablesViewModel.Instance.ExpandedItems)
                        {
                            if (exMod is MctStaticVariablesCl svCl && svCl.ParentId > 0)
                            {
                                if (parentIds == null)
                                    parentIds = new List<int> { svCl.ParentId };
                                else
                                    parentIds.Add(svCl.ParentId);
                            }
                        }
                    }
                    SelectedFiscalModel = selFm;
                    if (isAll || parentIds != null)
                    {
                        // Expansion updates are suspended while the expanded list is cleared, so
                        // the other view model does not react to each removal. The state is then
                        // restored either by firing ExpandAll or by re-expanding the variables
                        // whose ParentId was captured.
                        MctStaticVariablesViewModel.Instance.SuspendExpansionUpdates = true;
                        MctStaticVariablesViewModel.Instance.ExpandedItems.Clear();
                        MctStaticVariablesViewModel.Instance.SuspendExpansionUpdates = false;

                        if (isAll)
                        {
                            CurrentCaseCl.Instance.EventMgr.Fire(EventList.StaticVariables.ExpandAll, this, new PhdEventArgs<string>(EventList.StaticVariables.ExpandAll, null));
                        }
                        else if (MctStaticVariablesViewModel.Instance.WorkList != null)
                        {
                            foreach (var mvar in MctStaticVariablesViewModel.Instance.WorkList)
                            {
                                if (parentIds.Contains(mvar.ParentId))
                                    MctStaticVariablesViewModel.Instance.ExpandedItems.Add(mvar);
                            }
                        }
                    }
                }
            }
            RaisePropertyChanged("NotesVisibility");
            RaisePropertyChanged("EditorVisibility");
        }

        /// <summary>
        /// Looks the model up by ModelCashTemplateId across the whole tree; when none matches, the
        /// forms chain is emptied instead of keeping a stale path.
        /// </summary>
        public void SelectModelForForms(int modelId)
        {
            var mod = GetModelById(WorkList, modelId);
            if (mod != null)
            {
                SelectedModelForForms = mod;
                SetModelsListForForms();
            }
            else
                ModelsListForForms?.Clear();
        }

        private void SelectedItemsForFormsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null || e.NewItems.Count == 0)
                return;
            var selMod = e.NewItems[0] as FiscalModelsCl;
            var fm = SelectedModelForForms;
        }
         #endregion 
        #region property changed
        /// <summary>
        /// Dispatches on the parameter type: a formula goes to DeleteModelCashFormula, a
        /// static-variable deck to DeleteStaticVariable, and a model to a confirmation dialog. Null
        /// and other types do nothing.
        /// </summary>
        private void DeleteFiscalModelOrCashFormula(object parameter)
        {
            if (parameter == null) return;
            try
            {
                var modelSelected = parameter as FiscalModelsCl;
                if (modelSelected == null)
                {
                    var templateSelected = parameter as ModelCashFormulaCl;
                    if (templateSelected != null)
                        DeleteModelCashFormula(templateSelected);
                    else
                    {
                        var statVar = parameter as StaticVariableDeckCl;
                        if (statVar != null)
                            DeleteStaticVariable(statVar);
                    }
                    return;
                }
                var dl = new ConfirmViewModel
                {
                    Message = $"Deleting {modelSelected.Label} is permanent and cannot be undone.\r\nAre you sure you want to proceed?",
                    AutomationId = "ConfirmDeleteDialog",
                    MessageBoxButtons = PrivaraMessageBoxButtons.YesNo,
                    Mode = PrivaraMessageBoxModes.Question,
                    OnDialogClosed = (result) =>
                    {
                        // Maps the dialog result to an action: Yes saves, No does nothing, and any
                        // other result leaves Cancel, which has no case below.
                        var action = SaveActions.Cancel;
                        switch (result)
                        {
                            case PrivaraDialogResults.Yes:
                                action = SaveActions.Save;
                                break;
                            case PrivaraDialogResults.No:
                                action = SaveActions.No;
                                break;
                        }
                        switch (action)
                        {
                            case SaveActions.Save:
                                #region delete model
                                try
                                {
                                    // Descendants are marked for delete first. The model is marked
                                    // Delete before it is detached, because the collection handler
                                    // persists a removal only when the removed item already
                                    // carries Delete status.
                                    DeleteFiscalModelAndAllChildModels(modelSelected);
                                    // A fresh template view model is loaded only to find the
                                    // template record with the same id, which is then removed from
                                    // CaseEco.
                                    var templateViewModel = new ModelCashTemplateViewModel();
                                    templateViewModel.Load(true);
                                    var modelCashTemplate = templateViewModel.WorkList.FirstOrDefault(y => y.ModelCashTemplateId == modelSelected.ModelCashTemplateId);
                                    if (modelCashTemplate != null)
                                        if (!CaseEco.Instance.UpdateCashTemplate(modelCashTemplate, ActionType.Delete))
                                            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "FiscalModelsClassViewModel.DeleteFiscalModelOrCashFormula", new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
                                    modelSelected.Dirty = RecordStatus.Delete;
                                    DetachSourceModelFromParent(modelSelected, modelSelected.Parent);
                                    if (modelSelected.Parent != null)
                                    {
                                        var mv = modelSelected.Parent as FiscalModelsCl;
                                        if (mv != null)
                                            SafeRefresh(mv.ChildModelsView);
                                    }
                                    else
                                    {
                                        SafeRefresh(ChildModelsView);
                                    }
                                }
                                catch (Exception e)
                                {
                                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "FiscalModelsClassViewModel.DeleteFiscalModelOrCashFormula", new StackFrame(0, true).GetFileLineNumber(), e.ExceptionInfo());
                                    // On failure the tree is reloaded from the data layer so the
                                    // view matches what was actually stored.
                                    Load();
                                    SafeRefresh(ChildModelsView);
                                }
                                break;
                                #endregion
                            case SaveActions.No:
                                return;
                        }
                    },
                    DialogTitle = UIResources.DialogConfirmationTitle
                };
                DialogService.Instance.Show(dl, null);
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "FiscalModelsClassViewModel.DeleteFiscalModelOrCashFormula", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
        }

        /// <summary>
        /// Marks every descendant for delete, recursing to the leaves inside DeferRefresh so the
        /// child view refreshes once. Models stay in their collections here, and each level is also
        /// removed from the static-variable view model. The model passed in is not marked; the
        /// caller does that.
        /// </summary>
        private void DeleteFiscalModelAndAllChildModels(FiscalModelsCl fModel)
        {
            using (fModel.ChildModelsView.DeferRefresh())
            {
                foreach (var model in fModel.ChildModels)
                {
                    model.Dirty = RecordStatus.Delete;
                    DeleteFiscalModelAndAllChildModels(model);
                }
            }
            MctStaticVariablesViewModel.Instance.RemoveModel(fModel);
        }

        private void DeleteModelCashFormula(ModelCashFormulaCl fModelCashFormula)
        {
            const string lb = "This Action will remove the '{0}' cash formula from this model, and delete the formula definition.\r\n {1}Do you want to apply your change?\r\n";
            // {1} becomes Environment.NewLine, so the message has a blank line before the
            // question.
            var label = string.Format(lb, fModelCashFormula.Label, Environment.NewLine);
            var action = SaveActions.Save;
            var result = DialogService.Instance.ShowConfirmationDialog(label, UIResources.DialogConfirmationTitle,
                                                                       PrivaraMessageBoxButtons.YesNo,
                                                                       PrivaraMessageBoxModes.Question);
            switch (result)
            {
                case PrivaraDialogResults.Yes:
                    action = SaveActions.Save;
                    break;
                case PrivaraDialogResults.No:
                    action = SaveActions.No;
                    break;
                case PrivaraDialogResults.Cancel:
                    action = SaveActions.Cancel;
                    break;
            }
            switch (action)
            {
                case SaveActions.Save:
                    // The formula and its matching structure entry are marked for delete and the
                    // parent structure is saved. Then the template is removed from CaseEco, and
                    // the formula is removed from both the structure list and the UI list.
                    // Selection moves to the first remaining formula, or to null when none remain.
                    fModelCashFormula.Dirty = RecordStatus.Delete;
                    var par = fModelCashFormula.Parent as FiscalModelsCl;
                    if (par == null) return;
                    var mp = (FiscalModelsStruc)par;
                    var mcf = (ModelCashFormulaStruc)fModelCashFormula;
                    var fmodels = mp.FormulaList.Where(x => x.ModelCashFormulaId == fModelCashFormula.ModelCashFormulaId);
                    // Materializes the query once so Any and First do not each re-enumerate the
                    // formula list.
                    var modelCashFormulaStrucs = fmodels as ModelCashFormulaStruc[] ?? fmodels.ToArray();
                    if (modelCashFormulaStrucs.Any())
                        modelCashFormulaStrucs.First().Status = RecordStatus.Delete;
                    par.UpdateStruc(FiscalModelsClass.FiscalModelsClassInstance.setById(mp), true);
                    var templateViewModel = new ModelCashTemplateViewModel();
                    templateViewModel.Load(true);
                    var modelCashTemplate = templateViewModel.WorkList.FirstOrDefault(y => y.ModelCashTemplateId == mcf.ModelCashTemplateId);
                    if (modelCashTemplate != null)
                        if (!CaseEco.Instance.UpdateCashTemplate(modelCashTemplate, ActionType.Delete))
                            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "FiscalModelsClassViewModel.DeleteFiscalModelOrCashFormula", new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
                    mp.FormulaList.Remove((ModelCashFormulaStruc)fModelCashFormula);
                    par.FormulaList.Remove(fModelCashFormula);
                    SelectedModelCashFormula = par.FormulaList.Any() ? par.FormulaList.FirstOrDefault() : null;
                    SafeRefresh(par.FormulaListView);
                    break;
            }
        }

        /// <summary>
        /// Depth-first: each model's child view and formula view are refreshed before the view that
        /// contains the model, so filters are re-evaluated from the leaves upward. A pending grid
        /// edit is committed first, and any exception is logged instead of thrown.
        /// </summary>
        public void RefreshFiscalModelAndAllChildModels(ICollectionView childModelsView)
        {
            try
            {
                if (childModelsView is ListCollectionView view)
                {
                    if (view.IsAddingNew || view.IsEditingItem)
                    {
                        view.CommitEdit();
                    }
                }
                foreach (FiscalModelsCl fmodel in childModelsView.SourceCollection)
                {
                    RefreshFiscalModelAndAllChildModels(fmodel.ChildModelsView);
                    SafeRefresh(fmodel.FormulaListView);
                }
                SafeRefresh(childModelsView);
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "FiscalModelsClassViewModel.RefreshFiscalModelAndAllChildModels", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
        }

        /// <summary>
        /// Formula rows show only on tab 0 and never once marked for delete.
        /// </summary>
        private bool FormulaFilter(object model)
        {
            var cashFormula = model as ModelCashFormulaCl;
            return IsElevatedUser && SelectedTab == 0 && cashFormula != null && cashFormula.Dirty != RecordStatus.Delete;
        }

        /// <summary>
        /// Static-variable rows show only on tab 1 and never once marked for delete.
        /// </summary>
        private bool StaticVariableFilter(object model)
        {
            var variable = model as IDirty;
            return IsElevatedUser && SelectedTab == 1 && variable != null && variable.Dirty != RecordStatus.Delete;
        }

        /// <summary>
        /// Assigns ModelFilter to every nested child view that does not already have it, since
        /// reassigning a view's Filter triggers a refresh. Formula and static-variable filters are
        /// assigned on every call.
        /// </summary>
        private void ApplyFilter(ICollectionView childModelsView)
        {
            foreach (FiscalModelsCl fmodel in childModelsView.SourceCollection)
            {
                if (fmodel.ChildModelsView.Filter != ModelFilter)
                    fmodel.ChildModelsView.Filter = ModelFilter;
                fmodel.FormulaListView.Filter = FormulaFilter;
                fmodel.StaticVariableListView.Filter = StaticVariableFilter;
                ApplyFilter(fmodel.ChildModelsView);
            }
        }

        /// <summary>
        /// Before deciding on a model, refreshes that model's nested views so their filters see the
        /// current tab and filter text. With no text and applied-only off, only deleted models are
        /// hidden. Otherwise a model shows when its label, any of its formula labels, or any
        /// descendant matches. An exception hides the row.
        /// </summary>
        private bool ModelFilter(object model)
        {
            try
            {
                var fmodel = model as FiscalModelsCl;
                if (fmodel != null)
                {
                    if (fmodel.ChildModels.Any())
                        SafeRefresh(fmodel.ChildModelsView);
                    if (fmodel.FormulaList.Any())
                        SafeRefresh(fmodel.FormulaListView);
                    if (fmodel._staticVariableList != null && fmodel._staticVariableList.Any())
                        SafeRefresh(fmodel.StaticVariableListView);
                    if (string.IsNullOrEmpty(FilterText) && !OnlyApplied)
                        return fmodel.Dirty != RecordStatus.Delete;
                    // For example, with filter "tax", a parent "Base" stays visible through its
                    // child "Tax Model", and the child shows by its own label.
                    return DoesModelContainFilterText(fmodel) ||
                           DoesModelFormulaContainFilterText(fmodel) ||
                           AnyChildContainsFilterText(fmodel);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so an empty filter passes regardless of delete status,
        /// and otherwise a non-deleted model must contain the text, compared in lower case. In
        /// applied-only mode unapplied models fail here, but they can still show through an applied
        /// descendant.
        /// </summary>
        private bool DoesModelContainFilterText(FiscalModelsCl fmodel)
        {
            if (OnlyApplied && !fmodel.IsApplied)
                return false;
            return string.IsNullOrEmpty(FilterText) || fmodel.Dirty != RecordStatus.Delete && fmodel.Label.ToLower().Contains(FilterText.ToLower());
        }

        /// <summary>
        /// Same rule as the label test, applied to the model's non-deleted formulas: any one
        /// formula label containing the text is enough.
        /// </summary>
        private bool DoesModelFormulaContainFilterText(FiscalModelsCl fmodel)
        {
            if (OnlyApplied && !fmodel.IsApplied)
                return false;
            return string.IsNullOrEmpty(FilterText) || fmodel.Dirty != RecordStatus.Delete &&
                   fmodel.FormulaList.Any(f => f.Dirty != RecordStatus.Delete && f.Label.ToLower().Contains(FilterText.ToLower()));
        }

        /// <summary>
        /// Depth-first test of every descendant using the label and formula tests; returns at the
        /// first match.
        /// </summary>
        private bool AnyChildContainsFilterText(FiscalModelsCl fmodel)
        {
            foreach (var model in fmodel.ChildModels)
            {
                if (DoesModelContainFilterText(model) || DoesModelFormulaContainFilterText(model))
                {
                    return true;
                }
                if (AnyChildContainsFilterText(model))
                    return true;
            }
            return false;
        }

        private bool DeleteFiscalModelOrCashFormulaCanExecute(object parameter)
        {
            if (parameter is FiscalModelsCl)
            {
                var model = (FiscalModelsCl)parameter;
                // A model cannot be deleted while it or any descendant is in use; FindApplied
                // looks for InUse, not IsApplied.
                if (model.InUse || FindApplied(model) != null)
                    return false;
            }

            return IsElevatedUser;
        }

        /// <summary>
        /// A corp static variable is only marked for delete. A deck variable is removed from the
        /// static-variable view model and, when it has a model, from that model's list, after which
        /// the corp static variables are reloaded.
        /// </summary>
        private void DeleteStaticVariable(object parameter)
        {
            if (parameter == null)
                return;
            
            if (parameter is CorpStaticVariableCl corpStat)
            {
                corpStat.Dirty = RecordStatus.Delete;
            }
            else if (parameter is StaticVariableDeckCl statVarDeckCl)
            {
                MctStaticVariablesViewModel.Instance.RemoveStaticVariable(statVarDeckCl, true);
                if (statVarDeckCl.FiscalModel == null)
                    return;
                statVarDeckCl.FiscalModel.StaticVariableList.Remove(statVarDeckCl);
                RefreshStaticVariables();
            }
        }

        private bool DeleteStaticVariableCanExecute(object parameter)
        {
            return IsElevatedUser;
        }

        #endregion
        #region add new models
        private bool _modelsChanged;

        /// <summary>
        /// The root context menu offers two entries, new model and copy of the selected model,
        /// bound to the commands created just before.
        /// </summary>
        private void CreateAddMenuItemsForRootModel()
        {
            AddMenuItemsForRootModel = new ObservableCollection<MenuItemViewModel>();
            var mnu = new MenuItemViewModel
            {
                Command = AddNewBranchFiscalModelCommand,
                Description = "Add New Model"
            };
            AddMenuItemsForRootModel.Add(mnu);
            mnu = new MenuItemViewModel
            {
                Command = CopyBranchFiscalModelCommand,
                Description = "Copy Selected Model"
            };
            AddMenuItemsForRootModel.Add(mnu);
        }

        private bool AddNewBranchFiscalModelCommandCanExecute()
        {
            return IsElevatedUser;
        }

        /// <summary>
        /// Creates a top-level model with a temporary negative id and a unique label, and gives it
        /// a static-variable container if it has none. Insert status is set before the model is
        /// added to ChildModels, because the collection handler skips Clean items and uses Insert
        /// to save the model and add it to the data layer's root list.
        /// </summary>
        private void AddNewBranchFiscalModelCommandExecute()
        {
            var branchModel = (FiscalModelsCl)new FiscalModelsStruc();
            branchModel.ModelCashTemplateId = _nextId--;
            branchModel.Parent = null;
            // Parent is null at this point, so the label is made unique among the top-level
            // models; an empty label becomes "New Model" first.
            branchModel.Label = GetUniqueLabel(branchModel);
            if (branchModel.ChildModelsView.Filter != ModelFilter)
                branchModel.ChildModelsView.Filter = ModelFilter;
            branchModel.Dirty = RecordStatus.Insert;
            if (branchModel.MctStaticVariableList.Count <= 0)
            {
                var mts = new MctStaticVariablesCl(new ModelCashTemplateStruc()
                {
                    IsPublished = true,
                    Label = branchModel.Label,
                    parentId = branchModel.ParentId,
                    ModelCashTemplateId = branchModel.ModelCashTemplateId
                });
                branchModel.MctStaticVariableList.Insert(0, mts);
            }

            branchModel.ChildModels.AddPropertyHandler(_handler);
            branchModel.ChildModels.CollectionChanged += OnChildModelsCollectionChanged;
            ChildModels.Add(branchModel);
            var templateViewModel = new ModelCashTemplateViewModel();
            templateViewModel.Load(true);
            var modelCashTemplate = templateViewModel.WorkList.FirstOrDefault(y => y.ModelCashTemplateId == branchModel.ModelCashTemplateId);
            // The template is looked up after the collection handler has saved the model, and, if
            // found, is added to CaseEco.
            if (modelCashTemplate != null)
                if (!CaseEco.Instance.UpdateCashTemplate(modelCashTemplate, ActionType.Add))
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "FiscalModelsClassViewModel.AddNewBranchFiscalModelCommandExecute", new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
            // Sorting, selecting and starting the label edit are deferred to the dispatcher so
            // they run after the add notifications have been processed.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
            {
                ChildModels.Sort(cmbox => cmbox.Label, ListSortDirection.Ascending);
                SafeRefresh(ChildModelsView);
                SelectedFiscalModel = branchModel;
                PutModelIntoEditMode(branchModel);
                MctStaticVariablesViewModel.Instance.AddModel(branchModel);
                return null;
            }), null);
        }

        private FiscalModelsCl _selectedFiscalModel;
        private bool AddFiscalFormCanExecute(FiscalModelsCl arg)
        {
            return true;
        }

        /// <summary>
        /// Prepares the shared form builder for a new form (Form null) attached to this model's
        /// template, then shows it as a dialog.
        /// </summary>
        private void AddFiscalFormExecute(FiscalModelsCl model)
        {
            FormbuilderViewModel.Instance.Form = null;
            FormbuilderViewModel.Instance.IsCashTemplate = true;
            FormbuilderViewModel.Instance.ModelTemplateId = model.ModelCashTemplateId;
            DialogService.Instance.Show(FormbuilderViewModel.Instance);
        }

        private bool AddFiscalModelCanExecute(object arg)
        {
            return IsElevatedUser;
        }


        /// <summary>
        /// Opens the shared form builder on an existing form, attaching it to the template named by
        /// the form's ModelId.
        /// </summary>
        private void EditFiscalFormExecute(ViewFormsCl model)
        {
            FormbuilderViewModel.Instance.Form = model;
            FormbuilderViewModel.Instance.IsCashTemplate = true;
            FormbuilderViewModel.Instance.ModelTemplateId = model.ModelId;
            DialogService.Instance.Show(FormbuilderViewModel.Instance);
        }

        private bool EditFiscalFormCanExecute(object arg)
        {
            return IsElevatedUser;
        }

        /// <summary>
        /// Asks for the form to be deleted and then for the case to reload its forms; both go
        /// through the global event manager.
        /// </summary>
        private void DeleteFiscalFormExecute(ViewFormsCl model)
        {
            PhdEventArgs<string> ea = new PhdEventArgs<string>("Delete Form", model);
            PhdEventMgrCl.EventManager.Fire("Form_Delete", null, ea);
            PhdEventMgrCl.EventManager.Fire("Case_ReloadForms", this, new PhdEventArgs<string>("Case Reload Forms", 0));
        }

        private bool DeleteFiscalFormCanExecute(object arg)
        {
            return IsElevatedUser;
        }

        /// <summary>
        /// Adds a child under the target model. Parent is assigned before the label is made unique,
        /// so uniqueness is checked against the target's children. Insert status is set before the
        /// add so the collection handler saves the model and links it into the parent's structure.
        /// </summary>
        private void AddFiscalModelExecute(object obj)
        {
            var targetModel = obj as FiscalModelsCl;
            if (targetModel == null)
                return;
            var fModel = (FiscalModelsCl)new FiscalModelsStruc();
            fModel.ChildModels.CollectionChanged += OnChildModelsCollectionChanged;
            fModel.Parent = targetModel;
            fModel.SetUniqueLabel(GetUniqueLabel(fModel));
            fModel.ModelCashTemplateId = _nextId--;
            fModel.Dirty = RecordStatus.Insert;
            if (fModel.MctStaticVariableList.Count <= 0)
            {
                var ms = new MctStaticVariablesCl(new ModelCashTemplateStruc()
                {
                    IsPublished = true,
                    Label = fModel.Label,
                    parentId = fModel.ParentId,
                    ModelCashTemplateId = fModel.ModelCashTemplateId
                });
                fModel.MctStaticVariableList.Insert(0, ms);
            }

            fModel.ChildModels.AddPropertyHandler(_handler);
            fModel.ChildModels.CollectionChanged += OnChildModelsCollectionChanged;
            if (fModel.ChildModelsView.Filter != ModelFilter)
                fModel.ChildModelsView.Filter = ModelFilter;
            targetModel.ChildModels.Add(fModel);
            var templateViewModel = new ModelCashTemplateViewModel();
            templateViewModel.Load(true);
            var modelCashTemplate = templateViewModel.WorkList.FirstOrDefault(y => y.ModelCashTemplateId == fModel.ModelCashTemplateId);
            if (modelCashTemplate != null)
                if (!CaseEco.Instance.UpdateCashTemplate(modelCashTemplate, ActionType.Add))
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "FiscalModelsClassViewModel.AddNewBranchFiscalModelCommandExecute", new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
            // Deferred so the parent's child list is sorted, expanded and selected only after the
            // add has been fully processed; the parent's leaf flag is then recomputed.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
            {
                targetModel.ChildModels.Sort(cmbox => cmbox.Label, ListSortDirection.Ascending);
                SafeRefresh(targetModel.ChildModelsView);
                ExpandModel(targetModel);
                SelectedFiscalModel = fModel;
                PutModelIntoEditMode(fModel);
                targetModel.RefreshIsLeafModel();

                return null;
            }), null);
        }
        #endregion
        #region uniqueLabel

        /// <summary>
        /// An empty label becomes "New Model" and is written back to the model. The label is then
        /// made unique against the siblings, excluding the model itself by Id, using the "_{0}"
        /// suffix pattern and a length of 60. Top-level models are compared with ChildModels, and a
        /// parent with no children returns the label unchanged.
        /// </summary>
        private string GetUniqueLabel(FiscalModelsCl newModel)
        {
            var label = newModel.Label;
            if (string.IsNullOrEmpty(label))
            {
                label = @"New Model";
                newModel.Label = label;
            }
            if (newModel.Parent != null)
            {
                if (newModel.Parent.ChildModels.Any())
                {
                    label = StringExtensions.GetUniqueLabel(label, newModel.Parent.ChildModels.Where(x => x.Id != newModel.Id).Select(m => m.Label), "_{0}", 60);
                }
                return label;
            }
            label = StringExtensions.GetUniqueLabel(label, ChildModels.Where(x => x.Id != newModel.Id).Select(cm => cm.Label), "_{0}", 60);
            return label;
        }

        /// <summary>
        /// Follows Parent up to the top-level model; null in gives null out.
        /// </summary>
        private FiscalModelsCl GetBranchModel(ISelectedModel childModel)
        {
            if (childModel == null)
                return null;
            while (childModel.Parent != null)
                childModel = childModel.Parent;

            return (FiscalModelsCl)childModel;
        }

        /// <summary>
        /// Depth-first search over WorkList matching on ModelCashTemplateId, not Id; returns null
        /// when nothing matches.
        /// </summary>
        public FiscalModelsCl GetModelById(int modelId)
        {
            FiscalModelsCl result = null;
            foreach (var fmodel in WorkList)
            {
                if (fmodel.ModelCashTemplateId != modelId)
                {
                    result = GetModelById(fmodel.ChildModels, modelId);
                    if (result != null)
                        break;
                }
                else
                {
                    result = fmodel;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Same depth-first ModelCashTemplateId search, starting from a given collection.
        /// </summary>
        private FiscalModelsCl GetModelById(SortableObservableCollection<FiscalModelsCl> childModels, int modelId)
        {
            FiscalModelsCl result = null;
            foreach (var fmodel in childModels)
            {
                if (fmodel.ModelCashTemplateId != modelId)
                {
                    result = GetModelById(fmodel.ChildModels, modelId);
                    if (result != null)
                        break;
                }
                else
                {
                    result = fmodel;
                    break;
                }
            }
            return result;
        }
        #endregion
        #region Copy Branch
        private bool CopyBranchFiscalModelCommandCanExecute()
        {
            return IsElevatedUser;
        }

        /// <summary>
        /// Copy step that ties the copied model's static variables to the container loaded for its
        /// template. Variables still marked Insert are written to the data layer, and their decks
        /// are marked Clean. Missing labels are filled from the corp static variable id, and every
        /// container in the model's list is given the model's template id. Children are handled
        /// recursively.
        /// </summary>
        private void UpdateStaticVariables(FiscalModelsCl fm)
        {
            var mod = (FiscalModelsStruc)fm;
            var mctNl = new SortableObservableCollection<MctStaticVariablesCl>();
            var svf = new MctStaticVariablesCl();
            svf.LoadList(mctNl, fm.ModelCashTemplateId);

            var mts = mctNl.FirstOrDefault(y => y.ModelCashTemplateId == fm.ModelCashTemplateId);
            for (var k = 0; k < fm.StaticVariableList.Count; k++)
            {
                var var = fm.StaticVariableList[k];
                var statVar = var;
                statVar.Parent = mts;
                statVar.FiscalModel = fm;
                if (var.Dirty == RecordStatus.Insert)
                {
                    fm.AddStaticVariableToDal(statVar, true);
                    statVar.ModelDeck.Dirty = RecordStatus.Clean;
                }
                if (string.IsNullOrEmpty(statVar.Label))
                    statVar.Label = StatVarFunc.Label(statVar.CorpStaticVariableId);
            }

            fm.MctStaticVariableList.ForEach(z => { z.ModelCashTemplateId = fm.ModelCashTemplateId; });
            foreach (var model in fm.ChildModels)
            {
                UpdateStaticVariables(model);
            }
        }

        /// <summary>
        /// Rebuilds the UI formula list from the structure list and validates each formula in
        /// CaseEco against the model's template. The validated XML and binary forms are copied
        /// back, and missing labels are taken from the product. Each formula is marked Change, the
        /// whole list is saved through its first element, and children are handled recursively.
        /// </summary>
        private void ValidateFormulas(FiscalModelsCl fm)
        {
            var mod = (FiscalModelsStruc)fm;
            fm.FormulaList.Clear();
            foreach (ModelCashFormulaStruc formula in mod.FormulaList)
            {
                int description;
                IModelCashFormula formulatest = formula;
                formulatest.ModelCashTemplateId = fm.ModelCashTemplateId;
                if (!CaseEco.Instance.ValidateCashFormula(ref formulatest, out description))
                {
                    // An invalid formula is replaced by "0" with the original text kept as comment
                    // lines, then validated again. For example "A +" becomes "0", "//Invalid
                    // Formula, See Below", "//A +".
                    formulatest.Formula = "0" + Environment.NewLine + "//Invalid Formula, See Below" + Environment.NewLine +"//" + formulatest.Formula;
                    if (!CaseEco.Instance.ValidateCashFormula(ref formulatest, out description))
                        LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "FiscalModelsClassViewModel.ValidateFormulas", new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
                }
                formula.XMLForm = formulatest.XMLForm;
                formula.BinForm = formulatest.BinForm;
                var mf = (ModelCashFormulaCl)formula;
                if (string.IsNullOrEmpty(formula.ProdcutLabel))
                {
                    mf.ProductLabel = ProductsFunc.ProductLabel(formula.CorpProductId);
                    mf.Label = mf.ProductLabel;
                }
                mf.Parent = fm;
                mf.Dirty = RecordStatus.Change;
                fm.FormulaList.Add(mf);
            }

            if (fm.FormulaList.Any())
            {
                var t = fm.FormulaList.FirstOrDefault();

                t?.Save(fm.FormulaList);
            }

            foreach (var model in fm.ChildModels)
            {
                ValidateFormulas(model);
            }
        }

        /// <summary>
        /// Loads the template record for each model in the copied branch and adds it to CaseEco,
        /// recursively; a fresh template view model is loaded for every model.
        /// </summary>
        private void UpdateEcoEngine(FiscalModelsCl fm)
        {
            var templateViewModel = new ModelCashTemplateViewModel();
            templateViewModel.Load(true);
            var modelCashTemplate = templateViewModel.WorkList.FirstOrDefault(y => y.ModelCashTemplateId == fm.ModelCashTemplateId);
            if (modelCashTemplate != null)
                if (!CaseEco.Instance.UpdateCashTemplate(modelCashTemplate, ActionType.Add))
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "FiscalModelsClassViewModel.UpdateEcoEngine", new StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);

            foreach (var model in fm.ChildModels)
            {
                UpdateEcoEngine(model);
            }
        }

        /// <summary>
        /// For each UI formula, finds the structure formula with the same CorpProductId. If the
        /// texts differ, the text and template id are copied onto it. A structure formula with a
        /// negative (unsaved) id is also marked Insert and replaced by the saved result of setById.
        /// Children are handled recursively.
        /// </summary>
        private void UpdateFormulas(FiscalModelsCl fm)
        {
            var mod = (FiscalModelsStruc)fm;
            for (var index = 0; index < fm.FormulaList.Count; index++)
            {
                var form = fm.FormulaList[index];
                var f = mod.FormulaList.FirstOrDefault(y => y.CorpProductId == form.CorpProductId);
                var i = mod.FormulaList.IndexOf(f);
                if (form.Formula != f?.Formula)
                {
                    if (f != null)
                    {
                        f.ModelCashTemplateId = fm.ModelCashTemplateId;
                        f.Formula = form.Formula;
                        if (f.ModelCashFormulaId < 0)
                        {
                            f.Status = RecordStatus.Insert;
                            mod.FormulaList[i] = FiscalModelsClass.FiscalModelsClassInstance.setById(f);
                        }
                    }
                }
            }

            foreach (var model in fm.ChildModels)
            {
                UpdateFormulas(model);
            }
        }


        /// <summary>
        /// Moves each balance pool of the copy, and of its descendants, onto the copy's template id
        /// and pushes it through the model's balance-pool view model.
        /// </summary>
        private void UpdateBalancePools(FiscalModelsCl fm)
        {
            for (var poolIdx = 0; poolIdx < fm.BalancePoolViewModel.WorkList.Count; poolIdx++)
            {
                var pool = fm.BalancePoolViewModel.WorkList[poolIdx];
                pool.UpdateTemplateId(fm.ModelCashTemplateId);
                fm.BalancePoolViewModel.UpdateAddedBalancePool(pool);
            }

            foreach (var model in fm.ChildModels)
            {
                UpdateBalancePools(model);
            }
        }

        /// <summary>
        /// Moves each tranche of the copy, and of its descendants, onto the copy's template id and
        /// pushes it through the model's tranche view model.
        /// </summary>
        private void UpdateTraunches(FiscalModelsCl fm)
        {
            for (var trancheIdx = 0; trancheIdx < fm.TrancheList.Count; trancheIdx++)
            {
                var tranche = fm.TrancheList[trancheIdx];
                tranche.UpdateTemplateId(fm.ModelCashTemplateId);
                fm.TrancheViewModel.UpdateTranche(tranche);
            }

            foreach (var model in fm.ChildModels)
            {
                UpdateTraunches(model);
            }
        }

        /// <summary>
        /// Copies the selected model and its whole subtree; a model must be selected, since the
        /// clone reads from it. The copy is a sibling of the source. Loading is raised for the
        /// whole build, so the collection handler ignores the intermediate adds. The copy is marked
        /// Clean before it is placed, because every part was already saved by the steps above.
        /// Filters, handlers and views are then set up for the new subtree.
        /// </summary>
        private void CopyBranchFiscalModelCommandExecute()
        {
            const bool success = true;
            PRIVARA.Common.MouseManager.StartTransaction();

            IncLoading();

            // Copies the selected model and all of its children.
            FiscalModelsCl copiedFm = CloneModel(SelectedFiscalModel);

            copiedFm.UpdateStruc(FiscalModelsClass.FiscalModelsClassInstance.setById((FiscalModelsStruc)copiedFm), true); 

            MctStaticVariablesViewModel.Instance.AddModel(copiedFm);

            CopySourceModelsToBranchModel(copiedFm, SelectedFiscalModel);

            UpdateStaticVariables(copiedFm);

            UpdateBalancePools(copiedFm);

            UpdateTraunches(copiedFm);

            UpdateFormulas(copiedFm);

            UpdateEcoEngine(copiedFm);

            ValidateFormulas(copiedFm);

            copiedFm.FormulaList.Sort(x => x.Label, ListSortDirection.Ascending);

            copiedFm.StaticVariableList.Sort(x => x.Label, ListSortDirection.Ascending);

            copiedFm.Dirty = RecordStatus.Clean;

            // ParentId -1 marks a top-level model here, so the copy goes into the root collection;
            // otherwise it is added to the source's parent, which is then re-sorted.
            if (copiedFm.ParentId == -1)
            {
                ChildModels.Add(copiedFm);
            }
            else
            {
                copiedFm.Parent.ChildModels.Add(copiedFm);
                copiedFm.Parent.ChildModels.Sort(x => x.Label, ListSortDirection.Ascending);
            }

            DecLoading();

            if (copiedFm.ChildModelsView.Filter != ModelFilter)
                copiedFm.ChildModelsView.Filter = ModelFilter;
            ApplyFilter(ChildModelsView);
            AddPropertyChangeHandlerForAllModels(copiedFm.ChildModels);
            copiedFm.ResetStaticVariableList();

            // The parent's branch is refreshed first when the copy is nested, then the whole tree
            // from the root.
            if (copiedFm.ParentId > 0)
                SafeRefreshBranch(copiedFm.Parent.ChildModelsView);

            SafeRefreshBranch(ChildModelsView);
            
            copiedFm.StaticVariableList.Sort(x => x.Label, ListSortDirection.Ascending);
            SafeRefresh(copiedFm.StaticVariableListView);

            MctStaticVariablesViewModel.Instance.Load(copiedFm.ModelCashTemplateId);

            SafeRefresh(MctStaticVariablesViewModel.Instance.TemplatesView);

            ExpandModel(copiedFm);
            
            PRIVARA.Common.MouseManager.EndTransaction(success);
        }

        /// <summary>
        /// Refreshes a view and recurses into each model it yields. Enumerating an ICollectionView
        /// returns only items that pass its filter, so hidden subtrees are not refreshed here.
        /// </summary>
        private void SafeRefreshBranch(ICollectionView pView)
        {            
            SafeRefresh(pView);
            foreach (var fmodel in pView)
            {
                SafeRefreshBranch(((FiscalModelsCl)fmodel).ChildModelsView);
            }
        }

        /// <summary>
        /// Clones each child of the source under the target, with the target's temporary id as
        /// ParentId and Insert status. Each clone is saved and registered with the static-variable
        /// view model, and its subtree is copied before the clone is added to the target. The
        /// loading counter is raised so these adds do not reach the collection handler.
        /// </summary>
        private void CopySourceModelsToBranchModel(FiscalModelsCl pTargetModel, FiscalModelsCl pSourceModel)
        {
            IncLoading();
            for (var i = 0; i < pSourceModel.ChildModels.Count; i++)
            {
                var childModel = pSourceModel.ChildModels[i];
                FiscalModelsCl copiedFm = CloneModel(childModel);
                copiedFm.Parent = pTargetModel;
                copiedFm.ParentId = pTargetModel.ModelCashTemplateId;
                copiedFm.Dirty = RecordStatus.Insert;
                copiedFm.UpdateStruc(FiscalModelsClass.FiscalModelsClassInstance.setById(copiedFm), true);

                MctStaticVariablesViewModel.Instance.AddModel(copiedFm);

                if (childModel.ChildModels.Count > 0)
                {
                    CopySourceModelsToBranchModel(copiedFm, childModel);
                }
                pTargetModel.ChildModels.Add(copiedFm);
            }
            DecLoading();
        }

        /// <summary>
        /// Builds an unsaved copy with the next temporary id, an empty child list, and the source's
        /// Parent and ParentId, so its label is made unique among the source's siblings. Formulas,
        /// static variables, pools and tranches are copied onto it, and it is marked Insert.
        /// </summary>
        private FiscalModelsCl CloneModel(FiscalModelsCl modelToCopy)
        {
            var suffix = string.Empty;
            if (modelToCopy.Label.Contains(suffix))
                suffix = string.Empty;
            var copiedFm = new FiscalModelsCl
            {
                ModelCashTemplateId = _nextId--,
                ChildModels = new SortableObservableCollection<FiscalModelsCl>(),
                Parent = modelToCopy.Parent,
                ParentId = modelToCopy.ParentId,
                Label = suffix + modelToCopy.Label,
            };
            copiedFm.Label = GetUniqueLabel(copiedFm);
            CloneFormulaList(modelToCopy, copiedFm);
            CloneStaticVariablesList(modelToCopy, copiedFm);
            CloneBalancePools(modelToCopy, copiedFm);
            CloneTraunches(modelToCopy, copiedFm);
            copiedFm.Dirty = RecordStatus.Insert;
            return copiedFm;
        }
        
        /// <summary>
        /// Each copied tranche gets the negated LastAutoInc + 1 as its id (41 gives -42) and is
        /// tied to the target's template. Segments get the negative of their sequence as id
        /// (sequence 3 gives -3) and keep threshold and value. Handlers are attached once all
        /// segments are in place.
        /// </summary>
        private void CloneTraunches(FiscalModelsCl pSourceModel, FiscalModelsCl pTargetModel)
        {
            foreach (var tranche in pSourceModel.TrancheList)
            {
                var ct = new ModelTrancheCl();
                var st = new ModelTrancheStruc
                {
                    ModelTrancheId = (ModelTrancheClass.ModelTrancheClassInstance.LastAutoInc + 1) * -1,
                    Label = tranche.Label,
                    Status = RecordStatus.Insert,
                    ModelCashTemplateId = pTargetModel.ModelCashTemplateId,
                    TrancheSegments = new phdBaseListCl<ModelTrancheSegmentStruc>()
                };
                ct.UpdateStruct(st);
                ct.Segments = new SortableObservableCollection<ModelTrancheSegmentCl>();
                ct.ParentTrancheVm = pTargetModel.TrancheViewModel;
                foreach (var seg in tranche.Segments)
                {
                    var nSeg = new ModelTrancheSegmentCl
                    {
                        Dirty = RecordStatus.Insert,
                        ModelTrancheId = ct.ModelTrancheId,
                        Sequence = seg.Sequence
                    };
                    nSeg.ModelTrancheSegmentId = nSeg.Sequence * -1;
                    nSeg.Tranche = ct;
                    nSeg.Threshold = seg.Threshold;
                    nSeg.Value = seg.Value;
                    ct.Segments.Add(nSeg);
                }
                ct.UpdateHandlers();

                pTargetModel.TrancheList.Add(ct);
                pTargetModel.TrancheViewModel.ListChanged();
            }
        }

        /// <summary>
        /// Copies each segment with a negated id under the target deck, storing it in both the
        /// editor list and the structure list. TotalLength holds the running length of the segments
        /// before it, so lengths 12, 6 and 24 give 0, 12 and 18.
        /// </summary>
        private void CloneSegments(ModelDeckEditorCl ptargetModel, ModelDeckEditorCl psourceModel)
        {
            int wellLength = 0;
            var tStruc = (ModelDeckEditorStruc)ptargetModel;
            foreach (var seg in psourceModel.Segments)
            {
                var ssInfo = new ModelDeckSegmentEditorStruc
                {
                    Length = seg.WorkStruc.Length,
                    ModelDeckId = ptargetModel.ModelDeckId,
                    ModelDeckSegmentId = seg.WorkStruc.ModelDeckSegmentId * -1,
                    SegmentValue = seg.WorkStruc.SegmentValue,
                    Sequence = seg.WorkStruc.Sequence,
                    Status = RecordStatus.Insert
                };
                var nSeg = new ModelDeckSegmentEditorCl
                {
                    Parent = ptargetModel,
                    WorkStruc = ssInfo,
                    TotalLength = wellLength
                };
                nSeg.Dirty = RecordStatus.Insert;
                wellLength += ssInfo.Length;
                ptargetModel.Segments.Add(nSeg);
                tStruc.Segments.Add(ssInfo);
            }
        }

        /// <summary>
        /// Copies the deck's settings with a negated id and Insert status. The link start date is
        /// copied field by field, with its id taken from the source's NextInsertedId.
        /// </summary>
        private ModelDeckEditorCl CloneDeck(ModelDeckEditorCl pModelDeck)
        {
            var model = new ModelDeckEditorCl
            {
                Action = pModelDeck.Action,
                CapValue = pModelDeck.CapValue,
                DoNotApplyCap = pModelDeck.DoNotApplyCap,
                IsPublished = pModelDeck.IsPublished,
                Label = pModelDeck.Label,
                ModelDeckId = pModelDeck.ModelDeckId * -1,
                QualifierTypeLabel = pModelDeck.QualifierTypeLabel,
                StartDate = pModelDeck.StartDate,
                Dirty = RecordStatus.Insert
            };
            model.LinkStartDate = new CorpLinkDateStruc
            {
                TypeOf = pModelDeck.LinkStartDate.TypeOf,
                CaseCaseId = pModelDeck.LinkStartDate.CaseCaseId,
                CumVal = pModelDeck.LinkStartDate.CumVal,
                LinkDate = pModelDeck.LinkStartDate.LinkDate,
                LinkDateId = pModelDeck.LinkStartDate.NextInsertedId,
                LinkSegment = pModelDeck.LinkStartDate.LinkSegment,
                LinkType = pModelDeck.LinkStartDate.LinkType,
                Offset = pModelDeck.LinkStartDate.Offset,
                ProductId = pModelDeck.LinkStartDate.ProductId,
                ProductLabel = pModelDeck.LinkStartDate.ProductLabel,
                Status = RecordStatus.Insert
            };
            CloneSegments(model, pModelDeck);
            return model;
        }

        /// <summary>
        /// Loads the source template's static-variable containers and returns if none matches the
        /// source. Each variable becomes a new Insert deck for the target with a cloned model deck.
        /// The corp static variable is taken from the source's first container by label; a failed
        /// lookup is swallowed and leaves the values from the constructor. A container is inserted
        /// at the front of the target's list for each variable.
        /// </summary>
        private void CloneStaticVariablesList(FiscalModelsCl sourceModel, FiscalModelsCl targetModel)
        {
            var mctNl = new SortableObservableCollection<MctStaticVariablesCl>();
            var svf = new MctStaticVariablesCl();
            svf.LoadList(mctNl, sourceModel.ModelCashTemplateId);

            var mts = mctNl.FirstOrDefault(y => y.ModelCashTemplateId == sourceModel.ModelCashTemplateId);
            if (mts == null)
                return;
            foreach (var statvar in mts.StaticVariableList)
            {
                var newCl = new StaticVariableDeckCl((CorpStaticVariableCl)statvar.CorpStaticVariable)
                {
                    FiscalModel = targetModel,
                    Parent = mts,
                    Dirty = RecordStatus.Insert
                };
                var first = sourceModel.MctStaticVariableList[0].StaticVariableList.FirstOrDefault(x => x.Label == statvar.Label);
                try
                {
                    newCl.CorpStaticVariable = first.CorpStaticVariable;
                    newCl.CorpStaticVariableId = first.CorpStaticVariableId;
                }
                catch
                {
                }
                newCl.UpdateModelDeck(CloneDeck(statvar.ModelDeck));
                targetModel.StaticVariableList.Add(newCl);
                var mod = new MctStaticVariablesCl(new ModelCashTemplateStruc()
                {
                    IsPublished = true,
                    Label = statvar.Label,
                    parentId = targetModel.ParentId,
                    ModelCashTemplateId = statvar.ModelCashTemplateId
                });
                targetModel.MctStaticVariableList.Insert(0, mod);
            }
        }

        /// <summary>
        /// Copies each formula onto the target with a negated id, the target's template and no
        /// Description, marked Insert, and adds it to both the UI list and the data layer.
        /// </summary>
        private void CloneFormulaList(FiscalModelsCl pSourceModel, FiscalModelsCl pTargetModel)
        {
            foreach (ModelCashFormulaCl form in pSourceModel.FormulaList)
            {
                var cForm = new ModelCashFormulaCl()
                {
                    ModelCashFormulaId = form.ModelCashFormulaId * -1,
                    ModelCashTemplateId = pTargetModel.ModelCashTemplateId,
                    Description = null,
                    CorpProductId = form.CorpProductId,
                    InterestType = form.InterestType,
                    ConvertCurrency = form.ConvertCurrency,
                    Formula = form.Formula,
                    EditorDescription = form.EditorDescription,
                    AffectEcl = form.AffectEcl,
                    AnnualSum = form.AnnualSum,
                    SumAcrossCases = form.SumAcrossCases,
                    ReportProduct = form.ReportProduct,
                    ReportStream = form.ReportStream,
                    Label = form.Label,
                    Dirty = RecordStatus.Insert,
                    Parent = pTargetModel
                };
                pTargetModel.FormulaList.Add(cForm);
                pTargetModel.AddFormulaToDal(cForm);
            }
        }

        /// <summary>
        /// Copies each balance pool's label and period settings into a new Insert structure on the
        /// target's template. The model label and tree path come from the target, and the parent
        /// pool view model from the source pool.
        /// </summary>
        private void CloneBalancePools(FiscalModelsCl pSourceModel, FiscalModelsCl pTargetModel)
        {
            foreach (ModelBalancePoolCl pool in pSourceModel.BalancePoolViewModel.WorkList)
            {
                var nPool = new ModelBalancePoolCl();
                var nStruc = new ModelBalancePoolStruc
                {
                    Label = pool.Label,
                    Status = RecordStatus.Insert,
                    ModelCashTemplateId = pTargetModel.ModelCashTemplateId,
                    MonthsPerPeriod = pool.MonthsPerPeriod,
                    NumberOfPeriods = pool.NumberOfPeriods
                };
                nPool.UpdateStruct(nStruc);
                nPool.ModelLabel = pTargetModel.Label;
                nPool.FullPath = pTargetModel.TreePath;
                nPool.ParentPoolVm = pool.ParentPoolVm;
                pTargetModel.BalancePoolViewModel.WorkList.Add(nPool);
            }
        }
        #endregion
        #region drag drop
        /// <summary>
        /// Only the first dragged item is checked. On the root area, a model may become top-level
        /// only if it has no tranches, formulas, pools or variables and no other top-level model
        /// has the same trimmed, case-insensitive label. A corp static variable dropped on the root
        /// goes to the innermost selected pool if that pool lacks it. On a model, each dragged type
        /// has its own rule.
        /// </summary>
        private bool DropItemsCanExecute(DropCommandParameterNew parameter)
        {
            if (parameter == null ||
                parameter.Data == null ||
                parameter.TargetObject == null)
                return false;
            var dropptions = parameter.Data as IList<object>;
            if (dropptions == null || !dropptions.Any())
                return false;
            var drp = dropptions[0];
            var targetModel = parameter.TargetObject as FiscalModelsCl;
            if (targetModel == null)
            {
                if (parameter.TargetObject == this)
                {
                    if (drp is FiscalModelsCl sourceModel)
                    {
                        if (sourceModel.TrancheList.Count > 0 ||
                            sourceModel.FormulaList.Count > 0 ||
                            sourceModel.PoolList.Count > 0 ||
                            sourceModel.VariablesList.Count > 0)
                            return false;
                        return !WorkList.Any(x => x.Label.Trim().ToLower() == sourceModel.Label.Trim().ToLower()
                            && x.ModelCashTemplateId != sourceModel.ModelCashTemplateId);
                    }
                    else if (drp is CorpStaticVariableCl && SelectedPools != null && SelectedPools.Any())
                    {
                        var bm = SelectedPools.Last();
                        var statVar = (CorpStaticVariableCl)drp;
                        return bm.VariablesList.All(x => x.CorpStaticVariableId != statVar.CorpStaticVariableId);
                    }
                }
            }
            else
            {
                if (drp is FiscalModelsCl sourceModel)
                    return IsModelMoveAllowed(targetModel, sourceModel);

                if (drp is ModelCashFormulaCl cashFormula)
                    return IsModelFormulaMoveAllowed(targetModel, cashFormula);

                if (drp is CorpProductCl availableFormula)
                    return IsAvailableFormulaMoveAllowed(targetModel, availableFormula);

                if (drp is CorpStaticVariableCl variable)
                    return IsAvailableVariableMoveAllowed(targetModel, variable);
            }
            return false;
        }

        private void UpdateModel(FiscalModelsCl model)
        {
            MctStaticVariablesViewModel.Instance.UpdateModel(model);
        }

        /// <summary>
        /// Handles a drop by dragged type. A model dropped on the view model becomes top-level; one
        /// dropped on a model is re-parented, and if applied, the target branch is reduced to one
        /// applied model. A model formula is moved. An available product becomes a new formula, and
        /// a corp static variable is added to the target model.
        /// </summary>
        private void DropItemsExecute(DropCommandParameterNew parameter)
        {
            if (parameter.Data == null ||
                parameter.TargetObject == null)
                return;
            var sourceModel = ((IList<object>)parameter.Data)[0] as FiscalModelsCl;
            var targetModel = parameter.TargetObject as FiscalModelsCl;
            if (sourceModel != null)
            {
                if (targetModel == null)
                {
                    var t = parameter.TargetObject as FiscalModelsClassViewModel;
                    if (t == null) return;

                    DetachSourceModelFromParent(sourceModel, sourceModel.Parent);
                    t.WorkList.Add(sourceModel);
                    sourceModel.UpdateStruc(FiscalModelsClass.FiscalModelsClassInstance.setById(sourceModel), true);
                    t.WorkList.Sort(x => x.Label, ListSortDirection.Ascending);

                    UpdateModel(sourceModel);

                    return;
                }

                DetachSourceModelFromParent(sourceModel, sourceModel.Parent);
                AddSourceModelToTargetModel(targetModel, sourceModel);
                sourceModel.UpdateStruc(FiscalModelsClass.FiscalModelsClassInstance.setById(sourceModel), true);
                targetModel.ChildModels.Sort(x => x.Label, ListSortDirection.Ascending);

                UpdateModel(sourceModel);

                if (sourceModel.IsApplied)
                {
                    Instance.EnsureSingleModelInBranchIsApplied(sourceModel);
                    FiscalModelsClass.FiscalModelsClassInstance.CheckChain(sourceModel);
                }

                return;
            }

            var sourceCashFormula = ((IList<object>)parameter.Data)[0] as ModelCashFormulaCl;
            if (sourceCashFormula != null)
            {
                sourceModel = sourceCashFormula.Parent as FiscalModelsCl;
                if (sourceModel != null || targetModel != null)
                {
                    DetachCashFormulaFromSourceModel(sourceCashFormula);
                    AddCashFormulaToTargetModel(targetModel, sourceCashFormula);
                    sourceCashFormula.Dirty = RecordStatus.Change;
                    sourceCashFormula.UpdateStruc(ModelCashFormulaClass.ModelCashFormulaClassInstance.setById(sourceCashFormula));
                }
                return;
            }

            var sourceAvailableCashFormula = ((IList<object>)parameter.Data)[0] as CorpProductCl;
            if (sourceAvailableCashFormula != null)
            {
                sourceCashFormula = CreateModelFormulaFromAvailableFormula(sourceAvailableCashFormula);
                if (sourceCashFormula != null && targetModel != null)
                    AddCashFormulaToTargetModel(targetModel, sourceCashFormula);
                return;
            }
            var sourceAvailableVariable = ((IList<object>)parameter.Data)[0] as CorpStaticVariableCl;
            if (sourceAvailableVariable != null && targetModel != null)
                AddStaticVariableToTargetModel(targetModel, sourceAvailableVariable);
        }

        /// <summary>
        /// Refused when the target or any descendant already has the variable, when the target or
        /// any ancestor below the top level has it, or when the target is top-level (ParentId -1).
        /// </summary>
        private bool IsAvailableVariableMoveAllowed(FiscalModelsCl targetModel, CorpStaticVariableCl sourceAvailableVariable)
        {
            var branchModel = GetBranchModel(targetModel);
            if (VariableAlreadyExistsInModel(targetModel, sourceAvailableVariable.CorpStaticVariableId) ||
                VariableAlreadyExistsInBranch(targetModel, sourceAvailableVariable.CorpStaticVariableId) ||
                targetModel.ParentId == -1)
                return false;
            return true;
        }

        /// <summary>
        /// Walks up from the target, checking each model's static variables; the top-level model,
        /// having no parent, ends the walk without being checked.
        /// </summary>
        private bool VariableAlreadyExistsInBranch(FiscalModelsCl targetModel, int sourceVariableId)
        {
            if (targetModel == null)
                return false;
            if (targetModel.Parent == null)
                return false;
            if (targetModel.StaticVariableList.Any(f => f.CorpStaticVariableId == sourceVariableId))
                return true;
            return VariableAlreadyExistsInBranch((FiscalModelsCl)targetModel.Parent, sourceVariableId);
        }

        /// <summary>
        /// Checks the model and every descendant, recursively.
        /// </summary>
        private bool VariableAlreadyExistsInModel(FiscalModelsCl model, int sourceVariableId)
        {
            if (model.StaticVariableList.Any(f => f.CorpStaticVariableId == sourceVariableId))
                return true;

            if (model.ChildModels.Any(chModel => VariableAlreadyExistsInModel(chModel, sourceVariableId)))
                return true;

            return false;
        }
        #region availableFormulas
        /// <summary>
        /// Refused when the target is top-level or when the target or any descendant already has a
        /// formula for the product.
        /// </summary>
        private bool IsAvailableFormulaMoveAllowed(FiscalModelsCl targetModel, CorpProductCl sourceAvailableCashFormula)
        {
            if (FormulaAlreadyExistsInModel(targetModel, sourceAvailableCashFormula.CorpProductId) ||
                targetModel.ParentId == -1)
                return false;
            return true;
        }

        /// <summary>
        /// Uses FormulaHeaders: true when the product is recorded for a branch whose top-level Id
        /// differs from the target's top-level Id. For example, product 17 recorded for branch 3
        /// and a target under branch 5 gives true; an unrecorded product gives false.
        /// </summary>
        private bool FormulaInAnotherBranch(FiscalModelsCl targetModel, int sourceCorpProductId)
        {
            if (targetModel == null || FormulaHeaders == null) return false;
            if (FormulaHeaders.Count > 0)
            {
                var id = 0;
                FormulaHeaders.TryGetValue(sourceCorpProductId, out id);
                if (id <= 0)
                    return false;
                var model = targetModel;
                while (model != null)
                {
                    if (model.Parent == null)
                        break;
                    model = (FiscalModelsCl)model.Parent;
                }
                return model.Id != id;
            }
            return false;
        }

        #endregion
        /// <summary>
        /// Walks up from the target checking each model's formulas; the top-level model ends the
        /// walk without being checked.
        /// </summary>
        private bool FormulaAlreadyExistsInBranch(FiscalModelsCl targetModel, int sourceCorpProductId)
        {
            if (targetModel == null)
                return false;
            if (targetModel.Parent == null)
                return false;
            if (targetModel.FormulaList.Any(f => f.CorpProductId == sourceCorpProductId))
                return true;
            return FormulaAlreadyExistsInBranch((FiscalModelsCl)targetModel.Parent, sourceCorpProductId);
        }

        /// <summary>
        /// True when the model or any descendant has a formula for the product.
        /// </summary>
        private bool FormulaAlreadyExistsInModel(FiscalModelsCl model, int sourceCorpProductId)
        {
            if (model.FormulaList.Any(f => f.CorpProductId == sourceCorpProductId))
                return true;

            if (model.ChildModels.Any(chModel => FormulaAlreadyExistsInModel(chModel, sourceCorpProductId)))
                return true;

            return false;
        }

        /// <summary>
        /// Checks every model below the branch model, but not the branch model itself.
        /// </summary>
        private bool FormulaAlreadyExistsInBranchChildModels(FiscalModelsCl branchModel, int sourceCorpProductId)
        {
            var result = false;
            if (branchModel == null)
                return false;
            foreach (var model in branchModel.ChildModels)
            {
                if (FormulaAlreadyExistsInModel(model, sourceCorpProductId))
                    return true;

                if (model.ChildModels.Count > 0)
                {
                    result = FormulaAlreadyExistsInBranchChildModels(model, sourceCorpProductId);
                    if (result)
                        break;
                }
            }
            return result;
        }

        private bool IsModelFormulaMoveAllowed(FiscalModelsCl targetModel, ModelCashFormulaCl sourceCashFormula)
        {
            var b = targetModel;
            // Refused for top-level targets and when any model below the target's top-level
            // ancestor already has the product, which includes the formula's current owner when it
            // is in the same branch.
            return targetModel.ParentId != -1 && !FormulaAlreadyExistsInBranchChildModels(GetBranchModel(b), sourceCashFormula.CorpProductId);
        }

        /// <summary>
        /// A model cannot be dropped on itself, on its current parent or on one of its own
        /// descendants, nor where a sibling already has the same label.
        /// </summary>
        private bool IsModelMoveAllowed(FiscalModelsCl targetModel, FiscalModelsCl sourceModel)
        {
            if (targetModel == sourceModel || targetModel == sourceModel.Parent)
                    return false;
            for (var anc = targetModel.Parent; anc != null; anc = anc.Parent)
                if (ReferenceEquals(anc, sourceModel))
                    return false;
            
            var currentBranchModel = targetModel;
            if (LabelAlreadyExistsInParent(currentBranchModel, sourceModel))
                return false;

            return true;
        }


        /// <summary>
        /// Compares trimmed, lower-cased labels with the parent's direct children, excluding a
        /// child with the same template id so the model does not collide with itself. For example "
        /// Tax " matches "tax".
        /// </summary>
        private bool LabelAlreadyExistsInParent(FiscalModelsCl parentModel, FiscalModelsCl label)
        {
            var result = false;
            if (parentModel == null)
                return result;
            foreach (var model in parentModel.ChildModels)
            {
                if (model.Label.Trim().ToLower() == label.Label.Trim().ToLower() && model.ModelCashTemplateId != label.ModelCashTemplateId)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Compares the label with the given model and each ancestor up to the top level; unlike
        /// the sibling check, no model is excluded by template id.
        /// </summary>
        private bool LabelAlreadyExistsInAncestry(FiscalModelsCl parentModel, FiscalModelsCl label)
        {
            var result = false;
            if (parentModel == null)
                return false;
            if (parentModel.Label.Trim().ToLower() == label.Label.Trim().ToLower())
            {
                result = true;
            }
            if(result == false)
                result = LabelAlreadyExistsInAncestry((FiscalModelsCl)parentModel.Parent, label);
            return result;
        }

        /// <summary>
        /// Checks the branch's direct children, then recurses into deeper levels, excluding the
        /// model's own template id at each level.
        /// </summary>
        private bool LabelAlreadyExistsInBranch(FiscalModelsCl branchModel, FiscalModelsCl label)
        {
            var result = false;
            if (branchModel == null)
                return result;
            result = LabelAlreadyExistsInParent(branchModel, label);
            if (result == false)
            {
                foreach (var model in branchModel.ChildModels)
                {
                    if (model.Label.Trim().ToLower() == label.Label.Trim().ToLower()
                        && model.ModelCashTemplateId != label.ModelCashTemplateId)
                        return true;

                    if (model.ChildModels.Count > 0)
                    {
                        result = LabelAlreadyExistsInBranch(model, label);
                        if (result)
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds an unsaved formula for the product, with ReportStream -1 and the reference
        /// product as ReportProduct; null in gives null.
        /// </summary>
        private ModelCashFormulaCl CreateModelFormulaFromAvailableFormula(CorpProductCl sourceAvailableCashFormula)
        {
            if (sourceAvailableCashFormula == null)
                return null;
            return new ModelCashFormulaCl
            {
                CorpProductId = sourceAvailableCashFormula.CorpProductId,
                Label = sourceAvailableCashFormula.Label,
                ReportStream = -1,
                ReportProduct = CorpProductCl.ReferenceId,
                Dirty = RecordStatus.Insert
            };
        }

        /// <summary>
        /// A FiscalModelsCl parent loses the child and has its leaf flag recomputed; any other
        /// parent, including null, means the model is removed from the top-level collection. The
        /// removal reaches the collection handler, which saves it only if the model is marked
        /// Delete.
        /// </summary>
        private void DetachSourceModelFromParent(FiscalModelsCl sourceModel, ISelectedModel model)
        {
            if (model is FiscalModelsCl fModel)
            {
                fModel.ChildModels.Remove(sourceModel);
                SafeRefresh(fModel.ChildModelsView);
                fModel.RefreshIsLeafModel();
            }
            else
            {
                ChildModels.Remove(sourceModel);
                SafeRefresh(ChildModelsView);
            }
        }


        /// <summary>
        /// Re-parents the model in both the UI collection and the target's structure list, and
        /// updates the data-layer root list. The model is marked Change only after the add, so the
        /// collection handler sees the status it had before the move.
        /// </summary>
        private void AddSourceModelToTargetModel(FiscalModelsCl targetModel, FiscalModelsCl sourceModel)
        {
            if (targetModel == null || sourceModel == null)
                return;
            sourceModel.Parent = targetModel;
            targetModel.ChildModels.Add(sourceModel);
            ((FiscalModelsStruc)targetModel).childModels.Add(sourceModel);
            Instance.UpdateDalList(targetModel);
            ExpandModel(targetModel);
            SafeRefresh(targetModel.ChildModelsView);
            targetModel.RefreshIsLeafModel();
            sourceModel.Dirty = RecordStatus.Change;
        }

        private void DetachCashFormulaFromSourceModel(ModelCashFormulaCl sourceCashFormula)
        {
            var par = sourceCashFormula.Parent as FiscalModelsCl;
            if (par == null)
                return;
            par.FormulaList.Remove(sourceCashFormula);
            SafeRefresh(par.FormulaListView);
        }

        /// <summary>
        /// Points the variable at the container loaded for the target's template, writes it to the
        /// data layer and saves the model. The target is then expanded and its static-variable list
        /// re-sorted.
        /// </summary>
        private void AddStaticVariableToTargetModel(FiscalModelsCl targetModel, StaticVariableDeckCl sourceStaticVariable)
        {
            var tempTarget = targetModel;
            var variable = sourceStaticVariable;
            var modelAndChildren = new SortableObservableCollection<MctStaticVariablesCl>();
            var svf = new MctStaticVariablesCl();
            svf.LoadList(modelAndChildren, tempTarget.ModelCashTemplateId);

            var mts = modelAndChildren.FirstOrDefault(y => y.ModelCashTemplateId == tempTarget.ModelCashTemplateId);
            variable.Parent = mts;
            tempTarget.AddStaticVariableToDal(variable, true);
            tempTarget.UpdateStruc(FiscalModelsClass.FiscalModelsClassInstance.setById(tempTarget), true);
            ModelsChanged = true;
            ExpandModel(tempTarget);
            tempTarget.StaticVariableList.Sort(x => x.Label, ListSortDirection.Ascending);
            SafeRefresh(tempTarget.StaticVariableListView);
        }

        private void AddStaticVariableToTargetModel(FiscalModelsCl targetModel, CorpStaticVariableCl sourceStaticVariable)
        {
            var tempTarget = targetModel;
            // A corp static variable is turned into a deck variable by an explicit conversion; the
            // steps after that match the deck overload above.
            var variable = (StaticVariableDeckCl)sourceStaticVariable;
            var modelAndChildren = new SortableObservableCollection<MctStaticVariablesCl>();
            var svf = new MctStaticVariablesCl();
            svf.LoadList(modelAndChildren, tempTarget.ModelCashTemplateId);

            var mts = modelAndChildren.FirstOrDefault(y => y.ModelCashTemplateId == tempTarget.ModelCashTemplateId);
            variable.Parent = mts;
            tempTarget.AddStaticVariableToDal(variable, true);
            tempTarget.UpdateStruc(FiscalModelsClass.FiscalModelsClassInstance.setById(tempTarget), true);
            ModelsChanged = true;
            ExpandModel(tempTarget);
            tempTarget.StaticVariableList.Sort(x => x.Label, ListSortDirection.Ascending);
            SafeRefresh(tempTarget.StaticVariableListView);
        }

        private void AddCashFormulaToTargetModel(FiscalModelsCl targetModel, ModelCashFormulaCl sourceCashFormula)
        {
            
            // Re-targets the formula to the model and writes it to the data layer, realigning the
            // model's first static-variable container to the same template id.
            sourceCashFormula.Parent = targetModel;
            sourceCashFormula.ModelCashTemplateId = targetModel.ModelCashTemplateId;
            targetModel.AddFormulaToDal(sourceCashFormula);
            if (targetModel.MctStaticVariableList.Count > 0 && targetModel.MctStaticVariableList[0].ModelCashTemplateId != targetModel.ModelCashTemplateId)
                targetModel.MctStaticVariableList[0].ModelCashTemplateId= targetModel.ModelCashTemplateId;
            // BinarySearch with a ModelCashFormulaCl comparer returns the bitwise complement of
            // the insertion point when the item is absent: -3 means insert at index 2. A formula
            // found already in the list is not inserted again.
            var c = targetModel.FormulaList.BinarySearch(sourceCashFormula, new ModelCashFormulaCl());
            if (c < 0)
                targetModel.FormulaList.Insert(~c, sourceCashFormula);
            sourceCashFormula.UpdateStruc(ModelCashFormulaClass.ModelCashFormulaClassInstance.setById(sourceCashFormula));
            ModelsChanged = true;
            ExpandModel(targetModel);
            SafeRefresh(targetModel.FormulaListView);
            PhdEventMgrCl.EventManager.Fire("CashTemplates_ListChanged", this, new PhdEventArgs<string>("Added", sourceCashFormula.ModelCashTemplateId));
        }

        /// <summary>
        /// Adds the model to ExpandedModels once; it is never added twice.
        /// </summary>
        private void ExpandModel(FiscalModelsCl model)
        {
            if (!ExpandedModels.Contains(model))
                ExpandedModels.Add(model);
        }

        /// <summary>
        /// Pairs the new model with "Label" so whatever binds ItemToEdit can open that property for
        /// editing.
        /// </summary>
        private void PutModelIntoEditMode(FiscalModelsCl newModel)
        {
            ItemToEdit = new KeyValuePair<object, string>(newModel, "Label");
        }

        private void ToggleAllExpandedExecute(bool expand)
        {
            ExpansionState = expand;
        }

        private int _selectedTab;

        public ObservableCollection<object> ExpandedModels
        {
            get => _expandedModels;
            set
            {
                _expandedModels = value;
                RaisePropertyChanged("ExpandedModels");
            }
        }

        public KeyValuePair<object, string> ItemToEdit
        {
            get => _itemToEdit;
            set
            {
                _itemToEdit = value;
                RaisePropertyChanged("ItemToEdit");
            }
        }


        public bool? ExpansionState
        {
            get => _expansionState;
            set
            {
                // Changes only when a value is given and differs from the current one (or the
                // current one is null), or when a current value is replaced by null. Setting true
                // while already true raises nothing, which is why FilterText sets false before
                // true.
                if ((value.HasValue && (!_expansionState.HasValue || _expansionState.Value != value.Value)) ||
                    (_expansionState.HasValue && !value.HasValue))
                {
                    _expansionState = value;
                    RaisePropertyChanged("ExpansionState");
                }
            }
        }

        public List<FiscalModelsCl> SelectedModelTree
        {
            get => _selectedModelTree;
            set
            {
                _selectedModelTree = value;
                RaisePropertyChanged("SelectedModelTree");
            }
        }

        public SortableObservableCollection<FiscalModelsCl> SelectedPools
        {
            get => _selectedPools;
            set
            {
                _selectedPools = value;
                RaisePropertyChanged("SelectedPools");
            }
        }

        /// <summary>
        /// Re-announces the four panel visibilities without changing the tab.
        /// </summary>
        public void RefreshTabs()
        {
            RaisePropertyChanged("CashFormulasVisibility");
            RaisePropertyChanged("StaticVariablesVisibility");
            RaisePropertyChanged("TrancheVisibility");
            RaisePropertyChanged("BalancePoolVisibility");
        }

        /// <summary>
        /// Prefers the first in-use model. Without one, it takes the first applied top-level model
        /// in applied-only mode, or the first top-level model otherwise.
        /// </summary>
        public void SelectModel()
        {
            var f = FindApplied();
            if (f == null)
                SelectedFiscalModel = OnlyApplied ? ChildModels?.FirstOrDefault(x => x.IsApplied) : ChildModels?.FirstOrDefault();
            else
                SelectedFiscalModel = f;
        }

        private bool _showExpansion;
        /// <summary>
        /// Double-checked locking builds the shared instance once. Every event registration is
        /// stored in a field so it can be removed later. _csVm is published before
        /// InitializeFiscalModels so that code reached during initialization that reads Instance
        /// gets this object.
        /// </summary>
        public static FiscalModelsClassViewModel Instance
        {
            get
            {
                if (_csVm == null)
                {
                    Initializing = true;
                    lock (StopLock)
                    {
                        if (_csVm != null)
                        {
                            return _csVm;
                        }
                        var vm = new FiscalModelsClassViewModel();
                        vm._onCaseChanging = vm.OnCaseChanging;
                        vm.LclEvent.addEventItem("Case_Changed", vm._onCaseChanging);
                        vm._onImportCompleted = vm.OnImportCompleted;
                        vm.LclEvent.addEventItem(EventList.CashTemplates.ImportCompleted, vm._onImportCompleted);
                        vm._onStaticVariableRemoved = vm.OnStaticVariableRemoved;
                        vm.LclEvent.addEventItem(EventList.StaticVariables.Removed, vm._onStaticVariableRemoved);
                        vm._onLoginComplete = vm.OnLoginComplete;
                        vm.LclEvent.addEventItem("Login_Success", vm._onLoginComplete);
                        vm._onOnlyApplied = vm.OnOnlyApplied;
                        // The static-variable ExpandAll event is handled by OnOnlyApplied, which
                        // expands the model tree.
                        vm.LclEvent.addEventItem(EventList.StaticVariables.ExpandAll, vm._onOnlyApplied);
                        vm._onProductLabelChanged = vm.OnFormulaLabelChanged;
                        vm.LclEvent.addEventItem(EventList.CorpProducts.LabelChanged, vm._onProductLabelChanged);
                        vm._onStaticVariableLabelChanged = vm.OnStaticVariableLabelChanged;
                        vm.LclEvent.addEventItem(EventList.StaticVariables.LabelChanged, vm._onStaticVariableLabelChanged);
                        // The product drop command shares the static-variable drop handler but is
                        // gated by CanDropStatVar instead of DropItemsCanExecute.
                        vm.DropProductCommand = new DelegateCommand<DropCommandParameterNew>(vm.DropStatVarExecute, vm.CanDropStatVar);
                        _csVm = vm;
                        _csVm.InitializeFiscalModels();
                    }
                    Initializing = false;
                }
                return _csVm;
            }
        }

        public bool ShowExpansion
        {
            get => _showExpansion;
            set
            {
                if (_showExpansion == value)
                    return;
                _showExpansion = value;
                RaisePropertyChanged("ShowExpansion");
            }
        }

        /// <summary>
        /// Resolves the target model from the drop target: the model itself, a container's Parent,
        /// a deck's grandparent, or the grandparent of a segment's deck. A model deck may be
        /// dropped only onto a deck of Model type. A corp static variable is accepted only when the
        /// target does not already list it. With no data the drop is allowed.
        /// </summary>
        private bool CanDropStatVar(DropCommandParameterNew parameter)
        {
            if (parameter.TargetObject is FiscalModelsCl tg)
            {
            }
            else
            {
                if (parameter.TargetObject is MctStaticVariablesCl vg)
                {
                    tg = vg.Parent;
                }
                else if (parameter.TargetObject is StaticVariableDeckCl vg2)
                {
                    tg = vg2.Parent.Parent;
                }
                else
                {
                    if (!(parameter.TargetObject is ModelDeckSegmentEditorCl vg1))
                        return false;
                    if (vg1.Deck != null)
                        tg = vg1.Deck.Parent.Parent;
                    else
                        return false;
                }
                if (tg == null)
                    return false;
            }
            if (parameter.Data is IList<object> dropptions && dropptions.Count > 0)
            {
                if (dropptions[0] is ModelDeckModelsCl)
                {
                    return parameter.TargetObject is StaticVariableDeckCl s2 && s2.TypeOf == StaticVarTypeEnum.Model;
                }
                else
                {
                    var statVar = dropptions[0] as CorpStaticVariableCl;
                    return statVar != null && tg.VariablesList.All(x => x.CorpStaticVariableId != statVar.CorpStaticVariableId);
                }
            }
            return true;
        }

        /// <summary>
        /// The drop handler used by both drop commands. It resolves the target model from the same
        /// target kinds as CanDropStatVar; for a corp static variable dropped on the root area the
        /// target is the innermost selected pool. Any other target with a dragged model moves that
        /// model to the top level. The remaining branches handle models, formulas, available
        /// products and static variables.
        /// </summary>
        private void DropStatVarExecute(DropCommandParameterNew parameter)
        {
            if (parameter == null ||
                parameter.Data == null ||
                parameter.TargetObject == null)
                return;
            var dropptions = parameter.Data as IList<object>;
            if (dropptions == null || !dropptions.Any())
                return;
            var drp = dropptions[0];
            var sourceModel = drp as FiscalModelsCl;
            var targetParent = parameter.TargetObject as FiscalModelsCl;
            if (targetParent == null)
            {
                if (parameter.TargetObject is MctStaticVariablesCl mst)
                {
                    targetParent = mst.Parent;
                }
                else if (parameter.TargetObject is StaticVariableDeckCl mst2)
                {
                    targetParent = mst2.Parent.Parent;
                }
                else if (parameter.TargetObject is ModelDeckSegmentEditorCl mst3)
                {
                    if (mst3.Deck != null)
                        targetParent = mst3.Deck.Parent.Parent;
                }
                else if (parameter.TargetObject == this && drp is CorpStaticVariableCl && SelectedPools != null && SelectedPools.Any())
                {
                    targetParent = SelectedPools.Last();
                }
                else
                {
                    if (sourceModel == null)
                        return;
                    if (sourceModel?.Parent != null)
                    {
                        var tempModel = sourceModel.Parent;
                        DetachSourceModelFromParent(sourceModel, sourceModel.Parent);
                        tempModel.ChildModels.Remove(sourceModel);
                        SafeRefresh(tempModel.ChildModelsView);
                        // Clearing Parent makes the model top-level before it joins WorkList.
                        sourceModel.Parent = null;
                    }
                    WorkList.Add(sourceModel);
                    sourceModel.UpdateStruc(FiscalModelsClass.FiscalModelsClassInstance.setById(sourceModel), true);
                    WorkList.Sort(x => x.Label, ListSortDirection.Ascending);

                    UpdateModel(sourceModel);

                     return;
                }

                if (targetParent == null && sourceModel == null) return;
            }

            if (sourceModel != null)
            {
                if (targetParent == null)
                {
                    var t = parameter.TargetObject as FiscalModelsClassViewModel;
                    if (t == null) return;

                    DetachSourceModelFromParent(sourceModel, sourceModel.Parent);
                    t.WorkList.Add(sourceModel);
                    sourceModel.UpdateStruc(FiscalModelsClass.FiscalModelsClassInstance.setById(sourceModel), true);
                    t.WorkList.Sort(x => x.Label, ListSortDirection.Ascending);

                    UpdateModel(sourceModel);
                }
                else
                {
                    // The model leaves its old parent, or the root collection when it had none,
                    // before being re-parented under the target; an applied model then makes the
                    // target branch keep a single applied model.
                    if (sourceModel.Parent != null)
                    {
                        var tempModel = sourceModel.Parent;
                        DetachSourceModelFromParent(sourceModel, sourceModel.Parent);
                        tempModel.ChildModels.Remove(sourceModel);
                        SafeRefresh(tempModel.ChildModelsView);
                    }
                    else
                        ChildModels.Remove(sourceModel);

                    AddSourceModelToTargetModel(targetParent, sourceModel);
                    sourceModel.UpdateStruc(FiscalModelsClass.FiscalModelsClassInstance.setById(sourceModel), true);
                    targetParent.ChildModels.Sort(x => x.Label, ListSortDirection.Ascending);

                    UpdateModel(sourceModel);

                    if (sourceModel.IsApplied)
                    {
                        Instance.EnsureSingleModelInBranchIsApplied(sourceModel);
                        FiscalModelsClass.FiscalModelsClassInstance.CheckChain(sourceModel);
                    }
                }

                SafeRefresh(ChildModelsView);
                return;
            }

            // A model formula is moved from its owner to the target, marked Change and saved.
            var sourceCashFormula = drp as ModelCashFormulaCl;
            if (sourceCashFormula != null)
            {
                sourceModel = sourceCashFormula.Parent as FiscalModelsCl;
                if (sourceModel != null || targetParent != null)
                {
                    DetachCashFormulaFromSourceModel(sourceCashFormula);
                    AddCashFormulaToTargetModel(targetParent, sourceCashFormula);
                    sourceCashFormula.Dirty = RecordStatus.Change;
                    sourceCashFormula.UpdateStruc(ModelCashFormulaClass.ModelCashFormulaClassInstance.setById(sourceCashFormula));
                }
                return;
            }

            // An available product is turned into a new formula on the target; a null target
            // leaves it unused.
            var sourceAvailableCashFormula = drp as CorpProductCl;
            if (sourceAvailableCashFormula != null)
            {
                sourceCashFormula = CreateModelFormulaFromAvailableFormula(sourceAvailableCashFormula);
                if (sourceCashFormula != null && targetParent != null)
                    AddCashFormulaToTargetModel(targetParent, sourceCashFormula);
                return;
            }
            var dd = parameter.Data as IList<object>;
            if (dd != null && dd.Count > 0)
            {
                var statVar = dd[0] as CorpStaticVariableCl;
                if (statVar == null)
                {
                    var sVar = parameter.TargetObject as StaticVariableDeckCl;
                    if (sVar == null)
                        return;
                    // A model deck dropped on a deck variable replaces that variable's deck. The
                    // corp variable and the target are marked Change, the target's first container
                    // is saved, and the tree is refreshed.
                    var mdVar = dd[0] as ModelDeckModelsCl;
                    if (mdVar != null)
                    {
                        sVar.ModelDeck = (ModelDeckEditorCl)mdVar;
                        ((StaticVarDeckStruc)sVar).CorpStaticVariable.Status = RecordStatus.Change;
                        targetParent.Dirty = RecordStatus.Change;
                        MCTStaticVariablesClass.MCTStaticVariablesClassInstance.setById(targetParent.MctStaticVariableList[0]);
                        sVar.ModelChanged();
                        ChildModelsView.Refresh();
                    }
                    return;
                }
                // The target must have a saved container before a variable can be added to it; an
                // existing container is realigned to the target's template id.
                if (targetParent.MctStaticVariableList.Count <= 0)
                {
                    var ms = new MctStaticVariablesCl(new ModelCashTemplateStruc()
                    {
                        IsPublished = true,
                        Label = targetParent.Label,
                        parentId = targetParent.ParentId,
                        ModelCashTemplateId = targetParent.ModelCashTemplateId
                    });
                    ms.Save();
                    targetParent.MctStaticVariableList.Insert(0, ms);
                }
                else
                {
                    if (targetParent.MctStaticVariableList[0].ModelCashTemplateId != targetParent.ModelCashTemplateId)
                        targetParent.MctStaticVariableList[0].ModelCashTemplateId = targetParent.ModelCashTemplateId;
                }
                // Adds the variable, saves the container through UpdateMctStatidVariables (which
                // marks the returned records Clean) and passes it to the static-variable view
                // model.
                targetParent.MctStaticVariableList[0].AddStaticVariable(statVar, null);
                targetParent.MctStaticVariableList[0].SetStruc(UpdateMctStatidVariables(targetParent.MctStaticVariableList[0]));
                MctStaticVariablesViewModel.Instance.UpdateTemplate(targetParent.MctStaticVariableList[0]);

                var sv = targetParent.StaticVariableList.FirstOrDefault(x => x.CorpStaticVariableId == statVar.CorpStaticVariableId);
                // When the target's template is linked to the current case, the case-level value
                // for the new variable is read and added to the case. The method stops there if
                // the returned record belongs to another template.
                if (CurrentCaseClass.CurrentCaseClassInstance.CaseTemplateLinks.Any(x => x.ModelCashtemplateId == targetParent.ModelCashTemplateId))
                {
                    var staticV =
                        CurrentCaseClass.CurrentCaseClassInstance.readNewModelStaticVar(targetParent.ModelCashTemplateId,
                                                                                            statVar.CorpStaticVariableId, 0);

                    if (staticV.ModelCashTemplateId != targetParent.ModelCashTemplateId)
                        return;
                    CurrentCaseCl.Instance.StaticVariables.Add((CaseOverStaticVarCl)staticV);
                }

                targetParent.IsSelected = true;
                targetParent.IsSelection = true;
                RefreshStaticVariables();
                CurrentCaseCl.Instance.EventMgr.Fire(EventList.StaticVariables.ExpandAll, this, new PhdEventArgs<string>(EventList.StaticVariables.ExpandAll, null));
            }
        }

        private void RefreshStaticVariables()
        {
            CorpStaticVariableViewModel.Instance.Load();
            CorpStaticVariableViewModel.Instance.RefreshStaticVariables();
        }

        /// <summary>
        /// Saves the container and takes the structure returned by setById. In it, each variable
        /// and segment is marked Clean, and each segment's ModelDeckId is aligned with its deck: a
        /// segment holding -12 under a deck with id 40 is set to 40.
        /// </summary>
        public static MCTemplateStaticVarStruc UpdateMctStatidVariables(MctStaticVariablesCl StatVarCl)
        {
            MCTemplateStaticVarStruc vStruc = MCTStaticVariablesClass.MCTStaticVariablesClassInstance.setById(StatVarCl);
            foreach (var structStaticVariableDeckStruc in vStruc.StaticVariableList)
            {
                structStaticVariableDeckStruc.Status = RecordStatus.Clean;
                foreach (var structModelDeckSegmentEditorStruc in structStaticVariableDeckStruc.ModelDeck.Segments)
                {
                    if (structModelDeckSegmentEditorStruc.ModelDeckId != structStaticVariableDeckStruc.ModelDeck.ModelDeckId)
                    {
                        structModelDeckSegmentEditorStruc.ModelDeckId =
                            structStaticVariableDeckStruc.ModelDeck.ModelDeckId;
                    }
                    structModelDeckSegmentEditorStruc.Status = RecordStatus.Clean;
                }
            }
            return vStruc;
        }

        /// <summary>
        /// Disposal is queued on the dispatcher so it runs on the UI thread after the current work;
        /// the next Instance read then builds a new object.
        /// </summary>
        public static void ClearInstance()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
            {
                _csVm?.Dispose();
                _csVm = null;
                return null;
            }), null);
        }

        public bool IsDesignMode()
        {
            // Reads the default of WPF's IsInDesignMode property, which the designer sets to true.
            return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
        }
        #endregion
        #region productGrab
        private phdBaseListCl<CorpProductStruc> DalProdList { get; set; }
        #endregion
        #region notes Editor
        public ICommand DropProductCommand { get; private set; }
        private bool _formulaSelected;

        /// <summary>
        /// PropertyChanged is raised with the loading counter raised, so collection changes it sets
        /// off are ignored by OnChildModelsCollectionChanged.
        /// </summary>
        public bool FormulaSelected
        {
            get => _formulaSelected;
            set
            {
                _formulaSelected = value;
                IncLoading();
                RaisePropertyChanged("FormulaSelected");
                DecLoading();
            }
        }
        private ModelCashFormulaCl _selectedModelCashFormula;
        private int _currentCase;
        public ModelCashFormulaCl SelectedModelCashFormula
        {
            get
            {
                return _selectedModelCashFormula;
            }
            set
            {
                // The static formula loading counter stays raised for the whole setter and is
                // lowered in finally, even on the early returns. A new formula makes its parent
                // the notes selection and records the current case id. The previously selected
                // formula is validated when both its formula id and its template differ from the
                // new one.
                try
                {
                    PhdBaseCl<ModelCashFormulaCl>.IncrementLoading();
                    if (_selectedModelCashFormula == value)
                        return;
                    ModelCashFormulaCl previousSelectedItem = _selectedModelCashFormula;
                    _selectedModelCashFormula = value;
                    if (value == null)
                        return;
                    _currentCase = CurrentCaseCl.Instance.CaseId;
                    SelectedModelForNotes = _selectedModelCashFormula.Parent;
                    SetModelsListForNotes();
                    IncLoading();
                    RaisePropertyChanged("FormulaSelected");
                    DecLoading();
                    RaisePropertyChanged("SelectedModelCashFormula");
                    if (_selectedModelCashFormula != null && previousSelectedItem != null &&
                        previousSelectedItem.ModelCashFormulaId != _selectedModelCashFormula.ModelCashFormulaId &&
                        previousSelectedItem.ModelCashTemplateId != _selectedModelCashFormula.ModelCashTemplateId)
                    {
                        var rem = previousSelectedItem.Validate();
                    }
                }
                catch (Exception e)
                {
                    LogCl.Instance.GuiLogError(e);
                }
                finally
                {
                    PhdBaseCl<ModelCashFormulaCl>.DecrementLoading();
                }
            }
        }
        private SortableObservableCollection<CorpProductCl> _productList;
        /// <summary>
        /// Cached until empty. Pseudo and Cash products are excluded. When the list has more than
        /// one item, Reference is inserted at index 0 and Investment at index 1 if missing; for
        /// example five products without either become Reference, Investment and the five.
        /// </summary>
        public ListCollectionView ProductList
        {
            get
            {
                if (IsDesignMode())
                    return new ListCollectionView(new SortableObservableCollection<CorpProductCl>());
                if (_productList.IsNull() || _productList.Count < 1)
                {
                    _productList = new SortableObservableCollection<CorpProductCl>();
                    var result = CorpProductViewModel.Instance.LoadIncludeCase();
                    var products = result.Where(wl => wl.TypeOf != (int)Product_TypesEnum.Pseudo && wl.TypeOf != (int)Product_TypesEnum.Cash && wl.TypeOf != (int)Product_TypesEnum.Cash);
                    foreach (var prod in products)
                        _productList.Add(prod);
                    if (!_productList.Any(c => c.CorpProductId == CorpProductCl.ReferenceId) && _productList.Count > 1)
                    {
                        var refer = new CorpProductStruc() { CorpProductId = CorpProductCl.ReferenceId, Label = "Reference" };
                        _productList.Insert(0, (CorpProductCl)refer);
                    }
                    if (!_productList.Any(c => c.CorpProductId == CorpProductCl.InvestmentId) && _productList.Count > 1)
                    {
                        var refer = new CorpProductStruc() { CorpProductId = CorpProductCl.InvestmentId, Label = "Investment" };
                        _productList.Insert(1, (CorpProductCl)refer);
                    }
                }
                return _productList.CollectionView;
            }
        }

        /// <summary>
        /// Drops the cached stream, product and investment lists so their next read reloads them;
        /// the interest list is not reset.
        /// </summary>
        public void ResetLists()
        {
            _streamList = null;
            RaisePropertyChanged("StreamList");
            _productList = null;
            RaisePropertyChanged("ProductList");
            _investmentCatList = null;
            RaisePropertyChanged("InvestmentCategoryList");
        }
        private SortableObservableCollection<StreamCl> _streamList;
        private SortableObservableCollection<InterestCl> _interestList;
        private SortableObservableCollection<CorpInvestmentCatCl> _investmentCatList;
        /// <summary>
        /// Built from the stream view model, keeping only StreamId &gt; 1, and cached until empty.
        /// </summary>
        public ListCollectionView StreamList
        {
            get
            {
                if (_streamList.IsNull() || _streamList.Count < 1)
                {
                    _streamList = new SortableObservableCollection<StreamCl>();
                    var csVm = CorpStreamViewModel.Instance;
                    csVm.Load();
                    foreach (var strm in csVm.WorkList.Where(wl => wl.StreamId > 1))
                        _streamList.Add(new StreamCl { Description = strm.Label, StreamId = strm.StreamId });
                }

                return _streamList.CollectionView;
            }
        }

        /// <summary>
        /// Built from the investment category view model, excluding id 0, and cached until empty.
        /// </summary>
        public ListCollectionView InvestmentCategoryList
        {
            get
            {
                if (_investmentCatList.IsNull() || _investmentCatList.Count < 1)
                {
                    _investmentCatList = new SortableObservableCollection<CorpInvestmentCatCl>();
                    var csvm = CorpInvestmentCatViewModel.Instance;
                    csvm.Load();
                    foreach (var ict in csvm.WorkList.Where(ic => ic.InvestmentCatId != 0))
                        _investmentCatList.Add(ict);
                }

                return _investmentCatList.CollectionView;
            }
        }

        /// <summary>
        /// A fixed list of three interest choices mapped to enum values, created once.
        /// </summary>
        public ListCollectionView InterestList
        {
            get
            {
                if (_interestList.IsNull())
                {
                    _interestList = new SortableObservableCollection<InterestCl>
                                        {
                                            new InterestCl { Description = "8/8", InterestId = (int)Ownership_InterestEnum.OWN_8_8 },
                                            new InterestCl { Description = "WI", InterestId = (int)Ownership_InterestEnum.Own_WI },
                                            new InterestCl { Description = "Net", InterestId = (int)Ownership_InterestEnum.Own_Ri }
                                        };
                }

                return _interestList.CollectionView;
            }
        }
        /// <summary>
        /// Visible only while a cash formula is selected; the inverse of NotesVisibility.
        /// </summary>
        public Visibility EditorVisibility
        {
            get
            {
                if (_selectedModelCashFormula != null)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
        #endregion

        #region ReferenceEvent handlers
        /// <summary>
        /// Applies a product's new label to every formula that references it, throughout the tree.
        /// </summary>
        private void OnFormulaLabelChanged(object sender, PhdEventArgs<string> ea)
        {
            if (ea.Data != null)
            {
                var product = ea.Data as CorpProductCl;
                if (product != null)
                {
                    for (int i = 0; i < ChildModels.Count; i++)
                    {
                        var model = ChildModels[i];
                        UpdateFormulaLabel(model, product.CorpProductId, product.Label);
                    }
                }
            }
        }

        /// <summary>
        /// Relabels matching formulas in this model, then recurses into each child.
        /// </summary>
        private void UpdateFormulaLabel(FiscalModelsCl model, int corpProductId, string label)
        {
            model.FormulaList.Where(x => x.CorpProductId == corpProductId).ForEach(y => y.Label = label);
            for (int i = 0; i < model.ChildModels.Count; i++)
            {
                var childModel = model.ChildModels[i];
                UpdateFormulaLabel(childModel, corpProductId, label);
            }
        }

        private bool updating = false;
        /// <summary>
        /// The updating flag drops nested calls made while labels are being rewritten, and
        /// FiscalModelsCl.LoadStatic is switched off for the duration. Null data does nothing.
        /// </summary>
        private bool OnStaticVariableLabelChanged(object sender, PhdEventArgs<string> ea)
        {
            if (ea.Data != null)
            {
                if (updating)
                    return false;
                updating = true;
                FiscalModelsCl.LoadStatic = false;
                var staticVariable = ea.Data as CorpStaticVariableCl;
                if (staticVariable != null)
                {
                    for (int i = 0; i < ChildModels.Count; i++)
                    {
                        var model = ChildModels[i];
                        UpdateStaticVariableLabel(model, staticVariable.CorpStaticVariableId, staticVariable.Label);
                    }
                }
                FiscalModelsCl.LoadStatic = true;
                updating = false;
            }
            return false;
        }

        /// <summary>
        /// Only entries whose label differs are rewritten; the method then recurses into each
        /// child.
        /// </summary>
        private void UpdateStaticVariableLabel(FiscalModelsCl model, int staticVariableId, string label)
        {
            if (model.VariablesList.Count > 0)
                model.VariablesList.Where(x => x.CorpStaticVariableId == staticVariableId && x.Label != label).ForEach(y => y.Label = label);
            for (int i = 0; i < model.ChildModels.Count; i++)
            {
                var childModel = model.ChildModels[i];
                UpdateStaticVariableLabel(childModel, staticVariableId, label);
            }
        }

        /// <summary>
        /// Handles the static-variable ExpandAll event by expanding the whole model tree.
        /// </summary>
        private bool OnOnlyApplied(object sender, PhdEventArgs<string> ea)
        {
            ExpansionState = true;
            return false;
        }

        /// <summary>
        /// Drops the shared reference so the next Instance read builds a new object, clears both
        /// selections, and unsubscribes this handler.
        /// </summary>
        private bool OnLoginComplete(object sender, PhdEventArgs<string> ea)
        {
            _csVm = null;
            SelectedModelCashFormula = null;
            SelectedFiscalModel = null;
            LclEvent.removeEventHandler(_onLoginComplete);
            return false;
        }

        /// <summary>
        /// Adds the deck to the model with its template id if the model lacks that variable, then
        /// expands the model and re-sorts its variables. Returns true when the data is not a deck
        /// or no model matches.
        /// </summary>
        private bool OnStaticVariableAdded(object sender, PhdEventArgs<string> ea)
        {
            var sdc = ea.Data as StaticVariableDeckCl;
            if (sdc == null)
                return true;

            var model = GetModelById(ChildModels, sdc.ModelCashTemplateId);
            if (model == null)
                return true;

            if (model.StaticVariableList.All(x => x.CorpStaticVariableId != sdc.CorpStaticVariableId))
            {
                model.AddStaticVariableToDal(sdc, false);
                ModelsChanged = true;
            }

            ExpandModel(model);
            model.StaticVariableList.Sort(x => x.Label, ListSortDirection.Ascending);
            SafeRefresh(model.StaticVariableListView);
            return false;
        }

        /// <summary>
        /// Removes the matching variable from the model with the deck's template id and refreshes
        /// its list; returns true when the data is not a deck or no model matches.
        /// </summary>
        private bool OnStaticVariableRemoved(object sender, PhdEventArgs<string> ea)
        {
            var sdc = ea.Data as StaticVariableDeckCl;
            if (sdc == null)
                return true;

            var model = GetModelById(ChildModels, sdc.ModelCashTemplateId);
            if (model == null)
                return true;

            var sv = model.StaticVariableList.FirstOrDefault(x => x.CorpStaticVariableId == sdc.CorpStaticVariableId);
            if (sv != null)
            {
                model.StaticVariableList.Remove(sv);
                ModelsChanged = true;
            }

            SafeRefresh(model.StaticVariableListView);
            return false;
        }

        /// <summary>
        /// Reloads the static-variable view model and tags the case load on the data layer. It then
        /// leaves applied-only mode, which refreshes the tree, and refreshes the views.
        /// </summary>
        private bool OnImportCompleted(object sender, PhdEventArgs<string> ea)
        {
            MctStaticVariablesViewModel.Instance.LoadFromDalList(OnlyApplied);
            if (_workList != null)
                FiscalModelsClass.FiscalModelsClassInstance.SetTagsCaseLoad(GetList());
            OnlyApplied = false;
            RefreshModelAndFormulaViews();
            return false;
        }

        /// <summary>
        /// Copies the top-level models into a new data-layer list of structures.
        /// </summary>
        private phdBaseListCl<FiscalModelsStruc> GetList()
        {
            var retList = new phdBaseListCl<FiscalModelsStruc>();
            _workList.ForEach(a => retList.Add(a));
            return retList;
        }

        /// <summary>
        /// Depth-first, pre-order search: each top-level model is tested before its subtree, and
        /// the first InUse model is returned.
        /// </summary>
        public FiscalModelsCl FindApplied()
        {
            foreach (var child in ChildModels)
            {
                if (child.InUse)
                    return child;
                var temp = FindApplied(child);
                if (temp != null)
                    return temp;
            }

            return null;
        }

        /// <summary>
        /// Same pre-order InUse search starting below the given model; the model itself is not
        /// tested.
        /// </summary>
        public static FiscalModelsCl FindApplied(FiscalModelsCl pId)
        {
            foreach (var child in pId.ChildModels)
            {
                if (child.InUse)
                    return child;
                var temp = FindApplied(child);
                if (temp != null)
                    return temp;
            }

            return null;
        }

        /// <summary>
        /// Commits any open grid edit, tags the case load, and refreshes the views. If the first
        /// in-use model differs from the current selection, it is selected on the dispatcher; in
        /// applied-only mode the old selection is cleared first, so the switch always happens.
        /// </summary>
        private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            if (ChildModelsView is ListCollectionView view)
            {
                if (view.IsAddingNew || view.IsEditingItem)
                {
                    view.CommitEdit();
                }
            }
            if (_workList != null)
                FiscalModelsClass.FiscalModelsClassInstance.SetTagsCaseLoad(GetList());
            var mod = Instance.SelectedFiscalModel;
            RefreshModelAndFormulaViews();
            var model = this.FindApplied();
            if (model != null && mod != model)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
                {
                    if (Instance.OnlyApplied)
                        Instance.SelectedFiscalModel = null;
                    if (Instance.SelectedFiscalModel == null)
                    {
                        Instance.SelectedFiscalModel = model;
                        model.IsSelected = true;
                        model.IsSelection = true;
                        CurrentCaseCl.Instance.EventMgr.Fire(EventList.StaticVariables.ExpandAll, this, new PhdEventArgs<string>(EventList.StaticVariables.ExpandAll, null)); 
                    }
                    return null;
                }), null);
            }
            if (OnlyApplied)
                CurrentCaseCl.Instance.EventMgr.Fire(EventList.StaticVariables.ExpandAll, this, new PhdEventArgs<string>(EventList.StaticVariables.ExpandAll, null));
            return false;
        }

        /// <summary>
        /// Records the Ids of expanded models; ChildModelsView yields only items passing its
        /// filter, so hidden models are not recorded.
        /// </summary>
        private void RetainExpansion(ICollectionView sourceCollection)
        {
            if (retainedModels == null)
                retainedModels = new List<int>();
            foreach (FiscalModelsCl model in sourceCollection)
            {
                if (model.IsExpanded) retainedModels.Add(model.Id);
                RetainExpansion(model.ChildModelsView);
            }
        }

        /// <summary>
        /// Re-expands visible models whose Id was recorded; does nothing when nothing was recorded.
        /// </summary>
        private void RestoreExpansion(ICollectionView sourceCollection)
        {
            if (retainedModels == null || retainedModels.Count <= 0) return;
            foreach (FiscalModelsCl model in sourceCollection)
            {
                if (retainedModels.Contains(model.Id)) model.IsExpanded = true;
                RestoreExpansion(model.ChildModelsView);
            }
        }

        /// <summary>
        /// Expansion is captured before Load replaces the models and is restored by Id afterward.
        /// Filters, handlers and commands are recreated in between, and the views are refreshed
        /// before the restore.
        /// </summary>
        private void InitializeFiscalModels()
        {
            retainedModels = new List<int>();
            RetainExpansion(ChildModelsView);
            Load();
            InitializeDataForModelHierarchy();
            InitializeCommandsForModelHierarchy();
            InitializeDataForNotesEditor();
            RefreshModelAndFormulaViews();
            WorkList.MoveCurrentToFirst();
            RestoreExpansion(ChildModelsView);
            retainedModels = null;
        }

        /// <summary>
        /// Copies the corp variable's new label onto every matching deck in the given models and
        /// their descendants, refreshing each model's view.
        /// </summary>
        public void UpdateStaticVariable(ICollection<FiscalModelsCl> CMV, CorpStaticVariableCl statVar)
        {
            foreach (var model in CMV)
            {
                foreach (var statVarDeck in model.StaticVariableList.Where(x => x.CorpStaticVariableId == statVar.CorpStaticVariableId))
                {
                    statVarDeck.Label = statVar.Label;
                    model.StaticVariableListView.Refresh();
                }

                if (model.ChildModels.Any())
                {
                    UpdateStaticVariable(model.ChildModels, statVar);
                }
            }
        }

        /// <summary>
        /// Searches top-level models, and below them, for the model whose Id matches, not its
        /// template id. It returns a shallow clone of the link start date of that model's first
        /// deck for the variable, or null.
        /// </summary>
        public CorpLinkDateStruc GetStaticVariableLinkDate(int pModelId, int pStatVarId)
        {
            foreach (var model in ChildModels)
            {
                if (model.Id == pModelId)
                {
                    foreach (var statVarDeck in model.StaticVariableList.Where(x => x.CorpStaticVariableId == pStatVarId))
                    {
                        return statVarDeck.ModelDeck.LinkStartDate.ShallowClone();
                    }
                }
                else
                {
                    var found = model.ChildModels.Any() ? GetStaticVariableLinkDate(model.ChildModels, pModelId, pStatVarId) : null;
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Same Id-based search starting from a given collection.
        /// </summary>
        public CorpLinkDateStruc GetStaticVariableLinkDate(ICollection<FiscalModelsCl> CMV, int pModelId, int pStatVarId)
        {
            foreach (var model in CMV)
            {
                if (model.Id == pModelId)
                {
                    foreach (var statVarDeck in model.StaticVariableList.Where(x => x.CorpStaticVariableId == pStatVarId))
                    {
                        return statVarDeck.ModelDeck.LinkStartDate.ShallowClone();
                    }
                }
                else
                {
                    var found = model.ChildModels.Count > 0 ? GetStaticVariableLinkDate(model.ChildModels, pModelId, pStatVarId) : null;
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        #endregion
        #region static recalls
        #endregion
        #region static methods

        /// <summary>
        /// A refresh is a full reinitialization: reload, re-wire handlers and recreate commands.
        /// </summary>
        public override void Refresh()
        {
            InitializeFiscalModels();
        }

        /// <summary>
        /// Commits any open grid edit, refreshes the top view, then refreshes every nested view
        /// from the leaves up.
        /// </summary>
        private void RefreshModelAndFormulaViews()
        {
            if (ChildModelsView is ListCollectionView view)
            {
                if (view.IsAddingNew || view.IsEditingItem)
                {
                    view.CommitEdit();
                }
            }
            ChildModelsView.Refresh();
            RefreshFiscalModelAndAllChildModels(ChildModelsView);
            RaisePropertyChanged("ChildModelsView");
        }

        /// <summary>
        /// Replaces the matching structure in DalProdList with the edited product and sends the
        /// whole list to ChangeCashFormulaProduct. If the filter text was "New Product" it switches
        /// to the new label, so the renamed row stays visible. Returns true on success; an
        /// exception is logged and gives false.
        /// </summary>
        public bool UpdateProduct(object dataItem)
        {
            var success = false;
            try
            {
                phdBaseListCl<CorpProductStruc> dalList = DalProdList;
                var stuff = (CorpProductCl)dataItem;
                var old = DalProdList.Where(x => x.CorpProductId == stuff.CorpProductId);
                if (old.Any())
                {
                    var pos = DalProdList.IndexOf(old.First());
                    if (pos >= 0)
                        DalProdList[pos] = (CorpProductStruc) stuff;
                }
                CorpProductClass.CorpProductClassInstance.ChangeCashFormulaProduct(ref dalList);
                _availFormulasList.Sort(s => s.Label, ListSortDirection.Ascending);
                if(_productFilterString == "New Product")
                {
                    _productFilterString = stuff.Label;
                    RaisePropertyChanged("ProductFilterString");
                }
                RaisePropertyChanged("AvailableFormulasList");
                CaseEco.Instance.UpdateCashFormulaLabel(stuff.CorpProductId, stuff.Label);
                success = true;
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Debug, 0, 0, "FiscalModelsCl.UpdateProduct", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
            return success;
        }
        #endregion

        #region recycling
        /// <summary>
        /// Resets the static-variable data list and loads the tree into _workList. It then rebuilds
        /// the formula headers and the available products. With no current selection, it selects
        /// the first in-use model, or else the first top-level model.
        /// </summary>
        public override void Load()
        {
            MctStaticVariablesViewModel.Instance.DalList = new phdBaseListCl<MCTemplateStaticVarStruc>();
            WorkStruct.LoadList(_workList);
            BuildFormulaHeaders();
            GetAvailableFormulas();
            RaisePropertyChanged("ChildModels");
            if (SelectedFiscalModel == null)
            {
                SelectedFiscalModel = this.FindApplied();
                if (SelectedFiscalModel == null)
                    SelectedFiscalModel = ChildModels?.FirstOrDefault();
            }
        }

        /// <summary>
        /// No qualifier, or type None, clears the alternate list so ChildModels falls back to
        /// _workList; any other qualifier loads a filtered list. The views are refreshed and a
        /// default selection is made when none exists.
        /// </summary>
        public void BuildAltCashTemplateList(QualifierStatusBarCl qual)
        {
            if (qual == null || qual.QualifierType == CorpQualifierTypeEnum.None)
                _altChildModels = null;
            else
            {
                _altChildModels = new SortableObservableCollection<FiscalModelsCl>();
                WorkStruct.LoadList(_altChildModels, qual);
                FixExpanded(_altChildModels, _workList);
            }
            RaisePropertyChanged("ChildModels");
            RefreshModelAndFormulaViews();
            if (SelectedFiscalModel == null)
            {
                SelectedFiscalModel = this.FindApplied();
                if (SelectedFiscalModel == null)
                    SelectedFiscalModel = ChildModels?.FirstOrDefault();
            }
        }

        private void FixExpanded(SortableObservableCollection<FiscalModelsCl> altChildModels, SortableObservableCollection<FiscalModelsCl> workList)
        {
        }

        /// <summary>
        /// Follows Parent to the top-level model and returns its Id.
        /// </summary>
        private int GetBranchHeaderId(FiscalModelsCl model)
        {
            var result = model;
            while (result != null)
            {
                if (result.Parent == null)
                    break;
                result = (FiscalModelsCl)result.Parent;
            }

            return result.Id;
        }

        /// <summary>
        /// For each top-level model and every descendant, records the branch head of each formula's
        /// product only if the product is not yet present. A product found under branches 3 and 5,
        /// in that WorkList order, maps to 3.
        /// </summary>
        private void BuildFormulaHeaders()
        {
            foreach (var model in WorkList)
            {
                var modHeaderId = GetBranchHeaderId(model);
                foreach (var form in model.FormulaList)
                {
                    if (!FormulaHeaders.ContainsKey(form.CorpProductId))
                        FormulaHeaders.Add(form.CorpProductId, modHeaderId);
                }
                if (model.ChildModels.Count > 0)
                {
                    BuildFormulaHeadersForChildren(model);
                }
            }
        }

        private void BuildFormulaHeadersForChildren(FiscalModelsCl model)
        {
            foreach (var mod in model.ChildModels)
            {
                var modHeaderId = GetBranchHeaderId(mod);
                foreach (var form in mod.FormulaList)
                {
                    if (!FormulaHeaders.ContainsKey(form.CorpProductId))
                        FormulaHeaders.Add(form.CorpProductId, modHeaderId);
                }
                if (mod.ChildModels.Count > 0)
                {
                    BuildFormulaHeadersForChildren(mod);
                }
            }
        }

        /// <summary>
        /// Matches top-level models only, by ModelCashTemplateId. Get returns a new empty model
        /// when none matches; set replaces the match in place and does nothing otherwise.
        /// </summary>
        public override FiscalModelsCl this[FiscalModelsCl index]
        {
            get
            {
                var builderList = new FiscalModelsCl();
                foreach (var list in _workList.Where(t => t.ModelCashTemplateId == index.ModelCashTemplateId))
                {
                    builderList = list;
                    break;
                }
                return builderList;
            }
            set
            {
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ModelCashTemplateId == index.ModelCashTemplateId));
                if (pos >= 0) _workList[pos] = value;
            }
        }

        #region recalls
        /// <summary>
        /// Searches top-level models only and returns an empty string when no template id matches.
        /// </summary>
        public static string GetLabelById(int pModelCashTemplateId)
        {
            var mod = Instance.WorkList.Where(x => x.ModelCashTemplateId == pModelCashTemplateId);
            if (mod.Any())
                return mod.First().Label;
            return string.Empty;
        }

        /// <summary>
        /// Searches the whole tree recursively by ModelCashTemplateId, returning null when nothing
        /// matches.
        /// </summary>
        public static FiscalModelsCl GetById(int pModelCashTemplateId)
        {
            return getModelById(pModelCashTemplateId, Instance.WorkList);
        }

        static FiscalModelsCl getModelById(int pModelCashTemplateId, SortableObservableCollection<FiscalModelsCl> models)
        {
            for (int i = 0; i < models.Count; i++)
            {
                var idModel = models[i];
                if (idModel.ModelCashTemplateId == pModelCashTemplateId)
                {
                    return idModel;
                }
                else
                {
                    idModel = getModelById(pModelCashTemplateId, idModel.ChildModels);
                    if (idModel != null)
                        return idModel;
                }
            }
            return null;
        }
        #endregion

        #region addEditDelete recalls
        /// <summary>
        /// A top-level structure replaces the entry with the same template id in the root list, or
        /// is appended. Otherwise the top-level ancestor is located, and the walk also stops at a
        /// node whose parent has its own id. The drill-down then places the structure under its
        /// parent.
        /// </summary>
        public void UpdateDalList(FiscalModelsStruc struc)
        {
            FiscalModelsStruc exModel;
            if (struc.parentModel == null)
            {
                var modFind = FiscalModelsClass.FiscalModelsClassInstance.returnList.Find(x => x.ModelCashTemplateId == struc.ModelCashTemplateId);
                if (modFind == null)
                    FiscalModelsClass.FiscalModelsClassInstance.returnList.Add(struc);
                else
                {
                    var index = FiscalModelsClass.FiscalModelsClassInstance.returnList.IndexOf(modFind);
                    FiscalModelsClass.FiscalModelsClassInstance.returnList[index] = struc;
                }
                return;
            }
            var par = struc;
            while (par.parentModel != null && par.ModelCashTemplateId != par.parentModel.ModelCashTemplateId)
                par = par.parentModel;
            exModel = FiscalModelsClass.FiscalModelsClassInstance.returnList.Find(x => x.ModelCashTemplateId == par.ModelCashTemplateId);
            if (exModel != null)
                UpdateDalListDrillDown(exModel, struc);
        }

        /// <summary>
        /// Looks for the node whose id equals struc.ParentId, first par itself, then par's
        /// grandchildren, then recursively below those. It replaces a child with the same template
        /// id, or appends, and returns true once placed.
        /// </summary>
        private bool UpdateDalListDrillDown(FiscalModelsStruc par, FiscalModelsStruc struc)
        {
            if (par.ModelCashTemplateId == struc.ParentId)
            {
                var modFind = par.childModels.Find(x => x.ModelCashTemplateId == struc.ModelCashTemplateId);
                if (modFind != null)
                {
                    var index = par.childModels.IndexOf(modFind);
                    par.childModels[index] = struc;
                }
                else
                    par.childModels.Add(struc);
                return true;
            }
            if (par.childModels.Any())
            {
                for (var rowCount = 0; rowCount < par.childModels.Count; rowCount++)
                {
                    var item = par.childModels[rowCount];
                    var parItem = item.childModels.Find(x => x.ModelCashTemplateId == struc.ParentId);
                    if (parItem != null)
                    {
                        var modFind = parItem.childModels.Find(x => x.ModelCashTemplateId == struc.ModelCashTemplateId);
                        if (modFind != null)
                        {
                            var index = parItem.childModels.IndexOf(modFind);
                            parItem.childModels[index] = struc;
                        }
                        else
                            parItem.childModels.Add(struc);
                        return true;
                    }
                }
                for (var rowCount = 0; rowCount < par.childModels.Count; rowCount++)
                {
                    var item = par.childModels[rowCount];
                    if (item.childModels.Any())
                    {
                        for (var chCount = 0; chCount < item.childModels.Count; chCount++)
                        {
                            var chItem = item.childModels[chCount];
                            if (UpdateDalListDrillDown(chItem, struc))
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A top-level structure is removed from the root list. A nested one is marked Clean and
        /// then removed from its parent by the drill-down.
        /// </summary>
        public void RemoveFromDalList(FiscalModelsStruc struc)
        {
            FiscalModelsStruc exModel;
            if (struc.parentModel == null)
            {
                var modFind = FiscalModelsClass.FiscalModelsClassInstance.returnList.Find(x => x.ModelCashTemplateId == struc.ModelCashTemplateId);
                if (modFind != null)
                    FiscalModelsClass.FiscalModelsClassInstance.returnList.Remove(modFind);
                return;
            }
            struc.Status = RecordStatus.Clean;
            var par = struc;
            while (par.parentModel != null)
                par = par.parentModel;
            exModel = FiscalModelsClass.FiscalModelsClassInstance.returnList.Find(x => x.ModelCashTemplateId == par.ModelCashTemplateId);
            if (exModel != null)
                RemoveFromDalListDrillDown(exModel, struc);
        }

        /// <summary>
        /// Same search order as the update drill-down, removing the child with the struc's template
        /// id; returns true once the parent node is found, even if the child was absent.
        /// </summary>
        private bool RemoveFromDalListDrillDown(FiscalModelsStruc par, FiscalModelsStruc struc)
        {
            if (par.ModelCashTemplateId == struc.ParentId)
            {
                var modFind = par.childModels.Find(x => x.ModelCashTemplateId == struc.ModelCashTemplateId);
                if (modFind != null)
                    par.childModels.Remove(modFind);
                return true;
            }
            if (par.childModels.Any())
            {
                for (var rowCount = 0; rowCount < par.childModels.Count; rowCount++)
                {
                    var item = par.childModels[rowCount];
                    var parItem = item.childModels.Find(x => x.ModelCashTemplateId == struc.ParentId);
                    if (parItem != null)
                    {
                        var modFind = parItem.childModels.Find(x => x.ModelCashTemplateId == struc.ModelCashTemplateId);
                        if (modFind != null)
                            parItem.childModels.Remove(modFind);
                        return true;
                    }
                }
                for (var rowCount = 0; rowCount < par.childModels.Count; rowCount++)
                {
                    var item = par.childModels[rowCount];
                    if (item.childModels.Any())
                    {
                        for (var chCount = 0; chCount < item.childModels.Count; chCount++)
                        {
                            var chItem = item.childModels[chCount];
                            if (RemoveFromDalListDrillDown(chItem, struc))
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Refreshes only the child view of the first top-level model.
        /// </summary>
        public void RefreshChildList()
        {
            var model = WorkList.FirstOrDefault();
            if (model != null)
                SafeRefresh(model.ChildModelsView);
        }

        /// <summary>
        /// Null is ignored; otherwise the new label is copied onto matching decks across the whole
        /// tree.
        /// </summary>
        public void RefreshStaticVariables(CorpStaticVariableCl StaticVariable)
        {
            if (StaticVariable == null)
                return;
            UpdateStaticVariable(ChildModels, StaticVariable);
        }
        #endregion
        #endregion
    }
}
