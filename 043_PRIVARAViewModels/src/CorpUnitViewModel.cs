/*
 * Adds list-level and single-record persistence to CorpUnitCl and provides a lazily created
 * singleton view model holding the bound collection. LoadList fetches every record with getAll and
 * wraps each WorkList entry into the collection. Refresh rebuilds the collection from WorkList
 * without fetching again. Update writes pending edits from the wrappers into WorkList entries.
 * Save passes each changed, inserted or deleted record to setById, and for deletions removes it
 * from WorkList and the bound list. Records are matched and ordered by CorpUnitId throughout.
 */
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;
using System;
using System.Windows;
using System.Linq;
using Application = System.Windows.Application;


namespace PRIVARA.ViewModels
{
    public partial class CorpUnitCl : PhdBaseCl<CorpUnitCl>, IComparer<CorpUnitCl>
    {
        /// <summary>
        /// Rebuilds pList with Clean wrappers around every fetched record. Each Add goes through
        /// Application.Current.Dispatcher.Invoke, so it runs on the UI thread that owns the bound
        /// view. Invoke is synchronous, so items arrive in WorkList order.
        /// </summary>
        public override void LoadList(SortableObservableCollection<CorpUnitCl> pList)
        {
            IncrementLoading();
            try
            {
                CorpUnitClass.CorpUnitClassInstance.getAll();
                // Clearing after the fetch means a failed getAll leaves the previous contents in
                // place.
                pList.Clear();

                for (int index = 0; index < CorpUnitClass.CorpUnitClassInstance.WorkList.Count; index++)
                {
                    var workStruct = CorpUnitClass.CorpUnitClassInstance.WorkList[index];
                    var pId = (CorpUnitCl)workStruct;
                    pId.Dirty = RecordStatus.Clean;
                    Application.Current.Dispatcher.Invoke( ()=>
                    {
                        pList.Add(pId);
                    });
                }
                return;
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
            finally
            {
                DecrementLoading();
            }
        }

        /// <summary>
        /// Rebuilds pList from whatever WorkList already holds, with no fetch. Every wrapper is
        /// marked Clean, so edits held only in the old wrappers are dropped from the list.
        /// </summary>
        public override void Refresh(SortableObservableCollection<CorpUnitCl> pList)
        {
            try
            {
                pList.Clear();
                for (int index = 0; index < CorpUnitClass.CorpUnitClassInstance.WorkList.Count; index++)
                {
                    var workStruct = CorpUnitClass.CorpUnitClassInstance.WorkList[index];
                    var pId = (CorpUnitCl)workStruct;
                    pId.Dirty = RecordStatus.Clean;
                    pList.Add(pId);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
        }

        /// <summary>
        /// Replaces this record with the entry WorkList returns when the current record is used as
        /// key, then marks the object Clean.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                _workStruc = CorpUnitClass.CorpUnitClassInstance.WorkList[_workStruc];
                Dirty = RecordStatus.Clean;
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
        }

        /// <summary>
        /// Walks pList from last to first and skips Clean items. A Change record overwrites its
        /// WorkList entry through the record-keyed indexer, and an Insert record is appended to
        /// WorkList. For a Delete record, only Status is set on the entry looked up in WorkList,
        /// and that entry stays in the list.
        /// </summary>
        public override void Update(SortableObservableCollection<CorpUnitCl> pList)
        {
            try
            {
                for (int index = pList.Count - 1; index >= 0; index--)
                {
                    var pId = pList[index];
                    if (pId.Dirty != RecordStatus.Clean)
                    {
                        CorpUnitStruc workStruc;

                        switch (pId.Dirty)
                        {
                            case RecordStatus.Change:
                                workStruc = (CorpUnitStruc)pId;
                                workStruc.Status = RecordStatus.Change;
                                CorpUnitClass.CorpUnitClassInstance.WorkList[workStruc] = workStruc;
                                break;
                            case RecordStatus.Insert:
                                workStruc = (CorpUnitStruc)pId;
                                workStruc.Status = RecordStatus.Insert;
                                CorpUnitClass.CorpUnitClassInstance.WorkList.Add(workStruc);
                                break;
                        }
                        if (pId.Dirty == RecordStatus.Delete)
                        {
                            workStruc = (CorpUnitStruc)pId;
                            workStruc = CorpUnitClass.CorpUnitClassInstance.WorkList[workStruc];
                            workStruc.Status = RecordStatus.Delete;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
        }

        public override void Update()
        {
            try
            {
                var unusedWorkStruc = new CorpUnitStruc();

                if (Dirty == RecordStatus.Change)
                {
                    _workStruc = CorpUnitClass.CorpUnitClassInstance.WorkList[_workStruc];
                    _workStruc.Status = RecordStatus.Change;
                    CorpUnitClass.CorpUnitClassInstance.WorkList[unusedWorkStruc] = CorpUnitClass.CorpUnitClassInstance.setById(unusedWorkStruc);
                }
                else if (Dirty == RecordStatus.Insert)
                {
                    _workStruc.Status = RecordStatus.Insert;
                    CorpUnitClass.CorpUnitClassInstance.WorkList.Add(unusedWorkStruc);
                }
                if (Dirty == RecordStatus.Delete)
                {
                    _workStruc = CorpUnitClass.CorpUnitClassInstance.WorkList[_workStruc];
                    _workStruc.Status = RecordStatus.Delete;
                    CorpUnitClass.CorpUnitClassInstance.WorkList.Remove(unusedWorkStruc);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
        }

        /// <summary>
        /// Walks pList backwards because deleted items are removed from pList inside the loop. For
        /// example, with three items where index 2 is deleted, Remove shortens the list to two and
        /// the loop continues at index 1 without skipping anything.
        /// </summary>
        public override void Save(SortableObservableCollection<CorpUnitCl> pList)
        {
            try
            {
                for (int index = pList.Count - 1; index >= 0; index--)
                {
                    var pId = pList[index];
                    if (pId.Dirty != RecordStatus.Clean)
                    {
                        CorpUnitStruc workStruc = new CorpUnitStruc();
                        PrimeUnique(ref workStruc, pId);

                        if (pId.Dirty == RecordStatus.Change)
                        {
                            workStruc = (CorpUnitStruc)pId;
                            workStruc.Status = RecordStatus.Change;
                            // The value setById returns replaces the local record and is written
                            // back into WorkList under itself as key. WorkList therefore holds
                            // what the data layer returned.
                            workStruc = CorpUnitClass.CorpUnitClassInstance.setById(workStruc);
                            CorpUnitClass.CorpUnitClassInstance.WorkList[workStruc] = workStruc;
                        }
                        else if (pId.Dirty == RecordStatus.Insert)
                        {
                            workStruc = (CorpUnitStruc)pId;
                            workStruc.Status = RecordStatus.Insert;
                            workStruc = CorpUnitClass.CorpUnitClassInstance.setById(workStruc);
                        }
                        if (pId.Dirty == RecordStatus.Delete)
                        {
                            workStruc = (CorpUnitStruc)pId;
                            workStruc.Status = RecordStatus.Delete;
                            // After setById handles the deletion, the record leaves WorkList,
                            // WorkList's DeletedList is emptied, and the wrapper leaves pList. The
                            // record disappears from both the shared list and the bound view.
                            workStruc = CorpUnitClass.CorpUnitClassInstance.setById(workStruc);
                            CorpUnitClass.CorpUnitClassInstance.WorkList.Remove(workStruc);
                            CorpUnitClass.CorpUnitClassInstance.WorkList.DeletedList.Clear();
                            pList.Remove(pId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
        }

        /// <summary>
        /// Does nothing for a Clean object. Otherwise it runs Update first, then sends the record
        /// to setById according to Dirty. For Change it stores the result back in WorkList, for
        /// Insert it appends the result, and for Delete it removes the result and clears
        /// DeletedList.
        /// </summary>
        public override void Save()
        {
            try
            {
                if (Dirty != RecordStatus.Clean)
                {
                    Update();

                    var workStruc = new CorpUnitStruc();

                    if (Dirty == RecordStatus.Change)
                    {
                        workStruc = (CorpUnitStruc)this;
                        workStruc.Status = RecordStatus.Change;
                        workStruc = CorpUnitClass.CorpUnitClassInstance.setById(workStruc);
                        CorpUnitClass.CorpUnitClassInstance.WorkList[workStruc] = workStruc;
                    }
                    else if (Dirty == RecordStatus.Insert)
                    {
                        workStruc = (CorpUnitStruc)this;
                        workStruc.Status = RecordStatus.Insert;
                        workStruc = CorpUnitClass.CorpUnitClassInstance.setById(workStruc);
                        CorpUnitClass.CorpUnitClassInstance.WorkList.Add(workStruc);
                    }
                    if (Dirty == RecordStatus.Delete)
                    {
                        // For a delete, the record is first looked up in WorkList, so Status is
                        // set on, and setById receives, the WorkList entry.
                        workStruc = CorpUnitClass.CorpUnitClassInstance.WorkList[(CorpUnitStruc)this];
                        workStruc.Status = RecordStatus.Delete;
                        workStruc = CorpUnitClass.CorpUnitClassInstance.setById(workStruc);
                        CorpUnitClass.CorpUnitClassInstance.WorkList.Remove(workStruc);
                        CorpUnitClass.CorpUnitClassInstance.WorkList.DeletedList.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
        }

        /// <summary>
        /// Compares two CorpUnitCls and tells us which is greater
        /// </summary>
        public int Compare(CorpUnitCl x, CorpUnitCl y)
        {
            // A null sorts before any wrapper, and two nulls compare equal. Otherwise ordering is
            // by CorpUnitId, so ids 3 and 7 give a negative result.
            if (x == null)
            {
                return y == null ? 0 : -1;
            }
            if (y == null)
            {
                return 1;
            }
            return x.CorpUnitId.CompareTo(y.CorpUnitId);
        }

        /// <summary>
        /// other must not be null, since its CorpUnitId is read directly.
        /// </summary>
        public override int CompareTo(CorpUnitCl other)
        {
            return CorpUnitId.CompareTo(other.CorpUnitId);
        }

        public void PrimeUnique(ref CorpUnitStruc workStruc, CorpUnitCl cv)
        {
            workStruc.CorpUnitId = cv.CorpUnitId;
        }
    }

    /// <summary>
    /// Singleton view model over the CorpUnitCl collection. WorkStruct is a blank CorpUnitCl whose
    /// LoadList fills _workList.
    /// </summary>
    public class CorpUnitViewModel : PhdBaseViewModel<CorpUnitCl>
    {
        private static volatile CorpUnitViewModel _csVm;
        public static CorpUnitViewModel Instance
        {
            get
            {
                // Double-checked locking: once the instance exists, the first check skips the
                // lock. The second check inside the lock stops two threads that both saw null from
                // each creating and loading an instance.
                if (_csVm == null)
                {
                    lock (StopLock)
                    {
                        if (_csVm == null)
                        {
                            _csVm = new CorpUnitViewModel();
                            // The first access also fills the list and moves the current position
                            // of WorkList to its first item.
                            _csVm.Load();
                            _csVm.WorkList.MoveCurrentToFirst();
                        }
                    }
                }
                return _csVm;
            }
        }

        /// <summary>
        /// Disposes the current instance, if there is one, and drops it, so the next Instance
        /// access builds and loads a new one.
        /// </summary>
        public static void Clear()
        {
            _csVm?.Dispose(true);

            _csVm = null;
        }

        public CorpUnitViewModel()
        {
            WorkStruct = new CorpUnitCl();
            ViewModelName = "CorpUnit";
        }

        private static readonly object StopLock = new Object();

        public override void Load()
        {
            WorkStruct.LoadList(_workList);
        }
        /// <summary>
        /// Matches on CorpUnitId. When nothing matches, the getter returns a new blank CorpUnitCl
        /// rather than null. For example, with ids 4 and 9 in the list, key id 9 returns the second
        /// wrapper and key id 5 returns a blank one.
        /// </summary>
        public override CorpUnitCl this[CorpUnitCl index]
        {
            get
            {
                var pId = new CorpUnitCl();
                for (int i = 0; i < _workList.Count; i++)
                {
                    if (_workList[i].CorpUnitId == index.CorpUnitId)
                    {
                        pId = _workList[i];
                        break;
                    }
                }
                return pId;
            }
            set
            {
                // FirstOrDefault yields null when no id matches, and IndexOf then gives -1 unless
                // the list holds a null entry. The pos check turns that -1 into a no-op.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.CorpUnitId == index.CorpUnitId));
                if (pos >= 0) _workList[pos] = value;
            }
        }

    }
}
