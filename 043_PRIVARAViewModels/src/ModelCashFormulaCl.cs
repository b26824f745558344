/*
 * Binds one cash-flow formula record for editing. It wraps a ModelCashFormulaStruc, and every
 * property reads and writes that record. While the shared Loading counter is above zero, setters
 * store values without marking the record dirty. Save writes dirty records into the singleton
 * ModelCashFormulaClass work list and then calls setAll. Validate sends the formula to CaseEco for
 * checking and swaps in the stored record on success. Formula text is fetched lazily per template
 * and cached in a static map, and the dependant and antecedent lists are built lazily and cached
 * until the next successful validation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels
{
    public sealed class ModelCashFormulaCl : FormulaCl<ModelCashFormulaCl>, IComparer<ModelCashFormulaCl>
    {
        #region Properties

        #region Model Cash Forumla Id

        /// <summary>
        /// Unlike the other setters, this one raises its change notification before the Loading
        /// check, so bindings hear about id changes even while loading.
        /// </summary>
        public int ModelCashFormulaId
        {
            get { return _workStruc.ModelCashFormulaId; }
            set
            {
                if(_workStruc.ModelCashFormulaId == value) return;
                _workStruc.ModelCashFormulaId = value;
                RaisePropertyChanged("ModelCashFormulaId");
                if(Loading > 0) return;
                Dirty = RecordStatus.Change;
            }
        }
        #endregion

        #region Model Cash Template Id

        /// <summary>
        /// Most setters follow this pattern: store the value, stop silently while Loading is above
        /// zero, otherwise mark the record Change and notify. A loaded value therefore reaches the
        /// UI only through a later notification or refresh.
        /// </summary>
        public int ModelCashTemplateId
        {
            get { return _workStruc.ModelCashTemplateId; }
            set
            {
                if(_workStruc.ModelCashTemplateId == value) return;
                _workStruc.ModelCashTemplateId = value;
                if(Loading > 0) return;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("ModelCashTemplateId");
            }
        }
        #endregion

        #region Label

        public string Label
        {
            get { return _workStruc.Label; }
            set
            {
                if(_workStruc.Label == value) return;
                _workStruc.Label = value;
                if(Loading > 0) return;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("Label");
            }
        }
        #endregion

        #region Corp Product Id

        public int CorpProductId
        {
            get { return _workStruc.CorpProductId; }
            set
            {
                if(_workStruc.CorpProductId == value) return;
                _workStruc.CorpProductId = value;
                if(Loading > 0) return;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("CorpProductId");
            }
        }

        #endregion

        public string DeleteToolTip
        {
            get
            {
                return UIResources.CashFormulaDeleteToolTip;
            }
        }


        #region IsFormula Property
        public bool IsFormula => true;

        #endregion

        #region Is Disabled

        public bool IsDisabled
        {
            get { return _workStruc.IsDisabled; }
            set
            {
                if(_workStruc.IsDisabled == value) return;
                _workStruc.IsDisabled = value;
                if(Loading > 0) return;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("IsDisabled");
            }
        }

        #endregion

        #region Interest Type

        public int InterestType
        {
            get { return _workStruc.InterestType; }
            set
            {
                if(_workStruc.InterestType == value) return;
                _workStruc.InterestType = value;
                if(Loading > 0) return;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("InterestType");
            }
        }

        #endregion

        #region Convert Currency

        public bool ConvertCurrency
        {
            get { return _workStruc.ConvertCurrency; }
            set
            {
                if(_workStruc.ConvertCurrency == value) return;
                _workStruc.ConvertCurrency = value;
                if(Loading > 0) return;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("ConvertCurrency");
            }
        }

        #endregion

        #region SumAcrossCases

        public bool SumAcrossCases
        {
            get { return _workStruc.SumAcrossCases; }
            set
            {
                if(_workStruc.SumAcrossCases == value) return;
                _workStruc.SumAcrossCases = value;
                if(Loading > 0) return;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("SumAcrossCases");
            }
        }
        #endregion

        #region AnnualSum

        public bool AnnualSum
        {
            get { return _workStruc.AnnualSum; }
            set
            {
                if(_workStruc.AnnualSum == value) return;
                _workStruc.AnnualSum = value;
                if(Loading > 0) return;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("AnnualSum");
            }
        }

        #endregion

        #region Report Product

        /// <summary>
        /// Choosing the reference product writes -1 straight into the struct's ReportStream,
        /// bypassing that setter, so AffectEcl is left alone and no ReportStream notification is
        /// raised.
        /// </summary>
        public int ReportProduct
        {
            get { return _workStruc.ReportProduct; }
            set
            {
                if(_workStruc.ReportProduct == value) return;
                _workStruc.ReportProduct = value;
                if(_workStruc.ReportProduct == CorpProductCl.ReferenceId)
                {
                    _workStruc.ReportStream = -1;
                }

                // The combo-box visibility notifications come before the Loading check, so the UI
                // updates even while loading, while ReportProduct and EnableDisplayUnit notify
                // only outside loading.
                RaisePropertyChanged("ShowStreamComboBox");
                RaisePropertyChanged("ShowInvestmentComboBox");
                if(Loading > 0) return;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("ReportProduct");
                RaisePropertyChanged("EnableDisplayUnit");
                
            }
        }

        /// <summary>
        /// The stream list is shown for any product other than the investment and reference
        /// products, and the investment list only for the investment product.
        /// </summary>
        public bool ShowStreamComboBox
        {
            get { return this.ReportProduct != CorpProductCl.InvestmentId && this.ReportProduct != CorpProductCl.ReferenceId; }
        }

        public bool ShowInvestmentComboBox
        {
            get { return this.ReportProduct == CorpProductCl.InvestmentId; }
        }

        #endregion

        #region Report Stream

        public int ReportStream
        {
            get { return _workStruc.ReportStream; }
            set
            {
                if(_workStruc.ReportStream == value) return;
                _workStruc.ReportStream = value;
                // Any actual change of stream also sets AffectEcl in the struct, even during
                // loading, and without raising an AffectEcl notification.
                _workStruc.AffectEcl = true;
                if(Loading > 0) return;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("ReportStream");
                RaisePropertyChanged("EnableDisplayUnit");
                
            }
        }
        #endregion

        #region Affect Ecl Property

        public bool AffectEcl
        {
            get { return _workStruc.AffectEcl; }
            set
            {
                if(_workStruc.AffectEcl == value) return;
                _workStruc.AffectEcl = value;
                if(Loading > 0) return;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("AffectEcl");
            }
        }
        #endregion

        #region Enabled
        /// <summary>
        /// Enabled and IsDisabled share one struct field with opposite meaning. Setting Enabled
        /// notifies only "Enabled", so a binding on IsDisabled does not hear of it.
        /// </summary>
        public bool Enabled
        {
            get { return !_workStruc.IsDisabled; }
            set
            {
                if(_workStruc.IsDisabled == !value) return;
                _workStruc.IsDisabled = !value;
                if(Loading > 0) return;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("Enabled");
            }
        }
        #endregion

        #region ProductLabel Property

        public string ProductLabel
        {
            get { return _workStruc.ProdcutLabel; }
            set
            {
                if(_workStruc.ProdcutLabel == value) return;
                _workStruc.ProdcutLabel = value;
                if(Loading > 0) return;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("ProductLabel");
            }
        }
        #endregion

        #region Description Property

        public string Description
        {
            get
            {
                // A null description is replaced by an empty string in the struct itself, so
                // reading the property can change the record.
                if(_workStruc.Description == null) _workStruc.Description = string.Empty;
                return _workStruc.Description;
            }
            set
            {
                if(_workStruc.Description == value) return;
                _workStruc.Description = value;
                if(Loading > 0) return;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("Description");
            }
        }
        #endregion

        #region Dirty Status
        /// <summary>
        /// The status is kept in the struct, so it goes with the record into the work list. The
        /// setter stores whatever base.Dirty returns after assignment, not the raw value.
        /// </summary>
        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set
            {
                base.Dirty = value;
                _workStruc.Status = base.Dirty;
                this.RaisePropertyChanged("Dirty");
            }
        }
        #endregion

        #endregion

        #region Operators

        /// <summary>
        /// Null input throws InvalidOperationException. The object initializer sets the _workStruc
        /// field directly, so no property setter runs and nothing is marked dirty. The default
        /// constructor still runs first and its fresh struct is replaced by x. Loading is
        /// incremented before construction and decremented after it.
        /// </summary>
        public static explicit operator ModelCashFormulaCl(ModelCashFormulaStruc x)
        {
            if(x == null)
                throw new System.InvalidOperationException();
            IncrementLoading();
            var newCl = new ModelCashFormulaCl { _workStruc = x };
            DecrementLoading();
            return newCl;
        }

        /// <summary>
        /// Returns the wrapped _workStruc itself, which is what Save places into the shared work
        /// list. Null input throws InvalidOperationException.
        /// </summary>
        public static implicit operator ModelCashFormulaStruc(ModelCashFormulaCl x)
        {
            if(x == null)
                throw new System.InvalidOperationException();
            return x._workStruc;
        }

        #endregion

        #region Initiation

        public override void Save(SortableObservableCollection<ModelCashFormulaCl> pList)
        {
            try
            {
                // The loop runs backwards because deleted items are removed from pList inside it,
                // and going from the end keeps the remaining indices valid.
                for(var i = pList.Count - 1; i >= 0; i--)
                {
                    var pModelCashForm = pList[i];
                    if(pModelCashForm.Dirty == RecordStatus.Clean) continue;
                    var pModelcashformStruc = (ModelCashFormulaStruc) pModelCashForm;
                    switch(pModelCashForm.Dirty)
                    {
                        case RecordStatus.Change:
                            pModelcashformStruc.Status = RecordStatus.Change;
                            // A changed record replaces its entry if the work list already holds
                            // it, and is added otherwise.
                            if(ModelCashFormulaClass.ModelCashFormulaClassInstance.WorkList.Contains(pModelcashformStruc))
                            {
                                ModelCashFormulaClass.ModelCashFormulaClassInstance.WorkList[pModelcashformStruc] =
                                    pModelcashformStruc;
                            }
                            else
                            {
                                ModelCashFormulaClass.ModelCashFormulaClassInstance.WorkList.Add(pModelcashformStruc);
                            }
                            break;
                        case RecordStatus.Insert:
                            pModelcashformStruc.Status = RecordStatus.Insert;
                            ModelCashFormulaClass.ModelCashFormulaClassInstance.WorkList.Add(pModelcashformStruc);
                            break;
                        case RecordStatus.Delete:
                            pModelcashformStruc.Status = RecordStatus.Delete;
                            // A deleted record overwrites its work-list entry with Delete status
                            // and is then dropped from the UI list.
                            ModelCashFormulaClass.ModelCashFormulaClassInstance.WorkList[pModelcashformStruc] =
                                pModelcashformStruc;
                            pList.Remove(pModelCashForm);
                            break;
                    }
                    // setAll runs once for every record that is not Clean, not once at the end.
                    ModelCashFormulaClass.ModelCashFormulaClassInstance.setAll();
                }
            }
            catch(System.Exception e)
            {
                // Exceptions are logged and swallowed. Records after the failing one are not
                // processed, because the whole loop sits inside the try.
                LogCl.Instance.LogMsg(LogSubsysEnum.EcoEngine, LogLevelEnum.Error, 0,0,"ModelCashFormulaCl.Save",new StackFrame(0, true).GetFileLineNumber(),e.ExceptionInfo(true));
            }
        }

        public override void Save()
        {
            try
            {
                var pModelcashformStruc = (ModelCashFormulaStruc)this;
                // Unlike the list overload, Change writes through the work-list indexer without
                // first checking that the record is present.
                switch(this.Dirty)
                {
                    case RecordStatus.Change:
                        {
                            pModelcashformStruc.Status = RecordStatus.Change;
                            ModelCashFormulaClass.ModelCashFormulaClassInstance.WorkList[pModelcashformStruc] =
                                pModelcashformStruc;
                        }
                        break;
                    case RecordStatus.Insert:
                        {
                            pModelcashformStruc.Status = RecordStatus.Insert;
                            ModelCashFormulaClass.ModelCashFormulaClassInstance.WorkList.Add(pModelcashformStruc);
                        }
                        break;
                    case RecordStatus.Delete:
                        {
                            // For a delete, the entry already in the work list is fetched and
                            // marked. The entry returned by setById is then removed, and the
                            // DeletedList is cleared afterwards.
                            pModelcashformStruc = ModelCashFormulaClass.ModelCashFormulaClassInstance.WorkList[pModelcashformStruc];
                            pModelcashformStruc.Status = RecordStatus.Delete;
                            ModelCashFormulaClass.ModelCashFormulaClassInstance.WorkList.Remove(
                                ModelCashFormulaClass.ModelCashFormulaClassInstance.setById(pModelcashformStruc));
                            ModelCashFormulaClass.ModelCashFormulaClassInstance.WorkList.DeletedList.Clear();
                        }
                        break;
                }
                if(this.Dirty != RecordStatus.Clean)
                {
                    ModelCashFormulaClass.ModelCashFormulaClassInstance.setAll();
                }
            }
            catch(System.Exception e)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.EcoEngine, LogLevelEnum.Error, 0, 0, "ModelCashFormulaCl.Save", new StackFrame(0, true).GetFileLineNumber(), e.ExceptionInfo(true));
            }
        }

        /// <summary>
        /// Null sorts before any instance. Labels are compared ordinally with spaces turned into
        /// underscores, and the id breaks ties. For example, "A B" versus "AB" becomes "A_B" versus
        /// "AB", and '_' (95) is above 'B' (66), so "AB" sorts first. Both labels must be non-null,
        /// because Replace is called on them.
        /// </summary>
        public int Compare(ModelCashFormulaCl x, ModelCashFormulaCl y)
        {
            if(x == null)
            {
                return y == null ? 0 : -1;
            }
            if(y == null)
                return 1;
            var test = string.Compare(x.Label.Replace(" ", "_"), y.Label.Replace(" ", "_"), StringComparison.Ordinal);
            if(test == 0)
                test = x.ModelCashFormulaId.CompareTo(y.ModelCashFormulaId);
            return test;
        }

        /// <summary>
        /// Same ordering as Compare, except that a null other returns -1, so a non-null instance
        /// sorts before null here.
        /// </summary>
        public override int CompareTo(ModelCashFormulaCl other)
        {
            if(other == null)
                return -1;
            var test = string.Compare(this.Label.Replace(" ", "_"), other.Label.Replace(" ", "_"), StringComparison.Ordinal);
            if(test == 0)
                test = this.ModelCashFormulaId.CompareTo(other.ModelCashFormulaId);
            return test;
        }

        public ModelCashFormulaCl()
        {
            // In design mode no backing struct is created, so _workStruc stays null.
            if(IsDesignMode())
            {
                return;
            }
            _workStruc = new ModelCashFormulaStruc();
            Validated = true;
        }

        #endregion

        #region Private Fields

        private ModelCashFormulaStruc _workStruc;
        private int _displayUnit;
        private BindableCollection<string> _dependants;
        private BindableCollection<string> _antecedents;
        private static Dictionary<int, string> _formulaStrings;

        #endregion



        #region Display Unit

        public bool EnableDisplayUnit
        {
            // The display unit can be chosen freely when no product is set (0) or no stream is set
            // (-1). Otherwise it is derived from the product.
            get { return this.ReportProduct == 0 || this.ReportStream == -1; }
        }

        public int DisplayUnit
        {
            get
            {
                if(!this.EnableDisplayUnit)
                {
                    // When the unit is derived, it is recomputed on every read, so a value
                    // assigned through the setter is overwritten.
                    _displayUnit = ProductsFunc.NUnitId(CurrentCaseCl.Instance.CorpConventionId, this.ReportProduct);
                }
                if(_displayUnit == 0)
                {
                    // A unit of 0 means none was found or set, and falls back to 46.
                    _displayUnit = 46; 
                }
                return _displayUnit;
            }
            set { _displayUnit = value; }
        }
        #endregion

        #region Dependents

        public Visibility DependentsVisibility { get; set; }

        /// <summary>
        /// The collection is built on first read and then returned unchanged until Validate clears
        /// _dependants. If GetDependentCFs fails, an empty collection is returned and
        /// DependentsVisibility keeps its earlier value, which is Visible by default since that is
        /// Visibility's zero value.
        /// </summary>
        public BindableCollection<string> Dependants
        {
            get
            {
                if(_dependants != null)
                {
                    return _dependants;
                }

                _dependants = new BindableCollection<string>();
                int[] deps;
                if(!CaseEco.Instance.GetDependentCFs(CurrentUser.CurrentCaseId, CurrentUser.ScenarioId, this.CorpProductId, out deps))
                {
                    return _dependants;
                }
                if(deps != null)
                {
                    // Each dependent product id is turned into its label through
                    // ProductsFunc.ProductLabel.
                    foreach (var prodLabel in deps.Select(ProductsFunc.ProductLabel))
                    {
                        _dependants.Add(prodLabel);
                        
                    }
                }

                // The divider depends on both lists, so it is notified here as well as in
                // Antecedents.
                this.DependentsVisibility = _dependants.Any() ? Visibility.Visible : Visibility.Collapsed;
                RaisePropertyChanged("DependentsVisibility");
                RaisePropertyChanged("DividerVisibility");

                return _dependants;
            }
            
        }
        
        public Visibility AntecedentsVisibility { get; set; }

        /// <summary>
        /// Built and cached the same way as Dependants, using GetAntecedentCFs for the formulas
        /// this one draws on.
        /// </summary>
        public BindableCollection<string> Antecedents
        {
            get
            {
                if(_antecedents != null)
                {
                    return _antecedents;
                }
                _antecedents = new BindableCollection<string>();
                int[] deps;
                if(!CaseEco.Instance.GetAntecedentCFs(CurrentUser.CurrentCaseId, CurrentUser.ScenarioId, this.CorpProductId, out deps))
                {
                    return _antecedents;
                }
                if(deps != null)
                {
                    foreach (var prodLabel in deps.Select(ProductsFunc.ProductLabel))
                    {
                        _antecedents.Add(prodLabel);
                    }
                }

                this.AntecedentsVisibility = _antecedents.Any() ? Visibility.Visible : Visibility.Collapsed;
                RaisePropertyChanged("AntecedentsVisibility");
                RaisePropertyChanged("DividerVisibility");

                return _antecedents;
            }
        }

        public ISelectedModel Parent { get; set; }

        /// <summary>
        /// The divider shows only when both the antecedent list and the dependant list are visible.
        /// </summary>
        public Visibility DividerVisibility
        {
            get
            {
                return (AntecedentsVisibility != Visibility.Visible || DependentsVisibility != Visibility.Visible)
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }
        }

        #endregion

        /// <summary>
        /// Hides the base indexer. Only "Label" is validated, and an empty or null label gives the
        /// error text. Any other column returns null, meaning no error.
        /// </summary>
        public new string this[string columnName]
        {
            get
            {

                string result = null;

                if(columnName == "Label")
                {
                    if(string.IsNullOrEmpty(Label)) result = "Please enter a Formula Name";
                }
                return result;
            }
        }

        /// <summary>
        /// Returns -1 on success or the error position from the engine. When CaseEco.Instance is
        /// null it also returns -1, without validating.
        /// </summary>
        public override int Validate()
        {
            if(CaseEco.Instance != null)
            {

                this.ErrorPosition = 0;
                LastError = string.Empty;
                int position;
                var mf = (IModelCashFormula) _workStruc;
                if(CaseEco.Instance.ValidateCashFormula(ref mf, out position))
                {
                    this.ErrorPosition = -1;
                }
                else
                {
                    this.ErrorPosition = position;
                }
                RaisePropertyChanged("ErrorPosition");

                // On success the record is marked Change and replaced by the stored copy from
                // setById. The local id is restored if setById returned a different one, and the
                // cached dependency lists are cleared so they are rebuilt on next read.
                if(this.ErrorPosition < 0)
                {
                    _workStruc.Status = RecordStatus.Change;
                    var tmpid = _workStruc.ModelCashFormulaId;
                    _workStruc = ModelCashFormulaClass.ModelCashFormulaClassInstance.setById(_workStruc);
                    if(_workStruc.ModelCashFormulaId != tmpid)
                    {
                        _workStruc.ModelCashFormulaId = tmpid;
                    }
                    Validated = true;
                    _antecedents = null;
                    _dependants = null;
                }
                else
                {
                    SetRecordDataError(CaseEco.Instance.LastError, true);
                }


                // The engine is updated with the current struct whether or not validation passed.
                CaseEco.Instance.UpdateCashFormula(_workStruc, ActionType.Update);
                return this.ErrorPosition;
            }
            return -1;
        }

        /// <summary>
        /// _formulaStrings is static, keyed by CorpProductId and shared by all instances. When
        /// CaseEco.Instance is null, the map left by the last load, possibly for another template,
        /// is used. A missing entry gives an empty formula.
        /// </summary>
        private static void ReloadFormula(ModelCashFormulaCl pModelForm)
        {

            if(CaseEco.Instance != null)
            {
                CaseEco.Instance.GetStringForm(pModelForm.ModelCashTemplateId, out _formulaStrings);
            }

            if(_formulaStrings != null && _formulaStrings.Count > 0)
            {
                string s;
                _formulaStrings.TryGetValue(pModelForm.CorpProductId, out s);
                pModelForm.Formula = s ?? string.Empty;
            }
        }

        public override string Formula
        {
            get
            {
                // An empty formula triggers a reload on every read. If the template has no entry
                // for the product, the value stays empty and each later read queries CaseEco
                // again.
                if(string.IsNullOrEmpty(_workStruc.Formula))
                {
                    ReloadFormula(this);
                }

                return (_workStruc.Formula ?? string.Empty).Trim();
            }
            set
            {
                if(_workStruc.Formula == value) return;
                var status = string.IsNullOrEmpty(_workStruc.Formula);
                _workStruc.Formula = value ?? string.Empty;
                RaisePropertyChanged("Formula");
                // Filling an empty formula, as ReloadFormula does, is not counted as an edit. For
                // example, going from "" to "a+b" sets status to true and returns. Only edits to
                // existing text outside loading mark the record.
                if(Loading > 0 || status || _workStruc.Status == RecordStatus.Change) return;
                // base.Dirty is written directly rather than through the Dirty override, so no
                // "Dirty" notification is raised here.
                base.Dirty = RecordStatus.Change;
                _workStruc.Status = base.Dirty;
            }
        }

        public override string XmlForm
        {
            get
            {
                return _workStruc.XMLForm ?? string.Empty;
            }
            set
            {
                // Changing the XML form notifies but never marks the record dirty. Null is stored
                // as an empty string.
                if(_workStruc.XMLForm == value) return;
                _workStruc.XMLForm = value ?? string.Empty;
                RaisePropertyChanged("XmlForm");
            }
        }

        /// <summary>
        /// Shares the struct field with Description, but has no equality check. Outside loading,
        /// every assignment marks the record Change and flags the fiscal models view as changed.
        /// </summary>
        public override string EditorDescription
        {
            get { return _workStruc.Description; }
            set
            {
                _workStruc.Description = value;
                RaisePropertyChanged("EditorDescription");
                if(Loading > 0) return;
                Dirty = RecordStatus.Change;
                FiscalModelsClassViewModel.Instance.ModelsChanged = true;
            }
        }


        /// <summary>
        /// An empty property name tells bindings that all properties changed. The cached dependency
        /// lists and display unit are not reset.
        /// </summary>
        public void UpdateStruc(ModelCashFormulaStruc struc)
        {
            _workStruc = struc;
            this.RaisePropertyChanged(string.Empty);
        }
    }
}
