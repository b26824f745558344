/*
 * Moves scenario records between a view model's list and the shared WorkList of
 * CaseScenarioClass.CaseScenarioClassInstance, choosing the action from each record's Dirty state.
 * LoadList reads the shared list after getAll. Update only stages changes there, Save(pList)
 * stages them and then writes with setAll, and Save() writes one record through setById. Records
 * and CaseScenarioStruc values are converted with explicit casts in both directions. Each method
 * logs exceptions with GuiLogError and does not rethrow them.
 */
using System;
using PRIVARA.Constants;
using PRIVARA.PhdSql;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    public partial class CaseScenarioCl : PhdBaseCl<CaseScenarioCl>
    {
        /// <summary>
        /// Loads every row with no project or scenario filter. It does not clear the shared
        /// WorkList before getAll.
        /// </summary>
        public override void LoadList(SortableObservableCollection<CaseScenarioCl> pList)
        {
            // The loading counter stays above zero while rows are added and reset, and the finally
            // block lowers it again whether the load succeeds or fails.
            IncrementLoading();
            try
            {
                pList.Clear();

                // Called only for its effect; the loop then reads the shared WorkList.
                CaseScenarioClass.CaseScenarioClassInstance.getAll();
                foreach (var workClass in CaseScenarioClass.CaseScenarioClassInstance.WorkList)
                {
                    var cv = (CaseScenarioCl)workClass;
                    // Each loaded record starts Clean, so no row counts as pending right after a
                    // load.
                    cv.Dirty = RecordStatus.Clean;
                    pList.Add(cv);
                }
            }
            catch (Exception exp)
            {
                // An exception ends the load with pList holding only the rows added so far.
                LogCl.Instance.GuiLogError(exp, true, LogSubsysEnum.GUI);
            }
            finally
            {
                DecrementLoading();
            }
        }

        /// <summary>
        /// Stages pending records into the shared WorkList without writing them. Change replaces
        /// the entry matched through the list's indexer, Insert appends, and Delete marks the
        /// shared entry. Unlike Save, no setAll runs and no record is taken out of pList.
        /// </summary>
        public override void Update(SortableObservableCollection<CaseScenarioCl> pList)
        {
            try
            {
                // Walks backwards so rows can be removed without skipping any.
                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    CaseScenarioCl cv = pList[i];
                    if (cv.Dirty != RecordStatus.Clean)
                    {
                        if (cv.Dirty == RecordStatus.Change)
                        {
                            var workStruc = (CaseScenarioStruc)cv;
                            workStruc.Status = RecordStatus.Change;
                            CaseScenarioClass.CaseScenarioClassInstance.WorkList[workStruc] = workStruc;
                        }
                        else if (cv.Dirty == RecordStatus.Insert)
                        {
                            var workStruc = (CaseScenarioStruc)cv;
                            workStruc.Status = RecordStatus.Insert;
                            CaseScenarioClass.CaseScenarioClassInstance.WorkList.Add(workStruc);  //   1-10-13  
                        }

                        // This is a separate if rather than another else branch; Dirty holds one
                        // state, so at most one of the branches runs.
                        if (cv.Dirty == RecordStatus.Delete)
                        {
                            // get ready to delete the relationships to this
                            var workStruc = (CaseScenarioStruc) cv;
                            // Deletion takes the shared list's own entry for this key, so its
                            // status is set there. Nothing is removed from pList here.
                            workStruc = CaseScenarioClass.CaseScenarioClassInstance.WorkList[workStruc];
                            workStruc.Status = RecordStatus.Delete;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                LogCl.Instance.GuiLogError(exp, true, LogSubsysEnum.GUI);
            }
        }

        public override void Save(SortableObservableCollection<CaseScenarioCl> pList)
        {
            try
            {
                // Iterates backwards because PendingDelete rows are removed from pList while the
                // loop runs.
                for (int i = pList.Count - 1; i >= 0; i -= 1)
                {
                    CaseScenarioCl cv = pList[i];
                    if (cv.Dirty != RecordStatus.Clean)
                    {
                        CaseScenarioStruc workStruc;
                        switch (cv.Dirty)
                        {
                            // The record is appended to the shared list before setAll writes it.
                            case RecordStatus.Insert:
                                workStruc = (CaseScenarioStruc)cv;
                                workStruc.Status = RecordStatus.Insert;
                                CaseScenarioClass.CaseScenarioClassInstance.WorkList.Add(workStruc);
                                break;
                            case RecordStatus.Change:
                                workStruc = (CaseScenarioStruc)cv;
                                workStruc.Status = RecordStatus.Change;
                                // The indexer assignment replaces the shared entry that matches
                                // workStruc.
                                CaseScenarioClass.CaseScenarioClassInstance.WorkList[workStruc] = workStruc;
                                break;
                            case RecordStatus.Delete:
                                workStruc = (CaseScenarioStruc)cv;
                                workStruc.Status = RecordStatus.Delete;
                                CaseScenarioClass.CaseScenarioClassInstance.WorkList[workStruc] = workStruc;
                                // Removing at index i shifts only later rows, which the backward
                                // loop has already passed.
                                pList.Remove(cv);
                                break;
                        }
                        // Called once per dirty row, so n dirty rows mean n full writes of the
                        // shared list.
                        CaseScenarioClass.CaseScenarioClassInstance.setAll();
                    }
                }
            }
            catch (Exception exp)
            {
                // Because the loop runs from the end, an exception leaves the rows at lower
                // indexes unsaved, while rows already written stay written.
                LogCl.Instance.GuiLogError(exp, true, LogSubsysEnum.GUI);
            }
        }

        /// <summary>
        /// Writes only this record, through setById, and stores what setById returns in the shared
        /// list.
        /// </summary>
        public override void Save()
        {
            try
            {
                if (Dirty != RecordStatus.Clean)
                {
                    // The new struct is never used, because every handled case replaces it.
                    var workStruc = new CaseScenarioStruc();
                    switch (Dirty)
                    {
                        case RecordStatus.Change:
                            workStruc = (CaseScenarioStruc)this;
                            workStruc.Status = RecordStatus.Change;
                            // setById is evaluated before the indexer setter runs, and its result
                            // replaces the matching entry of the shared list.
                            CaseScenarioClass.CaseScenarioClassInstance.WorkList[workStruc] =
                                CaseScenarioClass.CaseScenarioClassInstance.setById(workStruc);
                            break;
                        case RecordStatus.Insert:
                            workStruc = (CaseScenarioStruc)this;
                            workStruc.Status = RecordStatus.Insert;
                            // The record goes into the shared list as setById returns it, not as
                            // it was passed in.
                            CaseScenarioClass.CaseScenarioClassInstance.WorkList.Add(
                                CaseScenarioClass.CaseScenarioClassInstance.setById(workStruc));            //   1-10-13  
                            break;
                        case RecordStatus.Delete:
                            // get ready to delete the relationships to this
                            workStruc = (CaseScenarioStruc)this;
                            // The shared entry for this key is fetched so that its status, not
                            // this record's, is set to Delete.
                            workStruc = CaseScenarioClass.CaseScenarioClassInstance.WorkList[workStruc];
                            workStruc.Status = RecordStatus.Delete;
                            // Remove is asked to take the value that setById returns out of the
                            // shared list.
                            CaseScenarioClass.CaseScenarioClassInstance.WorkList.Remove(
                                CaseScenarioClass.CaseScenarioClassInstance.setById(workStruc));
                            // setById has already dealt with the delete, so the tracked deletions
                            // are dropped to keep them from being applied again.
                            CaseScenarioClass.CaseScenarioClassInstance.WorkList.DeletedList.Clear();
                            break;
                    }
                }
            }
            catch (Exception exp)
            {
                LogCl.Instance.GuiLogError(exp, true, LogSubsysEnum.GUI);
            }
        }

        /// <summary>
        /// Orders by CaseScenarioId: ids 3 and 7 give a negative result, so 3 sorts first.
        /// </summary>
        public override int CompareTo(CaseScenarioCl other)
        {
            // other is dereferenced without a check, so a null argument throws.
            return CaseScenarioId.CompareTo(other.CaseScenarioId);
        }

        /// <summary>
        /// Copies cv's CaseScenarioId onto workStruc; because of ref, the write lands in the
        /// caller's variable.
        /// </summary>
        public void PrimeUnique(ref CaseScenarioStruc workStruc, CaseScenarioCl cv)
        {
            workStruc.CaseScenarioId = cv.CaseScenarioId;
        }
    }
}
