/*
 * Two classes work together here. ModelTrancheViewModel holds the tranches of one cash template,
 * taken from the case-wide CurrentCaseCl.Instance.ModelTrancheList. It adds and deletes tranches
 * in both that list and its own WorkList, saves each one and reports the change to
 * CaseEco.Instance.UpdateTemplateTranches. ModelTrancheSegmentCl wraps one segment record (a
 * ModelTrancheSegmentStruc) read from the shared ModelTrancheSegmentClass table instance. Its
 * Dirty and Status are kept in step with the record's own Status, and its Save methods push Insert
 * and Delete changes back through that table's WorkList and setAll.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.Common.Interfaces ;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes ;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// View model for the tranches of one ModelCashTemplateId; WorkList, _workList and WorkStruct
    /// are inherited from PhdBaseViewModel and hold ModelTrancheCl items.
    /// </summary>
    public class ModelTrancheViewModel : PhdBaseViewModel<ModelTrancheCl>
    {

        #region ListDirty

        /// <summary>
        /// True when at least one tranche is Insert, Change or Delete; an empty WorkList gives
        /// false, and Any stops at the first non-Clean item.
        /// </summary>
        public bool ListDirty
        {
            get
            {
                return WorkList.Where(o => o.Dirty != RecordStatus.Clean).Any();
            }
        }
        #endregion

        #region SelectedTranche

        private ModelTrancheCl _selectedTranche;

        /// <summary>
        /// Gets or sets the tranche
        /// </summary>
        public ModelTrancheCl SelectedTranche
        {
            get { return _selectedTranche; }

            set
            {
                // No equality check, so assigning the same tranche again still raises the
                // notification.
                _selectedTranche = value;
                RaisePropertyChanged("SelectedTranche");
            }
        }
        #endregion

        #region ModelTrancheVmId

        /// <summary>
        /// One static generator serves every instance, so view models built in quick succession do
        /// not share a time-based seed.
        /// </summary>
        private static readonly Random R = new Random();

        /// <summary>
        /// Filled from R.Next() in Setup: a non-negative number that is random but not guaranteed
        /// unique between instances.
        /// </summary>
        public int VmId { get; set; }
        #endregion
        #region AddingNewTranche

        /// <summary>
        /// True only while AddTrancheExecuted is running NewTranche; it is reset in a finally
        /// block, so an exception cannot leave it set.
        /// </summary>
        public bool AddingNewTranche { get; set; }
        #endregion

        #region NewTrancheCommand
        public ICommand NewTrancheCommand { get; set; }
        #endregion

        /// <summary>
        /// Called first by every constructor. It gives WorkStruct a back reference to this view
        /// model and wires the new-tranche command to its execute and can-execute methods.
        /// </summary>
        private void Setup()
        {
            VmId = R.Next() ;
            WorkStruct = new ModelTrancheCl { ParentTrancheVm = this };
            ViewModelName = "ModelTranche";
            NewTrancheCommand = new DelegateCommand(AddTrancheExecuted,
                                                        AddTrancheCanExecute);

        }

        public bool AddTrancheCanExecute()
        {
            // The parameterless and handler constructors leave ModelCashTemplateId at 0, so the
            // command stays disabled until a positive template id is assigned.
            return ModelCashTemplateId > 0;
        }

        public void AddTrancheExecuted()
        {
            AddingNewTranche = true;
            try
            {
                NewTranche();
            }
            finally
            {
                AddingNewTranche = false;
            }
        }

        public ModelTrancheViewModel()
        {
            Setup();
        }

        /// <summary>
        /// Registers pHandler on WorkList, but sets no template id and does not subscribe
        /// WorkListCollectionChanged.
        /// </summary>
        public ModelTrancheViewModel(PropertyChangedEventHandler pHandler)
        {
            Setup();
            WorkList.AddHandler(pHandler);
        }

        /// <summary>
        /// Static, so one delegate instance serves every view model and Dispose can unsubscribe it.
        /// Only Remove is handled; adds, moves, replaces and resets are ignored.
        /// </summary>
        static private void WorkListCollectionChanged(object sender,
           NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                    foreach (var t in e.OldItems)
                    {
                        var model = t as ModelTrancheCl;
                        // Only a tranche still in Insert state, never stored, is also dropped from
                        // the case-wide list and the ModelTrancheClass table list; saved tranches
                        // stay there and are deleted through their Delete status.
                        if (model != null && model.Dirty == RecordStatus.Insert)
                        {
                            CurrentCaseCl.Instance.ModelTrancheList.WorkList.Remove(model);
                            ModelTrancheClass.ModelTrancheClassInstance.WorkList.Remove((ModelTrancheStruc)model);
                        }
                    }
                    break;
            }
        }

        protected override void Dispose(bool native)
        {
            if (_workList != null)
            {
                // Unsubscribes before disposing, so disposing the collection cannot call back into
                // the static handler.
                _workList.CollectionChanged -=
                    WorkListCollectionChanged;
                _workList?.Dispose();
            }

            base.Dispose(native);
        }

        /// <summary>
        /// The main constructor. The id is set before the case list is queried, and only instances
        /// built here listen for removals. The first tranche, if any, becomes the selection.
        /// </summary>
        public ModelTrancheViewModel(int pModelTemplateId)
        {
            Setup();
            ModelCashTemplateId = pModelTemplateId;
            WorkList = CurrentCaseCl.Instance.ModelTrancheList.GetById(pModelTemplateId);
            WorkList.CollectionChanged += WorkListCollectionChanged;

            if (_workList.Count > 0)
            {
                SelectedTranche = _workList.First();
            }
        }

        /// <summary>
        /// Builds a new collection from the current WorkList with this template's tranches that are
        /// not marked Delete. Adding to or removing from the result leaves WorkList unchanged.
        /// </summary>
        SortableObservableCollection<ModelTrancheCl> GetById(int pModelTemplateId)
        {
            return new SortableObservableCollection<ModelTrancheCl>(from x in WorkList
                                                                    where x.ModelCashTemplateId == pModelTemplateId
                                                                    && x.Dirty != RecordStatus.Delete
                                                                    select x);
        }

        /// <summary>
        /// Setting this does not reload anything; call Load afterwards to fetch the matching
        /// tranches.
        /// </summary>
        public int ModelCashTemplateId { get; set; }
        /// <summary>
        /// Replaces WorkList with the case list for ModelCashTemplateId, then selects the first
        /// tranche when the list is not empty.
        /// </summary>
        public override void Load()
        {
            Load(false);
            if (_workList.Count > 0)
            {
                SelectedTranche = _workList.First();
            }
        }
        /// <summary>
        /// Takes one of three paths. With fromCase, WorkStruct refills the existing _workList and
        /// vm is ignored. Without vm, WorkList is replaced from the case list. Otherwise vm's
        /// WorkList is loaded using this instance's ModelCashTemplateId, not vm's.
        /// </summary>
        public void Load(bool fromCase, ModelTrancheViewModel vm = null)
        {
            if (fromCase)
            {
                WorkStruct.LoadList(_workList);
                return;
            }

            if (vm == null)
            {
                WorkList = CurrentCaseCl.Instance.ModelTrancheList.GetById(ModelCashTemplateId);
                return;
            }
            vm.WorkStruct.LoadList(vm.WorkList, ModelCashTemplateId);
        }

        /// <summary>
        /// Constant true; ModelTrancheSegmentCl answers false, which lets shared bindings tell
        /// tranches from segments.
        /// </summary>
        public bool IsParentRecord => true;

        /// <summary>
        /// Looks tranches up by ModelTrancheId, not by reference. The getter returns the first
        /// match, or a new empty ModelTrancheCl when none matches, so it never returns null. With
        /// ids 5 and 7 in the list, an index with id 7 sets pos to 1 and the setter replaces that
        /// item; with no match pos is -1 and nothing changes.
        /// </summary>
        public override ModelTrancheCl this[ModelTrancheCl index]
        {
            get
            {
                var value = new ModelTrancheCl();
                foreach (ModelTrancheCl t1 in _workList.Where(t => t.ModelTrancheId == index.ModelTrancheId))
                {
                    value = t1;
                    break;
                }

                return value;
            }

            set
            {
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ModelTrancheId == index.ModelTrancheId));
                if (pos >= 0) _workList[pos] = value;
            }
        }

        /// <summary>
        /// The new tranche goes into the local and case-wide lists before Save. A CaseEco failure
        /// is shown in a dialog rather than thrown, and the TrancheAdded event is fired in either
        /// case.
        /// </summary>
        public void NewTranche()
        {
            var newTranche = WorkStruct.NewTranche(ModelCashTemplateId);
            WorkList.Add(newTranche);
            CurrentCaseCl.Instance.ModelTrancheList.WorkList.Add(newTranche);
            newTranche.Save();
            if (!CaseEco.Instance.UpdateTemplateTranches((ModelTrancheStruc)newTranche,
                                                            ActionType.Add))
                LogCl.Instance.GuiLogError(CaseEco.Instance.LastError, dialog: true);

            EventMgr.Fire("TrancheAdded", this,
            new PhdEventArgs<string>("TrancheAdded", newTranche));
        }
        /// <summary>
        /// Raises a WorkList notification without replacing the collection, so bindings re-read its
        /// contents.
        /// </summary>
        public void ListChanged()
        {
            RaisePropertyChanged("WorkList");
        }
        /// <summary>
        /// Refills the existing collection through Load(true), keeping the current collection
        /// object and its subscribers.
        /// </summary>
        public void LoadFromCase()
        {
            Load(true);
        }
        /// <summary>
        /// The selection is cleared before removal, and ParentTrancheVm is detached so the tranche
        /// no longer refers back to this view model.
        /// </summary>
        public void DeleteTranche(ModelTrancheCl mt)
        {
            if (SelectedTranche == mt)
                SelectedTranche = null;
            mt.ParentTrancheVm = null;
            // A tranche never stored is removed while still in Insert state. If this instance
            // listens for removals, the static handler also drops it from the case list. It is
            // then set to Clean so the Save below has nothing to write.
            if (mt.Dirty == RecordStatus.Insert)
            {
                WorkList.Remove(mt);
                ModelTrancheClass.ModelTrancheClassInstance.WorkList.Remove((ModelTrancheStruc)mt);
                mt.Dirty = RecordStatus.Clean;
            }
            else
            {
                // Delete is set before Remove, so the removal handler sees Delete rather than
                // Insert and leaves the case-wide list alone; Save then carries the deletion.
                mt.Dirty = RecordStatus.Delete;
                WorkList.Remove(mt);
            }
            mt.Save();

            if (!CaseEco.Instance.UpdateTemplateTranches((ModelTrancheStruc)mt, ActionType.Delete))
                LogCl.Instance.GuiLogError(CaseEco.Instance.LastError, dialog: true);
            // Example: with A, B, C and B selected, deleting B clears the selection and C, the
            // last remaining tranche, becomes selected.
            if (SelectedTranche == null && WorkList.Any())
                SelectedTranche = WorkList.Last();
        }
        /// <summary>
        /// Always saves. A tranche already in WorkList ends the call there, so TrancheAdded fires
        /// only when nt is newly added.
        /// </summary>
        public void UpdateTranche(ModelTrancheCl nt)
        {
            nt.Save();
            if (WorkList.Contains(nt))
                return;
            WorkList.Add(nt);
            EventMgr.Fire("TrancheAdded", this,
                new PhdEventArgs<string>("TrancheAdded", nt));
        }
    }

    /// <summary>
    /// Держатель данных и отображает данные таблицы <see cref="ModelTrancheSegmentClass" />
    /// </summary>

    public class ModelTrancheSegmentCl : PhdBaseCl<ModelTrancheSegmentCl>,
             IComparer<ModelTrancheSegmentCl>, IModelTrancheSegment
    {
        #region EntityFields

        /// <summary>
        /// Holds every field value. Property getters read it directly, and Dirty and Status mirror
        /// its Status field.
        /// </summary>
        private ModelTrancheSegmentStruc _workStruc;

        /// <summary>
        /// The shared segment table instance, set only by the parameterless constructor; in design
        /// mode it stays null.
        /// </summary>
        private readonly ModelTrancheSegmentClass _workCl;
        #endregion
        #region IsParentRecord

        /// <summary>
        /// The _is parent record
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is parent record; otherwise, <c>false</c>.
        /// </value>
        public bool IsParentRecord => false;
        #endregion
        #region DeleteVisible

        /// <summary>
        /// Constant Visible; whether deletion is allowed is decided by
        /// DeleteModelTrancheSegmentCanExecute.
        /// </summary>
        public Visibility DeleteVisible => Visibility.Visible;
        #endregion

        #region Properties

        #region ModelTrancheSegmentId

        /// <summary>
        /// Свойство TrancheSegmentId
        /// </summary>
        /// <value>
        /// Описание свойства TrancheSegmentId.
        /// </value>
        public int ModelTrancheSegmentId
        {
            get { return _workStruc.ModelTrancheSegmentId; }

            set
            {
                // An equal value returns early, so the record is not marked changed and no
                // notification is raised; any other value is stored, marks the record Change and
                // notifies.
                if (_workStruc.ModelTrancheSegmentId == value) return;
                _workStruc.ModelTrancheSegmentId = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("ModelTrancheSegmentId");
            }
        }
        #endregion
        #region ModelTrancheId

        /// <summary>
        /// Свойство TrancheId
        /// </summary>
        /// <value>
        /// Описание свойства TrancheId.
        /// </value>
        public int ModelTrancheId
        {
            get { return _workStruc.ModelTrancheId; }

            set
            {
                if (_workStruc.ModelTrancheId == value) return;
                _workStruc.ModelTrancheId = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("ModelTrancheId");
            }
        }
        #endregion
        #region Sequence

        /// <summary>
        /// Свойство Sequence
        /// </summary>
        /// <value>
        /// Описание свойства Sequence.
        /// </value>
        public int Sequence
        {
            get { return _workStruc.Sequence; }

            set
            {
                if (_workStruc.Sequence == value) return;
                _workStruc.Sequence = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("Sequence");
            }
        }
        #endregion
        #region Status

        /// <summary>
        /// Свойство Status
        /// </summary>
        /// <value>
        /// Описание свойства Status.
        /// </value>
        public RecordStatus Status
        {
            get
            {
                // Reading syncs base.Dirty to the record's Status first, then returns the record's
                // Status, so the record is the authority. With no record, the base value is used.
                if (_workStruc != null && base.Dirty != _workStruc.Status)
                {
                    base.Dirty = _workStruc.Status;
                }
                return _workStruc != null ? _workStruc.Status : base.Dirty;
            }

            set
            {
                if (_workStruc != null && base.Dirty != _workStruc.Status)
                {
                    base.Dirty = _workStruc.Status;
                }
                // The new value is written to base.Dirty and then copied to the record, so both
                // agree afterwards.
                base.Dirty = value;
                if (_workStruc == null) return;
                _workStruc.Status = base.Dirty;

            }
        }
        #endregion
        #region Threshold

        /// <summary>
        /// Свойство Threshold
        /// </summary>
        /// <value>
        /// Описание свойства Threshold.
        /// </value>
        public double Threshold
        {
            get { return _workStruc.Threshold; }

            set
            {
                // A NaN is not stored, but the notification is still raised so a bound control
                // shows the stored value again.
                if (double.IsNaN(value))
                {
                    RaisePropertyChanged("Threshold");
                    return;
                }
                // A value that Utils.NumberEquals treats as equal to the stored one within 1e-12
                // changes nothing, so tiny rounding differences do not mark the record changed.
                if (Utils.NumberEquals(_workStruc.Threshold, value, 1e-12)) return;
                _workStruc.Threshold = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("Threshold");
            }
        }
        #endregion
        #region Dirty

        /// <summary>
        /// Свойство Dirty
        /// </summary>
        /// <value>
        /// Описание свойства Dirty.
        /// </value>
        public override RecordStatus Dirty
        {
            // Shares its state with Status; both read and write the record's Status, so setting
            // either one changes what the other returns.
            get
            {
                if (_workStruc != null && base.Dirty != _workStruc.Status)
                {
                    base.Dirty = _workStruc.Status;
                }
                return _workStruc != null ? _workStruc.Status : base.Dirty;
            }

            set
            {
                if (_workStruc != null && base.Dirty != _workStruc.Status)
                {
                    base.Dirty = _workStruc.Status;
                }

                base.Dirty = value;
                if (_workStruc == null) return;
                _workStruc.Status = base.Dirty;
            }
        }
        #endregion
        #region Tranche

        /// <summary>
        /// The owning tranche, assigned by LoadList; the delete command needs it and does nothing
        /// without it.
        /// </summary>
        public ModelTrancheCl Tranche { get; set; }


        #endregion


        #region Value

        /// <summary>
        /// Свойство Value
        /// </summary>
        /// <value>
        /// Описание свойства Value.
        /// </value>
        public double Value
        {
            get { return _workStruc.Value; }

            set
            {
                if (double.IsNaN(value))
                {
                    RaisePropertyChanged("Value");
                    return;
                }

                if (Utils.NumberEquals(_workStruc.Value, value, 1e-12)) return;
                _workStruc.Value = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("Value");
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Инициализирует новый экземпляр класса ModelTrancheSegmentCl.
        /// </summary>
        public ModelTrancheSegmentCl()
        {
            // In design mode the object is left without a record, table or command.
            if (IsDesignMode()) return;
            _workCl = ModelTrancheSegmentClass.ModelTrancheSegmentClassInstance;
            _workStruc = new ModelTrancheSegmentStruc();
            DeleteModelTrancheSegmentCommand = new DelegateCommand(DeleteModelTrancheSegmentExecuted,
                                                                   DeleteModelTrancheSegmentCanExecute);
        }


        /// <summary>
        /// Выполните явное преобразование из ModelTrancheSegmentStruc в ModelTrancheSegmentCl.
        /// </summary>
        /// <param name="pStruc">Структура для получения объекта.</param>
        /// <returns>
        /// Объект создается из Структура.
        /// </returns>
        public static explicit operator ModelTrancheSegmentCl(ModelTrancheSegmentStruc pStruc)
        {
            // A null argument throws InvalidOperationException. The object initializer runs after
            // the parameterless constructor, so pStruc replaces the fresh record that the
            // constructor created.
            if (pStruc == null)
                throw new InvalidOperationException();
            return new ModelTrancheSegmentCl { _workStruc = pStruc };
        }

        /// <summary>
        /// Выполните явное преобразование из ModelTrancheSegmentCl в ModelTrancheSegmentStruc.
        /// </summary>
        /// <param name="pCl">Интерфейс для получения Структуры</param>
        /// <returns>
        /// Структура создается из ModelTrancheSegmentCl.
        /// </returns>
        public static explicit operator ModelTrancheSegmentStruc(ModelTrancheSegmentCl pCl)
        {
            // Returns the backing record of pCl; null throws InvalidOperationException.
            if (pCl == null)
                throw new InvalidOperationException();
            return pCl._workStruc;
        }



        public override void LoadList(SortableObservableCollection<ModelTrancheSegmentCl> pList)
        {
            // Paired with DecLoading in the finally block, so the loading count is restored even
            // when loading fails.
            IncLoading();
            try
            {
                pList.Clear();
                // getAll reloads the shared table before conversion. Each non-null row is wrapped
                // and gets this instance's Tranche. Marking it Clean also writes Clean into the
                // row's Status.
                _workCl.getAll();
                foreach (var o in _workCl.WorkList.Where(workClass => workClass != null).Select(
                    (workClass => (ModelTrancheSegmentCl)workClass)))
                {
                    o.Tranche = Tranche;
                    o.Dirty = RecordStatus.Clean;
                    pList.Add(o);
                }

            }
            catch (Exception ex)
            {
                // Errors are shown in a dialog and not rethrown, so pList may be left empty or
                // partly filled.
                LogCl.Instance.GuiLogError(ex, dialog: true);
            }
            finally
            {
                DecLoading();
            }
        }

        /// <summary>
        /// Loads only rows whose ModelTrancheId matches pTranche and links them to pTranche. A null
        /// pTranche fails during enumeration, after Clear, and ends in the logged catch with an
        /// empty list.
        /// </summary>
        public void LoadList(SortableObservableCollection<ModelTrancheSegmentCl> pList,
                                    ModelTrancheCl pTranche)
        {
            IncLoading();
            try
            {
                pList.Clear();
                _workCl.getAll();
                foreach (var o in _workCl.WorkList.Where(workClass => workClass != null).Select(
                    (workClass => (ModelTrancheSegmentCl)workClass)).Where(
                    (pId => pId.ModelTrancheId == pTranche.ModelTrancheId)))
                {
                    o.Tranche = pTranche;
                    o.Dirty = RecordStatus.Clean;
                    pList.Add(o);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, dialog: true);
            }
            finally
            {
                DecLoading();
            }
        }

        public override void Save(SortableObservableCollection<ModelTrancheSegmentCl> pList)
        {
            try
            {
                // Walks backwards so removing pList[i] does not shift the items still to be
                // visited. With three items, removing index 2 leaves indexes 0 and 1 in place.
                for (var i = pList.Count - 1; i >= 0; i--)
                {
                    var o = pList[i];
                    if (o.Dirty == RecordStatus.Clean) continue;
                    var dummy = (ModelTrancheSegmentStruc)o;
                    // Insert adds the row to the table list and Delete removes the item from pList
                    // only. Change needs no list work, and setAll runs once for every non-Clean
                    // item.
                    switch (o.Dirty)
                    {
                        case RecordStatus.Insert:
                            _workCl.WorkList.Add(dummy);
                            break;
                        case RecordStatus.Delete:
                            pList.Remove(o);
                            break;
                    }
                    _workCl.setAll();
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, dialog: true);
            }
        }

        public override void Save()
        {
            try
            {
                var dummy = (ModelTrancheSegmentStruc)this;
                // Insert adds the row to the table list. Delete removes the row returned by
                // setById and empties the table's DeletedList. Change only needs the setAll below.
                switch (Dirty)
                {
                    case RecordStatus.Insert:
                        _workCl.WorkList.Add(dummy);
                        break;
                    case RecordStatus.Delete:
                        _workCl.WorkList.Remove(_workCl.setById(dummy));
                        _workCl.WorkList.DeletedList.Clear();
                        break;
                }
                if (Dirty != RecordStatus.Clean)
                    _workCl.setAll();
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, dialog: true);
            }
        }

        /// <summary>
        /// Nulls sort first and two nulls compare equal; otherwise ids decide. Ids 3 and 5 give a
        /// negative result.
        /// </summary>
        public int Compare(ModelTrancheSegmentCl x, ModelTrancheSegmentCl y)
        {
            if (x != null)
            {
                if (y != null) return x.ModelTrancheSegmentId.CompareTo(y.ModelTrancheSegmentId);
                return 1;
            }

            return y != null ? -1 : 0;
        }

        /// <summary>
        /// Orders by ModelTrancheSegmentId ascending, the same as Compare for two non-null
        /// segments.
        /// </summary>
        public override int CompareTo(ModelTrancheSegmentCl other)
        {
            return this.ModelTrancheSegmentId.CompareTo(other.ModelTrancheSegmentId);
        }

        public void PrimeUnique(ref ModelTrancheSegmentStruc workStruc, ModelTrancheSegmentCl cv)
        {
            // Copies only the id into workStruc; all other fields of workStruc are left as they
            // were.
            workStruc.ModelTrancheSegmentId = cv.ModelTrancheSegmentId;
        }

        #region Commands
        #region DeleteModelTrancheSegmentCommand

        /// <summary>
        /// Здесь мы уничтожаем модельный сегмент
        /// </summary>
        public ICommand DeleteModelTrancheSegmentCommand { get; set; }

        /// <summary>
        /// При выполнении отсоединить этот экземпляр сегмента от  этого транша и тем самым
        /// удаление.
        /// </summary>
        public void DeleteModelTrancheSegmentExecuted()
        {
            // Without an owning tranche the command does nothing; otherwise the tranche removes
            // the segment itself.
            if (Tranche == null) return;
            Tranche.DeleteSegment(this);
        }

        /// <summary>
        /// Разрешить выполнять, если транш имеет более одного сегмента.
        /// </summary>
        /// <returns>
        /// <c>true</c>, если там есть другие сегменты, в противном случае <c>false</c>
        /// </returns>
        private bool DeleteModelTrancheSegmentCanExecute()
        {
            // Needs more than one segment, so a tranche's last segment cannot be deleted through
            // this command. A count of 1 gives false.
            return Tranche != null && Tranche.Segments.Count > 1;
        }
        #endregion
        #endregion //Commands <!-- Commands -->
    }
}
