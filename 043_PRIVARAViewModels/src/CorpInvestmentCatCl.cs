/*
 * Wraps one CorpInvestmentCat row record in a bindable object and moves rows between a UI list and
 * the shared CorpInvestmentCatClass.CorpInvestmentCatClassInstance table. The row values and its
 * RecordStatus sit in one held record, so the casts carry the status both ways. LoadList fills a
 * list from getAll with each row Clean, and the setters mark edited rows Change. Save pushes
 * non-Clean rows into the table's WorkList and calls setAll. Rows sort by InvestmentCatId, which
 * PrimeUnique also copies as the row's key.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using System.Data.SqlClient;
using Caliburn.Micro;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;
using PRIVARA.Constants;
using PRIVARA.PhdSql.ManageDatabase;
using System.Windows;
using System.Windows.Forms;
using System;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.CaseList;

#region Create Field

namespace PRIVARA.ViewModels
{
    public class CorpInvestmentCatCl : PhdBaseCl<CorpInvestmentCatCl>, IComparer<CorpInvestmentCatCl>, IComparable<CorpInvestmentCatCl>
    {
        /// <summary>
        /// The only state of the object: column values plus the status behind Dirty.
        /// </summary>
        private CorpInvestmentCatStruc _workStruc;
        #region Properties

        [UsedImplicitlyAttribute]
        public int InvestmentCatId
        {
            get { return _workStruc.InvestmentCatId; }
            set { if (_workStruc.InvestmentCatId != value)
                    { _workStruc.InvestmentCatId = value;
                      RaisePropertyChanged(nameof(InvestmentCatId));
                      // Assigning the value already held raises nothing and keeps the current
                      // status.
                      if (Dirty != RecordStatus.Insert) Dirty = RecordStatus.Change; } }
        }

        [UsedImplicitlyAttribute]
        public string Label
        {
            get { return _workStruc.Label; }
            // Compares string contents, so an equal string is not a change.
            set { if (_workStruc.Label != value)
                    { _workStruc.Label = value;
                      RaisePropertyChanged(nameof(Label));
                      // Any real change marks the row UPDATED, unless it is still INSERTED.
                      if (Dirty != RecordStatus.Insert) Dirty = RecordStatus.Change; } }
        }

        [UsedImplicitlyAttribute]
        public int RunAfterEcl
        {
            get { return _workStruc.RunAfterEcl; }
            // An Insert row keeps Insert when this value is edited, so it is still saved as a new
            // row.
            set { if (_workStruc.RunAfterEcl != value)
                    { _workStruc.RunAfterEcl = value;
                      RaisePropertyChanged(nameof(RunAfterEcl));
                      if (Dirty != RecordStatus.Insert) Dirty = RecordStatus.Change; } }
        }

        #endregion
        #region Field Overrides

        // ReSharper disable once RedundantOverriddenMember
        public override RecordStatus Dirty
        { get { return _workStruc.Status; } set { _workStruc.Status = value; } }
        #endregion
        #region CasV Constructors

        public CorpInvestmentCatCl() // empty constructor ()
        {
        }
        #endregion
        #region Casting Operators

    public static explicit operator CorpInvestmentCatCl(CorpInvestmentCatStruc x)
    {
        // A null record throws InvalidOperationException instead of producing a wrapper.
        if (x == null) { throw new InvalidOperationException(); }
        var result = new CorpInvestmentCatCl
        { _workStruc = x };
        return result;
        }

    public static explicit operator CorpInvestmentCatStruc(CorpInvestmentCatCl x)
    {
        if (x == null) { throw new InvalidOperationException(); }
        // Returns the held record with its Status, which the Save methods switch on.
        return x._workStruc;
    }
    #endregion
    #region Database Overrides

    public override void LoadList(SortableObservableCollection<CorpInvestmentCatCl> pList)
    {
        // The finally block lowers this counter again even when loading throws.
        IncLoading();
        try {
            // Cleared first so pList mirrors WorkList after getAll refreshes it.
            pList.Clear();

            CorpInvestmentCatClass.CorpInvestmentCatClassInstance.getAll();

            foreach(var u in CorpInvestmentCatClass.CorpInvestmentCatClassInstance.WorkList)
            {
                var newVar = (CorpInvestmentCatCl)u;
                // Rows start Clean so Save ignores them until edited.
                newVar.Dirty = RecordStatus.Clean;
                pList.Add(newVar);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed; the caller sees whatever rows were added.
            LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Info);
        }
        finally
        {
            DecLoading();
        }
    }

    public override void Save(SortableObservableCollection<CorpInvestmentCatCl> pList)
    {
        try
        {
            // Iterate through List and save || insert record if changed
            for (var iCnt = pList.Count-1; iCnt >= 0; iCnt--)
            {   
                // Counting down keeps the remaining indices valid when the Delete case removes the
                // current row from pList.
                var cView = pList[iCnt];
                if (cView.Dirty == RecordStatus.Clean) { continue; }
                var tWork = (CorpInvestmentCatStruc)cView;
                switch (cView.Dirty)
                {
                case RecordStatus.Change:
                    tWork = (CorpInvestmentCatStruc)cView;
                    tWork.Status = RecordStatus.Change;
                    CorpInvestmentCatClass.CorpInvestmentCatClassInstance.WorkList[tWork] = tWork;
                    break;
                case RecordStatus.Insert:
                    tWork = (CorpInvestmentCatStruc)cView;
                    // A new row is appended to WorkList marked Insert.
                    tWork.Status = RecordStatus.Insert;
                    CorpInvestmentCatClass.CorpInvestmentCatClassInstance.WorkList.Add(tWork);
                    break;
                case RecordStatus.Delete:
                    tWork = (CorpInvestmentCatStruc)cView;
                    tWork.Status = RecordStatus.Delete;
                    CorpInvestmentCatClass.CorpInvestmentCatClassInstance.WorkList[tWork] = tWork;
                    // The row leaves the UI list but remains in WorkList marked Delete for setAll.
                    pList.Remove(cView);
                    break;
                }
                // setAll runs once for each non-Clean row, right after that row is placed in
                // WorkList.
                CorpInvestmentCatClass.CorpInvestmentCatClassInstance.setAll();
            }
        }
        catch(Exception ex)  {
            LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Info);
        }
    }

    public override void Save()
    {
        try {
            // This cast also supplies the key for the WorkList lookup in the Delete case.
            var tWork = (CorpInvestmentCatStruc)this;
            switch (Dirty)
            {
            case RecordStatus.Change:
                tWork = (CorpInvestmentCatStruc)this;
                tWork.Status = RecordStatus.Change;
                // The indexer replaces the WorkList entry matching tWork.
                CorpInvestmentCatClass.CorpInvestmentCatClassInstance.WorkList[tWork] = tWork;
                break;
            case RecordStatus.Insert:
                tWork = (CorpInvestmentCatStruc)this;
                tWork.Status = RecordStatus.Insert;
                CorpInvestmentCatClass.CorpInvestmentCatClassInstance.WorkList.Add(tWork);
                break;
            case RecordStatus.Delete:
                // The WorkList entry matching this row is read back, marked Delete, and the result
                // of setById is removed. DeletedList is then emptied.
                tWork = CorpInvestmentCatClass.CorpInvestmentCatClassInstance.WorkList[tWork];
                tWork.Status = RecordStatus.Delete;
                CorpInvestmentCatClass.CorpInvestmentCatClassInstance.WorkList.Remove(CorpInvestmentCatClass.CorpInvestmentCatClassInstance.setById(tWork));
                CorpInvestmentCatClass.CorpInvestmentCatClassInstance.WorkList.DeletedList.Clear();
                break;
            }
            // A single setAll follows any non-Clean status; a Clean row writes nothing.
            if (Dirty != RecordStatus.Clean) {
                CorpInvestmentCatClass.CorpInvestmentCatClassInstance.setAll();
            }
        }
        catch(Exception ex) {
            LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Info);
        }
    }
    #endregion
    #region Sort comparison

    public int Compare(CorpInvestmentCatCl x, CorpInvestmentCatCl y)
    {
        // Nulls sort first and two nulls are equal, e.g. Compare(null, row) is -1 and Compare(row,
        // null) is 1. Two rows compare by InvestmentCatId.
        if (ReferenceEquals(x, null) == false)
        { if( ReferenceEquals(y, null) == false ) { return x.InvestmentCatId.CompareTo(y.InvestmentCatId); }
            else { return 1; } }
        else if( ReferenceEquals(y, null) == false) { return -1; }
        return 0;
    }

    public override int CompareTo(CorpInvestmentCatCl other)
    {
        // Expects a non-null other; for two rows this matches Compare.
        return InvestmentCatId.CompareTo(other.InvestmentCatId);
    }
    #endregion
    #region Unique Definition

    // ReSharper disable once UnusedMethodReturnValue.Global
    // ReSharper disable once RedundantAssignment
    // ReSharper disable once UnusedParameter.Global
    public void PrimeUnique(ref CorpInvestmentCatStruc workStruc, CorpInvestmentCatCl cv)
    {
        // Copies only the key into the caller's record through ref.
        workStruc.InvestmentCatId = cv.InvestmentCatId;
    }
    #endregion
    }
}
#endregion
