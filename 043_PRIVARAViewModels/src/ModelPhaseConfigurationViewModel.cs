/*
 * Keeps the application-wide list of phase configurations and lets the user add, copy and remove
 * them, along with the product entries of each configuration. The constructor refreshes the shared
 * projection and history label sets and builds the commands. The Instance property builds the view
 * model once and loads it before any caller sees it. Add and copy mark new records as inserts,
 * save each product entry, append the configuration to WorkList, save the list and fire
 * "PhaseConfig_Adding" and "PhaseConfig_Added". Removal refuses configurations that are current or
 * in use, asks for confirmation unless the user has switched that off, then marks the records
 * deleted and saves.
 */
namespace PRIVARA.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using PRIVARA.Core;
    using PRIVARA.Core.Extensions;
    using PRIVARA.PhdSql.Tables.Corp;
    using PRIVARA.Common;
    using PRIVARA.EventManager;
    using PRIVARA.ViewModels.Classes;
    using PRIVARA.PhdSql.Tables.Rpt;

    public class ModelPhaseConfigurationViewModel : PhdBaseViewModel<ModelPhaseConfigurationCl>
    {
        #region Constructors

        /// <summary>
        /// The commands must exist before CreateAddMenuItemsForRootModel runs, because each menu
        /// item stores the command reference it finds at that moment; building the menu first would
        /// leave its Command properties null.
        /// </summary>
        public ModelPhaseConfigurationViewModel()
        {
            this.WorkStruct = new ModelPhaseConfigurationCl();
            this.ViewModelName = "ModelPhaseConfiguration";

            // The label sets are shared instances, so clearing and refetching them here also
            // refreshes them for any other holder of the same instance.
            this.ProjectionLabels = LabelProjectionBasisClass.LabelProjectionBasisClassInstance;
            this.ProjectionLabels.Clear();
            this.ProjectionLabels.getAll();

            this.HistoryLabels = LabelHistoryBasisClass.LabelHistoryBasisClassInstance;
            this.HistoryLabels.Clear();
            this.HistoryLabels.getAll();

            this.AddPhaseConfigCommand = new DelegateCommand(this.AddPhaseConfig);

            this.CopyPhaseConfigCommand = new DelegateCommand(this.CopyPhaseConfigExecute, this.CopyPhaseConfigCanExecute);
            this.RemovePhaseConfigCommand = new DelegateCommand<ModelPhaseConfigurationCl>(this.RemovePhaseConfig, this.CanRemovePhaseConfig);
            CreateAddMenuItemsForRootModel();
        }
        #endregion Constructors


        #region Singleton

        /// <summary>
        /// Volatile, so the double-checked read in Instance sees a fully published reference.
        /// </summary>
        private static volatile ModelPhaseConfigurationViewModel _csVm;
        private static readonly object StopLock = new object();

        /// <summary>
        /// Double-checked locking: Load runs on the local variable before it is stored in _csVm, so
        /// a second thread takes the unlocked path only after the instance is loaded.
        /// </summary>
        public static ModelPhaseConfigurationViewModel Instance
        {
            get
            {
                if (_csVm != null) return _csVm;

                lock (StopLock)
                {
                    if (_csVm != null) return _csVm;
                    var csVm = new ModelPhaseConfigurationViewModel();
                    csVm.Load();
                    _csVm = csVm;
                }

                return _csVm;
            }
        }

        /// <summary>
        /// Disposes the current instance and drops it; the next read of Instance builds and loads a
        /// fresh one.
        /// </summary>
        public static void Clear()
        {
            _csVm?.Dispose(true);
            _csVm = null;
        }

        /// <summary>
        /// Each configuration is disposed before the list that holds it, then the menu items; the
        /// base class is disposed before LclEvent.
        /// </summary>
        protected override void Dispose(bool native)
        {
            this._workList?.ForEach(p => p.Dispose());
            this._workList?.Dispose();

            this.AddMenuItemsForRootModel?.ForEach(x => x.Dispose());

            base.Dispose(native);
            LclEvent.Dispose();
        }
        #endregion Singleton

        #region properties

        /// <summary>
        /// True when any configuration has a status other than Clean, such as Insert or Delete; an
        /// empty list gives false.
        /// </summary>
        public bool ListDirty
        {
            get
            {
                return this.WorkList.Where(o => o.Dirty != RecordStatus.Clean).Any();
            }
        }

        #endregion

        #region PhaseConfig Properties

        /// <summary>
        /// Id of the configuration treated as current; Load selects it when it is above zero, and
        /// both removal methods refuse to delete it.
        /// </summary>
        public static int CurrentPhaseConfiguration
        {
            get;
            set;
        }

        #endregion PhaseConfig Properties

        #region PhaseConfig Commands
        public ICommand AddPhaseConfigCommand { get; set; }

        public ICommand CopyPhaseConfigCommand { get; set; }

        public ICommand RemovePhaseConfigCommand { get; set; }
        #endregion PhaseConfig Commands

        public ObservableCollection<MenuItemViewModel> AddMenuItemsForRootModel { get; set; }

        /// <summary>
        /// Builds the two entries of the root add menu; the copy entry is enabled or disabled
        /// through CopyPhaseConfigCanExecute, since it reuses CopyPhaseConfigCommand.
        /// </summary>
        private void CreateAddMenuItemsForRootModel()
        {
            this.AddMenuItemsForRootModel = new ObservableCollection<MenuItemViewModel>();

            MenuItemViewModel menuItem = new MenuItemViewModel
            {
                Command = this.AddPhaseConfigCommand,
                Description = "Add New Configuration"
            };

            AddMenuItemsForRootModel.Add(menuItem);

            menuItem = new MenuItemViewModel
            {
                Command = this.CopyPhaseConfigCommand,
                Description = "Copy Selected Configuration"
            };

            AddMenuItemsForRootModel.Add(menuItem);
        }

        #region Commands

        /// <summary>
        /// Adds a product entry to a configuration and saves it at once. Null arguments do nothing,
        /// and a product whose CorpProductId is already present is ignored, so duplicates cannot be
        /// added. The major and minor flags come from comparing the product id with the
        /// configuration's MajorPhaseId and MinorPhaseId.
        /// </summary>
        public void AddProductConfiguration(CorpProductCl product, ModelPhaseConfigurationCl phaseConfig)
        {
            if (product == null || phaseConfig == null) return;

            if (phaseConfig.Products.Any(x => x.CorpProductId == product.CorpProductId)) return;

            ModelPhaseConfigProductsCl descriptor = new ModelPhaseConfigProductsCl
            {
                Dirty = RecordStatus.Insert,
                CorpProductId = product.CorpProductId,
                ModelPhaseConfigurationId = phaseConfig.ModelPhaseConfigurationId,
                IsMajorPhase = product.CorpProductId == phaseConfig.MajorPhaseId,
                IsMinorPhase = product.CorpProductId == phaseConfig.MinorPhaseId,
                NotVolumeProduct = product.TypeOf != (int)Product_TypesEnum.Non_Gas && product.TypeOf != (int)Product_TypesEnum.Gas
            };

            List<LabelProjectionBasisStruc> defLabelsList;

            // Non_Gas and Gas products get every projection label except the one with id 2; every
            // other product type gets all of them. Each label is wrapped in a new
            // LabelProjectionBasisCl, so the entry gets its own label objects.
            if (product.TypeOf == (int)Product_TypesEnum.Non_Gas || product.TypeOf == (int)Product_TypesEnum.Gas)
            {
                defLabelsList = this.ProjectionLabels.WorkList.Where(pl => pl.LabelProjectionBasisId != 2).ToList();
            }
            else
            {
                defLabelsList = this.ProjectionLabels.WorkList.ToList();
            }

            descriptor.ProjectionLabelsWorkList = new List<LabelProjectionBasisCl>();
            foreach (var defLabels in defLabelsList)
            {
                descriptor.ProjectionLabelsWorkList.Add(new LabelProjectionBasisCl(defLabels));
            }

            // Only Non_Gas products default to the Gathered basis; Gas and all other types default
            // to Sold.
            if (product.TypeOf == (int)Product_TypesEnum.Non_Gas)
            {
                descriptor.ProjectionBasis = (int)LabelProjectionBasisEnum.Gathered;
                descriptor.HistoryBasis = (int)LabelHistoryBasisEnum.Gathered;
            }
            else
            {
                descriptor.ProjectionBasis = (int)LabelProjectionBasisEnum.Sold;
                descriptor.HistoryBasis = (int)LabelHistoryBasisEnum.Sold;
            }

            // PhaseConfig is set before Save. After the entry joins the collection, the eco engine
            // is told about the product, and UpdateCanEditPhase is called last so it sees the new
            // membership.
            descriptor.PhaseConfig = phaseConfig;
            descriptor.Save();

            phaseConfig.Products.Add(descriptor);

            PHD.EcoEngine.CaseEco.Instance.UpdateCorpProduct(descriptor.CorpProductId, (Product_TypesEnum)product.TypeOf, descriptor.Correctedlabel, PHD.EcoEngine.ActionType.Update);
            phaseConfig.UpdateCanEditPhase();
        }

        /// <summary>
        /// Does nothing when the configuration has one product or fewer, so the last product entry
        /// of a configuration is never deleted here.
        /// </summary>
        public void DeleteProductConfiguration(ModelPhaseConfigProductsCl product, ModelPhaseConfigurationCl phaseConfig)
        {
            if (product == null || phaseConfig == null || phaseConfig.Products.Count <= 1) return;

            if (phaseConfig.Products.Any(x => x.CorpProductId == product.CorpProductId))
            {
                phaseConfig.Products.Remove(product);
            }

            // Marks the entry deleted, saves it, notifies the eco engine with ActionType.Update,
            // then refreshes the edit state of the configuration.
            product.Dirty = RecordStatus.Delete;
            product.Save();

            PHD.EcoEngine.CaseEco.Instance.UpdateCorpProduct(product.CorpProductId, product.typeOf, product.Correctedlabel, PHD.EcoEngine.ActionType.Update);
            phaseConfig.UpdateCanEditPhase();
        }

        /// <summary>
        /// Deletes several product entries but stops as soon as one remains. Example: a
        /// configuration with 3 products and a list naming all 3 loses the first two, then the loop
        /// breaks. Entries whose CorpProductId is not in the configuration are skipped without
        /// being saved.
        /// </summary>
        public void DeleteProductsConfiguration(List<ModelPhaseConfigProductsCl> products, ModelPhaseConfigurationCl phaseConfig)
        {
            if (products == null || !products.Any() || phaseConfig == null || phaseConfig.Products.Count <= 1) return;

            foreach (ModelPhaseConfigProductsCl product in products)
            { 
                if (phaseConfig.Products.Any(x => x.CorpProductId == product.CorpProductId))
                {
                    phaseConfig.Products.Remove(product);

                    product.Dirty = RecordStatus.Delete;
                    product.Save();

                    PHD.EcoEngine.CaseEco.Instance.UpdateCorpProduct(product.CorpProductId, product.typeOf, product.Correctedlabel, PHD.EcoEngine.ActionType.Update);

                    if (phaseConfig.Products.Count == 1)
                        break;
                }
            }

            phaseConfig.UpdateCanEditPhase();
        }

        /// <summary>
        /// Static, so once the user chooses not to be asked again, later deletions skip the dialog
        /// for every instance until the process ends.
        /// </summary>
        private static bool _showDeleteConfirmation = true;

        public bool CanRemovePhaseConfig(ModelPhaseConfigurationCl arg)
        {
            return !arg.DoNotDelete;
        }
        
        /// <summary>
        /// A configuration that is current or in use only produces a warning. The "don't show
        /// again" choice is stored only after a Yes answer, because No and Cancel return before the
        /// assignment. After the deletion is saved, the item leaves WorkList, the selection is
        /// cleared and the whole list is saved.
        /// </summary>
        private void RemovePhaseConfig(ModelPhaseConfigurationCl obj)
        {
            if (obj.ModelPhaseConfigurationId == CurrentPhaseConfiguration || obj.IsInUse())
            {
                const string msg = "The Phase Configuration '{0}' is assigned to one or more Cases and cannot be removed until unassigned.";
                DialogService.Instance.ShowMessage(string.Format(msg, obj.Label), "Cannot Delete Phase Configuration", false, null, null, PrivaraMessageBoxModes.Warning);
                return;
            }

            if (_showDeleteConfirmation)
            {
                // Starts false, since this branch runs only when confirmation is on; the dialog
                // may change it through the ref argument.
                var dontShow = !_showDeleteConfirmation;

                const string msgText = "Are you sure you want to delete '{0}'?";
                const string msgCaption = "Delete Phase Configuration?";
                var dr = DialogService.Instance.ShowApprovedConfirmationDialog(string.Format(msgText, obj.Label), msgCaption, PrivaraMessageBoxButtons.YesNo, ref dontShow);
                if ((dr == PrivaraDialogResults.No) || (dr == PrivaraDialogResults.Cancel))
                {
                    return;
                }

                _showDeleteConfirmation = !dontShow;
            }

            obj.Dirty = RecordStatus.Delete;
            obj.Save();

            WorkList.Remove(obj);

            SelectedItem = null;
            this.Save();
        }

        /// <summary>
        /// All or nothing: if any item is current or in use, a warning names the first such item
        /// and nothing is deleted. One confirmation covers the whole batch. An empty list still
        /// shows the confirmation when it is enabled, and then saves the list.
        /// </summary>
        public void RemovePhaseConfigs(List<ModelPhaseConfigurationCl> items)
        {
            foreach (ModelPhaseConfigurationCl item in items)
            {
                if (item.ModelPhaseConfigurationId == CurrentPhaseConfiguration || item.IsInUse())
                {
                    const string msg = "The Phase Configuration '{0}' is assigned to one or more Cases and cannot be removed until unassigned.";
                    DialogService.Instance.ShowMessage(string.Format(msg, item.Label), "Cannot Delete Phase Configuration", false, null, null, PrivaraMessageBoxModes.Warning);
                    return;
                }
            }

            if (_showDeleteConfirmation)
            {
                var dontShow = !_showDeleteConfirmation;

                const string msgText = "Are you sure you want to delete selected Phase Configurations?";
                const string msgCaption = "Delete Selected Phase Configurations?";
                var dr = DialogService.Instance.ShowApprovedConfirmationDialog(msgText, msgCaption, PrivaraMessageBoxButtons.YesNo, ref dontShow);
                if ((dr == PrivaraDialogResults.No) || (dr == PrivaraDialogResults.Cancel))
                {
                    return;
                }

                _showDeleteConfirmation = !dontShow;
            }

            // Each item is saved as a delete before it leaves WorkList; the list is saved once,
            // after the loop.
            foreach (ModelPhaseConfigurationCl item in items)
            {
                item.Dirty = RecordStatus.Delete;
                item.Save();

                WorkList.Remove(item);
            }

            this.Save();
        }

        /// <summary>
        /// The "Adding" event carries 0 and the "Added" event carries the new configuration. The
        /// label is made unique among the existing labels from "Phase Configuration" with the
        /// "_{0}" suffix format.
        /// </summary>
        private void AddPhaseConfig()
        {
            CurrentCaseCl.Instance.EventMgr.Fire("PhaseConfig_Adding", Instance, new PhdEventArgs<string>("PhaseConfig Adding", 0));

            const string nextStr = ModelPhaseConfigurationViewModel._newPhaseConfigLabel;
            string selectedItem = StringExtensions.GetUniqueLabel(nextStr, this.WorkList.Select(s => s.Label), "_{0}", 60);
            ModelPhaseConfigurationCl newPhaseConfig = new ModelPhaseConfigurationCl
            {
                Dirty = RecordStatus.Insert,
                Label = selectedItem
            };

            // Creates entries for CorpProductId 1 to 3, taking each type from
            // ProductsFunc.ProductType. All three get the Sold basis, whatever their type, unlike
            // AddProductConfiguration, which gives Non_Gas products Gathered.
            for (int i = 1; i <= 3; i++)
            {
                Product_TypesEnum productType = ProductsFunc.ProductType(i);

                // ModelPhaseConfigurationId is read from the new configuration before that
                // configuration has been saved.
                ModelPhaseConfigProductsCl descriptor = new ModelPhaseConfigProductsCl()
                {
                    Dirty = RecordStatus.Insert,
                    ModelPhaseConfigurationId = newPhaseConfig.ModelPhaseConfigurationId,
                    CorpProductId = i,
                    ProjectionBasis = (int)LabelProjectionBasisEnum.Sold,
                    HistoryBasis = (int)LabelHistoryBasisEnum.Sold,
                    IsMajorPhase = i == newPhaseConfig.MajorPhaseId,
                    IsMinorPhase = i == newPhaseConfig.MinorPhaseId,
                    NotVolumeProduct = productType != Product_TypesEnum.Non_Gas && productType != Product_TypesEnum.Gas
                };

                List<LabelProjectionBasisStruc> defLabelsList;

                if (productType == Product_TypesEnum.Non_Gas || productType == Product_TypesEnum.Gas)
                {
                    defLabelsList = this.ProjectionLabels.WorkList.Where(pl => pl.LabelProjectionBasisId != 2).ToList();
                }
                else
                {
                    defLabelsList = this.ProjectionLabels.WorkList.ToList();
                }

                descriptor.ProjectionLabelsWorkList = new List<LabelProjectionBasisCl>();
                foreach (var defLabels in defLabelsList)
                {
                    descriptor.ProjectionLabelsWorkList.Add(new LabelProjectionBasisCl(defLabels));
                }

                descriptor.Save();

                descriptor.PhaseConfig = newPhaseConfig;
                newPhaseConfig.Products.Add(descriptor);
            }

            // Called once, after all three entries are attached, then the configuration joins
            // WorkList and the list is saved before the "Added" event is fired.
            newPhaseConfig.UpdateCanEditPhase();

            this.WorkList.Add(newPhaseConfig);
            this.Save();

            CurrentCaseCl.Instance.EventMgr.Fire("PhaseConfig_Added", Instance, new PhdEventArgs<string>("PhaseConfig Added", newPhaseConfig));
        }

        /// <summary>
        /// Copies a configuration under a new unique label: newLabel when given, otherwise the
        /// source label, made unique with the " Copy_{0}" suffix format instead of "_{0}". The
        /// major and minor phase ids and the phase attribute are carried over. A null savedItem is
        /// not guarded here; CopyPhaseConfigExecute checks for it before calling.
        /// </summary>
        public void CopyPhaseConfig(ModelPhaseConfigurationCl savedItem, string newLabel = "")
        {
            CurrentCaseCl.Instance.EventMgr.Fire("PhaseConfig_Adding", Instance, new PhdEventArgs<string>("PhaseConfig Adding", 0));

            string nextStr = string.IsNullOrEmpty(newLabel) ? savedItem.Label : newLabel;
            nextStr = StringExtensions.GetUniqueLabel(nextStr, this.WorkList.Select(s => s.Label), ModelPhaseConfigurationViewModel._copyPhaseConfigFormatString, 60);
            ModelPhaseConfigurationCl newPhaseConfig = new ModelPhaseConfigurationCl
            {
                Dirty = RecordStatus.Insert,
                Label = nextStr,
                MajorPhaseId = savedItem.MajorPhaseId,
                MinorPhaseId = savedItem.MinorPhaseId,
                PhaseAttribute = savedItem.PhaseAttribute
            };

            for (int i = 0; i < savedItem.Products.Count; i++)
            {
                var product = savedItem.Products[i];

                // ProjectionLabelsWorkList is assigned the source entry's List object itself, so
                // both entries refer to one list; formulas get a new collection instead.
                ModelPhaseConfigProductsCl descriptor = new ModelPhaseConfigProductsCl()
                {
                    Dirty = RecordStatus.Insert,
                    ModelPhaseConfigurationId = newPhaseConfig.ModelPhaseConfigurationId,
                    CorpProductId = product.CorpProductId,
                    ProjectionBasis = product.ProjectionBasis,
                    HistoryBasis = product.HistoryBasis,
                    IsMajorPhase = product.IsMajorPhase,
                    IsMinorPhase = product.IsMinorPhase,
                    NotVolumeProduct = product.NotVolumeProduct,
                    ProjectionLabelsWorkList = product.ProjectionLabelsWorkList,
                    Formulas = new SortableObservableCollection<ModelProductFormulaCl>()
                };

                foreach (var productFormula in product.Formulas)
                {
                    // Each formula is copied as an insert and keeps the source formula's
                    // ModelPhaseConfigProductsId value.
                    var price = new ModelProductFormulaCl()
                    {
                        Dirty = RecordStatus.Insert,
                        Formula = productFormula.Formula,
                        XmlForm = productFormula.XmlForm,
                        BinForm = productFormula.BinForm,
                        ModelPhaseConfigProductsId = productFormula.ModelPhaseConfigProductsId,
                        IsCorpData = productFormula.IsCorpData
                    };
                    descriptor.AddFormula(price);
                }

                descriptor.Save();

                descriptor.PhaseConfig = newPhaseConfig;
                newPhaseConfig.Products.Add(descriptor);
            }

            newPhaseConfig.UpdateCanEditPhase();

            this.WorkList.Add(newPhaseConfig);
            this.Save();

            CurrentCaseCl.Instance.EventMgr.Fire("PhaseConfig_Added", Instance, new PhdEventArgs<string>("PhaseConfig Added", newPhaseConfig));
        }

        /// <summary>
        /// Checks SelectedItem again because Execute can be reached without CanExecute having been
        /// queried.
        /// </summary>
        private void CopyPhaseConfigExecute()
        {
            if (this.SelectedItem == null) return;

            this.CopyPhaseConfig(this.SelectedItem);
        }
        
        private bool CopyPhaseConfigCanExecute()
        {
            return this.SelectedItem != null;
        }
        #endregion Commands

        #region Load

        /// <summary>
        /// Reloads the existing list in place: the old items are disposed, then WorkStruct.LoadList
        /// refills the same list. Nothing happens when the list was never created. The reload is
        /// bracketed by IncrementLoading and DecrementLoading on the product record type.
        /// </summary>
        public override void Load()
        {
            PhdBaseCl<ModelPhaseConfigProductsCl>.IncrementLoading();

            if (this._workList != null)
            {
                this._workList.ForEach(p => p.Dispose());
                this.WorkStruct.LoadList(this._workList);

                // Reselects the current configuration by id; if no loaded item matches,
                // FirstOrDefault sets the selection to null.
                if (CurrentPhaseConfiguration > 0)
                {
                    this.SelectedItem = this._workList.FirstOrDefault(x => x.ModelPhaseConfigurationId == CurrentPhaseConfiguration);
                }

                foreach (var phaseConfig in this._workList)
                {
                    foreach (var product in phaseConfig.Products)
                    {
                        List<LabelProjectionBasisStruc> defLabelsList;

                        // Loaded entries are classified by their NotVolumeProduct flag, not by
                        // product type. For entries created by this class the flag is false only
                        // for Gas and Non_Gas, so the label 2 filter matches
                        // AddProductConfiguration.
                        if (!product.NotVolumeProduct)
                        {
                            defLabelsList = this.ProjectionLabels.WorkList.Where(pl => pl.LabelProjectionBasisId != 2).ToList();
                        }
                        else
                        {
                            defLabelsList = this.ProjectionLabels.WorkList.ToList();
                        }

                        product.ProjectionLabelsWorkList = new List<LabelProjectionBasisCl>();
                        foreach (var defLabels in defLabelsList)
                        {
                            product.ProjectionLabelsWorkList.Add(new LabelProjectionBasisCl(defLabels));
                        }
                    }
                }
            }

            PhdBaseCl<ModelPhaseConfigProductsCl>.DecrementLoading();
        }

        #endregion Load

        #region Headers

        /// <summary>
        /// Looks items up by ModelPhaseConfigurationId, not by reference. The getter returns a new,
        /// empty configuration when no item matches, never null. The setter replaces the first
        /// match and does nothing when none is found, because IndexOf then gives -1.
        /// </summary>
        public override ModelPhaseConfigurationCl this[ModelPhaseConfigurationCl index]
        {
            get
            {
                ModelPhaseConfigurationCl result = new ModelPhaseConfigurationCl();

                foreach (var record in this._workList.Where(t => t.ModelPhaseConfigurationId == index.ModelPhaseConfigurationId))
                {
                    result = record;
                    break;
                }

                return result;
            }
            set
            {
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ModelPhaseConfigurationId == index.ModelPhaseConfigurationId));
                if (pos >= 0) _workList[pos] = value;
            }
        }
        #endregion Headers

        #region PhaseConfig

        public LabelProjectionBasisClass ProjectionLabels
        {
            get;
            set;
        }

        public LabelHistoryBasisClass HistoryLabels
        {
            get;
            set;
        }

        private ModelPhaseConfigurationCl _selectedItem;

        /// <summary>
        /// Changing the selection saves the previous item if it is not Clean and clears its
        /// IsSelection flag. The new item is flagged and BaseChanged is called. The two derived
        /// properties are also announced, because they read SelectedItem. Reassigning the same item
        /// still runs the save and turns the flag off and on again.
        /// </summary>
        public ModelPhaseConfigurationCl SelectedItem
        {
            get
            {
                return this._selectedItem;
            }
            set
            {
                if (this._selectedItem != null)
                {
                    if (this._selectedItem.Dirty != RecordStatus.Clean)
                    {
                        this._selectedItem.Save();
                    }

                    this._selectedItem.IsSelection = false;
                }

                this._selectedItem = value;

                if (this._selectedItem != null)
                {
                    this._selectedItem.IsSelection = true;
                    this._selectedItem.BaseChanged();
                }

                this.RaisePropertyChanged("SelectedItem");
                this.RaisePropertyChanged("SelectedPhaseConfigurationName");
                this.RaisePropertyChanged("SelectedPhaseConfigurationAttributeIndex");
            }
        }

        /// <summary>
        /// Base label for AddPhaseConfig; CopyPhaseConfig uses the format string below instead of
        /// "_{0}".
        /// </summary>
        private const string _newPhaseConfigLabel = "Phase Configuration";
        private const string _copyPhaseConfigFormatString = " Copy_{0}";

        public string SelectedPhaseConfigurationName
        {
            get
            {
                if (this.SelectedItem == null) return string.Empty;

                return this.SelectedItem.Label;
            }
        }

        /// <summary>
        /// Maps the attribute to a list index: None 0, WaterFlood 1, GasPlant 2; any other
        /// attribute reads as 0. The setter ignores values outside 0 to 2 and raises no change
        /// notice itself.
        /// </summary>
        public int SelectedPhaseConfigurationAttributeIndex
        {
            get
            {
                if (this.SelectedItem == null) return 0;

                switch (this.SelectedItem.PhaseAttribute)
                {
                    case PhaseAttributesEnum.None:
                        return 0;

                    case PhaseAttributesEnum.WaterFlood:
                        return 1;

                    case PhaseAttributesEnum.GasPlant:
                        return 2;
                }

                return 0;
            }
            set
            {
                if (this.SelectedItem == null) return;

                switch (value)
                {
                    case 0:
                        {
                            this.SelectedItem.PhaseAttribute = PhaseAttributesEnum.None;
                            break;
                        }

                    case 1:
                        {
                            this.SelectedItem.PhaseAttribute = PhaseAttributesEnum.WaterFlood;
                            break;
                        }

                    case 2:
                        {
                            this.SelectedItem.PhaseAttribute = PhaseAttributesEnum.GasPlant;
                            break;
                        }
                }
            }
        }

        #endregion

        #region Misc

        /// <summary>
        /// Set to false whenever GetUniquelabel rejects a name and shows a warning.
        /// </summary>
        public static bool CheckProductsAreValidOnClose { get; set; }

        public bool CurrentPhaseChanged { get; set; }
        
        /// <summary>
        /// Checks a name typed during a rename. A blank name with a revertName shows a warning and
        /// returns revertName. A blank name without one becomes "Untitled Phase Configuration". A
        /// name that matches any existing label, ignoring case, is refused only when revertName is
        /// given. Otherwise the name is made unique with the "_{0}" suffix. Reading Instance here
        /// builds the singleton if it does not yet exist.
        /// </summary>
        public static string GetUniquelabel(string pLabel, string revertName = null)
        {
            if (string.IsNullOrWhiteSpace(pLabel))
            {
                if (!string.IsNullOrEmpty(revertName))
                {
                    ModelPhaseConfigurationViewModel.CheckProductsAreValidOnClose = false;
                    PRIVARA.ViewModels.Classes.DialogService.Instance.ShowMessage("The Phase Configuration name cannot be empty. Please rename the Phase Configuration.", "ERROR", false, null, null, PrivaraMessageBoxModes.Warning);
                    return revertName;
                }

                pLabel = "Untitled Phase Configuration";
            }

            // The comparison covers every item in WorkList, including the one being renamed.
            if ((!string.IsNullOrEmpty(revertName)) && (ModelPhaseConfigurationViewModel.Instance.WorkList.Where(x => x.Label.Equals(pLabel, StringComparison.InvariantCultureIgnoreCase)).Any()))
            {
                ModelPhaseConfigurationViewModel.CheckProductsAreValidOnClose = false;
                PRIVARA.ViewModels.Classes.DialogService.Instance.ShowMessage(string.Format("The Phase Configuration name '{0}' is already in use. Please rename the Phase Configuration.", pLabel), "ERROR", false, null, null, PrivaraMessageBoxModes.Warning);
                return revertName;
            }

            return StringExtensions.GetUniqueLabel(pLabel, ModelPhaseConfigurationViewModel.Instance.WorkList.Select(pc => pc.Label), "_{0}", 60);
        }

        #endregion

    }
}
