/*
 * Wraps depreciation pool records (ModelDepreciationPoolStruc) for a data-bound view.
 * ModelDepreciationPoolCl holds one record and exposes its fields as change-notifying properties
 * that also set a record status. ModelDepreciationPoolViewModel holds the pools of one model cash
 * template and keeps the case-level pool list and the shared ModelDepreciationPoolClass work list
 * in step with its own list. Two ICommand classes route add and delete requests from the view to
 * the view model and to a pool. The status lives on the record itself, so Insert, Change and
 * Delete marks survive the casts between the two types, and the Save methods read those marks
 * before calling setAll on the shared instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One pool row; the view model also keeps one instance as WorkStruct and uses it as loader,
    /// saver and factory rather than as a row.
    /// </summary>
    public class ModelDepreciationPoolCl : PhdBaseCl<ModelDepreciationPoolCl>, IComparer<ModelDepreciationPoolCl>
    {
        /// <summary>
        /// Every property reads and writes this record, and the Dirty override keeps its Status as
        /// the source of truth.
        /// </summary>
        private ModelDepreciationPoolStruc _workStruc;
			private ModelDepreciationPoolViewModel _parentPoolVm;

			/// <summary>
			/// ModelDepreciationPool identifier
			/// </summary>
			public int ModelDepreciationPoolId
			{
				get { return _workStruc.ModelDepreciationPoolId; }
				set
				{
					// Each field setter follows the same pattern: an equal value exits early, so
					// no PropertyChanged fires and Dirty is untouched; otherwise the record is
					// updated, notification is raised and Dirty becomes Change.
					if (_workStruc.ModelDepreciationPoolId == value) return;
					_workStruc.ModelDepreciationPoolId = value;
					RaisePropertyChanged("ModelDepreciationPoolId");
					Dirty = RecordStatus.Change;
				}
			}

			/// <summary>
			/// Model Depreciation identifier
			/// </summary>
			public int ModelDepreciationId
			{
				get { return _workStruc.ModelDepreciationId; }
				set
				{
					if (_workStruc.ModelDepreciationId == value) return;
					_workStruc.ModelDepreciationId = value;
					RaisePropertyChanged("ModelDepreciationId");
					Dirty = RecordStatus.Change;
				}
			}

			/// <summary>
			/// A label for the Depreciation Pool
			/// </summary>
			public string Label
			{
				get { return _workStruc.Label; }
				set
				{
					if (_workStruc.Label == value) return;
					_workStruc.Label = value;
					RaisePropertyChanged("Label");
					Dirty = RecordStatus.Change;
				}
			}

			/// <summary>
			/// Enable carry forward or not
			/// </summary>
			public bool AllowCarryForward
			{
				get { return _workStruc.AllowCarryForward; }
				set
				{
					if (_workStruc.AllowCarryForward == value) return;
					_workStruc.AllowCarryForward = value;
					RaisePropertyChanged("AllowCarryForward");
					Dirty = RecordStatus.Change;
				}
			}

			/// <summary>
			/// Model Cash Template Identifier
			/// </summary>
			public int ModelCashTemplateId
			{
				get { return _workStruc.ModelCashTemplateId; }
				set
				{
					if (_workStruc.ModelCashTemplateId == value) return;
					_workStruc.ModelCashTemplateId = value;
					RaisePropertyChanged("ModelCashTemplateId");
					Dirty = RecordStatus.Change;
				}
			}

        /// <summary>
        /// Parent_Vm property
        /// </summary>
        public ModelDepreciationPoolViewModel ParentPoolVm
        {
            // Reading the parent also creates the delete command once a parent is known. Instances
            // made by the explicit cast skip the constructor that builds the command, so they only
            // get one after ParentPoolVm is set.
            get
            {
                if (_deleteDepreciationPoolCommand == null && _parentPoolVm != null)
                {
                    _deleteDepreciationPoolCommand = new DeleteDepreciationPoolCommand(_parentPoolVm, this);
                }
                return _parentPoolVm;
            }
            set
            {
                _parentPoolVm = value;
            }
        }

        private DeleteDepreciationPoolCommand _deleteDepreciationPoolCommand;

        public DeleteDepreciationPoolCommand DeleteDepreciationPoolCommand
        {
            get
            {
                // The command is created on first read once a parent exists, so both access paths
                // give a command bound to the current parent; it stays null while there is no
                // parent.
                if (_deleteDepreciationPoolCommand == null && _parentPoolVm != null)
                {
                    _deleteDepreciationPoolCommand = new DeleteDepreciationPoolCommand(_parentPoolVm, this);
                }
                return _deleteDepreciationPoolCommand;
            }
            set { _deleteDepreciationPoolCommand = value; }
        }

        /// <summary>
        /// The delete command calls this with pool being this same instance, so _workStruc is the
        /// pool's own record. An Insert pool is removed from both the view list and the shared work
        /// list. Any other pool is marked Delete on its record before leaving the view list.
        /// </summary>
        public void DeleteDepreciationPool(ModelDepreciationPoolCl pool)
        {
            if (pool.Dirty == RecordStatus.Insert)
            {
                ParentPoolVm.WorkList.Remove(pool);
                ModelDepreciationPoolClass.ModelDepreciationPoolClassInstance.WorkList.Remove(_workStruc);
            }
            else
            {
                pool.Dirty = RecordStatus.Delete;
                ParentPoolVm.WorkList.Remove(pool);
            }
            // Raises PropertyChanged for WorkList so that bindings on the list refresh after the
            // removal.
            ParentPoolVm.ListChanged();
        }

        /// <summary>
        /// Add new depreciationPool to ModelDepreciationPools Collection
        /// </summary>
        /// <param name="pModelTemplateId">Id of model to which pool should be added</param>
        public ModelDepreciationPoolCl NewDepreciationPool(int pModelTemplateId)
        {
            // Label must have unique vals. So make it long suffix from the time of day.
            var lLabel = "Depreciation_Pool" + DateTime.Now.TimeOfDay.TotalMilliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(".", "");
            // The label suffix comes from milliseconds since midnight with the dot removed:
            // 45296789.5 gives "Depreciation_Pool452967895". Invariant culture makes the separator
            // a dot, so the Replace works.
            var newDepreciationPoolObj = new ModelDepreciationPoolStruc { Label = lLabel, Status = RecordStatus.Insert, ModelCashTemplateId = pModelTemplateId };
            // The record joins the shared work list as soon as it is created, before any Save
            // runs.
            ModelDepreciationPoolClass.ModelDepreciationPoolClassInstance.WorkList.Add(newDepreciationPoolObj);
            // The cast wraps the same record; setting Dirty to Insert therefore also writes Insert
            // to its Status.
            var newDepreciationPoolCl = (ModelDepreciationPoolCl)newDepreciationPoolObj;
            newDepreciationPoolCl.Dirty = RecordStatus.Insert;
            // The new pool shares this instance's parent; its delete command is built the first
            // time its command or parent is read.
            newDepreciationPoolCl.ParentPoolVm = ParentPoolVm;
            ParentPoolVm.ListChanged();
            return newDepreciationPoolCl;
        }

        #region [--- Constructor ---]

        /// <summary>
        /// When a record exists, its Status wins: if the record says Insert while the base value is
        /// Clean, the getter copies Insert into the base value and returns Insert. Without a record
        /// (design mode), the base value alone is used.
        /// </summary>
        public override RecordStatus Dirty
        {
            //Update the underlying struc if need be.
            get
            {
                if (_workStruc != null && base.Dirty != _workStruc.Status)
                {
                    base.Dirty = _workStruc.Status;
                }

                return _workStruc == null ? base.Dirty : _workStruc.Status;
            }
            set
            {
                // Brings the base value in line with the record first, then writes the new value
                // to both.
                if (_workStruc != null && base.Dirty != _workStruc.Status)
                {
                    base.Dirty = _workStruc.Status;
                }

                base.Dirty = value;
                if (_workStruc == null) return;
                _workStruc.Status = base.Dirty;
            }
        }

        /// <summary>
        /// Used by the explicit cast, whose object initializer then replaces the record. In design
        /// mode no record is made and Dirty uses the base value only.
        /// </summary>
        public ModelDepreciationPoolCl()
        {
            //Development Mode
            if (IsDesignMode())
                return;
            _workStruc = new ModelDepreciationPoolStruc();
        }

        /// <summary>
        /// With a parent known at construction, the delete command is created right away instead of
        /// lazily.
        /// </summary>
        public ModelDepreciationPoolCl(ModelDepreciationPoolViewModel pParent)
        {
            //Development Mode
            if (IsDesignMode())
                return;

            _workStruc = new ModelDepreciationPoolStruc();
            ParentPoolVm = pParent;
            DeleteDepreciationPoolCommand = new DeleteDepreciationPoolCommand(ParentPoolVm, this);
        }
        #endregion

        #region [--- Casting ---]

        /// <summary>
        /// Explicit cast from normal struc to GUI Struc
        /// </summary>
        public static explicit operator ModelDepreciationPoolCl(ModelDepreciationPoolStruc x)
        {
            // A null record throws InvalidOperationException. The wrapper gets no parent or
            // command until ParentPoolVm is assigned.
            if ((object)x == null) throw new InvalidOperationException();
            return new ModelDepreciationPoolCl { _workStruc = x };
        }

        public static explicit operator ModelDepreciationPoolStruc(ModelDepreciationPoolCl x)
        {
            if (x == null) throw new InvalidOperationException();
            // Returns the held record itself, so status and field writes made through the wrapper
            // are what Save hands to the shared list.
            return x._workStruc;
        }
        #endregion [--- Casting ---]

        #region [--- CRUD ---]

        /// <summary>
        /// Clears the target, refreshes the shared work list through getAll, then wraps every
        /// record and marks it Clean. An exception is logged rather than thrown, so the list may be
        /// left partly filled. The finally block keeps the loading counter balanced.
        /// </summary>
        public override void LoadList(SortableObservableCollection<ModelDepreciationPoolCl> pList)
        {
            IncLoading();
            try
            {
                //foreach fill struct with values, cast to ModelDepreciationPoolCl and add
                pList.Clear();
                ModelDepreciationPoolClass.ModelDepreciationPoolClassInstance.getAll();
                foreach (var x in ModelDepreciationPoolClass.ModelDepreciationPoolClassInstance.WorkList)
                {
                    var cv = (ModelDepreciationPoolCl)x;
                    cv.Dirty = RecordStatus.Clean;
                    pList.Add(cv);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
            finally
            {
                DecLoading();
            }
        }

        /// <summary>
        /// Filters by template id both in the getAll call and in the where clause. Items keep their
        /// record's Status rather than being reset to Clean, and each gets this instance's parent
        /// so its delete command can be built.
        /// </summary>
        public void LoadList(SortableObservableCollection<ModelDepreciationPoolCl> pList, int pModelTemplateId)
        {
            IncrementLoading();
            try
            {
                //foreach fill struct with values, cast to ModelDepreciationPoolCl and add
                pList.Clear();
                // fetch only the pools of this model template
                ModelDepreciationPoolClass.ModelDepreciationPoolClassInstance.getAll(pModelTemplateId);
                foreach (var cv in from x in ModelDepreciationPoolClass.ModelDepreciationPoolClassInstance.WorkList where x.ModelCashTemplateId == pModelTemplateId select (ModelDepreciationPoolCl)x)
                {
                    cv.ParentPoolVm = ParentPoolVm;
                    pList.Add(cv);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
            finally
            {
                DecrementLoading();
            }
        }

        /// <summary>
        /// Save the worklist
        /// Dirty property must be considered here
        /// </summary>
        /// <param name="pList"></param>
        public override void Save(SortableObservableCollection<ModelDepreciationPoolCl> pList)
        {
            try
            {
                // Walks backwards so removing a Delete item never shifts an unvisited index: with
                // three items, removing index 2 leaves 0 and 1 in place. Insert records are added
                // to the shared work list, Change needs no step here, and setAll runs once after
                // the loop.
                for (var i = pList.Count - 1; i >= 0; i--)
                {
                    var cv = pList[i];
                    if (cv.Dirty != RecordStatus.Clean)
                    {
                        var workStruc = (ModelDepreciationPoolStruc)cv;
                        switch (cv.Dirty)
                        {
                            case RecordStatus.Insert:
                                ModelDepreciationPoolClass.ModelDepreciationPoolClassInstance.WorkList.Add(workStruc);
                                break;
                            case RecordStatus.Delete:
                                pList.Remove(cv);
                                break;
                        }
                    }
                }
                ModelDepreciationPoolClass.ModelDepreciationPoolClassInstance.setAll();
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        public override void Save()
        {
            try
            {
                // Works on this instance's own record instead of a list.
                var workStruc = (ModelDepreciationPoolStruc)this;

                switch (Dirty)
                {
                    case RecordStatus.Insert:
                        ModelDepreciationPoolClass.ModelDepreciationPoolClassInstance.WorkList.Add(workStruc);
                        break;
                    case RecordStatus.Delete:
                        // The record returned by setById for this record is removed from the
                        // shared work list, and the deleted list is cleared right after.
                        ModelDepreciationPoolClass.ModelDepreciationPoolClassInstance.WorkList.Remove(ModelDepreciationPoolClass.ModelDepreciationPoolClassInstance.setById(workStruc));
                        ModelDepreciationPoolClass.ModelDepreciationPoolClassInstance.WorkList.DeletedList.Clear();
                        break;
                }
                // setAll is skipped for a Clean record, so saving an unchanged pool does nothing.
                if (Dirty != RecordStatus.Clean)
                    ModelDepreciationPoolClass.ModelDepreciationPoolClassInstance.setAll();
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>
        /// Orders by pool id, with null before any pool and two nulls equal: ids 5 and 3 give a
        /// positive result.
        /// </summary>
        public int Compare(ModelDepreciationPoolCl x, ModelDepreciationPoolCl y)
        {
            if (x != null)
            {
                if (y != null)
                {
                    return x.ModelDepreciationPoolId.CompareTo(y.ModelDepreciationPoolId);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (y != null)
                    return -1;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Compares by pool id only, matching Compare for two non-null pools.
        /// </summary>
        public override int CompareTo(ModelDepreciationPoolCl other)
        {
            return this.ModelDepreciationPoolId.CompareTo(other.ModelDepreciationPoolId);
        }
        #endregion [--- CRUD ---]

        #region [---Specific---]

        /// <summary>
        /// Uniquely prime a dest struc using the continuous value
        /// </summary>
        public void PrimeUnique(ref ModelDepreciationPoolStruc workStruc, ModelDepreciationPoolCl cv)
        {
            // Copies only the pool id, the one field that identifies a record.
            workStruc.ModelDepreciationPoolId = cv.ModelDepreciationPoolId;
        }
        #endregion
    }

    /// <summary>
    /// Holds the pool list for one model cash template and the commands that add to it.
    /// </summary>
    public class ModelDepreciationPoolViewModel : PhdBaseViewModel<ModelDepreciationPoolCl>
    {
        /// <summary>
        /// One shared Random gives each instance its VmId in Setup.
        /// </summary>
        private static readonly Random R = new Random();

        private ModelDepreciationPoolCl _selectedItem;
        public ModelDepreciationPoolCl SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Set only by the template-id constructor; otherwise 0, which keeps
        /// AddDepreciationPoolCommand from executing.
        /// </summary>
        public int ModelCashTemplateId { get; private set; }

        /// <summary>
        /// The Command to add new depreciaion pool to model
        /// </summary>
        public AddDepreciationPoolCommand NewDepreciationPoolCommand { get; set; }

        /// <summary>
        /// Check for unsaved items inside pool collection
        /// </summary>
        public bool ListDirty
        {
            get
            {
                // True when any listed pool has a status other than Clean. Pools already removed
                // from WorkList are not counted.
                return WorkList.Where(o => o.Dirty != RecordStatus.Clean).Any();
            }
        }
        private SortableObservableCollection<ModelDepreciationCl> _deprModels;

        public SortableObservableCollection<ModelDepreciationCl> DeprModels
        {
            get
            {
                // Loaded once on first read through a temporary ModelDepreciationCl, then cached
                // for the life of the view model.
                if (_deprModels == null)
                {
                    var modelDepreciation = new ModelDepreciationCl();
                    _deprModels = new SortableObservableCollection<ModelDepreciationCl>();
                    modelDepreciation.LoadList(_deprModels);
                }
                return _deprModels;
            }
        }

        #region [Constructor]

        public ModelDepreciationPoolViewModel()
        {
            Setup();
        }

        public ModelDepreciationPoolViewModel(int pModelTemplateId)
        {
            // Setup first creates an empty list, which is then replaced by the case list's pools
            // for this template. The removal handler is attached to that replacement only.
            ModelCashTemplateId = pModelTemplateId;
            Setup();
            WorkList = CurrentCaseCl.Instance.ModelDepreciationPoolList.GetById(pModelTemplateId);
            WorkList.CollectionChanged += WorkListCollectionChanged;
        }

        public ModelDepreciationPoolViewModel(System.ComponentModel.PropertyChangedEventHandler pHandler)
        {
            Setup();
            // The handler goes on the empty list that Setup created.
            WorkList.AddHandler(pHandler);
        }

        public int VmId { get; set; }

        /// <summary>
        /// Assigns the backing _workList directly. WorkStruct is bound to this view model, so pools
        /// it creates or loads share this parent.
        /// </summary>
        private void Setup()
        {
            VmId = R.Next();
            WorkStruct = new ModelDepreciationPoolCl(this);
            _workList = new SortableObservableCollection<ModelDepreciationPoolCl>();
            NewDepreciationPoolCommand = new AddDepreciationPoolCommand(this);
            ViewModelName = "ModelDepreciationPool";
        }
        /// <summary>
        /// When pools leave the list, each Insert pool is also dropped from the case pool list and
        /// the shared work list, so an unsaved pool leaves no trace. Pools in any other status stay
        /// where they are.
        /// </summary>
        private static void WorkListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                for (var i = 0; i < e.OldItems.Count; i++)
                {
                    var depPool = e.OldItems[i] as ModelDepreciationPoolCl;
                    if (depPool != null && depPool.Dirty == RecordStatus.Insert)
                    {
                        CurrentCaseCl.Instance.ModelDepreciationPoolList.WorkList.Remove(depPool);
                        ModelDepreciationPoolClass.ModelDepreciationPoolClassInstance.WorkList.Remove((ModelDepreciationPoolStruc)depPool);
                    }
                }
            }
        }
        #endregion

        #region [Methods]

        public override void Load()
        {
            // Fills the backing list with this template's pools through the filtered loader.
            WorkStruct.LoadList(_workList, ModelCashTemplateId);
        }

        public void LoadFromCase()
        {
            Load(true);
        }

        /// <summary>
        /// true reloads every pool, marked Clean and without a parent; false takes this template's
        /// list again from the case.
        /// </summary>
        public void Load(bool fromCase)
        {
            if (fromCase)
            {
                WorkStruct.LoadList(_workList);
            }
            else
            {
                WorkList = CurrentCaseCl.Instance.ModelDepreciationPoolList.GetById(ModelCashTemplateId);
            }
        }

        private SortableObservableCollection<ModelDepreciationPoolCl> GetById(int pModelTemplateId)
        {
            // Builds a new collection from WorkList, holding this template's pools that are not
            // marked Delete.
            return new SortableObservableCollection<ModelDepreciationPoolCl>(WorkList.Where(x => x.ModelCashTemplateId == pModelTemplateId && x.Dirty != RecordStatus.Delete));
        }

        public override ModelDepreciationPoolCl this[ModelDepreciationPoolCl index]
        {
            get
            {
                // Returns the first pool with the same id. With no match, the getter returns a new
                // empty pool bound to this view model, which is not added to the list.
                var cv = new ModelDepreciationPoolCl(this);
                foreach (var t in _workList.Where(t => t.ModelDepreciationPoolId == index.ModelDepreciationPoolId))
                {
                    cv = t;
                    break;
                }
                return cv;
            }
            set
            {
                // Replaces the first pool with the same id. With no match, the index is negative
                // and the list is left unchanged.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ModelDepreciationPoolId == index.ModelDepreciationPoolId));
                if (pos >= 0) _workList[pos] = value;
            }
        }

        public void NewDepreciationPool()
        {
            // WorkStruct creates the pool and adds its record to the shared work list. If
            // depreciation models exist, the first one's id becomes the default: an id of 7 gives
            // the new pool ModelDepreciationId 7.
            var dp = WorkStruct.NewDepreciationPool(ModelCashTemplateId);
            if (DeprModels.Any())
            {
                dp.ModelDepreciationId = DeprModels.First().ModelsDepreciationId;
            }
            // The pool goes into this list and into the case pool list, and the case is marked
            // changed.
            WorkList.Add(dp);
            CurrentCaseCl.Instance.Dirty = RecordStatus.Change;
            //keep in the Case Model Depreciation Pool too
            CurrentCaseCl.Instance.ModelDepreciationPoolList.WorkList.Add(dp);
        }

        public void ListChanged()
        {
            RaisePropertyChanged("WorkList");
        }

        /// <summary>
        /// Like the pool's own delete method, but it also marks the case changed. An Insert pool is
        /// only removed from WorkList, so cleaning it out of the shared lists depends on the
        /// removal handler attached by the template-id constructor.
        /// </summary>
        public void DeleteDepreciatonPool(ModelDepreciationPoolCl mt)
        {
            CurrentCaseCl.Instance.Dirty = RecordStatus.Change;
            if (mt.Dirty == RecordStatus.Insert)
            {
                WorkList.Remove(mt);
            }
            else
            {
                mt.Dirty = RecordStatus.Delete;
                WorkList.Remove(mt);
            }
        }
        #endregion
    }

    /// <summary>
    /// Binds one pool to one view model. CanExecute is true only while that pool is still in the
    /// parent's WorkList, so the command becomes unavailable after the deletion.
    /// </summary>
    public class DeleteDepreciationPoolCommand : ICommand
    {
        private readonly ModelDepreciationPoolViewModel _parent;
        private readonly ModelDepreciationPoolCl _pool;

        public DeleteDepreciationPoolCommand(ModelDepreciationPoolViewModel pParent, ModelDepreciationPoolCl pPool)
        {
            _pool = pPool;
            _parent = pParent;
        }

        public bool CanExecute(object parameter)
        {
            if (_parent == null || _parent.WorkList == null) return false;
            return _parent.WorkList.Contains(_pool);
        }

        public event EventHandler CanExecuteChanged
        {
            // Forwarding to CommandManager.RequerySuggested lets WPF re-run CanExecute on its own
            // requery cycle.
            add => System.Windows.Input.CommandManager.RequerySuggested += value;
            remove => System.Windows.Input.CommandManager.RequerySuggested -= value;
        }

        public void Execute(object parameter)
        {
            // Goes through the pool's own DeleteDepreciationPool, which uses the pool's
            // ParentPoolVm rather than _parent.
            _pool.DeleteDepreciationPool(_pool);
        }
    }

    /// <summary>
    /// Adds a pool through the view model. CanExecute needs a parent with a template id greater
    /// than zero.
    /// </summary>
    public class AddDepreciationPoolCommand : ICommand
    {
        private readonly ModelDepreciationPoolViewModel _parent;

        public AddDepreciationPoolCommand(ModelDepreciationPoolViewModel pParent)
        {
            _parent = pParent;
        }

        public bool CanExecute(object parameter)
        {
            return _parent != null && _parent.ModelCashTemplateId > 0;
        }

        public event EventHandler CanExecuteChanged
        {
            add => System.Windows.Input.CommandManager.RequerySuggested += value;
            remove => System.Windows.Input.CommandManager.RequerySuggested -= value;
        }

        public void Execute(object parameter)
        {
            // Runs the view model's NewDepreciationPool, which also adds the pool to the case list
            // and marks the case changed.
            _parent.NewDepreciationPool();
        }
    }
}
