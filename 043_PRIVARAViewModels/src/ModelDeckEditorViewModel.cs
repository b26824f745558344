/*
 * Wraps a model deck record in a bindable editor object, and provides a view model that loads,
 * looks up and tracks changes across a list of these editors. Each ModelDeckEditorCl keeps its
 * values in one working struct. Property setters write into that struct, raise change notification
 * and mark the record as changed, and the record status is stored in the same struct. Conversion
 * operators move data between the editor, its working struct, ModelDeckStruc and
 * ModelDeckModelsCl. Loading reads through the shared ModelDeckEditorClass instance's getAll and
 * WorkList, and saving adds inserts to that WorkList before calling setAll.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;
using PRIVARA.Utilities;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Both Compare and CompareTo order by ModelDeckId, so sorting a list of editors sorts the
    /// decks by id.
    /// </summary>
    public class ModelDeckEditorCl : PhdBaseCl<ModelDeckEditorCl>, IComparer<ModelDeckEditorCl>
    {
        #region Private fields
        /// <summary>
        /// Holds every persisted value, including the record status. Replacing it through Refresh
        /// or a conversion operator replaces the editor's whole state at once.
        /// </summary>
        ModelDeckEditorStruc _workStruc;
        /// <summary>
        /// Cached wrappers built from _workStruc.Segments. A null value means the collection is
        /// rebuilt from the struct on the next read.
        /// </summary>
        SortableObservableCollection<ModelDeckSegmentEditorCl> _segments;
        string _deckTypeLabel;
        string _productLabel;
        #endregion

        #region Public Properties
        /// <summary>
        /// Segments that belong to ModelDeck
        /// </summary>
        public SortableObservableCollection<ModelDeckSegmentEditorCl> Segments
        {
            // Lazily ensures the struct's list exists, then builds the wrapper collection once.
            // Wrappers come from BuildList when the struct already has segments; otherwise an
            // empty collection is created with SegmentListChanged attached, so items added later
            // are wired to the same handler.
            get
            {
                if (_workStruc.Segments == null)
                    _workStruc.Segments = new phdBaseListCl<ModelDeckSegmentEditorStruc>();

                if (_segments == null)
                {
                    if (_workStruc.Segments.Any())
                        _segments = ModelDeckSegmentEditorCl.BuildList(_workStruc, SegmentListChanged);
                    else
                    {
                        _segments = new SortableObservableCollection<ModelDeckSegmentEditorCl>();
                        _segments.AddPropertyHandler(SegmentListChanged);
                    }
                    _segments.CollectionChanged += Segments_CollectionChanged;
                }
                return _segments;
            }
        }
        
        void Segments_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }

    public Int32 ModelDeckId
        {
            get { return _workStruc.ModelDeckId; }
            set
            {
                // The setters share this pattern: only a differing value is stored, announced and
                // marks the record Change. Assigning the value it already holds leaves Dirty as it
                // was.
                if (_workStruc.ModelDeckId != value)
                {
                    _workStruc.ModelDeckId = value;
                    this.RaisePropertyChanged("ModelDeckId");
                    this.Dirty = RecordStatus.Change;
                }
            }
        }

    public Boolean IsPublished
        {
            get { return _workStruc.IsPublished; }
            set
            {
                if (_workStruc.IsPublished != value)
                {
                    _workStruc.IsPublished = value;
                    this.RaisePropertyChanged("IsPublished");
                    this.Dirty = RecordStatus.Change;
                }
            }
        }

    public String Label
        {
            // An empty stored label reads as "Case Specific". For example, when _workStruc.Label
            // is null, the getter returns "Case Specific", and the setter's comparison still runs
            // against the raw null.
            get { return String.IsNullOrEmpty(_workStruc.Label) ? "Case Specific" : _workStruc.Label; }
            set
            {
                if (_workStruc.Label != value)
                {
                    _workStruc.Label = value;
                    this.RaisePropertyChanged("Label");
                    this.Dirty = RecordStatus.Change;
                }
            }
        }

        public string QualifierTypeLabel
        {
            get { return _workStruc.QualifierTypeLabel; }
            set
            {
                if (_workStruc.QualifierTypeLabel != value)
                {
                    _workStruc.QualifierTypeLabel = value;
                    this.RaisePropertyChanged("QualifierTypeLabel");
                    this.Dirty = RecordStatus.Change;
                }
            }
        }

        public String DeckTypeLabel
        {
            // A non-empty struct value always wins and refreshes the cache. Otherwise the
            // previously cached text is kept, falling back to "Deck Type".
            get
            {
                if (!String.IsNullOrEmpty(_workStruc.DeckTypeLabel))
                    _deckTypeLabel = _workStruc.DeckTypeLabel;

                if (String.IsNullOrEmpty(_deckTypeLabel))
                    _deckTypeLabel = "Deck Type";

                return _deckTypeLabel;
            }
        }

        public Deck_ActionsEnum Action
        {
            get { return _workStruc.Action; }
            set
            {
                if (_workStruc.Action != value)
                {
                    _workStruc.Action = value;
                    this.RaisePropertyChanged("Action");
                    this.Dirty = RecordStatus.Change;
                }
            }
        }

        public CorpLinkDateStruc LinkStartDate
        {
            get { return _workStruc.StartDate; }
            set
            {
            _workStruc.StartDate = value;
            }
        }

        public DateTime StartDate { get; set; }

        public Double CapValue
        {
            get { return _workStruc.CapValue; }
            set
            {
                {
                    _workStruc.CapValue = value;
                    this.RaisePropertyChanged("CapValue");
                    this.Dirty = RecordStatus.Change;
                }
            }
        }

        public String ProductLabel
        {
            get
            {
                // The label is resolved on the first read and cached. The order is the struct's
                // ProductLabel, then a lookup by CorpProductId, then the literal "Product".
                if (String.IsNullOrEmpty(_productLabel))
                {
                    if (String.IsNullOrEmpty(_workStruc.ProductLabel))
                    {
                        _productLabel = ProductsFunc.ProductLabel(_workStruc.CorpProductId);
                        if (String.IsNullOrEmpty(_productLabel))
                            _productLabel = "Product";
                    }
                    else
                       _productLabel = _workStruc.ProductLabel; 
                }
                return _productLabel;
            }
        }

        public bool DoNotApplyCap
        {
            get { return _workStruc.DoNotApplyCap; }
            set { if (_workStruc.DoNotApplyCap != value)
                        {
                    _workStruc.DoNotApplyCap = value;
                    this.RaisePropertyChanged("DoNotApplyCap");
                    this.Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// The status lives in _workStruc.Status, so it travels with the struct through
        /// conversions. The setter routes through the base first and then copies back whatever
        /// base.Dirty holds.
        /// </summary>
        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set
            {
                base.Dirty = value;
                _workStruc.Status = base.Dirty;
            }
        }
        #endregion

        #region Constructors
        public ModelDeckEditorCl()
            : base()
        {
            // Under the designer, no working struct is allocated.
            if (IsDesignMode()) return;
            _workStruc = new ModelDeckEditorStruc();
        }
        #endregion

        #region Operators
        public static explicit operator ModelDeckStruc(ModelDeckEditorCl x)
        {
            // A null editor throws here, whereas the other operators turn null into an empty
            // object.
            if (x == null)
                throw new InvalidOperationException();

            // Label and ProductLabel are read through their getters, so fallback text is written
            // out. For example, an empty stored label becomes "Case Specific" in the resulting
            // ModelDeckStruc.
            return new ModelDeckStruc()
            {
                ModelDeckId = x.ModelDeckId,
                IsPublished = x.IsPublished,
                Label = x.Label,
                ProductLabel = x.ProductLabel,
                Action = x.Action,
                CapValue = x.CapValue,
                DoNotApplyCap = x.DoNotApplyCap,
                Status = x.Dirty,
                ModelDeckSegmentList = getSegList(x.Segments)
            };
        }

        /// <summary>
        /// Converts each wrapper with its explicit cast, keeping the collection's order.
        /// </summary>
        static PRIVARA.PhdSql.Tables.CurrentCase.ModelDeckSegmentListCl getSegList(SortableObservableCollection<ModelDeckSegmentEditorCl> segments)
        {
            PRIVARA.PhdSql.Tables.CurrentCase.ModelDeckSegmentListCl lst = new PRIVARA.PhdSql.Tables.CurrentCase.ModelDeckSegmentListCl();
            foreach (var o in segments)
                lst.Add((ModelDeckSegmentStruc)o);
            return lst;
        }

        public static explicit operator ModelDeckEditorCl(ModelDeckModelsCl x)
        {
            // A null source yields a fresh empty editor rather than null.
            if (x == null)
                return new ModelDeckEditorCl();

            // The object initializer can set the private _workStruc because it runs inside the
            // class. Status is copied from the source's Dirty, so the source's change state
            // carries over. No segments are copied.
            return new ModelDeckEditorCl()
            {
                _workStruc = new ModelDeckEditorStruc()
                {
                    Action = x.Action,
                    CapValue = x.CapValue,
                    CorpProductId = x.CorpProductId,
                    DeckTypeLabel = x.DeckTypeLabel,
                    Label = x.Label,
                    IsPublished = x.IsPublished,
                    ModelDeckId = x.ModelDeckId,
                    ProductLabel = x.ProductLabel,
                    StartDate = x.StartDate,
                    Status = x.Dirty
                }
            };
        }

        public static explicit operator ModelDeckEditorCl(ModelDeckEditorStruc x)
        {
            if (x == null) return new ModelDeckEditorCl();
            var obj = new ModelDeckEditorCl();
            // The struct is wrapped, not copied. Edits made through the editor therefore change
            // the same struct instance the caller passed in.
            obj._workStruc = x;
            return obj;
        }

        public static implicit operator ModelDeckEditorStruc(ModelDeckEditorCl x)
        {
            if (x == null)
                return new ModelDeckEditorStruc();

            // Reading x.Segments builds the wrappers and guarantees the struct's list is non-null.
            // Each wrapper not already present is then appended, and the live working struct
            // itself is returned.
            foreach (var o in x.Segments)
            {
                if (!x._workStruc.Segments.Contains(o))
                    x._workStruc.Segments.Add(o);
            }

            return x._workStruc;
        }
        #endregion

        #region Saving/Loading

        public override void LoadList(SortableObservableCollection<ModelDeckEditorCl> pList)
        {
            // The loading counter is raised here and lowered in the finally block, so it stays
            // balanced even when getAll or a conversion throws.
            IncLoading();
            try
            {
                // The caller's list is emptied before reading, so a failure part way leaves only
                // the rows added so far.
                pList.Clear();
                ModelDeckEditorClass.ModelDeckEditorClassInstance.getAll();
                foreach (var o in ModelDeckEditorClass.ModelDeckEditorClassInstance.WorkList)
                {
                    var obj = (ModelDeckEditorCl)o;
                    // Freshly loaded rows are marked Clean so that they do not count as edits; the
                    // view model's ListDirty relies on this.
                    obj.Dirty = RecordStatus.Clean;
                    pList.Add(obj);
                }
            }
            catch (Exception e)
            {
                // Errors are logged rather than rethrown, and the method returns normally.
                PRIVARA.Constants.LogCl.Instance.GuiLogError(e, subsys: LogSubsysEnum.GUI);
            }
            finally
            {
                DecLoading();
            }
        }

        public override void Save(SortableObservableCollection<ModelDeckEditorCl> pList)
        {
            try
            {
                // Iterating from the end lets pList.Remove drop the current row without shifting
                // the indexes still to be visited.
                for (var x = pList.Count - 1; x >= 0; x--)
                {
                    var xx = pList[x];
                    // Clean rows are skipped, so setAll runs only for rows that carry a change.
                    if (xx.Dirty == RecordStatus.Clean)
                        continue;
                    // This conversion merges the row's segment wrappers into its struct before the
                    // struct is queued or written.
                    var tblStruc = (ModelDeckEditorStruc)xx;

                    RecordStatus z = xx.Dirty;
                    switch (z)
                    {
                        case RecordStatus.Insert:
                            ModelDeckEditorClass.ModelDeckEditorClassInstance.WorkList.Add(tblStruc);
                            break;
                        case RecordStatus.Delete:
                            pList.Remove(xx);
                            break;
                    }

                    ModelDeckEditorClass.ModelDeckEditorClassInstance.setAll();
                }
            }
            catch (Exception e)
            {
                PRIVARA.Constants.LogCl.Instance.GuiLogError(e, subsys: LogSubsysEnum.GUI);
            }
        }

        // Save a single object.
        public override void Save()
        {
            try
            {
                // Converting this object merges its segments into the working struct, and the
                // Insert case adds that same struct to WorkList.
                var tblStruc = (ModelDeckEditorStruc)this;

                switch (Dirty)
                {
                    case RecordStatus.Insert:
                        ModelDeckEditorClass.ModelDeckEditorClassInstance.WorkList.Add(tblStruc);
                        break;
                    case RecordStatus.Delete:
                        ModelDeckEditorClass.ModelDeckEditorClassInstance.WorkList.Remove(ModelDeckEditorClass.ModelDeckEditorClassInstance.setById(tblStruc));
                        ModelDeckEditorClass.ModelDeckEditorClassInstance.WorkList.DeletedList.Clear();
                        break;
                }

                // Unchanged records are not written.
                if (Dirty != RecordStatus.Clean)
                    ModelDeckEditorClass.ModelDeckEditorClassInstance.setAll();
            }
            catch (Exception e)
            {
                PRIVARA.Constants.LogCl.Instance.GuiLogError(e, subsys: LogSubsysEnum.GUI);
            }
        }

        #endregion Saving/Loading

        #region IComparer Members
        public int Compare(ModelDeckEditorCl x, ModelDeckEditorCl y)
        {
            // Nulls sort first and two nulls are equal. For example, Compare(null, deck) gives -1,
            // and Compare(deckA, deckB) with ids 3 and 7 gives a negative value.
            if (x != null && y != null)
                return x.ModelDeckId.CompareTo(y.ModelDeckId);
            else if (x == null && y != null)
                return -1;
            else if (x != null && y == null)
                return 1;
            return 0;
        }

        public override int CompareTo(ModelDeckEditorCl other)
        {
            return (ModelDeckId.CompareTo(other.ModelDeckId));
        }
        #endregion

        #region Event Handlers
        public void SegmentListChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Replaces the whole working struct and drops the cached segment wrappers. The next
        /// Segments read rebuilds them from pStruc, and the notification makes bound views
        /// re-query.
        /// </summary>
        public void Refresh(ModelDeckEditorStruc pStruc)
        {
            _workStruc = pStruc;
            _segments = null;
            RaisePropertyChanged("Segments");
        }
        #endregion
    }

    #region ViewModel for ModelDeckEditor

    public class ModelDeckEditorViewModel : PhdBaseViewModel<ModelDeckEditorCl>
    {
        #region Public Properties
        public bool ListDirty
        {
            get
            {
                // True as soon as any row in WorkList has a status other than Clean, such as an
                // inserted, changed or deleted row.
                return (WorkList.Where(o => o.Dirty != RecordStatus.Clean).Any());
            }
        }
        #endregion

        #region Constructors

        public ModelDeckEditorViewModel()
        {
            // This instance serves as the entry point for LoadList; it is not itself one of the
            // listed rows.
            WorkStruct = new ModelDeckEditorCl();
            this.ViewModelName = "ModelDeckEditor";
        }
        #endregion

        #region Save/Load Methods
        public override void Load()
        {
            // Fills _workList in place through the editor's LoadList, which clears it first.
            WorkStruct.LoadList(_workList);
        }
        #endregion

        #region Indexers
        public override ModelDeckEditorCl this[ModelDeckEditorCl index]
        {
            get
            {
                // Matches on ModelDeckId only and returns the first hit. When nothing matches, a
                // new empty editor is returned instead of null.
                ModelDeckEditorCl _model = new ModelDeckEditorCl();
                foreach (ModelDeckEditorCl x in _workList.Where(t => t.ModelDeckId == index.ModelDeckId))
                {
                    _model = x;
                    break;
                }

                return _model;
            }
            set
            {
                // FirstOrDefault yields null when no id matches, and IndexOf then gives -1, so the
                // assignment is skipped and the list is left unchanged.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ModelDeckId == index.ModelDeckId));
                if (pos >= 0) _workList[pos] = value;
            }
        }

        #endregion
    }
    #endregion ViewModel for ModelDeckEditor
}
