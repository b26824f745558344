/*
 * Wraps one MM_CaseCashTemplateStruc record, which links a case scenario to a model cash template,
 * as a bindable row. LoadList fills rows from the current case's fiscal model list and marks them
 * Clean. The two Save methods push rows that are not Clean into the shared
 * MM_CaseCashTemplateClass work list according to their status. Setters mark rows Change, and
 * Dirty writes straight into the record. Exceptions during loading and saving are logged and not
 * rethrown.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables;
using System.Diagnostics;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.ViewModels
{
    public class MmCaseCashTemplateCl : PhdBaseCl<MmCaseCashTemplateCl>, IComparer<MmCaseCashTemplateCl>
    {
        #region Declarations
        #region Fields
        private MM_CaseCashTemplateStruc _workStruc;
        #endregion
        #region Properties
        /// <summary>
        /// Unique ID for the case specific model template
        /// </summary>
        public int CaseCashTemplateId
        {
            get => _workStruc.CaseCashTemplateId;
            set
            {
                if (_workStruc.CaseCashTemplateId == value)
                {
                    return;
                }

                _workStruc.CaseCashTemplateId = value;
                RaisePropertyChanged(nameof(CaseCashTemplateId));
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Unique ID for the application scenario
        /// </summary>
        public int CaseScenarioId
        {
            get => _workStruc.CaseScenarioId;
            set
            {
                if (_workStruc.CaseScenarioId == value)
                {
                    return;
                }

                _workStruc.CaseScenarioId = value;
                RaisePropertyChanged(nameof(CaseScenarioId));
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Unique ID for the end of the tree path (leaf) model template of the tree path
        /// </summary>
        public int EndId => _workStruc.EndId;

        /// <summary>
        /// Unique ID for the model template - foreign key to mm_cashtemplate
        /// </summary>
        public int ModelCashtemplateId
        {
            get => _workStruc.ModelCashtemplateId;
            set
            {
                if (_workStruc.ModelCashtemplateId == value)
                {
                    return;
                }

                _workStruc.ModelCashtemplateId = value;
                RaisePropertyChanged(nameof(ModelCashtemplateId));
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Calculated column for the cash model tmplate tree path (parent to all children)
        /// </summary>
        public string TreePath => _workStruc.TreePath;

        /// <summary>
        /// Unlike other rows, there is no special case for Insert: any status is stored in the
        /// record as given.
        /// </summary>
        public sealed override RecordStatus Dirty
        {
            get => _workStruc.Status;
            set => _workStruc.Status = value;
        }

        #endregion
        #endregion

        #region Casts

        /// <summary>
        /// No null check; the given record is wrapped without being copied.
        /// </summary>
        public static explicit operator MmCaseCashTemplateCl(MM_CaseCashTemplateStruc x)
        {
            return new MmCaseCashTemplateCl
            {
                _workStruc = x
            };
        }

        public static explicit operator MM_CaseCashTemplateStruc(MmCaseCashTemplateCl x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            return x._workStruc;
        }

        #endregion

        #region Comparers

        /// <summary>
        /// IComparer implementation
        /// </summary>
        public int Compare(MmCaseCashTemplateCl x, MmCaseCashTemplateCl y)
        {
            // Null rows sort first, two nulls are equal, and others are ordered by
            // ModelCashtemplateId, the same key CompareTo uses.
            if (x == null)
            {
                return y == null ? 0 : -1;
            }

            return y != null
                ? x.ModelCashtemplateId.CompareTo(y.ModelCashtemplateId)
                : 1;
        }

        /// <summary>
        /// CompareTo method
        /// </summary>
        public override int CompareTo(MmCaseCashTemplateCl other)
        {
            return ModelCashtemplateId.CompareTo(other.ModelCashtemplateId);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Clears the caller's list, then adds one row per fiscal model of the current case. Each
        /// row is marked Clean so that freshly loaded rows are not saved back, and rows Contains
        /// already finds are skipped.
        /// </summary>
        public override void LoadList(SortableObservableCollection<MmCaseCashTemplateCl> pList)
        {
            IncLoading();
            try
            {
                pList.Clear();
                foreach (var x in CurrentCaseClass.CurrentCaseClassInstance.CaseFiscalModelsList)
                {
                    var p = (MmCaseCashTemplateCl)x;
                    p.Dirty = RecordStatus.Clean;
                    if (!pList.Contains(p))
                    {
                        pList.Add(p);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so the list may be only partly filled.
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Error, 0, 0, "MMCasCashTemplateCl.LoadList", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
            finally
            {
                // In finally, so the loading counter is decremented even when an exception is
                // caught.
                DecLoading();
            }
        }
        /// <summary>
        /// Changed rows replace their entry in the shared work list through the indexer keyed by
        /// the record. Inserted rows are added, and deleted rows are written in as Delete and then
        /// dropped from pList.
        /// </summary>
        public override void Save(SortableObservableCollection<MmCaseCashTemplateCl> pList)
        {
            //- /*it shoud be allowable for there to be no records*/
            try
            {
                // Walks backwards so that removing a deleted row does not shift the rows still to
                // be visited.
                for (var i = pList.Count - 1; i >= 0; i--)
                {
                    var p = pList[i];
                    if (p.Dirty == RecordStatus.Clean)
                    {
                        continue;
                    }

                    MM_CaseCashTemplateStruc s;
                    switch (p.Dirty)
                    {
                        case RecordStatus.Change:
                            s = (MM_CaseCashTemplateStruc)p;
                            s.Status = RecordStatus.Change;
                            MM_CaseCashTemplateClass.MM_CaseCashTemplateClassInstance.WorkList[s] = s;
                            break;
                        case RecordStatus.Insert:
                            s = (MM_CaseCashTemplateStruc)p;
                            s.Status = RecordStatus.Insert;
                            MM_CaseCashTemplateClass.MM_CaseCashTemplateClassInstance.WorkList.Add(s);
                            break;
                        case RecordStatus.Delete:
                            s = (MM_CaseCashTemplateStruc)p;
                            s.Status = RecordStatus.Delete;
                            MM_CaseCashTemplateClass.MM_CaseCashTemplateClassInstance.WorkList[s] = s;
                            pList.Remove(p);
                            break;
                    }

                    // Runs after each row that is not Clean, including any status outside the
                    // three cases.
                    MM_CaseCashTemplateClass.MM_CaseCashTemplateClassInstance.setAll();
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Error, 0, 0, "MMCasCashTemplateCl.Save", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
        }

        /// <summary>
        /// Saves only this row. Change and Insert store the result of setById, and a Clean row
        /// returns at once.
        /// </summary>
        public override void Save()
        {
            try
            { if (Dirty == RecordStatus.Clean)
                {
                    return;
                }

                // Every case of the switch replaces this placeholder before it is used.
                var s = new MM_CaseCashTemplateStruc();
                switch (Dirty)
                {
                    case RecordStatus.Change:
                        s = (MM_CaseCashTemplateStruc)this;
                        s.Status = RecordStatus.Change;
                        MM_CaseCashTemplateClass.MM_CaseCashTemplateClassInstance.WorkList[s] = MM_CaseCashTemplateClass.MM_CaseCashTemplateClassInstance.setById(s);
                        break;
                    case RecordStatus.Insert:
                        s = (MM_CaseCashTemplateStruc)this;
                        s.Status = RecordStatus.Insert;
                        MM_CaseCashTemplateClass.MM_CaseCashTemplateClassInstance.WorkList.Add(MM_CaseCashTemplateClass.MM_CaseCashTemplateClassInstance.setById(s));
                        break;
                    case RecordStatus.Delete:
                        // The deleted record is looked up in the work list by this record.
                        s = MM_CaseCashTemplateClass.MM_CaseCashTemplateClassInstance.WorkList[(MM_CaseCashTemplateStruc)this];
                        s.Status = RecordStatus.Delete;
                        MM_CaseCashTemplateClass.MM_CaseCashTemplateClassInstance.WorkList.Remove(MM_CaseCashTemplateClass.MM_CaseCashTemplateClassInstance.setById(s));
                        MM_CaseCashTemplateClass.MM_CaseCashTemplateClassInstance.WorkList.DeletedList.Clear();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Error, 0, 0, "MMCasCashTemplateCl.LoadList", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
        }

        /// <summary>
        /// Copies only ModelCashtemplateId, the key used by the comparers and by the view model's
        /// indexer.
        /// </summary>
        public void PrimeUnique(ref MM_CaseCashTemplateStruc workStruc, MmCaseCashTemplateCl cv)
        {
            workStruc.ModelCashtemplateId = cv.ModelCashtemplateId;
        }

        #endregion
    }
}
