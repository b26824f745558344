/*
 * Wraps a ProjIdCodeEntryStruc record in a bindable class and adds a view model that holds a list
 * of these records. LoadList empties the given list, asks the ProjIdCodeEntryClass singleton to
 * fetch all rows into its WorkList, and wraps each row as a Clean record. The two Save methods
 * push pending Change, Insert and Delete statuses back into that same WorkList and call setAll or
 * setById. That singleton's WorkList is the state shared between loading and saving.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.Constants;

namespace PRIVARA.ViewModels
{
    #region Class: ProjIdCodeEntryCl
    /// <summary>
    /// Compare and CompareTo both order records by ProjIdCodeEntryId alone.
    /// </summary>
    public class ProjIdCodeEntryCl : PhdBaseCl<ProjIdCodeEntryCl>, IComparer<ProjIdCodeEntryCl>, IComparable<ProjIdCodeEntryCl>
    {
        private ProjIdCodeEntryStruc _workStruc;

        #region --> Properties

        /// <summary>
        /// Each setter writes the struc only when the value differs, then notifies and sets Dirty
        /// to Change; an unchanged assignment keeps the current status.
        /// </summary>
        public int ProjIdCodeEntryId
        {
            get { return _workStruc.ProjIdCodeEntryId; }
            set
            {
                if (_workStruc.ProjIdCodeEntryId != value)
                {
                    _workStruc.ProjIdCodeEntryId = value;
                    RaisePropertyChanged("ProjIdCodeEntryId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int ProjProjectId
        {
            get { return _workStruc.ProjProjectId; }
            set
            {
                if (_workStruc.ProjProjectId != value)
                {
                    _workStruc.ProjProjectId = value;
                    RaisePropertyChanged("ProjProjectId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int CorpIdCodeId
        {
            get { return _workStruc.CorpIdCodeId; }
            set
            {
                if (_workStruc.CorpIdCodeId != value)
                {
                    _workStruc.CorpIdCodeId = value;
                    RaisePropertyChanged("CorpIdCodeId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// Strings compare by value here, and null against an empty string counts as a change.
        /// </summary>
        public string IdCodeValue
        {
            get { return _workStruc.IdCodeValue; }
            set
            {
                if (_workStruc.IdCodeValue != value)
                {
                    _workStruc.IdCodeValue = value;
                    RaisePropertyChanged("IdCodeValue");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// Status is kept in the struc, so a wrapper cast to ProjIdCodeEntryStruc carries its
        /// pending action into WorkList.
        /// </summary>
        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set { _workStruc.Status = value; }
        }
        #endregion

        #region --> Constructor / Destructor


        public ProjIdCodeEntryCl()
        {
        }
        #endregion

        #region --> Explicit operator overloads
        // we cannot serialize the wrkStruct that contains the base class so we explicitly define
        // the operators so that the method in the DAL can serialize the structure.
        static public explicit operator ProjIdCodeEntryCl(ProjIdCodeEntryStruc x)
        {
            // A null struc is rejected with InvalidOperationException instead of yielding an empty
            // wrapper.
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            // No setters run, so no notification is raised, and Dirty takes the incoming struc's
            // Status until LoadList resets it.
            ProjIdCodeEntryCl newObject = new ProjIdCodeEntryCl() { _workStruc = x };

            return newObject;
        }

        static public explicit operator ProjIdCodeEntryStruc(ProjIdCodeEntryCl x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            return x._workStruc;
        }
        #endregion

        #region --> IComparer compatible methods
        /// <summary>
        /// Nulls sort first and two nulls are equal: Compare(null, r) is -1, Compare(r, null) is 1,
        /// and otherwise the ids are compared.
        /// </summary>
        public int Compare(ProjIdCodeEntryCl x, ProjIdCodeEntryCl y)
        {
            // Start with the most common case
            if (x != null)
                if (y != null)
                    return x.ProjIdCodeEntryId.CompareTo(y.ProjIdCodeEntryId);
                else
                    return 1;
            else if (y != null)
                return -1;
            else
                return 0;
        }

        /// <summary>
        /// Unlike Compare, this reads other directly, so other must not be null.
        /// </summary>
        public override int CompareTo(ProjIdCodeEntryCl other)
        {
            return ProjIdCodeEntryId.CompareTo(other.ProjIdCodeEntryId);
        }


        #endregion
        #region New DAL methods

        public override void LoadList(SortableObservableCollection<ProjIdCodeEntryCl> pList)
        {
            // The loading counter goes up before any work and comes down in finally, so it stays
            // balanced even when fetching or wrapping throws.
            IncrementLoading();
            try
            {
                // Clearing comes first, so after a failure partway through, the list holds only
                // the rows wrapped before the exception.
                pList.Clear();

                // getAll fills the singleton's WorkList, which the loop below reads.
                ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.getAll();

                // Now copy
                foreach (ProjIdCodeEntryStruc structLp in ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.WorkList)
                {
                    ProjIdCodeEntryCl tCl = (ProjIdCodeEntryCl)structLp;
                    // Freshly loaded rows have no pending edits, so each is marked Clean whatever
                    // Status the struc came back with.
                    tCl.Dirty = RecordStatus.Clean;

                    pList.Add(tCl);
                }

            }
            catch (Exception exc)
            {
                // The error is logged and not rethrown, so callers see a short or empty list
                // rather than an exception.
                LogCl.Instance.LogMsg(LogSubsysEnum.DataLayer, LogLevelEnum.Error, 0, 0, "ProgIdCodeEntryCl.LoadList", new StackFrame(true).GetFileLineNumber(), exc.ExceptionInfo(true));
            }
            finally
            {
                DecrementLoading();
            }
        }

        public override void Save(SortableObservableCollection<ProjIdCodeEntryCl> pList)
        {
            try
            {

                // Walking from the end lets a deleted entry leave pList without shifting items
                // still to be visited. For three items with index 1 deleted, indices 2, 1 and 0
                // are each visited once.
                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    ProjIdCodeEntryCl val = pList[i];

                    // Clean records are skipped, so setAll runs only for records with a pending
                    // action.
                    if (val.Dirty != RecordStatus.Clean)
                    {
                        ProjIdCodeEntryStruc structLp = default(ProjIdCodeEntryStruc);
                        structLp = (ProjIdCodeEntryStruc)val;

                        if (val.Dirty == RecordStatus.Change)
                        {
                            structLp = ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.WorkList[structLp];

                            structLp = (ProjIdCodeEntryStruc)val;
                            structLp.Status = RecordStatus.Change;
                            // The struc marked Change is written back into WorkList through its
                            // struc-keyed indexer.
                            ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.WorkList[structLp] = structLp;
                        }
                        else if (val.Dirty == RecordStatus.Insert)
                        {
                            structLp = (ProjIdCodeEntryStruc)val;
                            // An inserted row takes NextInsertedId from the singleton before it is
                            // appended to WorkList.
                            structLp.NextInsertedId = ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.NextInsertedId;
                            structLp.Status = RecordStatus.Insert;
                            ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.WorkList.Add(structLp);
                        }

                        // This is a separate if rather than an else branch. The earlier blocks
                        // never change val.Dirty, though, so at most one of the three blocks runs
                        // per record.
                        if (val.Dirty == RecordStatus.Delete)
                        {
                            structLp = (ProjIdCodeEntryStruc)val;
                            structLp.Status = RecordStatus.Delete;
                            ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.WorkList[structLp] = structLp;
                            // The wrapper leaves pList only after its struc has been marked Delete
                            // in WorkList.
                            pList.Remove(val);
                        }

                        // setAll runs once per dirty record, inside the loop, after that record
                        // has been staged in WorkList.
                        ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.setAll();

                    }
                }

            }
            catch (Exception exc)
            {
                // A failure is logged and stops the loop. Records handled before it keep the
                // changes already made to WorkList and pList.
                LogCl.Instance.LogMsg(LogSubsysEnum.DataLayer, LogLevelEnum.Error, 0, 0, "ProgIdCodeEntryCl.Save", new StackFrame(true).GetFileLineNumber(), exc.ExceptionInfo(true));
            }
        }

        /// <summary>
        /// Saves this one record. Change and Insert pass the struc through setById and store what
        /// it returns in WorkList, replacing or appending the entry. Delete looks the entry up,
        /// marks it, removes the setById result and then clears DeletedList.
        /// </summary>
        public override void Save()
        {
            try
            {

                // A Clean record makes this method a no-op.
                if (Dirty != RecordStatus.Clean)
                {
                    ProjIdCodeEntryStruc structLp = default(ProjIdCodeEntryStruc);

                    if (this.Dirty == RecordStatus.Change)
                    {
                        structLp = (ProjIdCodeEntryStruc)this;
                        structLp.Status = RecordStatus.Change;
                        ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.WorkList[structLp] = ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.setById(structLp);
                    }
                    else if (Dirty == RecordStatus.Insert)
                    {
                        structLp = (ProjIdCodeEntryStruc)this;
                        structLp.NextInsertedId = ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.NextInsertedId;
                        structLp.Status = RecordStatus.Insert;
                        ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.WorkList.Add(ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.setById(structLp));
                    }

                    if (this.Dirty == RecordStatus.Delete)
                    {
                        // The lookup uses the struc-keyed indexer with this record cast to a
                        // struc, and the Delete status is set on the found entry.
                        structLp = ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.WorkList[(ProjIdCodeEntryStruc)this];
                        structLp.Status = RecordStatus.Delete;
                        ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.WorkList.Remove(ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.setById(structLp));
                        // Clearing empties the whole DeletedList, not only this record's entry.
                        ProjIdCodeEntryClass.ProjIdCodeEntryClassInstance.WorkList.DeletedList.Clear();
                    }

                }

            }
            catch (Exception exc)
            {
                // Errors are logged and not rethrown, so the caller is not told that the save
                // failed.
                LogCl.Instance.LogMsg(LogSubsysEnum.DataLayer, LogLevelEnum.Error, 0, 0, "ProgIdCodeEntryCl.Save", new StackFrame(true).GetFileLineNumber(), exc.ExceptionInfo(true));
            }
        }


        #endregion




        public void PrimeUnique(ref ProjIdCodeEntryStruc workStruc, ProjIdCodeEntryCl cv)
        {
            // Copies only the id from cv into the caller's struc through the ref parameter.
            workStruc.ProjIdCodeEntryId = cv.ProjIdCodeEntryId;
        }

    }
    #endregion

    #region Class: ProjIdCodeEntryViewModel
    public class ProjIdCodeEntryViewModel : PhdBaseViewModel<ProjIdCodeEntryCl>
    {
        public ProjIdCodeEntryViewModel()
        {
            WorkStruct = new ProjIdCodeEntryCl();
            ViewModelName = "ProjIdCodeEntry";
        }

        public override void Load()
        {
            // No clear is needed here because ProjIdCodeEntryCl.LoadList empties the list itself
            // before filling it.
            WorkStruct.LoadList(_workList);
        }

        #region Public methods 

        public override ProjIdCodeEntryCl this[ProjIdCodeEntryCl index]
        {
            get
            {
                // A miss returns this fresh empty wrapper rather than null; otherwise the first
                // entry with a matching id is returned.
                ProjIdCodeEntryCl retVal = new ProjIdCodeEntryCl();
                for (int i = 0; i < _workList.Count; i++)
                {
                    if (_workList[i].ProjIdCodeEntryId == index.ProjIdCodeEntryId)
                    {
                        retVal = _workList[i];
                        break;
                    }
                }

                return retVal;
            }

            set
            {
                // On a miss FirstOrDefault gives null, the pos check then skips the write, and so
                // the setter never adds entries.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ProjIdCodeEntryId == index.ProjIdCodeEntryId));
                if (pos >= 0) _workList[pos] = value;
            }
        }
        #endregion
    }
    #endregion
}
