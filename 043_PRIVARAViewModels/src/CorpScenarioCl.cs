/*
 * Wraps one scenario record (CorpScenarioStruc) as a bindable row. Its setters write into
 * _workStruc, raise a notification and mark the row Change without comparing old and new values.
 * Data moves through the shared CorpScenarioClass instance: getAll or getByPk fill its WorkList,
 * and the Save overloads write Change, Insert and Delete records back with an explicit Status
 * before calling setAll. A private constructor that loads by id backs GetLabel.
 */
using System;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;
using System.Collections.Generic;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    public class CorpScenarioCl : PhdBaseCl<CorpScenarioCl>, IComparer<CorpScenarioCl>, IComparable<CorpScenarioCl>
    {
        /// <summary>
        /// Holds the scenario's persisted fields. The conversion operators hand it in and out, and
        /// the Save methods set its Status.
        /// </summary>
        protected CorpScenarioStruc _workStruc;  

        /// <summary>
        /// Loads by primary key, then keeps the last WorkList entry whose id matches, because the
        /// loop overwrites _workStruc on each match, and marks it Clean. Exceptions are logged, and
        /// the loading counter is released in finally.
        /// </summary>
        private CorpScenarioCl(int pCorpSenarioId)
        {
            IncLoading();
            try
            {
                CorpScenarioClass.CorpScenarioClassInstance.getByPk(new CorpScenarioStruc() { CorpScenarioId = pCorpSenarioId });
                foreach (var corpScenarioStruc in CorpScenarioClass.CorpScenarioClassInstance.WorkList.Where(wc => wc.CorpScenarioId == pCorpSenarioId))
                {
                    _workStruc = corpScenarioStruc;
                    Dirty = RecordStatus.Clean;
                }
            }
            catch (Exception ex)
            {
                Constants.LogCl.Instance.GuiLogError(ex);
            }
            finally
            {
                DecrementLoading();
            }
        }

        /// <summary>
        /// Each call builds a throwaway row and so queries the table by primary key again.
        /// </summary>
        public static string GetLabel(int pCorpScenarioId)
        {
            var testCl = new CorpScenarioCl(pCorpScenarioId);
            return testCl.Label;
        }

        public int CorpScenarioId
        {
            get
            {
                return _workStruc.CorpScenarioId;
            }
            // Assigning the same id again still raises the notification and marks the row Change.
            // The Label and DoNotDelete setters do the same.
            set
            {
                _workStruc.CorpScenarioId = value;
                RaisePropertyChanged("CorpScenarioId");
                Dirty = RecordStatus.Change;
            }
        }

        public string Label
        {
            get
            {
                return _workStruc.Label;
            }
            set
            {
                _workStruc.Label = value;
                RaisePropertyChanged("Label");
                Dirty = RecordStatus.Change;
            }
        }

        public bool DoNotDelete
        {
            get
            {
                return _workStruc.DoNotDelete;
            }
            set
            {
                _workStruc.DoNotDelete = value;
                RaisePropertyChanged("DoNotDelete");
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Returns early in design mode; otherwise the record starts at its default value.
        /// </summary>
        public CorpScenarioCl()
        {
            if (IsDesignMode()) return;
            _workStruc = default(CorpScenarioStruc);
        }

        /// <summary>
        /// Throws InvalidOperationException for null. Otherwise it wraps x itself as the row's
        /// record.
        /// </summary>
        public static explicit operator CorpScenarioCl(CorpScenarioStruc x)
        {
            if (x == null) throw new InvalidOperationException();
            return new CorpScenarioCl()
            {
                _workStruc = x
            };
        }
        public static explicit operator CorpScenarioStruc(CorpScenarioCl x)
        {
            if (x == null) throw new InvalidOperationException();
            return x._workStruc;
        }

        /// <summary>
        /// Clears the list without disposing the old rows, reloads every record and adds each one
        /// as a Clean row. Errors are logged and can leave the list partly filled.
        /// </summary>
        public override void LoadList(SortableObservableCollection<CorpScenarioCl> pList)
        {
            IncLoading();

            try 
            {               
                pList.Clear();
                CorpScenarioClass.CorpScenarioClassInstance.getAll();
                foreach (var corpScenarioStruc in CorpScenarioClass.CorpScenarioClassInstance.WorkList.Select(wc => (CorpScenarioCl) wc))
                {
                    corpScenarioStruc.Dirty = RecordStatus.Clean;
                    pList.Add(corpScenarioStruc);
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
        /// Walks backwards so that removing a Delete row does not disturb the indices still to be
        /// visited. Change replaces the matching WorkList entry through its record-keyed indexer.
        /// Insert appends. Delete writes the Delete status into WorkList, then drops the row from
        /// pList. setAll runs once per non-clean row.
        /// </summary>
        public override void Save(SortableObservableCollection<CorpScenarioCl> pList)
        {
            try 
            { 
                for (var i = pList.Count - 1; i >= 0; i--)
                {
                    var item = pList[i];
                    if (item.Dirty == RecordStatus.Clean) continue;
                    var workStruc = (CorpScenarioStruc) item;
                    switch (item.Dirty)
                    {                      
                        case RecordStatus.Change:
                            workStruc.Status = RecordStatus.Change;
                            CorpScenarioClass.CorpScenarioClassInstance.WorkList[workStruc] = workStruc;
                            break;                            
                        case RecordStatus.Insert:
                            workStruc.Status = RecordStatus.Insert;
                                CorpScenarioClass.CorpScenarioClassInstance.WorkList.Add(workStruc);
                            break;
                        case RecordStatus.Delete:
                            workStruc.Status = RecordStatus.Delete;
                            CorpScenarioClass.CorpScenarioClassInstance.WorkList[workStruc] = workStruc;
                            pList.Remove(item);                            
                            break;  
                          }
                    CorpScenarioClass.CorpScenarioClassInstance.setAll();
                }
            }
            catch (Exception ex)
            {
                Constants.LogCl.Instance.GuiLogError(ex);
            }                     
        }

        /// <summary>
        /// Change and Insert work as in the list version. Delete first fetches WorkList's own entry
        /// for this record and marks it Delete. It then removes the entry that setById returns and
        /// clears DeletedList. setAll runs for any status other than Clean.
        /// </summary>
        public override void Save()
        {
            try
            {
                var workStruc = (CorpScenarioStruc) this;
                switch (Dirty)
                {
                    case RecordStatus.Change:                        
                        workStruc.Status = RecordStatus.Change;
                        CorpScenarioClass.CorpScenarioClassInstance.WorkList[workStruc] = workStruc;
                        break;
                    case RecordStatus.Insert:
                        workStruc.Status = RecordStatus.Insert;
                        CorpScenarioClass.CorpScenarioClassInstance.WorkList.Add(workStruc);
                        break;
                    case RecordStatus.Delete:
                        workStruc = CorpScenarioClass.CorpScenarioClassInstance.WorkList[workStruc];
                        workStruc.Status = RecordStatus.Delete;
                        CorpScenarioClass.CorpScenarioClassInstance.WorkList.Remove(CorpScenarioClass.CorpScenarioClassInstance.setById(workStruc));
                        CorpScenarioClass.CorpScenarioClassInstance.WorkList.DeletedList.Clear();
                        break;  
                }
                if (Dirty != RecordStatus.Clean)
                {
                    CorpScenarioClass.CorpScenarioClassInstance.setAll();
                }
            }
            catch (Exception ex)
            {
                Constants.LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>
        /// Orders by CorpScenarioId. A null sorts before any row, and two nulls compare equal.
        /// </summary>
        public int Compare(CorpScenarioCl x, CorpScenarioCl y)
        {
            if (x != null)
            {
                if (y != null)
                {
                    return x.CorpScenarioId.CompareTo(y.CorpScenarioId);

                }
                return 1;
            }
            if (y != null)
            {
                return -1;
            }
            return 0;

        }

        /// <summary>
        /// Uses the same ordering by CorpScenarioId as Compare, for the non-null case.
        /// </summary>
        public override int CompareTo(CorpScenarioCl other)
        {
            return CorpScenarioId.CompareTo(other.CorpScenarioId);
        }
    }
}
