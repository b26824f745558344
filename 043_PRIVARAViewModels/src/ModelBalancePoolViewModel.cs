/*
 * Wraps stored balance-pool records in bindable rows, keeps one cash template's list of them in
 * step with the case-wide list and the ModelBalancePoolClass store, and supplies add commands and
 * unit-label lookups. ModelBalancePoolCl holds one record and mirrors its Status as Dirty; its
 * property setters mark the row changed, and its LoadList and Save methods read and write
 * ModelBalancePoolClass.ModelBalancePoolClassInstance through getAll, setById and setAll.
 * ModelBalancePoolViewModel keeps a WorkStruct row that acts as loader and factory and fills its
 * WorkList from the case list filtered by template id. Its static collection handler adds rows to,
 * or removes rows from, the case list and the store as WorkList changes. Adding a pool runs
 * NewBalancePool, Save, WorkList.Add, CaseEco.UpdateTemplatePools and then the BalancePoolAdded
 * event, and deleting follows the same order with the Delete action.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.Utilities.Extensions;

#endregion

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One balance-pool row for binding: every field read or write goes through the wrapped record.
    /// The row also carries the template's label and tree path and the view model it belongs to,
    /// and instances sort by ModelBalancePoolId.
    /// </summary>
    public class ModelBalancePoolCl : PhdBaseCl<ModelBalancePoolCl>, IComparer<ModelBalancePoolCl>
    {
        /// <summary>
        /// The wrapped record, whose Status is the real dirty state (see Dirty); it stays null when
        /// a constructor runs in design mode.
        /// </summary>
        private ModelBalancePoolStruc _workStruc;

        private ModelBalancePoolViewModel _parentPoolVm;

        public bool IsParentRecord => false;

        public ModelBalancePoolStruc WorkStruc => _workStruc;

        public int ModelBalancePoolId
        {
            get { return _workStruc.ModelBalancePoolId; }
            set
            {
                if (_workStruc.ModelBalancePoolId == value) return;
                _workStruc.ModelBalancePoolId = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("ModelBalancePoolId");
            }
        }

        public string Label
        {
            get { return _workStruc.Label; }
            set
            {
                // Spaces become underscores before the comparison, so "Pool A" is stored as
                // "Pool_A", and setting "Pool A" again is then a no-op. A null value throws on
                // Replace.
                string value1 = value.Replace(" ", "_");
                if (_workStruc.Label == value1) return;
                _workStruc.Label = value1;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("Label");
            }
        }

        public int MonthsPerPeriod
        {
            get { return _workStruc.MonthsPerPeriod; }
            set
            {
                if (_workStruc.MonthsPerPeriod == value) return;
                _workStruc.MonthsPerPeriod = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("MonthsPerPeriod");
            }
        }

        public int NumberOfPeriods
        {
            get { return _workStruc.NumberOfPeriods; }
            set
            {
                if (_workStruc.NumberOfPeriods == value) return;
                _workStruc.NumberOfPeriods = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("NumberOfPeriods");
            }
        }

        public int ModelCashTemplateId
        {
            get { return _workStruc.ModelCashTemplateId; }
            set
            {
                if (_workStruc.ModelCashTemplateId == value) return;
                _workStruc.ModelCashTemplateId = value;
                // Only a positive id refreshes ModelLabel and FullPath from the matching template
                // and marks the row changed. An id of zero or below is stored and announced but
                // leaves Dirty and the labels as they were, and if no template is found the labels
                // keep their old values.
                if(value > 0)
                {
                    var template = FiscalModelsClassViewModel.GetById(value);
                    if(template != null)
                    {
                        ModelLabel = template.Label;
                        FullPath = template.TreePath;
                    }
                    Dirty = RecordStatus.Change;
                }
                RaisePropertyChanged("ModelCashTemplateId");
            }
        }

        /// <summary>
        /// Display values filled from the template lookup; they are not part of the stored record.
        /// </summary>
        public string ModelLabel { get; set; }
        public string FullPath { get; set; }
        public ModelBalancePoolViewModel ParentPoolVm
        {
            get => _parentPoolVm;
            set => _parentPoolVm = value;
        }

        public ModelBalancePoolCl()
        {
            if(IsDesignMode()) return;
            _workStruc = new ModelBalancePoolStruc();
        }

        public ModelBalancePoolCl(ModelBalancePoolViewModel pParent)
        {
            if(IsDesignMode()) return;
            _workStruc = new ModelBalancePoolStruc();
            ParentPoolVm = pParent;
        }

        public static explicit operator ModelBalancePoolCl(ModelBalancePoolStruc x)
        {
            // The label and path come from the template named by the record's ModelCashTemplateId,
            // and both stay null when no such template is found.
            if(x == null) throw new InvalidOperationException();
            var labels = FiscalModelsClassViewModel.GetById(x.ModelCashTemplateId);
            // The parameterless constructor first makes a fresh record, which the initializer then
            // replaces with x, so the row wraps the given record; ParentPoolVm is left for the
            // caller to assign.
            return new ModelBalancePoolCl
            {
                _workStruc = x,
                ModelLabel = labels?.Label,
                FullPath = labels?.TreePath,
            };
        }

        public static explicit operator ModelBalancePoolStruc(ModelBalancePoolCl x)
        {
            if(x == null) throw new InvalidOperationException();
            // Hands back the record held in _workStruc instead of building a new one; Save and the
            // collection handler pass this result to the store's lists.
            return x._workStruc;
        }

        /// <summary>
        /// Refills pList with every stored pool: getAll reloads the store's WorkList, and each
        /// entry is converted to a row and given this row's ParentPoolVm. The loading counter is
        /// raised for the whole pass and lowered in finally even when an error is logged, so it
        /// stays balanced.
        /// </summary>
        public override void LoadList(SortableObservableCollection<ModelBalancePoolCl> pList)
        {
            IncrementLoading();
            try
            {
                pList.Clear();
                ModelBalancePoolClass.ModelBalancePoolClassInstance.getAll();
                for(int i = 0; i < ModelBalancePoolClass.ModelBalancePoolClassInstance.WorkList.Count; i++)
                {
                    ModelBalancePoolCl temp = (ModelBalancePoolCl)ModelBalancePoolClass.ModelBalancePoolClassInstance.WorkList[i];
                    temp.ParentPoolVm = ParentPoolVm;
                    pList.Add(temp);
                }
            }
            catch(Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
            finally
            {
                DecrementLoading();
            }
        }

        /// <summary>
        /// Same as the overload above, but asks the store for one template's pools and keeps only
        /// entries whose ModelCashTemplateId equals pModelTemplateId.
        /// </summary>
        public void LoadList(SortableObservableCollection<ModelBalancePoolCl> pList, int pModelTemplateId)
        {
            IncrementLoading();
            try
            {
                pList.Clear();
                ModelBalancePoolClass.ModelBalancePoolClassInstance.getAll(pModelTemplateId);

                // The explicit row type in foreach applies the explicit conversion from
                // ModelBalancePoolStruc to each selected record.
                foreach(ModelBalancePoolCl tempSub in from x in ModelBalancePoolClass.ModelBalancePoolClassInstance.WorkList where x.ModelCashTemplateId == pModelTemplateId select x)
                {
                    var temp = tempSub;
                    temp.ParentPoolVm = ParentPoolVm;
                    pList.Add(temp);
                }
            }
            catch(Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
            finally
            {
                DecrementLoading();
            }
        }

        /// <summary>
        /// Persists the dirty rows of pList, then writes the whole store once through setAll.
        /// Insert rows are appended to the store's WorkList, Delete rows are dropped from pList,
        /// and Change rows need no step before setAll.
        /// </summary>
        public override void Save(SortableObservableCollection<ModelBalancePoolCl> pList) // normally called from VM
        {
            Trace.WriteLine("ROBIN PRIVARA.ViewModels.ModelBalancePoolCl.Save(SortableObservableCollection<ModelBalancePoolCl> pList) called " + (Dirty == RecordStatus.Insert ? "Dirty = Insert" : ""));
            try
            {
                // Walking from the end means removing a Delete row does not shift rows that have
                // not been visited yet.
                for(int colIndex = pList.Count - 1; colIndex >= 0; colIndex--)
                {
                    ModelBalancePoolCl workRow = pList[colIndex];
                    if(workRow.Dirty == RecordStatus.Clean) continue;
                    ModelBalancePoolStruc temp = (ModelBalancePoolStruc)workRow;
                    switch(workRow.Dirty)
                    {
                        case RecordStatus.Insert:
                            ModelBalancePoolClass.ModelBalancePoolClassInstance.WorkList.Add(temp);
                            break;
                        case RecordStatus.Delete:
                            pList.Remove(workRow);
                            break;
                    }
                }
                ModelBalancePoolClass.ModelBalancePoolClassInstance.setAll();
            }
            catch(Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
        }

        /// <summary>
        /// Saves just this row. An Insert goes through setById, and the record it returns replaces
        /// _workStruc before being added to the store's WorkList, so the row then wraps that
        /// returned record. A Delete removes the record returned by setById from the store's
        /// WorkList and empties DeletedList. Any status other than Clean, Change included, ends
        /// with setAll, and a Clean row writes nothing.
        /// </summary>
        public override void Save() // normally called from Eco
        {
            Trace.WriteLine("PRIVARA.ViewModels.ModelBalancePoolCl.Save() called " + (Dirty == RecordStatus.Insert ? "Dirty = Insert" : ""));
            try
            {
                ModelBalancePoolStruc temp = (ModelBalancePoolStruc)this;
                switch(Dirty)
                {
                    case RecordStatus.Insert:
                        _workStruc = ModelBalancePoolClass.ModelBalancePoolClassInstance.setById(temp);
                        ModelBalancePoolClass.ModelBalancePoolClassInstance.WorkList.Add(_workStruc);
                        break;
                    case RecordStatus.Delete:
                        ModelBalancePoolClass.ModelBalancePoolClassInstance.WorkList.Remove(ModelBalancePoolClass.ModelBalancePoolClassInstance.setById(temp));
                        ModelBalancePoolClass.ModelBalancePoolClassInstance.WorkList.DeletedList.Clear();
                        break;
                }
                if(Dirty != RecordStatus.Clean)
                {
                    ModelBalancePoolClass.ModelBalancePoolClassInstance.setAll();
                }
            }
            catch(Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
        }

        /// <summary>
        /// Nulls sort first: a null x is less than a non-null y, and two nulls are equal. Otherwise
        /// rows order by ModelBalancePoolId, so ids 3 and 7 give a negative result.
        /// </summary>
        public int Compare(ModelBalancePoolCl x, ModelBalancePoolCl y)
        {
            if(x != null)
            {
                if(y != null) return x.ModelBalancePoolId.CompareTo(y.ModelBalancePoolId);
                return 1;
            }
            if(y != null) return -1;
            return 0;
        }

        /// <summary>
        /// Orders by ModelBalancePoolId; unlike Compare, a null other throws a
        /// NullReferenceException.
        /// </summary>
        public override int CompareTo(ModelBalancePoolCl other)
        {
            return ModelBalancePoolId.CompareTo(other.ModelBalancePoolId);
        }

        /// <summary>
        /// Copies only the pool id from cv into the referenced record and leaves the other fields
        /// as they are.
        /// </summary>
        public void PrimeUnique(ref ModelBalancePoolStruc workStruc, ModelBalancePoolCl cv)
        {
            workStruc.ModelBalancePoolId = cv.ModelBalancePoolId;
        }

        /// <summary>
        /// The record's Status is the source of truth. Both accessors first copy it into base.Dirty
        /// when the two differ, and the setter then writes the new value back to the record. For
        /// example, a record loaded with Status Insert while base.Dirty is Clean reads as Insert,
        /// and setting Delete leaves both at Delete. Without a record, base.Dirty alone is used.
        /// </summary>
        public override RecordStatus Dirty
        {
            get
            {
                if(_workStruc != null && base.Dirty != _workStruc.Status)
                {
                    base.Dirty = _workStruc.Status;
                }
                return _workStruc != null ? _workStruc.Status : base.Dirty;
            }
            set
            {
                if(_workStruc != null && base.Dirty != _workStruc.Status)
                {
                    base.Dirty = _workStruc.Status;
                }
                base.Dirty = value;
                if(_workStruc == null) return;
                _workStruc.Status = base.Dirty;
            }
        }

        /// <summary>
        /// Builds an unsaved pool for a template and registers its record, with Status Insert, in
        /// the store's WorkList before any Save. ParentPoolVm must be set, because ListChanged is
        /// called on it.
        /// </summary>
        public ModelBalancePoolCl NewBalancePool(int pModelTemplateId)
        {
            // The label is the time of day in milliseconds with the decimal point removed.
            // Invariant culture keeps the separator a '.', so 3723456.789 ms gives
            // "Balance_Pool3723456789".
            var tempLabel = "Balance_Pool" + DateTime.Now.TimeOfDay.TotalMilliseconds.ToString(CultureInfo.InvariantCulture).Replace(".", "");
            ModelBalancePoolStruc workStruct = new ModelBalancePoolStruc()
            {
                Label = tempLabel,
                Status = RecordStatus.Insert,
                ModelCashTemplateId = pModelTemplateId,
            };
            ModelBalancePoolClass.ModelBalancePoolClassInstance.WorkList.Add(workStruct);

            ModelBalancePoolCl nt = (ModelBalancePoolCl)workStruct;
            // Setting Insert through the Dirty setter also brings base.Dirty in step with the
            // record's Status.
            nt.Dirty = RecordStatus.Insert;
            nt.ParentPoolVm = ParentPoolVm;
            ParentPoolVm.ListChanged();
            return nt;
        }

        /// <summary>
        /// Swaps the wrapped record without marking the row dirty or raising change notifications.
        /// </summary>
        public void UpdateStruct(ModelBalancePoolStruc bs)
        {
            _workStruc = bs;
        }

        /// <summary>
        /// Writes the template id straight to the record, bypassing the property setter, so Dirty,
        /// ModelLabel, FullPath and change notifications are left untouched.
        /// </summary>
        public void UpdateTemplateId(int fmModelCashTemplateId)
        {
            _workStruc.ModelCashTemplateId = fmModelCashTemplateId;
        }
    }

    /// <summary>
    /// Holds the pool rows for one cash template, identified by ModelCashTemplateId, and routes
    /// adds and deletes through WorkStruct, the store and CaseEco.
    /// </summary>
    public class ModelBalancePoolViewModel : PhdBaseViewModel<ModelBalancePoolCl>
    {
        private ModelBalancePoolCl _selectedItem;
        /// <summary>
        /// Shared by all instances to give each view model a random VmId.
        /// </summary>
        private static readonly Random R = new Random();

        public ModelBalancePoolCl SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged("SelectedItem");
            }
        }

        public int ModelCashTemplateId { get; private set; }
        public AddBalancePoolCommand NewBalancePoolCommand { get; set; }
        /// <summary>
        /// True when any row in WorkList is not Clean; an empty list gives false.
        /// </summary>
        public bool ListDirty
        {
            get
            {
                return WorkList.Where(o => o.Dirty != RecordStatus.Clean).Any();
            }
        }

        public int VmId { get; set; }

        /// <summary>
        /// Runs first in both constructors. WorkStruct is a row whose ParentPoolVm is this view
        /// model, and Load and NewBalancePool go through it so that the rows they create point back
        /// here.
        /// </summary>
        private void Setup()
        {
            Trace.AutoFlush = true;
            Debug.AutoFlush = true;
            VmId = R.Next();
            WorkStruct = new ModelBalancePoolCl(this);
            _workList = new SortableObservableCollection<ModelBalancePoolCl>();
            WorkList.AddHandler(new PropertyChangedEventHandler(BPListChanged));
            NewBalancePoolCommand = new AddBalancePoolCommand(this);
            ViewModelName = "ModelBalancePool";
        }
        public ModelBalancePoolViewModel() { Setup(); } // Default constructor

        /// <summary>
        /// WorkList becomes a new collection holding the case-wide rows for this template, each
        /// reparented to this view model, or an empty collection when loadPools is false.
        /// </summary>
        public ModelBalancePoolViewModel(int pModelTemplateId, bool loadPools = true)
        {
            Setup();
            ModelCashTemplateId = pModelTemplateId;
            if(loadPools)
                WorkList = CurrentCaseCl.Instance.ModelBalancePoolList.GetById(pModelTemplateId, this);
            else
                WorkList = new SortableObservableCollection<ModelBalancePoolCl>();
            // The handler is attached only after WorkList is filled, so the initial rows do not
            // trigger it; the default constructor never attaches it.
            WorkList.CollectionChanged += WorkListCollectionChanged;
        }

        void BPListChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        // This event handler is used to add items to and remove items from the ModelBalancePoolClass as 
        // they are added to and deleted from Cases.
        private static void WorkListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only rows still in Insert status are taken out of the case list and the store here;
            // saved rows leave the store through Save in DeleteBalancePool. Actions other than
            // Remove and Add, such as Reset from Clear, change nothing here.
            if(e.Action == NotifyCollectionChangedAction.Remove)
            {
                for(int index = 0; index < e.OldItems.Count; index++)
                {
                    ModelBalancePoolCl item = e.OldItems[index] as ModelBalancePoolCl;
                    if(item != null && item.Dirty == RecordStatus.Insert)
                    {
                        CurrentCaseCl.Instance.ModelBalancePoolList.WorkList.Remove(item);
                        ModelBalancePoolClass.ModelBalancePoolClassInstance.WorkList.Remove((ModelBalancePoolStruc)item);
                    }
                }
            }
            if(e.Action == NotifyCollectionChangedAction.Add)
            {
                for(int index = 0; index < e.NewItems.Count; index++)
                {
                    ModelBalancePoolCl item = e.NewItems[index] as ModelBalancePoolCl;
                    // Rows counted as loading are skipped. The Contains check keeps a row that is
                    // already in the case list from being added to it, and to the store, a second
                    // time.
                    if(item != null && item.IsLoading <= 0)
                    {
                        if(!CurrentCaseCl.Instance.ModelBalancePoolList.WorkList.Contains(item))
                        {
                            CurrentCaseCl.Instance.ModelBalancePoolList.WorkList.Add(item);
                            ModelBalancePoolClass.ModelBalancePoolClassInstance.WorkList.Add((ModelBalancePoolStruc)item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refills the current list with every stored pool through WorkStruct.LoadList, not only
        /// this template's pools.
        /// </summary>
        public override void Load()
        {
            WorkStruct.LoadList(_workList);
        }

        public void LoadFromCase()
        {
            Load(true);
        }
        /// <summary>
        /// fromCase == true: Load from CurrentCaseCl.ModelBalancePoolList.WorkList  else load from ModelBalancePoolClassInstance.WorkList to create local list.
        /// </summary>
        /// <param name="fromCase"></param>
        /// <param name="vm"></param>
        public void Load(bool fromCase, ModelBalancePoolViewModel vm = null)
        {
            // With fromCase true, the list is refilled through WorkStruct.LoadList, which reloads
            // all pools through the store's getAll. With fromCase false and no vm, WorkList is
            // replaced by the case list's rows for this template, without reparenting them. With a
            // vm, that view model's list is refilled from the store using this view model's
            // ModelCashTemplateId.
            if(fromCase)
            {
                WorkStruct.LoadList(_workList);
            }
            else
            {
                if(vm == null)
                    WorkList = CurrentCaseCl.Instance.ModelBalancePoolList.GetById(ModelCashTemplateId);
                else
                    vm.WorkStruct.LoadList(vm.WorkList, ModelCashTemplateId);
            }
        }

        /// <summary>
        /// Returns a new collection of this list's rows for the template, leaving out rows marked
        /// Delete; the rows are the same objects, not copies.
        /// </summary>
        private SortableObservableCollection<ModelBalancePoolCl> GetById(int pModelTemplateId)
        {
            return new SortableObservableCollection<ModelBalancePoolCl>(WorkList.Where(x => x.ModelCashTemplateId == pModelTemplateId && x.Dirty != RecordStatus.Delete));
        }

        /// <summary>
        /// As above, but each returned row's ParentPoolVm is set to parent; because the rows are
        /// shared, the change also shows in this list.
        /// </summary>
        private SortableObservableCollection<ModelBalancePoolCl> GetById(int pModelTemplateId, ModelBalancePoolViewModel parent)
        {
            SortableObservableCollection<ModelBalancePoolCl> source = new SortableObservableCollection<ModelBalancePoolCl>(WorkList.Where(x => x.ModelCashTemplateId == pModelTemplateId && x.Dirty != RecordStatus.Delete));
            for(int i = 0; i < source.Count; i++)
            {
                source[i].ParentPoolVm = parent;
            }
            return source;
        }

        /// <summary>
        /// Looks rows up by ModelBalancePoolId, not by reference. The getter returns the first
        /// match, or a new empty row parented here when none matches, so it never returns null. The
        /// setter replaces the first match in place and does nothing when no row has that id.
        /// </summary>
        public override ModelBalancePoolCl this[ModelBalancePoolCl index]
        {
            get
            {
                var tempRow = new ModelBalancePoolCl(this);
                foreach(ModelBalancePoolCl row in _workList.Where(t => t.ModelBalancePoolId == index.ModelBalancePoolId))
                {
                    tempRow = row;
                    break;
                }
                return tempRow;
            }
            set
            {
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ModelBalancePoolId == index.ModelBalancePoolId));
                if (pos >= 0) _workList[pos] = value;
            }
        }

        /// <summary>
        /// The Save after creation inserts the record through setById, and adding the row to
        /// WorkList then runs the collection handler. A false result from UpdateTemplatePools is
        /// only logged, so the event still fires.
        /// </summary>
        public void NewBalancePool()
        {
            Trace.WriteLine("ROBIN PRIVARA.ViewModels.ModelBalancePoolCl.NewBalancePool()");
            ModelBalancePoolCl nt = WorkStruct.NewBalancePool(ModelCashTemplateId);
            nt.Save();
            WorkList.Add(nt);
            if(CaseEco.Instance.UpdateTemplatePools((ModelBalancePoolStruc)nt, PRIVARA.PHD.EcoEngine.ActionType.Update) == false)
            {
                LogCl.Instance.GuiLogError(CaseEco.Instance.LastError, true);
            }
            EventMgr.Fire("BalancePoolAdded", this, new PhdEventArgs<string>("BalancePoolAdded", nt));
        }

        /// <summary>
        /// Creates the row and registers its record in the store's WorkList, but does not save it
        /// or add it to this WorkList; UpdateAddedBalancePool finishes that.
        /// </summary>
        public ModelBalancePoolCl NewBalancePool(int templateId)
        {
            return WorkStruct.NewBalancePool(templateId);
        }

        /// <summary>
        /// Save runs on every call, but the add and the BalancePoolAdded event happen only the
        /// first time the row joins WorkList.
        /// </summary>
        public void UpdateAddedBalancePool(ModelBalancePoolCl nt)
        {
            nt.Save();
            if(WorkList.Contains(nt)) return;
            WorkList.Add(nt);
            EventMgr.Fire("BalancePoolAdded", this, new PhdEventArgs<string>("BalancePoolAdded", nt));
        }

        /// <summary>
        /// Raising a change for WorkList makes bindings re-read the list after a row's
        /// NewBalancePool.
        /// </summary>
        public void ListChanged() // called from Struct to notify ViewModel that the WorkList has changed
        {
            RaisePropertyChanged("WorkList");
        }

        /// <summary>
        /// An unsaved Insert row is only removed from WorkList, and the collection handler then
        /// drops it from the case list and the store because its status is still Insert. A saved
        /// row is marked Delete and saved first, so the handler ignores it on removal. In both
        /// cases CaseEco is told with the Delete action, a failure is logged, and
        /// BalancePoolDeleted fires.
        /// </summary>
        public void DeleteBalancePool(ModelBalancePoolCl mt)
        {
            if(mt.Dirty == RecordStatus.Insert)
            {
                WorkList.Remove(mt);
            }
            else
            {
                mt.Dirty = RecordStatus.Delete;
                mt.Save();
                WorkList.Remove(mt);
            }
            if(CaseEco.Instance.UpdateTemplatePools((ModelBalancePoolStruc)mt, PRIVARA.PHD.EcoEngine.ActionType.Delete) == false)
            {
                LogCl.Instance.GuiLogError(CaseEco.Instance.LastError, true);
            }
            EventMgr.Fire("BalancePoolDeleted", this, new PhdEventArgs<string>("BalancePoolDeleted", mt));
        }
    }

    /// <summary>
    /// Lets a view bind the add-pool action, which adds through the view model's NewBalancePool.
    /// </summary>
    public class AddBalancePoolCommand : ICommand
    {
        private readonly ModelBalancePoolViewModel _parent;

        public AddBalancePoolCommand(ModelBalancePoolViewModel pParent)
        {
            _parent = pParent;
        }

        public bool CanExecute(object parameter)
        {
            // Enabled only with a view model whose template id is positive, so the command never
            // adds a pool under template id 0.
            return _parent != null && _parent.ModelCashTemplateId > 0;
        }

        /// <summary>
        /// Hooking CommandManager.RequerySuggested lets WPF re-run CanExecute on its own, so no
        /// explicit raise is needed when ModelCashTemplateId changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _parent.NewBalancePool();
        }
    }

    /// <summary>
    /// Same pattern as AddBalancePoolCommand, for tranches through
    /// ModelTrancheViewModel.NewTranche.
    /// </summary>
    public class AddTrancheCommand : ICommand
    {
        private readonly ModelTrancheViewModel _parent;

        public AddTrancheCommand(ModelTrancheViewModel pParent)
        {
            _parent = pParent;
        }

        public bool CanExecute(object parameter)
        {
            return _parent != null && _parent.ModelCashTemplateId > 0;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _parent.NewTranche();
        }
    }

    /// <summary>
    /// Lookups into the corporate unit list by id, where an unknown id gives an empty label or, for
    /// BaseUnitId, a fallback id.
    /// </summary>
    public static class UnitFunc
    {
        public static string UnitLabel(int unitId)
        {
            CorpUnitCl unit = CorpUnitViewModel.Instance.WorkList.FirstOrDefault(u => u.CorpUnitId == unitId);
            return (unit != null && unit.Label != null) ? unit.Label : "";
        }

        public static string BaseUnitLabel(int unitId)
        {
            CorpUnitCl unit = CorpUnitViewModel.Instance.WorkList.FirstOrDefault(u => u.CorpUnitId == unitId);
            return (unit != null && unit.BaseLabel != null) ? unit.BaseLabel : "";
        }

        /// <summary>
        /// An unknown unit id falls back to base unit id 1.
        /// </summary>
        public static int BaseUnitId(int nUnitId)
        {
            CorpUnitCl unit = CorpUnitViewModel.Instance.WorkList.FirstOrDefault(u => u.CorpUnitId == nUnitId);
            return (unit != null) ? unit.CorpBaseUnitId : 1;
        }
        /// <summary>
        /// Finds a unit under the given base unit whose Scale is 1000. The Double.Epsilon tolerance
        /// makes this an exact match, so 1000.0 qualifies and 999.9999 does not. Gives the first
        /// such unit's label, or an empty string.
        /// </summary>
        public static string MUnitLabel(int baseUnitId)
        {
             CorpUnitCl unit = CorpUnitViewModel.Instance.WorkList.FirstOrDefault(u => u.CorpBaseUnitId == baseUnitId && Math.Abs(u.Scale - 1000.0) < Double.Epsilon);
             return (unit != null && unit.Label != null) ? unit.Label : "";
        }
    }
}
