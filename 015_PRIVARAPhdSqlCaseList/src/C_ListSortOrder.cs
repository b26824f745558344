/*
 * Loads and saves case-list sort orders through stored procedures on one shared IPhdAdo connection
 * held in ado. Each order is a SortOrderStruc that holds sort fields, and each field holds
 * subtotals. Reads run the main command for the order rows. For each row, a second MARS command
 * (marsCmd) reads that order's fields, and a third command per field reads its subtotals, so
 * setUpFieldsRead must run before readFieldList. Writes go through UpdateSortOrder, which upserts
 * the order, deletes and re-inserts its fields, and upserts their subtotals. It joins a
 * transaction already open on ado, or else opens its own. Loaded orders collect in the shared
 * workList, and lockObj serializes command setup and reads; Save and Get build the sort/filter
 * interfaces on top of these.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections;
using PRIVARA.PhdSql.ManageDatabase;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.CaseList
{
    /// <summary>
    /// Compares sort orders by numeric id alone; readFields uses it to binary-search workList for
    /// the order that each field row names.
    /// </summary>
    public class sortById : IComparer<SortOrderStruc>
    {
        /// <summary>
        /// Follows Int32.CompareTo on the ids, e.g. ids 3 and 7 give a negative result and equal
        /// ids give 0.
        /// </summary>
        public int Compare( SortOrderStruc ls, SortOrderStruc rs)
        {
            return ls.C_ListSortOrderId.CompareTo(rs.C_ListSortOrderId);
        }

        public sortById() { }
    }

    public class C_ListSortOrder : ISaveSortFilter<SortOrderStruc>, IGetSortFilter<SortOrderStruc>
    {
        /// <summary>
        /// Second command taken from ado.MarsCmd() by setUpFieldsRead; readFieldList runs it while
        /// the main reader on ado is still positioned on an order row.
        /// </summary>
        IDbCommand marsCmd;
        /// <summary>
        /// Reader over marsCmd for the current order's fields; readFieldList closes it before the
        /// main reader moves to the next order.
        /// </summary>
        IDataReader marsReader;
        CurrentUserClass currentUser = CurrentUserClass.Instance;
        /// <summary>
        /// Constructed with (-1, -1); setNewOrderDefaults takes ids from it, and UpdateSortOrder
        /// treats any id of zero or less as a new layout.
        /// </summary>
        SequenceGenerator sg;

        /// <summary>
        /// Filled by each load and returned by reference, so a caller's list is emptied and
        /// refilled by the next getAllSorts or getSortOrders call.
        /// </summary>
        phdBaseListCl<SortOrderStruc> workList;
        phdBaseListCl<SortOrderStruc> deletedList;

        IPhdAdo ado;
        /// <summary>
        /// Set to the requested id by a single-order load and to 0 by a full load.
        /// </summary>
        int LoadAll { get; set;}

        /// <summary>
        /// Serializes use of the shared ado and marsCmd across getSortOrders, GetSortOrder,
        /// UpdateSortOrder and deleteSortOrder.
        /// </summary>
        object lockObj = new object();


        public phdBaseListCl<SortOrderStruc> WorkList { get { return workList; } }

        public C_ListSortOrder() {
            workList = new phdBaseListCl<SortOrderStruc>();
            deletedList = new phdBaseListCl<SortOrderStruc>() ;
            // The finalizer removes this data-access object from TableIdCl's list.
            ado = phdSqlDalCl.CreatePhdSqlDal(true, "CList Sort Order");
        
            sg = new SequenceGenerator(-1, -1);
        }

        ~C_ListSortOrder()
        {
            TableIdCl.removeFromList(ado);
        }

        public void Clear() {
            SortOrderStruc sos = new SortOrderStruc();

            // Clears both the loaded orders and the pending removals that DeleteSortOrders would
            // send on the next setSortOrders.
            workList.Clear();
            workList.DeletedList.Clear();
        }

        /// <summary>
        /// Reads all orders and their fields from one procedure. The first result set gives the
        /// orders, and the second gives field rows that readFields attaches to their orders by id.
        /// The list is sorted at the end.
        /// </summary>
        public phdBaseListCl<SortOrderStruc> getAllSorts() {
            Boolean lCheckConnection = false;
            SortOrderStruc Struc;
            ado.clearParameters();
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "caseList.ReadAllSorts";
            workList.Clear();

            try
            {
                // Opens a connection only when none is open and records that, so the finally block
                // closes only a connection this call opened.
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    lCheckConnection = true;
                }

                ado.ExecuteReader();

                while (ado.Read())
                {
                    Struc = fillSortStruc();
                    workList.Add(Struc);
                }

                // The second result set holds the field rows for every order returned in the
                // first.
                if (ado.NextResultSet())
                {
                    readFields();
                }

                ado.NextResultSet();
            }
            catch (Exception ex)
            {
                // Rethrows with the message text alone, so the inner exception and its stack are
                // not kept.
                throw new Exception(ex.Message);
            }
            finally
            {
                if (lCheckConnection)
                {
                    if (ado.State != ConnectionState.Closed)
                    {
                        ado.closeConnection();
                    }
                }
            }
            // Sorts after the fields are attached, using the list's default comparison.
            workList.Sort();


            return workList;
        
        }


        /// <summary>
        /// Column 1 of each field row is its order id. A reused probe struct carries that id into
        /// BinarySearch with sortById, and the matched order receives the field in its sortFields.
        /// </summary>
        void readFields() {
            sortById sId = new sortById();

            int i;
            SortFieldsStruc fStruc;
            SortOrderStruc sStructemp;

            SortOrderStruc sStruc = new SortOrderStruc();

            while (ado.Read()) {
                sStruc.C_ListSortOrderId = ado.GetInt32(1);
                i = workList.BinarySearch(sStruc, sId);
                sStructemp = workList[i];

                fStruc = fillFieldsStrucMain(sStructemp);
                sStructemp.sortFields.Add(fStruc);

            }

        }


        /// <summary>
        /// Returns the first order loaded for the id, or null when none comes back; workList is
        /// refilled as a side effect, and ids of 0 or less throw in getSortOrders.
        /// </summary>
        public SortOrderStruc getSortOrder(int id)
        {
            phdBaseListCl<SortOrderStruc> lTemp = getSortOrders(id);

            SortOrderStruc sReturnVal;
            if (lTemp.Count > 0)
            {
                sReturnVal = lTemp[0];
            }
            else
            {
                sReturnVal = null;
            }
            return sReturnVal;
        }


        /// <summary>
        /// Loads every order that the procedure returns for the current user's id, with their
        /// fields and subtotals, into workList.
        /// </summary>
        public phdBaseListCl<SortOrderStruc> getSortOrders() {

            workList.Clear();
            LoadAll = 0;
            lock (lockObj)
            {
                // The order matters: the main command is set on ado, marsCmd is prepared, and
                // readSortOrders then runs the main reader and uses marsCmd for each row.
                setSortOrderCommand();

                setUpFieldsRead();

                readSortOrders();
            }


            return workList;
        }


        public phdBaseListCl<SortOrderStruc> getSortOrders(int sortOrderId)
        {
            // Ids of zero or below belong to unsaved orders, so there is nothing in the database
            // to read.
            if (sortOrderId <= 0)
            {
                throw new Exception("Sort Order ID input cannot be zero or less than zero.");
            }


            workList.Clear();
            

            LoadAll = sortOrderId;
            lock (lockObj)
            {
                setSortOrderCommand(sortOrderId);

                setUpFieldsRead();

                readSortOrders();
            }

                
            return workList;
        }

        /// <summary>
        /// Reads one order by its group label and label, with its fields and subtotals, without
        /// adding it to workList. A private order owned by another user comes back cleared, not
        /// null.
        /// </summary>
        public SortOrderStruc GetSortOrder(String grpLabel, String label )
        {
            SortOrderStruc sortOrderStruc = null;

            lock (lockObj)
            {
                setSortOrderCommand(grpLabel, label);

                Boolean lCheckConnection = false;
                try
                {
                    if (ado.State != ConnectionState.Open)
                    {
                        ado.openConnection();
                        lCheckConnection = true;
                    }

                    ado.ExecuteReader();

                    // Prepared after the main reader is open, so readFieldList can run the second
                    // command while that reader stays on the row.
                    setUpFieldsRead();

                    if (ado.Read())
                    {
                        sortOrderStruc = fillSortStruc();
                        readFieldList(ref sortOrderStruc);
                    }

                    if (sortOrderStruc != null)
                    {
                        // A UserId of 0 marks a shared order (SetToPublic writes 0). Only a
                        // private order owned by someone else is blanked: UserId 5 read by user 9
                        // is cleared, while UserId 0 is kept.
                        if (sortOrderStruc.UserId > 0)
                        {
                            if (sortOrderStruc.UserId != currentUser.CurrentUserId)
                            {
                                // The rename overload of Save takes an id below 1 on the result as
                                // this case and rejects it as private.
                                sortOrderStruc.Clear();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to read a single sort order by Group and Label.", ex);

                }
                finally
                {
                    // Restores the loading flag that readSortOrders turns on; this method never
                    // sets it itself.
                    workList.AddEventsOff = false;
                    ado.CloseReader();
                    if (ado.State == ConnectionState.Open)
                    {
                        if (lCheckConnection)
                        {
                            ado.closeConnection();
                        }
                    }
                }
            }
            return sortOrderStruc;
        }

        /// <summary>
        /// Sends the single id as the string parameter inIds. It opens and closes its own
        /// connection only when none is already open.
        /// </summary>
        void SetToPublic(int sortId)
        {
            Boolean lCheckConnection = false;
            ado.clearParameters();


            ado.AddInputParameter<string>("inIds", sortId.ToString());
            ado.CmdText = "dbo.UpdatePublicSortorders";
            ado.CmdType = CommandType.StoredProcedure;

            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    lCheckConnection = true;
                }

                ado.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to update Public Sort Orders or Filters.", ex);
            }
            finally
            {
                if (lCheckConnection)
                {
                    if (ado.State == ConnectionState.Open)
                    {
                        ado.closeConnection();
                    }
                }
            }

        }


        public void SetToPublic(SortOrderStruc sort)
        {
            SetToPublic(sort.C_ListSortOrderId);
            // Mirrors the database change on the local object: UserId 0 is the shared marker that
            // GetSortOrder and Upsert_ClistSortOrder also use.
            sort.UserId = 0;
        }


        /// <summary>
        /// Saves all pending work in one transaction. Removals go first, both DeletedList and rows
        /// whose status is Delete. Each Insert or Change row then goes through UpdateSortOrder,
        /// which joins this transaction because the connection is already open.
        /// </summary>
        public void setSortOrders()
        {
            try
            {
                ado.openConnection();
                ado.BeginTransaction();
                DeleteSortOrders();
                for (int i = 0; i < workList.Count; i++ )
                {
                    if (workList[i].Status == RecordStatus.Insert || workList[i].Status == RecordStatus.Change)
                    {
                        UpdateSortOrder(workList[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                // Marks the transaction as failed before EndTransaction runs in the finally block.
                ado.TransactionError = true;
                throw new Exception("Update of Sort Orders failed.", ex);
            }
            finally 
            {
                ado.EndTransaction();    
                if (ado.State == ConnectionState.Open)
                {
                    ado.closeConnection();
                }
            }
        }

        /// <summary>
        /// Skips built-in layouts (protection level PRIVARA). It also skips saved layouts owned by
        /// another user unless they are shared with all (All). A transaction is opened here only when no connection is
        /// already open, so calls made from setSortOrders join the caller's transaction.
        /// </summary>
        private void UpdateSortOrder(SortOrderStruc so)
        {
            Boolean lOpened = false;
            if (so.ProtectionLevel == ProtectionLevels.PRIVARA)
            {
                return;
            }

            if (so.C_ListSortOrderId > 0)
            {
                if (so.UserId != CurrentUserClass.Instance.CurrentUserId &&
                    so.ProtectionLevel != ProtectionLevels.All)
                    {
                        return;
                    }
            }

            lock (lockObj)
            {

                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    ado.BeginTransaction();
                    lOpened = true;
                }



                try
                {

                    // A Delete-status order is removed by id alone; its fields and subtotals are
                    // not rewritten here.
                    if (so.Status == RecordStatus.Delete)
                    {
                        deleteSortOrder(so.C_ListSortOrderId.ToString());
                    }
                    else
                    {

                        // Captured before the upsert writes the new id back. Fields and subtotals
                        // of a new layout, such as a copy made by ModifyAndRename, then get id -1
                        // and are inserted instead of updating the source layout's rows.
                        Boolean lNewLayout = so.C_ListSortOrderId <= 0;
                        if (so.C_ListSortOrderId <= 0)
                        {
                            so.Status = RecordStatus.Insert;
                        }
                        else
                        {
                            so.Status = RecordStatus.Change;
                        }

                        // On an insert the new database id is written back into so, and the field
                        // rows below link to it.
                        Upsert_ClistSortOrder(ref so);

                        if (so.sortFields != null)
                        {
                            // All existing field rows are deleted and the current list is
                            // re-upserted, so removed fields disappear. Sequence is renumbered
                            // from list order.
                            deleteSortFields(ref so);
                            for (int i = 0; i < so.sortFields.Count; i++)
                            {
                                SortFieldsStruc sf = so.sortFields[i];
                                // Three fields, for example, get Sequence 0, 1 and 2 in list
                                // order.
                                sf.Sequence = i;
                                sf.C_ListSortOrderId = so.C_ListSortOrderId;
                                if (lNewLayout)
                                {
                                    sf.C_ListSortFieldsId = -1;
                                }
                                // Replaced by the id the procedure returns, so the subtotals below
                                // link to the stored field row.
                                sf.C_ListSortFieldsId = UpsertC_ListSortFields(sf);

                                if (sf.SubTotalFields != null)
                                {
                                    for (int k = 0; k < sf.SubTotalFields.Count; k++)
                                    {
                                        SubTotalStruc ss = sf.SubTotalFields[k];
                                        ss.C_ListSortFieldsId = sf.C_ListSortFieldsId;
                                        if (lNewLayout)
                                        {
                                            ss.C_ListSubTotalId = -1;
                                        }
                                        // Convert.ToByte throws OverflowException once k passes
                                        // 255.
                                        ss.Sequence = Convert.ToByte(k);
                                        ss.C_ListSubTotalId = UpsertC_ListSubTotal(ss);
                                    }
                                }
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the method that opened the transaction marks it failed. When it joined
                    // setSortOrders' transaction, the wrapped exception reaches that method's
                    // catch, which marks it there.
                    if (lOpened)
                    {
                        ado.TransactionError = true;
                    }
                    throw new Exception("Unable to Update Sort Orders.", ex);
                }
                finally
                {
                    if (lOpened)
                    {
                        if (ado.State != ConnectionState.Closed)
                        {
                            ado.EndTransaction();
                            ado.closeConnection();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every field row of the order by its id, on whatever connection and transaction
        /// the caller has open.
        /// </summary>
        private void deleteSortFields(ref SortOrderStruc so)
        {
            
            ado.clearParameters();
            ado.AddInputParameter<int>("inC_listSortId", so.C_ListSortOrderId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "caseList.DeleteSortFields";
            try
            {
                ado.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to remove SOrt Order Fields.", ex);
            }
        }


        /// <summary>
        /// Sends every order column. For an Insert, ExecuteNonQueryOut gets the index of AutoId
        /// (Count - 1, the last parameter added), and its result becomes the new id. A Change runs
        /// the same procedure and keeps the id. For any other status nothing is sent, but the
        /// status still becomes Clean.
        /// </summary>
        private Int32 Upsert_ClistSortOrder(ref SortOrderStruc struc)
        {
            ado.clearParameters();
            ado.AddInputParameter<int>("inC_ListSortOrderId", struc.C_ListSortOrderId);
            ado.AddInputParameter<string>("inGroupLabel"    , struc.GroupLabel);
            ado.AddInputParameter<string>("inLabel"         , struc.Label);
            ado.AddInputParameter<string>("inDescription"   , struc.Description);
            ado.AddInputParameter<string>("inSpLabel"       , struc.SpLabel);
            ado.AddInputParameter<byte>("inTotalThresHold"  , struc.TotalThreshold);
            ado.AddInputParameter<byte>("inSubTotalThresHold", struc.SubTotalThreshold);
            ado.AddInputParameter<bool>("inAllowSortChange" , struc.AllowSortChange );
            ado.AddInputParameter<bool>("inHeadersOn"       , struc.HeadersOn);

            // Shared (All) orders are stored with user 0, matching SetToPublic; any other level is
            // stamped with the current user.
            if (struc.ProtectionLevel == ProtectionLevels.All)
            {
                ado.AddInputParameter<Int32>("inUserId", 0);
            }
            else
            {
                ado.AddInputParameter<Int32>("inUserId", currentUser.CurrentUserId);
            }
            ado.AddInputParameter<bool>("inNoSubTotals", struc.NoSubTotals);
            ado.AddInputParameter<byte>("inProtectionLevel", (byte) struc.ProtectionLevel);

            ado.AddOutputParameter<int>("AutoId");

            if ( struc.Status == RecordStatus.Insert)
            {
                struc.C_ListSortOrderId = ado.ExecuteNonQueryOut(
                        "caseList.Upsert_C_ListSortOrder",
                        CommandType.StoredProcedure,
                        ado.Command.Parameters.Count - 1);
            }
            else if (struc.Status == RecordStatus.Change)
            {
                ado.CmdType = CommandType.StoredProcedure;
                ado.CmdText = "caseList.Upsert_C_ListSortOrder";
                ado.ExecuteNonQuery();
            }
            struc.Status = RecordStatus.Clean;
            return struc.C_ListSortOrderId;
        }

        /// <summary>
        /// A field with column id 0 is forced to be groupable and a group field before it is
        /// stored.
        /// </summary>
        private Int32 UpsertC_ListSortFields(SortFieldsStruc struc)
        {
            if (struc.C_ListColumnsId == 0)
            {
                struc.CanGroup = true;
                struc.GroupField = true;
            }

            ado.clearParameters();
            ado.AddInputParameter<int>("inC_ListSortFieldsId", struc.C_ListSortFieldsId);
            ado.AddInputParameter<int>("inC_ListSortOrderId" , struc.C_ListSortOrderId);
            ado.AddInputParameter<int>("inC_ListColumnsId"   , struc.C_ListColumnsId);
            ado.AddInputParameter<byte>("inSortDir"          , (byte)struc.SortDir);
            ado.AddInputParameter<int>("inLevel"             , struc.Level);
            ado.AddInputParameter<bool>("inTotals"           , struc.Totals);
            ado.AddInputParameter<bool>("inPlace"            , struc.Place);
            ado.AddInputParameter<bool>("inGroupField"       , struc.GroupField);
            ado.AddInputParameter<int>("inSequence"         , struc.Sequence);
            ado.AddInputParameter<bool>("inDoNotDelete"     , struc.DoNotDelete);
            ado.AddInputParameter<bool>("inCanGroup"     , struc.CanGroup);

            ado.AddOutputParameter<int>("outAutoId");

            // Index 11 is outAutoId, which follows the eleven inputs at 0 to 10; adding or
            // removing an input parameter means changing this number.
            int lReturn = ado.ExecuteNonQueryOut("caseList.Upsert_C_ListSortFields",
                            CommandType.StoredProcedure, 11);

            struc.Status = RecordStatus.Clean;
            return lReturn;
        }


        private int UpsertC_ListSubTotal(SubTotalStruc struc)
        {

            ado.clearParameters();
            
            ado.AddInputParameter<Int32>("inC_ListSubTotalId"  , struc.C_ListSubTotalId);
            ado.AddInputParameter<Int32>("inC_ListSortFieldsId", struc.C_ListSortFieldsId);
            ado.AddInputParameter<byte>("inSequence", struc.Sequence );

            ado.AddInputParameter<Int32>("inC_ListColumnsId"    , struc.C_ListColumnsId);
            
            ado.AddOutputParameter<Int32>("outAutoId");

            // Index 4 is outAutoId, which follows the four inputs at 0 to 3.
            Int32 lReturn = ado.ExecuteNonQueryOut("caseList.Upsert_C_ListSubTotal",
                            CommandType.StoredProcedure, 4);

            struc.Status = RecordStatus.Clean;
            return lReturn;

        }

       
        //DELETE SORT ORDERS
        private void DeleteSortOrders()
        {
            // Builds a comma-separated id list, e.g. "12, 15, 20", from DeletedList and then from
            // workList rows whose status is Delete. One deleteSortOrder call removes them all, and
            // nothing is sent when the list is empty. DeletedList is then cleared; Delete-status
            // rows stay in workList.
            System.Text.StringBuilder sBuild = new System.Text.StringBuilder();

            for (int i = 0; i < workList.DeletedList.Count; i++)
            {
                if (sBuild.Length > 0)
                {
                    sBuild.Append(", ");
                }
                sBuild.Append(workList.DeletedList[i].C_ListSortOrderId);
                // Also empties the in-memory fields of each removed order.
                workList.DeletedList[i].sortFields.Clear();
            }

            for (int i = 0; i < workList.Count; i++)
            {
                if ( workList[i].Status == RecordStatus.Delete )
                {
                    if (sBuild.Length > 0)
                    {
                        sBuild.Append(", ");
                    }
                    sBuild.Append(workList[i].C_ListSortOrderId);                                    
                }
            }

            if (sBuild.Length > 0)
            {
                deleteSortOrder(sBuild.ToString());
            }

            workList.DeletedList.Clear();
        }


        /// <summary>
        /// Takes one id or a comma-separated list of ids as text. It opens its own connection and
        /// transaction only when none is open; otherwise it runs inside the caller's.
        /// </summary>
        private void deleteSortOrder(String ids)
        {
            Boolean lCheckConnection = false;
            lock (lockObj)
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    ado.BeginTransaction();
                    lCheckConnection = true;
                }

                try
                {

                    ado.clearParameters();
                    ado.AddInputParameter<String>("inSortIds", ids);

                    ado.CmdText = "caseList.DeleteSortOrder";
                    ado.CmdType = CommandType.StoredProcedure;
                    ado.ExecuteNonQuery();

                }
                catch (Exception ex)
                {
                    if (lCheckConnection)
                    {
                        ado.TransactionError = true;
                        ado.EndTransaction();
                    }
                    throw new Exception("Unable to Update Sort Orders.", ex);

                }
                finally
                {
                    if (lCheckConnection)
                    {
                        if (ado.State != ConnectionState.Closed)
                        {
                            ado.EndTransaction();
                            ado.closeConnection();
                        }
                    }
                }
            }

        }

        //SEARCH 
        public Int32 findGroup(SortOrderStruc so) 
        {
            // The result follows the list's BinarySearch with CompareGroup, so workList must be
            // ordered the way CompareGroup compares; callers treat a negative index as not found.
            CompareGroup cg = new CompareGroup();
            return workList.BinarySearch(so, cg);
        }




        //SEARCH BINARY 
        public Int32 findSortOrder(SortOrderStruc newOrder)
        {
            // Any exception from the search is swallowed and -1 is returned, which DuplicateName
            // and Get read as not found.
            Int32 reval = -1;
            try
            {
             reval =  workList.BinarySearch(newOrder);
            }
            catch (Exception)
            { }

            return reval;
        }

        /// <summary>
        /// Runs whatever main command was last set on ado and fills workList. AddEventsOff stays on
        /// while rows are added and is reset in finally. The connection is closed only if this call
        /// opened it.
        /// </summary>
        private void readSortOrders() {

            Boolean lCheckConnection = false;
            workList.AddEventsOff = true;
            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    lCheckConnection = true;
                }

                ado.ExecuteReader();
                readSortOrderResult();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to load the List of Sort Orders.", ex);

            }
            finally
            {
                workList.AddEventsOff = false;
                ado.CloseReader();
                if (ado.State == ConnectionState.Open)
                {
                    if (lCheckConnection)
                    {
                        ado.closeConnection();
                    }
                }

            }
        }

        /// <summary>
        /// Each order is added to workList and its fields are read right away, while ado's reader
        /// is still on that order's row.
        /// </summary>
        private void readSortOrderResult()
        {

            SortOrderStruc sortOrderStruc = null;
            String tempGroupLevel = string.Empty;


            while (ado.Read())
            {
                sortOrderStruc = fillSortStruc();
                workList.Add(sortOrderStruc);
                readFieldList(ref sortOrderStruc);
            }
        }


        /// <summary>
        /// Needs marsCmd prepared by setUpFieldsRead. Each field's subtotals are read on yet
        /// another command before marsReader advances, so three readers are open at once.
        /// </summary>
        private void readFieldList(ref SortOrderStruc sortStruc)
        {
            Boolean result;
            SortFieldsStruc fieldsStruc = null;

            setupFieldsParameter(sortStruc.C_ListSortOrderId);

            marsReader = marsCmd.ExecuteReader();
            result = marsReader.Read();
            
            

            
            while (result)
            {
                fieldsStruc = fillFieldsStruc(ref sortStruc);
                var temp = fieldsStruc.SubTotalFields;

                sortStruc.sortFields.Add(fieldsStruc);

                ReadSubTotals(fieldsStruc);


                result = marsReader.Read();
            }

            if (!marsReader.IsClosed)
            {
                marsReader.Close();
            }

        }



        /// <summary>
        /// Uses a fresh command from ado.MarsCmd() for each field, because marsReader still holds
        /// marsCmd open.
        /// </summary>
        private void ReadSubTotals(SortFieldsStruc fldStruc)
        {
            SubTotalStruc stStruc;

            IDbCommand subTCmd = ado.MarsCmd();
            subTCmd.CommandType = CommandType.StoredProcedure;
            subTCmd.CommandText = "caseList.ReadSubTotals";

            setupSubTotalFieldsParameter(fldStruc.C_ListSortFieldsId, subTCmd);

            IDataReader subtotalReader = subTCmd.ExecuteReader();
            
            while (subtotalReader.Read())
            {
                stStruc = fillSubTotalStruct(subtotalReader);
                fldStruc.SubTotalFields.Add(stStruc);
            }
            
            subtotalReader.Close();
        }


        /// <summary>
        /// Maps columns by position, and column 11 fills both Label and ColumnLabel. GetString
        /// throws on a database NULL, so the procedure must return non-null text columns.
        /// </summary>
        private SubTotalStruc fillSubTotalStruct(IDataReader reader)
        {
            SubTotalStruc stStruc = new SubTotalStruc
            {
                C_ListSubTotalId = reader.GetInt32(0)   ,
                C_ListSortFieldsId = reader.GetInt32(1) ,
                Sequence = reader.GetByte(2) ,
                C_ListColumnsId = reader.GetInt32(3) ,
                ActualListTablesId = reader.GetInt32(4) ,
                ActualColumnType = reader.GetString(5).Trim() ,
                ActualSelectColumn = reader.GetString(6).Trim() ,
                ActualSortColumn = reader.GetString(7).Trim() ,
                JoinClasue = reader.GetString(8).Trim() ,
                SelectTableAlias = reader.GetString(9).Trim() ,
                SortTableAlias = reader.GetString(10).Trim() ,
                Label = reader.GetString(11).Trim() ,
                ColumnLabel = reader.GetString(11).Trim() ,
                IdCodeId = reader.GetInt32(12)  ,
                SpecialCase = (CaseListSpecial) reader.GetByte(13),               

                Status = RecordStatus.Clean
            };
            return stStruc;
        }

        /// <summary>
        /// Prepares an unsaved order: an id from sg, Insert status, empty SpLabel, sort changes
        /// allowed, and a field list created if missing.
        /// </summary>
        private void setNewOrderDefaults(ref SortOrderStruc newOrder)
        {
           newOrder.C_ListSortOrderId = sg.NextValue;
           newOrder.DoNotDelete = false;
           newOrder.SpLabel = string.Empty;
           newOrder.AllowSortChange = true;
           if (newOrder.sortFields == null)
           {
               newOrder.sortFields = new phdBaseListCl<SortFieldsStruc>();
           }
            newOrder.Status = RecordStatus.Insert;
        }

        /// <summary>
        /// Maps the current row of ado by column position, so every order-reading procedure must
        /// return columns in this order. The child lists start empty and Status starts Clean.
        /// </summary>
        private SortOrderStruc fillSortStruc() {

            SortOrderStruc sortStruc = new SortOrderStruc()
            {
                C_ListSortOrderId = ado.GetInt32(0),
                GroupLabel = ado.GetString(1).Trim(),
                Label = ado.GetString(2).Trim(),
                Description = ado.GetString(3).Trim(),
                SpLabel = ado.GetString(4).Trim(),
                TotalThreshold = ado.GetByte(5)     ,
                SubTotalThreshold = ado.GetByte(6)  ,
                AllowSortChange = ado.GetBoolean(7) ,
                DoNotDelete = ado.GetBoolean(8)   ,
                HeadersOn = ado.GetBoolean(9)     ,
                UserId = ado.GetInt32(10)         ,
                NoSubTotals = ado.GetBoolean(11),
                ProtectionLevel = (ProtectionLevels)ado.GetInt16(12),

                sortFields = new phdBaseListCl<SortFieldsStruc>(),
                deletedSortFields = new phdBaseListCl<SortFieldsStruc>(),
                parameters = new phdBaseListCl<C_ListParamatersStruc>(),



                Status = RecordStatus.Clean
            };
            return sortStruc;
        }

        /// <summary>
        /// Builds a field from ado's current row, for getAllSorts' combined result. It uses the
        /// same positions as fillFieldsStruc but does not read SubTotalColumn, and it flags the
        /// parent order for a resort when the field's special case asks for one.
        /// </summary>
        private SortFieldsStruc fillFieldsStrucMain(SortOrderStruc sortStruc)
        {
            SortFieldsStruc pStruc = new SortFieldsStruc();
            pStruc.C_ListSortFieldsId = ado.GetInt32(0);
            pStruc.C_ListSortOrderId = ado.GetInt32(1);
            pStruc.C_ListColumnsId = ado.GetInt32(2);
            pStruc.ColumnLabel = ado.GetString(3).Trim();
            pStruc.IdCodeId = ado.GetInt32(4);
            pStruc.Sequence = ado.GetInt32(5);
            pStruc.SortDir = (PhdSortDirEnum)ado.GetByte(6);
            pStruc.Level = ado.GetInt32(7);
            pStruc.Totals = ado.GetBoolean(8);
            pStruc.Place = ado.GetBoolean(9);
            pStruc.GroupField = ado.GetBoolean(10);
            pStruc.DoNotDelete = ado.GetBoolean(11);
            pStruc.SpecialCase = (CaseListSpecial) ado.GetByte(20);
            if (pStruc.SpecialCase == CaseListSpecial.ResortCaseList 
                    || pStruc.SpecialCase == CaseListSpecial.ResortCaseList)
            {
                sortStruc.resortRequired = true;
            }

            pStruc.SpecialCaseQuery = ado.GetString(22);

            pStruc.Status = RecordStatus.Clean;
            pStruc.ActualColumnType = ado.GetString(13).Trim();
            pStruc.ActualSelectColumn = ado.GetString(14).Trim();
            pStruc.ActualSortColumn = ado.GetString(15).Trim();
            pStruc.ActualListTablesId = ado.GetInt32(12);
            pStruc.JoinClasue = ado.GetString(16).Trim();
            pStruc.SelectTableAlias = ado.GetString(17).Trim();
            pStruc.SortTableAlias = ado.GetString(18).Trim();
            pStruc.CanGroup = ado.GetBoolean(21);
            pStruc.SubTotalFields = new phdBaseListCl<SubTotalStruc>();
            

            return pStruc;
        }

        /// <summary>
        /// Builds a field from marsReader's current row. When the special case is ResortCaseList it
        /// sets resortRequired on the parent order passed by ref.
        /// </summary>
        private SortFieldsStruc fillFieldsStruc(ref SortOrderStruc sortStruc) {

            SortFieldsStruc pStruc = new SortFieldsStruc();
            pStruc.C_ListSortFieldsId = marsReader.GetInt32(0);
            pStruc.C_ListSortOrderId = marsReader.GetInt32(1);
            pStruc.C_ListColumnsId = marsReader.GetInt32(2);
            pStruc.ColumnLabel = marsReader.GetString(3).Trim();
            pStruc.IdCodeId = marsReader.GetInt32(4);
            pStruc.Sequence = marsReader.GetInt32(5);
            pStruc.SortDir = (PhdSortDirEnum)marsReader.GetByte(6);
            pStruc.Level = marsReader.GetInt32(7);
            pStruc.Totals = marsReader.GetBoolean(8);
            pStruc.Place = marsReader.GetBoolean(9);
            pStruc.GroupField = marsReader.GetBoolean(10);
            pStruc.DoNotDelete = marsReader.GetBoolean(11);
            pStruc.SpecialCase = (CaseListSpecial) marsReader.GetByte(20);
            if (pStruc.SpecialCase == CaseListSpecial.ResortCaseList
                   || pStruc.SpecialCase == CaseListSpecial.ResortCaseList)
            {
                sortStruc.resortRequired = true;
            }

            pStruc.SpecialCaseQuery = marsReader.GetString(22);
            pStruc.SubTotalColumn = marsReader.GetBoolean(24);

            pStruc.Status = RecordStatus.Clean;
            pStruc.ActualColumnType = marsReader.GetString(13).Trim();
            pStruc.ActualSelectColumn = marsReader.GetString(14).Trim();
            pStruc.ActualSortColumn = marsReader.GetString(15).Trim();
            pStruc.ActualListTablesId = marsReader.GetInt32(12);
            pStruc.JoinClasue = marsReader.GetString(16).Trim();
            pStruc.SelectTableAlias = marsReader.GetString(17).Trim();
            pStruc.SortTableAlias = marsReader.GetString(18).Trim();
            pStruc.CanGroup = marsReader.GetBoolean(21);
            pStruc.SubTotalFields = new phdBaseListCl<SubTotalStruc>();
            
            return pStruc;
        }

        /// <summary>
        /// Prepares a by-id read of an order and a fresh field command.
        /// </summary>
        private void setupRead(int sortId) {

            ado.clearParameters();
            setSortOrderCommand(sortId);
            ado.CmdType = CommandType.Text;
            setUpFieldsRead();

        }

        /// <summary>
        /// Each call replaces marsCmd with a new MARS command from ado.
        /// </summary>
        private void setUpFieldsRead()
        {
            marsCmd = ado.MarsCmd();
            marsCmd.CommandText = "caseList.ReadSortFields";
            marsCmd.CommandType = CommandType.StoredProcedure;
        }

        /// <summary>
        /// Reads all orders, passing the current user's id to the procedure.
        /// </summary>
        private void setSortOrderCommand()
        {
            ado.clearParameters();
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "CaseList.ReadSortOrders";
            ado.AddInputParameter<Int32>("inUserId", currentUser.CurrentUserId);
        }

        private void setSortOrderCommand(int sortId)
        {
            ado.clearParameters();
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "CaseList.ReadSortOrderById";
            ado.AddInputParameter<int>("inSortOrderId",sortId);
        }



        private void setSortOrderCommand(String grpLabel, String label)
        {
            ado.clearParameters();
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "CaseList.ReadSortOrderByLabels";
            ado.clearParameters();
            // These parameter names carry the @ prefix, unlike the other parameters added through
            // ado.
            ado.AddInputParameter<string>("@inGroupLabel", grpLabel);
            ado.AddInputParameter<string>("@inLabel", label); 
        }

        /// <summary>
        /// Clears marsCmd's parameters before adding the order id, so one command can be reused for
        /// each order in turn.
        /// </summary>
        private void setupFieldsParameter(int SortOrderId)
        {
            IDbDataParameter parm = marsCmd.CreateParameter();
            marsCmd.Parameters.Clear();
            parm.DbType = DbType.Int32;
            parm.Direction = ParameterDirection.Input;
            parm.ParameterName = "@inSortOrderId";
            parm.Value = SortOrderId;
            marsCmd.Parameters.Add(parm);

        }

        /// <summary>
        /// Clears the given subtotal command's parameters and sets its single field-id parameter.
        /// </summary>
        private void setupSubTotalFieldsParameter(int fldId, IDbCommand cmd)
        {
            IDbDataParameter parm = marsCmd.CreateParameter();
            cmd.Parameters.Clear();
            parm.DbType = DbType.Int32;
            parm.Direction = ParameterDirection.Input;
            parm.ParameterName = "@inSortFieldId";
            parm.Value = fldId;
            cmd.Parameters.Add(parm);
        }

        //INTERFACE SECTION
        public void Save(SortOrderStruc sortOrder, SortFilterOperation operation)
        {
            // Add rejects a missing or duplicate name, and Modify checks the name alone. Delete
            // acts only on saved ids above 0. ModifyAndRename forces id -1 so the order is stored
            // as a new copy. Any other operation value does nothing.
            switch (operation)
            {
                case SortFilterOperation.Add:
                    if (MissingName(sortOrder))
                    {
                        throw new Exception("Attempt to add a Sort order with a Missing Group Label or Label.");
                    }
                    if (DuplicateName(sortOrder))
                    {
                        throw new Exception("Attempt to add a Sort order with a Duplicate Group Label and Label.");
                    }
                    UpdateSortOrder(sortOrder);
                    break;
                case SortFilterOperation.Modify:
                    if (MissingName(sortOrder))
                    {
                        throw new Exception("Attempt to add a Sort order with a Missing Group Label or Label.");
                    }
                    UpdateSortOrder(sortOrder);
                    break;
                case SortFilterOperation.Delete:
                    if (sortOrder.C_ListSortOrderId > 0)
                    {
                        deleteSortOrder(sortOrder.C_ListSortOrderId.ToString());
                    }
                    break;
                case SortFilterOperation.ModifyAndRename:
                    // With id -1, UpdateSortOrder skips the owner check for saved orders and
                    // inserts new rows for the order, its fields and its subtotals.
                    sortOrder.C_ListSortOrderId = -1;
                    if (MissingName(sortOrder))
                    {
                        throw new Exception("Attempt to add a Sort order with a Missing Group Label or Label.");
                    }
                    UpdateSortOrder(sortOrder);
                    break ;
            }
        }


        /// <summary>
        /// Save As copies the order found under the current labels and stores it under the new
        /// labels. The lookup goes through Get, which tries workList before the database, and it
        /// fails when the labels are missing, not found, or belong to another user's private order.
        /// </summary>
        public void Save(SortOrderStruc sortOrder, String newGroupLabel, String newLabel, SortFilterOperation operation)
        {

            SortOrderStruc origStruc = new SortOrderStruc();


            if (MissingName(sortOrder))
            {
                throw new Exception("Attempt to add a Sort order with a Missing Group Label or Label.");
            }

            origStruc = Get(sortOrder);

            if (origStruc == null)
            {
                throw new Exception("Attempt to load and copy a Sort Order for a Save As operation, but the input labels do not exist.");
            }

            if (origStruc.C_ListSortOrderId < 1 )
            {
                throw new Exception("Attempt to save a Sort Order with a Group Label and Label that already exists, but is currently marked as Private.");
            }

            origStruc.GroupLabel = newGroupLabel;
            origStruc.Label = newLabel;
            Save(origStruc, SortFilterOperation.ModifyAndRename);

            sortOrder = origStruc;
        }

        /// <summary>
        /// Null or empty text in either label counts as missing; a label of spaces passes.
        /// </summary>
        private Boolean MissingName(SortOrderStruc sortOrder)
        {
            Boolean reval = false;

            if (sortOrder.GroupLabel == null || sortOrder.Label == null)
            {
                reval = true;
            }

            if (sortOrder.GroupLabel == String.Empty || sortOrder.Label == String.Empty)
            {
                reval = true;
            }

            return reval;
        }

        /// <summary>
        /// Relies on findSortOrder, so duplicate detection depends on SortOrderStruc's default
        /// comparison and on how workList is ordered.
        /// </summary>
        private Boolean DuplicateName(SortOrderStruc sortOrder)
        {
            Boolean reval = false;
            if (this.findSortOrder(sortOrder) >= 0)
            {
                reval = true;
            }

            return reval;
        }


        public IEnumerable<SortOrderStruc> GetAll()
        {
            // Reloads from the database on each call, refilling the shared workList.
            return getSortOrders();
        }

        /// <summary>
        /// Looks in workList first. On a miss it queries by labels, which can return null or a
        /// cleared order.
        /// </summary>
        public SortOrderStruc Get(SortOrderStruc itemToFind)
        {
            SortOrderStruc reval = null;

            Int32 index = findSortOrder(itemToFind);
            if (index >= 0)
            {
                reval = workList[index];
            }
            else
            {
                reval = GetSortOrder(itemToFind.GroupLabel, itemToFind.Label);
            }

            return reval;
        }


      
    }

}
