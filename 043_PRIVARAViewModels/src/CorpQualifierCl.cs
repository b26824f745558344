/*
 * Wraps one qualifier record (a CorpQualifierStruc held in _workStruc) as a bindable object and
 * moves lists of these wrappers between the shared CorpQualifierClass.CorpQualifierClassInstance
 * cache and SortableObservableCollection lists. Property setters write straight into the wrapped
 * record, raise change notification and mark it Change through Dirty, which is the record's Status
 * field. LoadList fetches all rows into the cache and wraps each one as Clean. Update pushes
 * pending statuses back into the cache only, while Save sends each non-Clean row through setById
 * and then adjusts the cache and the list. The explicit conversions link wrappers and records, and
 * the delete command hands removal to the parent view model's Save.
 */
using System;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Utilities.Extensions;

using System.Collections.Generic;
using System.Linq;

namespace PRIVARA.ViewModels
{
    public partial class CorpQualifierCl : PhdBaseCl<CorpQualifierCl>
    {
        /// <summary>
        /// The wrapped record; every column property and Dirty read and write it, and the
        /// conversion operators expose or replace it.
        /// </summary>
        private CorpQualifierStruc _workStruc;

        public ICommand ProjectQualifierDeleteCommand { get; private set; }

        /// <summary>
        /// Set only through SetParent, which the parent-aware LoadList calls; while it is null the
        /// delete command does nothing.
        /// </summary>
        CorpQualifierViewModel Parent { get; set; }
        /// <summary>
        /// Builds a wrapper for one id; GetLabel and GetAbbr use it. getByPk is asked to load the
        /// row, then WorkList is scanned and the last entry with that id is kept. If none matches,
        /// the record keeps empty Label, Abbr and Notes. Loading is raised for the whole body and
        /// lowered in finally. Any exception is logged, not thrown, so a caller can receive a
        /// wrapper holding the default record.
        /// </summary>
        private CorpQualifierCl(int pCorpQualifierId)
        {
            IncLoading();
            try
            {
                CorpQualifierClass.CorpQualifierClassInstance.getByPk(new CorpQualifierStruc { CorpQualifierId = pCorpQualifierId });
                _workStruc = new CorpQualifierStruc { Label = string.Empty, Abbr = string.Empty, Notes = string.Empty };
                for (int i = 0; i < CorpQualifierClass.CorpQualifierClassInstance.WorkList.Count; i++)
                {
                    CorpQualifierStruc wS = CorpQualifierClass.CorpQualifierClassInstance.WorkList[i];
                    if (wS.CorpQualifierId == pCorpQualifierId)
                    {
                        _workStruc = wS;
                    }
                }
                // Both the execute and the can-execute handler receive the command parameter as
                // the item to act on, not this instance.
                ProjectQualifierDeleteCommand = new DelegateCommand<object>(this.QualifierDelete, this.QualifierCanDelete);
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e, true);
            }
            finally
            {
                DecLoading();
            }
        }

        /// <summary>
        /// Returns the Label for the id, or an empty string if construction or reading fails.
        /// Example: an id with no row in WorkList yields the default record's empty Label.
        /// </summary>
        public static string GetLabel(int pCorpQualifierId)
        {
            string result = "";
            try
            {
                CorpQualifierCl it = new CorpQualifierCl(pCorpQualifierId);
                result = it.Label;
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e, true);
            }
            return result;
        }

        /// <summary>
        /// Same lookup as GetLabel but returns Abbr; an unknown id or a failure also gives an empty
        /// string.
        /// </summary>
        public static string GetAbbr(int pCorpQualifierId)
        {
            string result = string.Empty;
            try
            {
                CorpQualifierCl it = new CorpQualifierCl(pCorpQualifierId);
                result = it.Abbr;
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e, true);
            }
            return result;
        }
        public void SetParent(CorpQualifierViewModel pParent)
        {
            Parent = pParent;
        }
        /// <summary>
        /// Command handler; parameter is cast to the CorpQualifierCl to delete. Nothing happens
        /// unless a parent is set and its WorkList holds that item. The item is marked Delete
        /// before Parent.Save so that save sees the status. It leaves the list only after Save
        /// returns; if Save throws, the error is logged and the item stays listed.
        /// </summary>
        private void QualifierDelete(object parameter)
        {
            CorpQualifierCl it = (CorpQualifierCl)parameter;
            if (Parent != null && Parent.WorkList.Contains(it))
            {
                try
                {
                    it.Dirty = RecordStatus.Delete;
                    Parent.Save();
                    Parent.WorkList.Remove(it);
                }
                catch (Exception e)
                {
                    LogCl.Instance.GuiLogError(e, true);
                }
            }
        }

        /// <summary>
        /// Keeps the command enabled unless the item is flagged DoNotDelete; a null parameter also
        /// leaves it enabled.
        /// </summary>
        private bool QualifierCanDelete(object parameter)
        {
            bool result = true;
            CorpQualifierCl it = (CorpQualifierCl)parameter;
            if (it != null)
            {
                result = !it.DoNotDelete;
            }
            return result;
        }

        /// <summary>
        /// Gets or Sets the [CorpQualifierId] Column Value.
        /// </summary>
        public Int32 CorpQualifierId
        {
            get
            {
                return _workStruc.CorpQualifierId;
            }
            set
            {
                // Equal values are ignored, so assigning the same id again neither notifies nor
                // marks the record Change; the other setters follow the same rule.
                if (_workStruc.CorpQualifierId != value)
                {
                    _workStruc.CorpQualifierId = value;
                    RaisePropertyChanged("CorpQualifierId");
                    this.Dirty = RecordStatus.Change;
                }
            }
        }
        /// <summary>
        /// Gets or Sets the [Label] Column Value.
        /// </summary>
        public String Label
        {
            get
            {
                return _workStruc.Label;
            }
            set
            {
                if (_workStruc.Label != value)
                {
                    _workStruc.Label = value;
                    RaisePropertyChanged("Label");
                    this.Dirty = RecordStatus.Change;
                    // Label alone writes through to the store: when Loading is 0, each change is
                    // saved at once by Save(), with Dirty already set to Change. The other setters
                    // only mark the record and wait for a list Save.
                    if (Loading > 0) return; Save();
                }
            }
        }
        /// <summary>
        /// Gets or Sets the [Abbr] Column Value.
        /// </summary>
        public String Abbr
        {
            get
            {
                return _workStruc.Abbr;
            }
            set
            {
                if (_workStruc.Abbr != value)
                {
                    _workStruc.Abbr = value;
                    RaisePropertyChanged("Abbr");
                    this.Dirty = RecordStatus.Change;
                }
            }
        }
        /// <summary>
        /// Gets or Sets the [DoNotDelete] Column Value.
        /// </summary>
        public Boolean DoNotDelete
        {
            get
            {
                return _workStruc.DoNotDelete;
            }
            set
            {
                if (_workStruc.DoNotDelete != value)
                {
                    _workStruc.DoNotDelete = value;
                    RaisePropertyChanged("DoNotDelete");
                    this.Dirty = RecordStatus.Change;
                }
            }
        }
        /// <summary>
        /// Gets or Sets the [Notes] Column Value.
        /// </summary>
        public string Notes
        {
            get
            {
                return _workStruc.Notes;
            }
            set
            {
                if (_workStruc.Notes != value)
                {
                    _workStruc.Notes = value;
                    RaisePropertyChanged("Notes");
                    this.Dirty = RecordStatus.Change;
                }
            }
        }
        /// <summary>
        /// Gets or Sets the [QualTypeId] Column Value.
        /// </summary>
        public Int32 QualTypeId
        {
            get
            {
                return _workStruc.QualTypeId;
            }
            set
            {
                if (_workStruc.QualTypeId != value)
                {
                    _workStruc.QualTypeId = value;
                    RaisePropertyChanged("QualTypeId");
                    this.Dirty = RecordStatus.Change;
                }
            }
        }
        /// <summary>
        /// Gets or Sets the [ScenarioId] Column Value.
        /// </summary>
        public Int32 ScenarioId
        {
            get
            {
                return _workStruc.ScenarioId;
            }
            set
            {
                if (_workStruc.ScenarioId != value)
                {
                    _workStruc.ScenarioId = value;
                    RaisePropertyChanged("ScenarioId");
                    this.Dirty = RecordStatus.Change;
                }
            }
        }

        public String GroupLabel
        {
            get
            {
                // Fixed group name, the same for every qualifier and unrelated to the record's
                // data.
                return "QUALIFIERS";
            }
        }
        /// <summary>
        /// In design mode the constructor returns before creating the record or the command,
        /// leaving both null.
        /// </summary>
        public CorpQualifierCl()
        {
            if (IsDesignMode()) return;
            _workStruc = new CorpQualifierStruc {Label = string.Empty, Abbr = string.Empty, Notes = string.Empty};
            ProjectQualifierDeleteCommand = new DelegateCommand<object>(QualifierDelete, QualifierCanDelete);
        }
        /// <summary>
        /// Wraps an existing record without loading anything: the new object's default record is
        /// replaced by x, so Dirty reports x's Status unchanged. A null record throws
        /// InvalidOperationException.
        /// </summary>
        public static explicit operator CorpQualifierCl(CorpQualifierStruc x)
        {
            CorpQualifierCl result;
            if (x != null)
            {
                result = new CorpQualifierCl {_workStruc = x};
            }
            else
            {
                throw new InvalidOperationException();
            }
            return result;
        }

        /// <summary>
        /// Hands back the wrapped record itself; Update and Save use this to pass rows to the cache
        /// and to setById. Null throws InvalidOperationException.
        /// </summary>
        public static explicit operator CorpQualifierStruc(CorpQualifierCl x)
        {
            if (x != null)
            {
                return x._workStruc;
            }
            throw new InvalidOperationException();
        }
    }

    public partial class CorpQualifierCl : IComparer<CorpQualifierCl>
    {
        /// <summary>
        /// Full reload: the list and the cache's WorkList are cleared before getAll so stale rows
        /// are not mixed with fresh ones. Each row is wrapped and marked Clean. Rows whose
        /// CorpQualifierId is already in pList are skipped, so with two rows of id 5 only the first
        /// is kept. Errors are logged, and the loading counter is lowered in finally.
        /// </summary>
        public override void LoadList(SortableObservableCollection<CorpQualifierCl> pList)
        {
            IncrementLoading();
            try
            {
                pList.Clear();
                CorpQualifierClass.CorpQualifierClassInstance.WorkList.Clear();
                CorpQualifierClass.CorpQualifierClassInstance.getAll();

                foreach (CorpQualifierStruc workStruc in CorpQualifierClass.CorpQualifierClassInstance.WorkList)
                {
                    CorpQualifierCl cvm = (CorpQualifierCl)workStruc;
                    cvm.Dirty = RecordStatus.Clean;
                    if (!pList.Where(x => x.CorpQualifierId == cvm.CorpQualifierId).Any())
                    {
                        pList.Add(cvm);
                    }
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e, true);
            }
            finally
            {
                DecrementLoading();
            }
        }
        /// <summary>
        /// Same reload, but rows are added in Label order and each added wrapper gets pParent,
        /// which its delete command needs in order to act.
        /// </summary>
        public void LoadList(SortableObservableCollection<CorpQualifierCl> pList, CorpQualifierViewModel pParent)
        {
            IncrementLoading();
            try
            {
                pList.Clear();
                CorpQualifierClass.CorpQualifierClassInstance.WorkList.Clear();
                CorpQualifierClass.CorpQualifierClassInstance.getAll();

                foreach (CorpQualifierStruc workStruc in CorpQualifierClass.CorpQualifierClassInstance.WorkList.OrderBy(x=> x.Label))
                {
                    CorpQualifierCl cvm = (CorpQualifierCl)workStruc;
                    cvm.Dirty = RecordStatus.Clean;
                    if (!pList.Where(x => x.CorpQualifierId == cvm.CorpQualifierId).Any())
                    {
                        cvm.SetParent(pParent);
                        pList.Add(cvm);
                    }
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e, true);
            }
            finally
            {
                DecrementLoading();
            }
        }
        /// <summary>
        /// Rebuilds the list from the current cache without calling getAll. Unlike LoadList it
        /// neither drops duplicate ids nor sets a parent.
        /// </summary>
        public override void Refresh(SortableObservableCollection<CorpQualifierCl> pList)
        {
            try
            {
                pList.Clear();
                foreach (CorpQualifierStruc workStruc in CorpQualifierClass.CorpQualifierClassInstance.WorkList)
                {
                    CorpQualifierCl cvm = (CorpQualifierCl)workStruc;
                    cvm.Dirty = RecordStatus.Clean;
                    pList.Add(cvm);

                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e, true);
            }
        }
        /// <summary>
        /// Copies pending edits from the list into the cache without calling the store. Insert
        /// appends the record. Change replaces the cache entry found by the record. Delete marks
        /// the matching cache entry Delete. Clean rows are skipped; an exception ends the loop and
        /// is logged.
        /// </summary>
        public override void Update(SortableObservableCollection<CorpQualifierCl> pList)
        {
            try
            {
                for (int j = pList.Count - 1; j >= 0; j--)
                {
                    CorpQualifierCl cvm = pList[j];
                    if (cvm.Dirty != RecordStatus.Clean)
                    {
                        CorpQualifierStruc workStruc;
                        switch (cvm.Dirty)
                        {
                            case RecordStatus.Insert:
                                workStruc = (CorpQualifierStruc)cvm;
                                workStruc.Status = RecordStatus.Insert;
                                CorpQualifierClass.CorpQualifierClassInstance.WorkList.Add(workStruc);
                                break;
                            case RecordStatus.Change:
                                workStruc = (CorpQualifierStruc)cvm;
                                workStruc.Status = RecordStatus.Change;
                                CorpQualifierClass.CorpQualifierClassInstance.WorkList[workStruc] = workStruc;
                                break;
                        }

                        if (cvm.Dirty == RecordStatus.Delete)
                        {
                            workStruc = (CorpQualifierStruc)cvm;
                            workStruc = CorpQualifierClass.CorpQualifierClassInstance.WorkList[workStruc];
                            workStruc.Status = RecordStatus.Delete;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e, true);
            }
        }

        /// <summary>
        /// Writes each non-Clean row through setById. The loop runs from the end because Delete
        /// removes the current item from pList: removing index i shifts only higher items, and
        /// those are already handled. An exception stops the loop, leaving rows at higher indexes
        /// saved and lower ones still dirty.
        /// </summary>
        public override void Save(SortableObservableCollection<CorpQualifierCl> pList)
        {
            try
            {
                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    CorpQualifierCl pBase = pList[i];
                    if (pBase.Dirty != RecordStatus.Clean)
                    {
                        CorpQualifierStruc workStruc;
                        switch (pBase.Dirty)
                        {
                            case RecordStatus.Insert:
                                workStruc = (CorpQualifierStruc)pBase;
                                workStruc.Status = RecordStatus.Insert;
                                // For Insert, the record returned by setById is kept only in this
                                // local; neither the wrapper nor the cache receives it here.
                                workStruc = CorpQualifierClass.CorpQualifierClassInstance.setById(workStruc);
                                break;
                            case RecordStatus.Change:
                                workStruc = (CorpQualifierStruc)pBase;
                                workStruc.Status = RecordStatus.Change;
                                workStruc = CorpQualifierClass.CorpQualifierClassInstance.setById(workStruc);
                                // For Change, the cache entry is replaced with the record setById
                                // returned.
                                CorpQualifierClass.CorpQualifierClassInstance.WorkList[workStruc] = workStruc;
                                break;
                        }

                        if (pBase.Dirty == RecordStatus.Delete)
                        {
                            workStruc = (CorpQualifierStruc)pBase;
                            workStruc.Status = RecordStatus.Delete;
                            workStruc = CorpQualifierClass.CorpQualifierClassInstance.setById(workStruc);
                            // After the store call, the row is removed from WorkList and
                            // DeletedList is cleared, so the cache holds no entry for it, and the
                            // wrapper then leaves pList.
                            CorpQualifierClass.CorpQualifierClassInstance.WorkList.Remove(workStruc);
                            CorpQualifierClass.CorpQualifierClassInstance.WorkList.DeletedList.Clear();
                            pList.Remove(pBase);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e, true);
            }
        }

        /// <summary>
        /// Dirty has no field of its own: it is the wrapped record's Status, which Update and Save
        /// read through the wrapper and set on the converted record.
        /// </summary>
        public override RecordStatus Dirty
        {
            get
            {
                return _workStruc.Status;
            }
            set
            {
                _workStruc.Status = value;
            }
        }

        /// <summary>
        /// Saves this one record. A non-Clean pStatus overrides the current Status, while the
        /// default Clean leaves it as it is; the Label setter relies on this to save with Change.
        /// _workStruc is then replaced by whatever setById returns.
        /// </summary>
        public void Save(RecordStatus pStatus = RecordStatus.Clean)
        {
            if (pStatus != RecordStatus.Clean) _workStruc.Status = pStatus;
            _workStruc = CorpQualifierClass.CorpQualifierClassInstance.setById(_workStruc);
        }
        /// <summary>
        /// Orders by CorpQualifierId with nulls first: Compare(null, a) is -1, Compare(a, null) is
        /// 1, and two nulls give 0. Ids 3 and 7 give a negative result.
        /// </summary>
        public int Compare(CorpQualifierCl x, CorpQualifierCl y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {

                if (y == null)
                {
                    return 1;
                }
                else
                {
                    return x.CorpQualifierId.CompareTo(y.CorpQualifierId);
                }
            }
        }
        /// <summary>
        /// Same id order as Compare for non-null items; other is read directly, with no null
        /// branch.
        /// </summary>
        public override int CompareTo(CorpQualifierCl other)
        {
            return CorpQualifierId.CompareTo(other.CorpQualifierId);
        }

        /// <summary>
        /// Copies only the key from cv into the caller's record; it is passed by ref so the
        /// caller's variable receives the change.
        /// </summary>
        public void PrimeUnique(ref CorpQualifierStruc workStruc, CorpQualifierCl cv)
        {
            workStruc.CorpQualifierId = cv.CorpQualifierId;

        }
    }
}
