/*
 * Wraps one product row of a model phase configuration, kept in a backing record, so that a UI can
 * bind to it and edit it. Most setters write to that record, raise change notifications and set
 * Dirty. The basis and phase setters also refresh the parent PhaseConfig's hash and revalidate it.
 * The product's formulas are built lazily from the record into a view list that is hooked so
 * formula edits mark the product changed and fire ModelProductFormulaChanged. Conversion operators
 * map to and from the record and to PhaseConfigProduct, and the Save methods push pending changes
 * into ModelPhaseConfigProductsClass's shared work list before saving the parent.
 * LabelProjectionBasisCl is a thin bindable wrapper over a label record.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.Core.Extensions;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.ViewModels
{
  /// <summary>
  /// Class for model phase configuration products. Inherits from <see cref="PhdBaseCl{T}"/>
  /// and implements interface <see cref="IComparer{T}"/>.
  /// </summary>
  public class ModelPhaseConfigProductsCl : PhdBaseCl<ModelPhaseConfigProductsCl>, IComparer<ModelPhaseConfigProductsCl>
  {
    #region Fields

    /// <summary>
    /// Backing record holding every persisted value, including the record status that Dirty reads
    /// and writes.
    /// </summary>
    private ModelPhaseConfigProductsStruc _workStruc;
    private bool _notVolumeProduct = true;
    /// <summary>
    /// -1 marks the product type as not yet looked up; NotVolumeProduct's getter resolves it on
    /// first read.
    /// </summary>
    public Product_TypesEnum typeOf = unchecked((Product_TypesEnum)(-1));
    private SortableObservableCollection<ModelProductFormulaCl> _formulas;
    private bool _isMajorPhase;
    private bool _isMinorPhase;
    private bool _canEditPhase;
    private List<LabelProjectionBasisCl> _projectionLabelsWorkList;

    #endregion

    #region Properties

    #region Navigation

    /// <summary>
    /// Property that gets or sets bool IsMajorPhase. Default = false
    /// from the <see cref="ModelPhaseConfigProductsCl"/> class.
    /// </summary>
    /// <value>
    /// bool IsMajorPhase
    /// </value> 
    public bool IsMajorPhase
    {
      get
      {
        return _isMajorPhase;
      }
      set
      {
        // Returning early on an unchanged value skips relabelling every sibling, the hash refresh
        // and validation.
        if (_isMajorPhase == value)
        {
          return;
        }
        _isMajorPhase = value;
        if (PhaseConfig != null)
        {
          // Looks for whichever product in the parent configuration is now flagged major, which
          // may be this one or a sibling. Example: if the major product's Label is "Oil", every
          // product's label entry with basis id 2 becomes "Cum Oil"; with no major product it
          // becomes plain "Cum".
          var majorPhase = PhaseConfig.Products.FirstOrDefault(x => x.IsMajorPhase);
          if (majorPhase != null)
          {
            foreach (var prod in PhaseConfig.Products)
            {
              var pl = prod.ProjectionLabelsWorkList.FirstOrDefault(pl => pl.LabelProjectionBasisId == 2);
              if (pl != null)
              {
                pl.Label = "Cum " + majorPhase.Label;
              }
            }
          }
          else
          {
            foreach (var prod in PhaseConfig.Products)
            {
              var pl = prod.ProjectionLabelsWorkList.FirstOrDefault(pl => pl.LabelProjectionBasisId == 2);
              if (pl != null)
              {
                pl.Label = "Cum";
              }
            }
          }
          // The hash and the three projection notifications are only raised when a parent is
          // attached; without one, only IsMajorPhase is announced.
          UpdateSha256Hash();
          RaisePropertyChanged("ProjectionLabelsWorkList");
          RaisePropertyChanged("ProjectionBasisLabel");
          RaisePropertyChanged("ProjectionBasis");
        }
        RaisePropertyChanged("IsMajorPhase");
        PhaseConfig?.ValidatePhaseConfig();
      }
    }

    /// <summary>
    /// Property that gets or sets bool IsMinorPhase. Default = false
    /// from the <see cref="ModelPhaseConfigProductsCl"/> class.
    /// </summary>
    /// <value>
    /// bool IsMinorPhase
    /// </value> 
    public bool IsMinorPhase
    {
      get
      {
        return _isMinorPhase;
      }
      set
      {
        // Unlike IsMajorPhase, this flag changes no labels and does not refresh the hash; it only
        // notifies and revalidates the parent.
        if (_isMinorPhase == value)
        {
          return;
        }
        _isMinorPhase = value;
        RaisePropertyChanged("IsMinorPhase");
        PhaseConfig?.ValidatePhaseConfig();
      }
    }

    public List<LabelProjectionBasisCl> ProjectionLabelsWorkList
    {
      get { return _projectionLabelsWorkList; }
      set
      {
        _projectionLabelsWorkList = value;
        RaisePropertyChanged("ProjectionLabelsWorkList");
      }
    }

    public bool NotVolumeProduct
    {
      get
      {
        // Lazy lookup: while typeOf is still -1, the getter resolves the type from CorpProductId
        // and overwrites _notVolumeProduct. Any value assigned through the setter before that
        // first read is replaced. Gas and Non_Gas count as volume products, and every other type
        // yields true.
        if ((int)typeOf == -1)
        {
          typeOf = ProductsFunc.ProductType(CorpProductId);
          _notVolumeProduct = (typeOf != Product_TypesEnum.Gas && typeOf != Product_TypesEnum.Non_Gas);
        }
        return _notVolumeProduct;
      }
      set
      {
        _notVolumeProduct = value; RaisePropertyChanged("NotVolumeProduct");
      }
    }

    public bool CanEditPhase
    {
      get { return _canEditPhase; }
      set
      {
        if (_canEditPhase == value) { return; }
        _canEditPhase = value;
        RaisePropertyChanged("CanEditPhase");
      }
    }
    #endregion

    #region Data

    public int ModelPhaseConfigurationId
    {
      get { return _workStruc.ModelPhaseConfigurationId; }
      set
      {
        // Id setters return on equal values so that no notification is raised and Dirty is not set
        // for a no-op assignment.
        if (_workStruc.ModelPhaseConfigurationId == value) { return; }
        _workStruc.ModelPhaseConfigurationId = value;
        RaisePropertyChanged("ModelPhaseConfigurationId");
        // Goes through the overridden Dirty setter, so the change is ignored while Loading is
        // above zero.
        Dirty = RecordStatus.Change;
      }
    }

    public int CorpProductId
    {
      get { return _workStruc.CorpProductId; }
      set
      {
        if (_workStruc.CorpProductId == value) { return; }
        _workStruc.CorpProductId = value;
        RaisePropertyChanged("CorpProductId");
        // Label is computed from CorpProductId, so bindings to it must be told to refresh as well.
        RaisePropertyChanged("Label");
        Dirty = RecordStatus.Change;
      }
    }

    public string Correctedlabel
    {
      get
      {
        // Reverses the display mapping done in Label. Example: "Gas/Oil Ratio" becomes
        // "Gas#Oil_Ratio".
        return Label.Replace(" ", "_").Replace("/", "#");
      }
    }

    public string Label
    {
      get
      {
        // Prefers the label from the loaded CorpProductViewModel list and turns '#' into '/' and
        // '_' into ' '. It falls back to ProductsFunc.ProductLabel when that list is null or has
        // no matching id.
        if (CorpProductViewModel.Instance.WorkList != null)
        {
          var prod = CorpProductViewModel.Instance.WorkList.FirstOrDefault(p => p.CorpProductId == _workStruc.CorpProductId);
          if (prod != null)
          {
            return prod.Label.Replace("#", "/").Replace("_", " ");
          }
        }
        return ProductsFunc.ProductLabel(_workStruc.CorpProductId);
      }
    }
    /// <summary>
    /// Label has no backing field, so callers use this to refresh bindings after the product list
    /// changes.
    /// </summary>
    public void UpdateLabel()
    {
      RaisePropertyChanged("Label");
    }

    public int HistoryBasis
    {
      // Stored as an enum but exposed as an int for binding; the setter casts without a range
      // check.
      get { return (int)_workStruc.HistoryBasis; }
      set
      {
        if ((int)_workStruc.HistoryBasis == value) { return; }
        _workStruc.HistoryBasis = (History_BasisEnum)value;
        RaisePropertyChanged("HistoryBasis");
        // The formula button's visibility depends on this basis, so its binding is refreshed too.
        RaisePropertyChanged("IsEditFormulaButtonVisible");
        UpdateSha256Hash();
        Dirty = RecordStatus.Change;
        PhaseConfig?.ValidatePhaseConfig();
      }
    }
    public string HistoryBasisLabel
    {
      get { return _workStruc.HistoryBasisLabel; }
      // The label setters only mark the row changed; they neither revalidate nor refresh the hash.
      set { if (_workStruc.HistoryBasisLabel == value) { return; } _workStruc.HistoryBasisLabel = value; RaisePropertyChanged("HistoryBasisLabel"); Dirty = RecordStatus.Change; }
    }

    public int ModelPhaseConfigProductsId
    {
      get { return _workStruc.ModelPhaseConfigProductsId; }
      set
      {
        if (_workStruc.ModelPhaseConfigProductsId == value) { return; }
        _workStruc.ModelPhaseConfigProductsId = value;
        RaisePropertyChanged("ModelPhaseConfigProductsId");
        Dirty = RecordStatus.Change;
      }
    }
    public int ProjectionBasis
    {
      get { return (int)_workStruc.ProjectionBasis; }
      set
      {
        if ((int)_workStruc.ProjectionBasis == value) { return; }
        _workStruc.ProjectionBasis = (ProjectionBasisEnum)value;
        RaisePropertyChanged("ProjectionBasis");
        RaisePropertyChanged("IsEditFormulaButtonVisible");
        UpdateSha256Hash();
        Dirty = RecordStatus.Change;
        PhaseConfig?.ValidatePhaseConfig();
      }
    }
    public string ProjectionBasisLabel
    {
      get { return _workStruc.ProjectionBasisLabel; }
      set { if (_workStruc.ProjectionBasisLabel == value) { return; } _workStruc.ProjectionBasisLabel = value; RaisePropertyChanged("ProjectionBasisLabel"); Dirty = RecordStatus.Change; }
    }

    public byte[] BinForm
    {
      get
      {
        // Only the first formula is used. With no formulas this returns an empty array rather than
        // null. Reading Formulas here may trigger the lazy build.
        if (Formulas != null && Formulas.Count > 0)
        {
          return Formulas.FirstOrDefault().BinForm;
        }
        return new byte[0];
      }
    }

    public string XmlForm
    {
      get
      {
        if (Formulas != null && Formulas.Count > 0)
        {
          return Formulas.FirstOrDefault().XmlForm;
        }
        return "";
      }
    }

    public string FormulaString
    {
      get
      {
        if (Formulas != null && Formulas.Count > 0)
        {
          // Display form of the first formula: trimmed, with underscores turned into spaces.
          return Formulas.FirstOrDefault().Formula.Trim().Replace("_", " ");
        }
        return "";
      }
    }

    public bool IsEditFormulaButtonVisible
    {
      get
      {
        // True when either the projection basis or the history basis is formula based.
        return (ProjectionBasis == (int)ProjectionBasisEnum.Formula || HistoryBasis == (int)History_BasisEnum.Hist_Form);
      }
    }

    public SortableObservableCollection<ModelProductFormulaCl> Formulas
    {
      get
      {
        // First read builds the view list from the record, ensures the record has a formula list,
        // sets each formula's Parent and adds any missing item to the record list. Contains
        // prevents duplicates. BuildFormulasList has already attached FormulaListChanged, so only
        // the collection handler and the first formula's handler are added here.
        if (_formulas == null)
        {
          _formulas = BuildFormulasList(_workStruc);
          if (_workStruc.Formulas == null)
          {
            _workStruc.Formulas = new phdBaseListCl<ModelProductFormulaStruc>();
          }
          foreach (var formulaView in _formulas)
          {
            formulaView.Parent = this;
            var item = (ModelProductFormulaStruc)formulaView;
            if (!_workStruc.Formulas.Contains(item))
            {
              _workStruc.Formulas.Add(item);
            }
          }
          _formulas.CollectionChanged += OnFormulasOnCollectionChanged;
          if (_formulas.Count > 0)
          {
            _formulas.FirstOrDefault().PropertyChanged += OnPropertyChanged;
          }
        }
        return _formulas;
      }
      set
      {
        // Detaches this product's handlers from the old list and its first item before replacing
        // it. The old formulas are not removed from the record's list.
        if (_formulas != null)
        {
          _formulas.CollectionChanged -= OnFormulasOnCollectionChanged;
          if (_formulas.Count > 0)
          {
            _formulas.FirstOrDefault().PropertyChanged -= OnPropertyChanged;
          }
        }
        _formulas = value;
        if (_formulas != null)
        {
          if (_workStruc.Formulas == null)
          {
            _workStruc.Formulas = new phdBaseListCl<ModelProductFormulaStruc>();
          }
          foreach (var formula in _formulas)
          {
            formula.Parent = this;
            var item = (ModelProductFormulaStruc)formula;
            if (!_workStruc.Formulas.Contains(item))
            {
              _workStruc.Formulas.Add(item);
            }
          }
          // A list assigned here did not come from BuildFormulasList, so the per-item change
          // handler is attached explicitly.
          _formulas.AddPropertyHandler(FormulaListChanged);
          _formulas.CollectionChanged += OnFormulasOnCollectionChanged;
          if (_formulas.Count > 0)
          {
            _formulas.FirstOrDefault().PropertyChanged += OnPropertyChanged;
          }
        }
        NotifyOfPropertyChange("Formulas");
        RaisePropertyChanged("FormulaString");
      }
    }
    /// <summary>
    /// Lets callers refresh the formula bindings after changing formula contents from outside.
    /// </summary>
    public void UpdateFormulaDisplays()
    {
      NotifyOfPropertyChange("Formulas");
      RaisePropertyChanged("FormulaString");
    }
    void OnPropertyChanged(object o, PropertyChangedEventArgs e)
    {
      // Only a change to the formula text affects FormulaString; other property changes are
      // ignored here.
      if (e.PropertyName == "Formula")
      {
        RaisePropertyChanged("FormulaString");
      }
    }
    void OnFormulasOnCollectionChanged(object o, NotifyCollectionChangedEventArgs c)
    {
      // Only the first formula drives the displayed text, so after any collection change the
      // handler attaches to whichever item is now first. An empty list is ignored.
      if (_formulas.Count < 1) { return; }
      var formula = _formulas.FirstOrDefault();
      if (formula != null)
      {
        formula.PropertyChanged += OnPropertyChanged;
      }
    }
    private SortableObservableCollection<ModelProductFormulaCl> BuildFormulasList(ModelPhaseConfigProductsStruc workStruc)
    {
      var currentCase = PHD.EcoEngine.CaseEco.Instance;

      var list = new SortableObservableCollection<ModelProductFormulaCl>();
      if (workStruc.Formulas != null)
      {
        // Raising the formula loading counter around the loop makes the property sets below count
        // as loading rather than edits.
        PhdBaseCl<ModelProductFormulaCl>.IncrementLoading();
        foreach (var item in workStruc.Formulas)
        {
          var formula = (ModelProductFormulaCl)item;
          formula.CorpProductId = workStruc.CorpProductId;
          // In multi-user mode, when a current case exists, the stored formula text is replaced
          // with the expression the case engine returns for this product's id.
          if (!CurrentUserClass.Instance.InSingleUser && currentCase != null)
          {
            currentCase.GetModelFormula(formula.ModelPhaseConfigProductsId, out var expression);
            formula.Formula = expression;
          }
          list.Add(formula);
        }
        PhdBaseCl<ModelProductFormulaCl>.DecrementLoading();
      }
      else
      {
        // Gives the record an empty list so later AddFormula calls and the Formulas getter can add
        // to it.
        workStruc.Formulas = new phdBaseListCl<ModelProductFormulaStruc>();
      }
      list.AddPropertyHandler(FormulaListChanged);
      return list;
    }
    private void FormulaListChanged(object sender, PropertyChangedEventArgs e)
    {
      // Changes made while loading, and changes to bookkeeping and error-display properties, are
      // not real formula edits and must not mark the product changed or fire events.
      if (Loading > 0
        || ((e.PropertyName == "ErrorVisible")
        || (e.PropertyName == "Dirty")
        || (e.PropertyName == "Validated")
        || (e.PropertyName == "XmlForm")
        || (e.PropertyName == string.Empty)
        || (e.PropertyName == "ControlState")
        || (e.PropertyName == "LastError")
        || (e.PropertyName == "HasDataError")
        || (e.PropertyName == "ErrorPosition")))
      {
        return;
      }
      if (sender is not ModelProductFormulaCl formula)
      {
        return;
      }
      else
      {
        // Also skips formulas that are themselves still loading or still clean.
        if (((IDirty)sender).IsLoading >= 1)
        {
          return;
        }
        if (((IDirty)sender).Dirty == RecordStatus.Clean)
        {
          return;
        }
      }
      // A genuine formula edit marks this product changed and broadcasts the edited formula's
      // record, tagged "Updated", through the current case's event manager.
      Dirty = RecordStatus.Change;
      // Falls back to an empty record if the conversion yields null, so the event always carries
      // one item.
      var struc = (ModelProductFormulaStruc)formula ?? new ModelProductFormulaStruc();
      var arg = new PhdEventArgs<List<ModelProductFormulaStruc>>("Updated", new List<ModelProductFormulaStruc> { struc });
      CurrentCaseCl.Instance.EventMgr.Fire(PhdEvents.ModelProductFormulaChanged.ToString(), this, arg);
    }

    public override RecordStatus Dirty
    {
      get
      {
        // The status lives in the backing record. While loading, the getter copies it into the
        // base status so both agree, and returns the record's value either way.
        if (Loading > 0)
        {
          if (base.Dirty != _workStruc.Status)
          {
            base.Dirty = _workStruc.Status;
          }
          return _workStruc.Status;
        }
        return _workStruc.Status;
      }
      set
      {
        // Status changes are discarded while loading.
        if (Loading > 0) { return; }
        // Syncs the base status to the record first so the base setter starts from the record's
        // current value, then stores the result back into the record.
        if (base.Dirty != _workStruc.Status)
        {
          base.Dirty = _workStruc.Status;
        }
        base.Dirty = value;
        _workStruc.Status = base.Dirty;
      }
    }

    /// <summary>
    /// Parent configuration; set from outside, and every use is null-conditional so an unattached
    /// product still works.
    /// </summary>
    public ModelPhaseConfigurationCl PhaseConfig { get; set; }

    private bool _isCircular;
    public bool IsCircular
    {
      get => _isCircular;
      set
      {
        // Always notifies, even when the value is unchanged, and also refreshes the derived
        // CircularVisibility.
        _isCircular = value;
        RaisePropertyChanged("IsCircular");
        RaisePropertyChanged("CircularVisibility");
      }
    }
    public Visibility CircularVisibility
    {
      get { return _isCircular ? Visibility.Visible : Visibility.Collapsed; }
    }
    #endregion

    #endregion

    #region Constructors given a record or dataview

    public ModelPhaseConfigProductsCl()
    {
      // In the designer the backing record is not created, so data properties must not be read
      // there.
      if (IsDesignMode()) { return; }
      _workStruc = new ModelPhaseConfigProductsStruc();
    }

    #endregion

    #region Cleanup Code

    public override void Dispose()
    {
      // Handlers are unhooked before the formulas are disposed. The labels are disposed next, then
      // the base, then the local event.
      if (_formulas != null)
      {
        _formulas.CollectionChanged -= OnFormulasOnCollectionChanged;
        _formulas?.ForEach(f => { f.PropertyChanged -= OnPropertyChanged; });
        _formulas?.ForEach(f => f.Dispose());
        _formulas?.Dispose();
        _formulas = null;
      }
      _projectionLabelsWorkList?.ForEach(p => p.Dispose());
      _projectionLabelsWorkList = null;
      base.Dispose();
      LclEvent?.Dispose();
      LclEvent = null;
    }
    #endregion

    #region Conversions

    public static explicit operator ModelPhaseConfigProductsCl(ModelPhaseConfigProductsStruc x)
    {
      // Null input throws instead of producing an empty wrapper.
      if (x == null) { throw new InvalidOperationException(); }
      var r = new ModelPhaseConfigProductsCl
      {
        _workStruc = x,
      };

      // The type and NotVolumeProduct are set eagerly here, so the getter's lazy lookup is skipped
      // for wrapped records.
      r.typeOf = ProductsFunc.ProductType(r.CorpProductId);
      r.NotVolumeProduct = (r.typeOf != Product_TypesEnum.Gas && r.typeOf != Product_TypesEnum.Non_Gas);
      return r;
    }

    public static explicit operator ModelPhaseConfigProductsStruc(ModelPhaseConfigProductsCl x)
    {
      if (x == null) { throw new InvalidOperationException(); }
      // Returns the backing record itself, including any formulas added through this object.
      return x._workStruc;
    }
    public static implicit operator PhaseConfigProduct(ModelPhaseConfigProductsCl x)
    {
      if (x == null) { throw new InvalidOperationException(); }
      var p = new PhaseConfigProduct
      {
        ModelPhaseConfigProductsId = x.ModelPhaseConfigProductsId, //int
        CorpProductId = x.CorpProductId, //int
        IsMajorPhase = x.IsMajorPhase, //bool
        ForecastBasis = (ProjectionBasisEnum)x.ProjectionBasis, //PhaseConfigProjectionBasis
        HistoryBasis = (HistoryBasisEnum)x.HistoryBasis
      };
      // Reading Formulas may build the list lazily. Only the first formula's XML and binary forms
      // are copied; with none, both are set empty.
      if (x.Formulas.Count > 0)
      {
        p.XMLForm = x.Formulas[0].XmlForm;
        p.BinForm = x.Formulas[0].BinForm;
      }
      else
      {
        p.XMLForm = string.Empty;
        p.BinForm = new byte[] { };
      }
      return p;
    }
    #endregion

    #region Database Commands

    public override void Save(SortableObservableCollection<ModelPhaseConfigProductsCl> pList)
    {
      try
      {
        // Iterates backwards so removing a Delete item does not shift the indexes still to be
        // visited.
        for (var i = pList.Count - 1; i >= 0; i--)
        {
          var t = pList[i];
          if (t.Dirty == RecordStatus.Clean) { continue; }
          var ltirec = (ModelPhaseConfigProductsStruc)t;

          // Insert adds the record to the shared work list and Delete removes the item from pList.
          // Change has no branch of its own, but setAll still runs once for each item that is not
          // clean.
          switch (t.Dirty)
          {
            case RecordStatus.Insert:
              ModelPhaseConfigProductsClass.ModelPhaseConfigProductsClassInstance.WorkList.Add(ltirec);
              break;
            case RecordStatus.Delete:
              pList.Remove(t);
              break;
          }
          ModelPhaseConfigProductsClass.ModelPhaseConfigProductsClassInstance.setAll();
        }
      }
      catch (Exception ex)
      {
        // Errors are logged and swallowed, so items after the failing one are left unprocessed.
        LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Error, 0, 0,
          "ModelPhaseConfigProductsCl.Save", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));

      }
    }

    public override void Save()
    {
      try
      {
        // Change writes the record through setById and keeps the record it returns. Insert adds
        // the record to the work list first. Delete removes the record that setById returns and
        // clears DeletedList. In each case _dirty is taken from the resulting record's status,
        // bypassing the Dirty setter.
        switch (Dirty)
        {
          case RecordStatus.Change:
            _workStruc = ModelPhaseConfigProductsClass.ModelPhaseConfigProductsClassInstance.setById(_workStruc);
            _dirty = _workStruc.Status;
            break;
          case RecordStatus.Insert:
            ModelPhaseConfigProductsClass.ModelPhaseConfigProductsClassInstance.WorkList.Add(_workStruc);
            _workStruc = ModelPhaseConfigProductsClass.ModelPhaseConfigProductsClassInstance.setById(_workStruc);
            _dirty = _workStruc.Status;
            break;
          case RecordStatus.Delete:
            ModelPhaseConfigProductsClass.ModelPhaseConfigProductsClassInstance.WorkList.Remove(
              ModelPhaseConfigProductsClass.ModelPhaseConfigProductsClassInstance.setById(_workStruc));
            ModelPhaseConfigProductsClass.ModelPhaseConfigProductsClassInstance.WorkList.DeletedList.Clear();
            _dirty = _workStruc.Status;
            break;
        }
        // The parent configuration is saved whatever the status was, including Clean.
        PhaseConfig?.Save();

      }
      catch (Exception ex)
      {
        LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Error, 0, 0,
          "ModelPhaseConfigProductsCl.Save", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
      }
    }
    #endregion

    #region IComparer implementation

    /// <summary>
    ///   Intrinsic function for the collection of
    ///   model phase configuration products list.
    /// </summary>
    /// <param name="x">A <see cref="ModelPhaseConfigProductsCl"/> object to compare.</param> 
    /// <param name="y">A <see cref="ModelPhaseConfigProductsCl"/> object to compare.</param> 
    /// <returns>
    /// <para>Negative number == -1.</para>
    /// <para>Zero == 0.</para>
    /// <para>Postive number == 1.</para>
    /// </returns>  
    public int Compare(ModelPhaseConfigProductsCl x, ModelPhaseConfigProductsCl y)
    {
      // Null sorts before any product; two non-null products are ordered by
      // ModelPhaseConfigurationId, so products of the same configuration compare equal.
      if (x != null)
      {
        return y != null ? x.ModelPhaseConfigurationId.CompareTo(y.ModelPhaseConfigurationId) : 1;
      }
      // If y is null and x is null, they're equal.         
      return y != null ? -1 : 0; // If y is not null and x is null, y is greater.  
    }

    public override int CompareTo(ModelPhaseConfigProductsCl other)
    {
      // Uses the same key as Compare.
      return ModelPhaseConfigurationId.CompareTo(other.ModelPhaseConfigurationId);
    }
    #endregion

    internal void AddFormula(ModelProductFormulaCl f)
    {
      // The view list is built first, so the struct gets the formula directly and the lazy build
      // does not copy it into the view list a second time.
      var formulas = Formulas;
      _workStruc.Formulas.Add((ModelProductFormulaStruc)f);
      // Adding to the view list raises CollectionChanged, which hooks the formula if it is now the
      // first one.
      formulas.Add(f);
    }

    internal void UpdateSha256Hash()
    {
      // The hash belongs to the parent configuration; with no parent attached this does nothing.
      PhaseConfig?.UpdateSha256Hash();
    }
  }


  /// <summary>
  /// Bindable wrapper over a label record. Its setters always notify and never touch Dirty; dbLabel
  /// is a plain property not stored in the record.
  /// </summary>
  public class LabelProjectionBasisCl : PhdBaseCl<LabelProjectionBasisCl>
  {
    private LabelProjectionBasisStruc _workStruc;

    public string dbLabel { get; set; }
    public LabelProjectionBasisCl(LabelProjectionBasisStruc struc)
    {
      _workStruc = struc;
    }
    public int LabelProjectionBasisId
    {
      get { return _workStruc.LabelProjectionBasisId; }
      set
      {
        _workStruc.LabelProjectionBasisId = value;
        RaisePropertyChanged("LabelProjectionBasisId");
      }
    }
    public string Label
    {
      get { return _workStruc.Label; }
      set
      {
        _workStruc.Label = value;
        RaisePropertyChanged("Label");
      }
    }
  }
}
