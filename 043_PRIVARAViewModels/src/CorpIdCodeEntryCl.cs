/*
 * Wraps one CorpIdCodeEntry row record in a bindable object and moves rows between a UI list and
 * the shared CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance table. The row's column values and
 * its RecordStatus live together in the held record, so the explicit casts carry the status in
 * both directions. LoadList fills a list from getAll with each row marked Clean. The property
 * setters then mark edited rows Change, and Save pushes each non-Clean row into the table's
 * WorkList. Compare and CompareTo order rows by CorpIdCodeEntryId, and PrimeUnique copies that
 * same key.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Caliburn.Micro;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Utilities.Extensions;
using PRIVARA.Constants;
using System;
using System.Windows;
using System.Data.SqlClient;

#region Create Field

namespace PRIVARA.ViewModels
{
    public class CorpIdCodeEntryCl : PhdBaseCl<CorpIdCodeEntryCl>, IComparer<CorpIdCodeEntryCl>, IComparable<CorpIdCodeEntryCl>
    {
        /// <summary>
        /// Holds both the column values and the status that Dirty reads and writes, so it is the
        /// whole state of the object.
        /// </summary>
        private CorpIdCodeEntryStruc _workStruc;
        #region Properties

        [UsedImplicitlyAttribute]
        public int CorpIdCodeEntryId
        {
            get { return _workStruc.CorpIdCodeEntryId; }
            set { if (_workStruc.CorpIdCodeEntryId != value)
                    { _workStruc.CorpIdCodeEntryId = value;
                      RaisePropertyChanged(nameof(CorpIdCodeEntryId));
                      // Any real change marks the row UPDATED, unless it is INSERTED, so a new
                      // row edited before saving is still saved as an insert.
                      if (Dirty != RecordStatus.Insert) Dirty = RecordStatus.Change; } }
        }

        [UsedImplicitlyAttribute]
        public int CorpIdCodeId
        {
            get { return _workStruc.CorpIdCodeId; }
            // Same rule as CorpIdCodeEntryId: assigning the value already held raises no event and
            // leaves Dirty as it is.
            set { if (_workStruc.CorpIdCodeId != value)
                    { _workStruc.CorpIdCodeId = value;
                      RaisePropertyChanged(nameof(CorpIdCodeId));
                      if (Dirty != RecordStatus.Insert) Dirty = RecordStatus.Change; } }
        }

        [UsedImplicitlyAttribute]
        public string IdCodeValue
        {
            get { return _workStruc.IdCodeValue; }
            // String != compares contents, so assigning an equal string from another instance is
            // not treated as a change.
            set { if (_workStruc.IdCodeValue != value)
                    { _workStruc.IdCodeValue = value;
                      RaisePropertyChanged(nameof(IdCodeValue));
                      if (Dirty != RecordStatus.Insert) Dirty = RecordStatus.Change; } }
        }

        #endregion
        #region Field Overrides

        // ReSharper disable once RedundantOverriddenMember
        public override RecordStatus Dirty
        { get { return _workStruc.Status; } set { _workStruc.Status = value; } }
        #endregion
        #region CasV Constructors

        /// <summary>
        /// Rows read from the table are built through the explicit cast, which sets _workStruc;
        /// this constructor sets nothing.
        /// </summary>
        public CorpIdCodeEntryCl() // empty constructor ()
        {
        }
        #endregion
        #region Casting Operators

    public static explicit operator CorpIdCodeEntryCl(CorpIdCodeEntryStruc x)
    {
        // A null record throws InvalidOperationException instead of producing a wrapper.
        if (x == null) { throw new InvalidOperationException(); }
        var result = new CorpIdCodeEntryCl
        { _workStruc = x };
        return result;
        }

    public static explicit operator CorpIdCodeEntryStruc(CorpIdCodeEntryCl x)
    {
        if (x == null) { throw new InvalidOperationException(); }
        // The held record is returned with its Status, which is how Save learns whether a row is a
        // change, insert or delete.
        return x._workStruc;
    }
    #endregion
    #region Database Overrides

    public override void LoadList(SortableObservableCollection<CorpIdCodeEntryCl> pList)
    {
        // The loading counter is raised before any work and lowered in the finally block, so it
        // stays balanced even when getAll or a cast throws.
        IncrementLoading();
        try {
            // pList is cleared first so it mirrors WorkList; if an exception stops the loop, it
            // holds only the rows added before it.
            pList.Clear();

            CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance.getAll();

            foreach(var u in CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance.WorkList)
            {
                var newVar = (CorpIdCodeEntryCl)u;
                // Loaded rows start Clean, so Save skips them until a setter changes a value.
                newVar.Dirty = RecordStatus.Clean;
                pList.Add(newVar);
            }
        }
        catch (Exception ex)
        {
            // The exception is logged and not rethrown, so the caller gets back an empty or partly
            // filled list.
            LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Info);
        }
        finally
        {
            DecrementLoading();
        }
    }

    public override void Save(SortableObservableCollection<CorpIdCodeEntryCl> pList)
    {
        try
        {
            // Iterate through List and save || insert record if changed
            for (var iCnt = pList.Count-1; iCnt >= 0; iCnt--)
            {   
                // The loop counts down because the Delete case removes the current item from
                // pList. Going backwards keeps the indices of rows not yet visited valid: with
                // three rows and index 2 deleted, the next step reads index 1, which has not
                // moved.
                var cView = pList[iCnt];
                if (cView.Dirty == RecordStatus.Clean) { continue; }
                var tWork = (CorpIdCodeEntryStruc)cView;
                switch (cView.Dirty)
                {
                case RecordStatus.Change:
                    tWork = (CorpIdCodeEntryStruc)cView;
                    tWork.Status = RecordStatus.Change;
                    // The WorkList indexer, keyed by the record, replaces the matching entry with
                    // the changed one.
                    CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance.WorkList[tWork] = tWork;
                    break;
                case RecordStatus.Insert:
                    tWork = (CorpIdCodeEntryStruc)cView;
                    // A new row takes NextInsertedId from the table instance before it is added to
                    // WorkList.
                    tWork.NextInsertedId = CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance.NextInsertedId;
                    tWork.Status = RecordStatus.Insert;
                    CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance.WorkList.Add(tWork);
                    break;
                case RecordStatus.Delete:
                    tWork = (CorpIdCodeEntryStruc)cView;
                    tWork.Status = RecordStatus.Delete;
                    CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance.WorkList[tWork] = tWork;
                    // The row leaves the UI list but stays in WorkList marked Delete, so setAll
                    // still sees it.
                    pList.Remove(cView);
                    break;
                }
                // setAll runs once for every non-Clean row, whatever its status; with two edited
                // rows it runs twice.
                CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance.setAll();
            }
        }
        catch(Exception ex)  {
            LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Info);
        }
    }

    public override void Save()
    {
        try {
            // A Clean row returns at once, with nothing written.
            if (Dirty == RecordStatus.Clean) { return; }
            
            // tWork stays default for a Delete row until it is read back from WorkList below.
            var tWork = default(CorpIdCodeEntryStruc);
            switch (Dirty)
            {
            case RecordStatus.Change:
                tWork = (CorpIdCodeEntryStruc)this;
                tWork.Status = RecordStatus.Change;
                // A changed row stores the result of setById in the WorkList slot that matches
                // tWork.
                CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance.WorkList[tWork] = CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance.setById(tWork);
                break;
            case RecordStatus.Insert:
                tWork = (CorpIdCodeEntryStruc)this;
                tWork.NextInsertedId = CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance.NextInsertedId;
                tWork.Status = RecordStatus.Insert;
                CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance.WorkList.Add(CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance.setById(tWork));
                break;
            }
            if (Dirty == RecordStatus.Delete) {
                // A deleted row is found in WorkList by matching this row and marked Delete. The
                // result of setById is then removed, and DeletedList is emptied.
                tWork = CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance.WorkList[(CorpIdCodeEntryStruc)this];
                tWork.Status = RecordStatus.Delete;
                CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance.WorkList.Remove(CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance.setById(tWork));
                CorpIdCodeEntryClass.CorpIdCodeEntryClassInstance.WorkList.DeletedList.Clear();
            }
        }
        catch(Exception ex) {
            LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Info);
        }
    }
    #endregion
    #region Sort comparison

    public int Compare(CorpIdCodeEntryCl x, CorpIdCodeEntryCl y)
    {
        // Nulls sort before rows and two nulls are equal, so Compare(null, row) gives -1 and
        // Compare(row, null) gives 1. Two rows compare by CorpIdCodeEntryId, e.g. 3 against 7
        // gives a negative result.
        if (ReferenceEquals(x, null) && ReferenceEquals(y, null)) { return 0; }
        if (ReferenceEquals(x, null) && ReferenceEquals(y, null) == false) { return -1; }
        if (ReferenceEquals(y, null) && ReferenceEquals(x, null) == false) { return 1; }
        return x.CorpIdCodeEntryId.CompareTo(y.CorpIdCodeEntryId);
    }

    public override int CompareTo(CorpIdCodeEntryCl other)
    {
        // other must be non-null; for two rows this gives the same order as Compare.
        return CorpIdCodeEntryId.CompareTo(other.CorpIdCodeEntryId);
    }
    #endregion
    #region Unique Definition

    // ReSharper disable once UnusedMethodReturnValue.Global
    // ReSharper disable once RedundantAssignment
    // ReSharper disable once UnusedParameter.Global
    public void PrimeUnique(ref CorpIdCodeEntryStruc workStruc, CorpIdCodeEntryCl cv)
    {
        // Only the key is copied, into the caller's record through ref, leaving its other fields
        // as they were.
        workStruc.CorpIdCodeEntryId = cv.CorpIdCodeEntryId;
    }
    #endregion
    }
}
#endregion
