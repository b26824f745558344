/*
 * Wraps records of the corporate product table as bindable list items for the Product tab list,
 * and moves edits between that list and the work list of the shared product table object. LoadList
 * fills the list from a fresh read of all records, marking each item Clean after its setters have
 * flagged it changed; property setters then flag edited items Change. Update pushes each non-Clean
 * item into the work list as a changed, inserted or removed record, and Save follows it by writing
 * non-Clean records through setById, rereading the table and reloading the list. The constructors
 * and the load, update and save methods log exceptions to the GUI subsystem instead of rethrowing
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Object for the List of debt sizing options on the Product tab of the 
    /// Global Inputs dlg.  Options include Total Debt, 100% Sr Debt, etc.
    /// </summary>
    public class ProductCl : PhdBaseCl<ProductCl>
    {
        #region Constructors:
        /// <summary>
        /// Table object taken from CorpProductClass.CorpProductClassInstance; its WorkList holds
        /// the records that LoadList reads, Update edits and Save writes. It stays null when a
        /// constructor returns early in design mode.
        /// </summary>
        private CorpProductClass workCl;

        /// <summary>
        /// Used for the rows built by LoadList; it only attaches the table object and reads no
        /// record, so the caller fills in the properties.
        /// </summary>
        public ProductCl()
        {
            if (IsDesignMode())
                return;
            try
            {
                workCl = CorpProductClass.CorpProductClassInstance;
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductCl.ProductCl",
                     new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
        }
        /// <summary>Dlg List that uses product values.</summary>
        public ProductCl(int pProductId)
        {
            if (IsDesignMode())
                return;
            // The loading count stays raised while the properties are filled, and the finally
            // block always lowers it again, even when the lookup throws.
            IncrementLoading();

            try
            {
                workCl = CorpProductClass.CorpProductClassInstance;

                // The id is set before the lookup, so if getByPk yields no record the item keeps
                // this id with no label and, for a nonzero id, the Change status its setter gave
                // it.
                CorpProductId = pProductId;
                CorpProductStruc lRecord = new CorpProductStruc();
                lRecord.CorpProductId = pProductId;
                // Only the first record returned is used; the loop breaks after copying it.
                foreach (CorpProductStruc rec in workCl.getByPk(lRecord))
                {
                    DoNotDelete = rec.DoNotDelete;
                    Label = rec.Label.Trim();
                    TypeOf = rec.TypeOf;
                    // Set Clean last because each setter above marks the item Change, and a
                    // freshly read item must not be written back by Update.
                    Dirty = RecordStatus.Clean;
                    break;
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductCl.ProductCl",
                     new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
            finally
            {
                DecrementLoading();
            }
        }
        #endregion
        #region Public Functions:
        /// <summary>Load from data tables </summary>
        public override void LoadList(SortableObservableCollection<ProductCl> pList)
        {
            IncrementLoading();
            try
            {
                pList.Clear();
                // Both the bound list and the table object's cached records are cleared before
                // getAll, so the list mirrors only what this read returns.
                workCl.ClearAll();
                workCl.getAll();
                foreach (CorpProductStruc rec in workCl.WorkList)
                {
                    ProductCl lProdCl = new ProductCl();
                    lProdCl.CorpProductId = rec.CorpProductId;
                    lProdCl.DoNotDelete = rec.DoNotDelete;
                    lProdCl.Label = rec.Label.Trim();
                    lProdCl.TypeOf = rec.TypeOf;
                    // Clean must come after the four setters above, which each mark the row
                    // Change.
                    lProdCl.Dirty = RecordStatus.Clean;
                    pList.Add(lProdCl);
                }
            }
            catch (Exception ex)
            {
                // A failure is logged, and pList keeps the rows that were added before it.
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductCl.LoadList",
                     new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
            finally
            {
                DecrementLoading();
            }
        }

        /// <summary>Load from data tables </summary>
        /// <param name="pCaseId">Not Used but needed for the message.</param>
        protected void LoadList(SortableObservableCollection<ProductCl> pList, int pCaseId)
        {
            // Unlike the public overload, this neither clears nor rereads the table: it calls
            // getByPk with a default record, leaves its return value unused, and builds the rows
            // from whatever WorkList holds afterwards; pCaseId is not read.
            IncrementLoading();
            try
            {
                pList.Clear();
                CorpProductStruc lRecord = new CorpProductStruc();
                workCl.getByPk(lRecord);
                foreach (CorpProductStruc rec in workCl.WorkList)
                {
                    ProductCl lProdCl = new ProductCl();
                    lProdCl.CorpProductId = rec.CorpProductId;
                    lProdCl.DoNotDelete = rec.DoNotDelete;
                    lProdCl.Label = rec.Label.Trim();
                    lProdCl.TypeOf = rec.TypeOf;
                    lProdCl.Dirty = RecordStatus.Clean;
                    pList.Add(lProdCl);
                }
            }

            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductCl.LoadList",
                     new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
            finally
            {
                DecrementLoading();
            }
        }

        public void Load(SortableObservableCollection<ProductCl> pList)
        {
            LoadList(pList);
        }

        /// <summary>
        /// Public route to the protected overload that takes a case id.
        /// </summary>
        public void Load(SortableObservableCollection<ProductCl> pList, int pCaseId)
        {
            LoadList(pList, pCaseId);
        }

        /// <summary>Update all data values in the Data Tables based on the   
        /// settings in the List.</summary> 
        public override void Update(SortableObservableCollection<ProductCl> pList)
        {
            try
            {
                // Walks the rows from last to first and skips Clean ones; pList itself is not
                // changed, so items keep their Dirty status until Save reloads the list.
                for (int i = (pList.Count - 1); i >= 0; i--)
                {
                    ProductCl lRow = pList[i];
                    if (lRow.Dirty != RecordStatus.Clean)
                    {
                        CorpProductStruc lRecord = new CorpProductStruc();
                        lRecord.CorpProductId = lRow.CorpProductId;
                        if (lRow.Dirty == RecordStatus.Change)
                        {
                            // The indexer finds the work-list record by key; the id check below
                            // skips the copy when the returned record carries a different id.
                            lRecord = workCl.WorkList[lRecord];
                            if (lRecord.CorpProductId == lRow.CorpProductId)
                            {
                                lRecord.DoNotDelete = lRow.DoNotDelete;
                                lRecord.Label = lRow.Label.Trim();
                                lRecord.TypeOf = lRow.TypeOf;
                                lRecord.Status = RecordStatus.Change;
                                // Written back under the same key, so the work list holds the
                                // edited values with Status Change for Save to send.
                                workCl.WorkList[lRecord] = lRecord;
                            }
                        }
                        else if (lRow.Dirty == RecordStatus.Insert)
                        {
                            lRecord.CorpProductId = lRow.CorpProductId;
                            lRecord.DoNotDelete = lRow.DoNotDelete;
                            lRecord.Label = lRow.Label.Trim();
                            lRecord.TypeOf = lRow.TypeOf;
                            // Status Insert marks the new record for Save, which passes it to
                            // setById like a changed one.
                            lRecord.Status = RecordStatus.Insert;
                            workCl.WorkList.Add(lRecord);
                        }

                        // Tested with a separate if rather than as part of the chain above; a
                        // Delete row is looked up by key and taken out of the work list, so Save's
                        // loop never reaches it.
                        if (lRow.Dirty == RecordStatus.Delete)
                        {
                            lRecord = workCl.WorkList[lRecord];
                            workCl.WorkList.Remove(lRecord);
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductCl.Update",
                     new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
        }
        
        /// <summary>Save all values.  Reload the list from the Data Tables.</summary> 
        public override void Save(SortableObservableCollection<ProductCl> pList)
        {
            try
            {
                // Update must run first so that edits in pList reach the work list before any
                // record is written.
                Update(pList);
                for (int i = 0; i < workCl.WorkList.Count; i++)
                {
                    CorpProductStruc lRecord = workCl.WorkList[i];
                    if (lRecord.Status != RecordStatus.Clean)
                    {
                        // Each non-Clean record goes through setById, and its result replaces the
                        // entry at the same index; Clean records stay as read.
                        workCl.WorkList[i] = workCl.setById(lRecord);
                    }
                }
                // The table is cleared and reread here, then LoadList clears and rereads it again
                // and rebuilds pList, replacing the edited items with Clean ones from the new
                // read.
                workCl.ClearAll();
                workCl.getAll();
                LoadList(pList);
            }
            catch (Exception ex)
            {
                // An exception ends the loop, so later records are not written and the list is not
                // reloaded.
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductCl.Save",
                     new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
        }
        #endregion
        #region Properties:
        /// <summary>
        /// Each setter below acts only when the value differs; it then marks the item Change and
        /// raises PropertyChanged with the property name, and the load code resets Dirty
        /// afterwards.
        /// </summary>
        private int _CorpProductId;
        [Bindable(true)]
        public int CorpProductId
        {
            get { return _CorpProductId; }
            set
            {
                if (_CorpProductId != value)
                {
                    _CorpProductId = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged("CorpProductId");
                }
            }
        }

        private int _DoNotDelete;
        [Bindable(true)]
        public int DoNotDelete
        {
            get { return _DoNotDelete; }
            set
            {
                if (_DoNotDelete != value)
                {
                    _DoNotDelete = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged("DoNotDelete");
                }
            }
        }

        private String _Label;
        [Bindable(true)]
        public String Label
        {
            get { return _Label; }
            set
            {
                if (_Label != value)
                {
                    _Label = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged("Label");
                }
            }
        }

        /// <summary>
        /// Notes and ProdType are marked Change like the stored fields, but LoadList, Update and
        /// Save neither read nor write them.
        /// </summary>
        private String _Notes;
        [Bindable(true)]
        public String Notes
        {
            get { return _Notes; }
            set
            {
                if (_Notes != value)
                {
                    _Notes = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged("Notes");
                }
            }
        }

        private Product_TypesEnum _TypeOf;
        [Bindable(true)]
        public Product_TypesEnum TypeOf
        {
            get { return _TypeOf; }
            set
            {
                if (_TypeOf != value)
                {
                    _TypeOf = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged("TypeOf");
                }
            }
        }

        private String _ProdType;
        [Bindable(true)]
        public String ProdType
        {
            get { return _ProdType; }
            set
            {
                if (_ProdType != value)
                {
                    _ProdType = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged("ProdType");
                }
            }
        }

        /// <summary>
        /// UnitId and UnitLabel raise PropertyChanged without touching Dirty, so editing only them
        /// gives Update nothing to write.
        /// </summary>
        private int _unitID;
        [Bindable(true)]
        public int UnitId
        {
            get { return _unitID; }
            set
            {
                if (value != _unitID)
                {
                    _unitID = value;
                    RaisePropertyChanged("UnitId");
                }
            }
        }

        private String _unitLabel;
        [Bindable(true)]
        public String UnitLabel
        {
            get { return _unitLabel; }
            set
            {
                if (value != _unitLabel)
                {
                    _unitLabel = value;
                    RaisePropertyChanged("UnitLabel");
                }
            }
        }

        #endregion
        /// <summary>
        /// Orders items by CorpProductId alone; for example, id 3 sorts before id 7.
        /// </summary>
        public override int CompareTo(ProductCl other)
        {
            return CorpProductId.CompareTo(other.CorpProductId);
        }
    }

    /// <summary>
    /// Uses the same id order as CompareTo, but null items sort first and two nulls compare equal,
    /// so a list that holds nulls can still be sorted.
    /// </summary>
    public class ProductClComparer : IComparer<ProductCl>
    {
        public int Compare(ProductCl x, ProductCl y)
        {
            if (x == null)
            {
                if (y == null)
                    return 0;
                return -1;
            }
            else if (y == null)
                return 1;

            return x.CorpProductId.CompareTo(y.CorpProductId);
        }
    }
}
