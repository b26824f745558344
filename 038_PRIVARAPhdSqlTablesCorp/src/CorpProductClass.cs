/*
 * Caches the corp product table in memory and writes changes back through stored procedures and an
 * SQL delete statement. A shared singleton and separately built instances each keep their own
 * workList, which getAll or readCorpProducts fills whenever hasBeenLoaded reports the cache stale
 * or empty. getByPk, getByLabel and the filtered getters read from that list. setById upserts or
 * deletes one row and slots new ids into workList; setAll, ChangeCashFormulaProduct and
 * AddCashFormulaProduct all build on it. Several methods swap PhdAdoClass or workList under
 * lockObj and restore them in finally blocks, and every fillWorkStruct variant expects the same
 * six-column row layout.
 */
using System;
using System.Data;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using System.Text;


namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// This is a table cache implememtation for corp.CorpProduct 
    /// </summary>
    public class CorpProductClass : phdSqlBaseTable<CorpProductStruc>
    {
        //This is the singleton implementation
        private static readonly CorpProductClass instance = new CorpProductClass();
        /// <summary>
        /// Monitor for every locked section below. It is per instance, so the singleton and
        /// instances from CorpProductClassNewInstance do not block one another. C# locks are
        /// re-entrant, which lets getByPk, getByLabel and AddCashFormulaProduct call getAll or
        /// setById while already holding it.
        /// </summary>
        private object lockObj;

        /// <summary>
        /// Set once per instance by setupSqlStatements from TableIdCl for the name "CorpProduct".
        /// </summary>
        internal int ProductTableId { get; set; }

        /// <summary>
        /// Shared instance, created during type initialisation through the parameterless
        /// constructor.
        /// </summary>
        public static CorpProductClass CorpProductClassInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Builds a separate cache whose base is given dalLabel; it has its own lock and instance
        /// state and is not the singleton.
        /// </summary>
        public static CorpProductClass CorpProductClassNewInstance(string dalLabel)
        {
            return new CorpProductClass(dalLabel);
        }

        public int NextInsertedId
        {
            get { return WorkList.NextInsertedId; }
        }


        private ValidProduct ValidCuttoff = new ValidProduct(cutoffFilter);

        /// <summary>
        /// Constructor
        /// </summary>
        internal CorpProductClass()
        {
            // setupSqlStatements has to run before any read or write, since it sets TableName,
            // DeleteRowsSql and the DataTable schema used later.
            setupSqlStatements();
            this.lockObj = new Object();

        }

        /// <summary>
        /// Same setup as the parameterless constructor, run after the base has been given dalLabel.
        /// </summary>
        internal CorpProductClass(string dalLabel ) :
            base( dalLabel )
        {
            setupSqlStatements();
            this.lockObj = new Object();
        }
       
        /// <summary>
        /// Runs Corp.AvailableProducts for one convention and returns the rows in a new list,
        /// leaving workList untouched. The text of sb is sent as inSkipIds, and the list label is
        /// fixed to "Available". Each row passes through the shared workStruct before it is added.
        /// Failures are wrapped with a fixed message, and the connection is closed in finally
        /// whether or not the read succeeds.
        /// </summary>
        internal phdBaseListCl<CorpProductStruc> getAvailableProducts(StringBuilder sb, int convId)
        {
            const string storedProcName = "Corp.AvailableProducts";
            phdBaseListCl<CorpProductStruc> returnVal = new phdBaseListCl<CorpProductStruc>();
            // Parameters from an earlier command are cleared first because every method of this
            // instance shares PhdAdoClass.
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter( "inConventionId", convId );
            PhdAdoClass.AddInputParameter("inSkipIds", sb.ToString());
            PhdAdoClass.AddInputParameter("inListLabel", "Available");
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = storedProcName;

            try
            {
                PhdAdoClass.openConnection();
                PhdAdoClass.ExecuteReader();

                while (PhdAdoClass.Read())
                {
                    fillWorkStruct();
                    returnVal.AddFromRead(workStruct);
                }
            }
            catch (Exception ex)
            {
                throw (new Exception("Unable to load Available Products.", ex));
            }
            finally
            {
                PhdAdoClass.closeConnection();
            }


            return returnVal;
        }

        /// <summary>
        /// True only when UpdateGuidList reports the corp Product data as current and workList
        /// holds at least one row. An empty cache therefore counts as not loaded, so a table with
        /// no rows is re-read on every call that checks this.
        /// </summary>
        public Boolean hasBeenLoaded()
        {
            Boolean res = UpdateGuidList.readIsCurrent("corp", "Product");
            if (res == true)
            {
                if( this.workList == null || this.workList.Count < 1)
                {
                    res = false;
                }
            }

            return res;
        }

        /// <summary>
        /// Returns the live workList itself, not a copy, so callers see the shared cache. A current
        /// cache is returned at once. Otherwise the list is cleared and refilled from
        /// corp.read_products in reader order, and each row goes through fillWorkStruct, which
        /// applies the Cash label conversion.
        /// </summary>
        public override phdBaseListCl<CorpProductStruc> getAll()
        {
            bool throwaway = false;

            lock (lockObj)
            {
                if (hasBeenLoaded() == true)
                {
                    return (workList);
                }

                // getAll is called from getByPk and getByLabel while the lock is held, and from
                // other public methods without it. It takes the lock itself, so a reload from
                // those paths is serialised against the locked readers.
                workList.Clear();

                PhdAdoClass.clearParameters();
                PhdAdoClass.CmdType = CommandType.StoredProcedure;
                PhdAdoClass.CmdText = "corp.read_products";
                // The result of OpenConn is kept and handed unchanged to CloseConn in finally,
                // even when the read throws.
                try
                {
                    throwaway = OpenConn();
                    PhdAdoClass.ExecuteReader();

                    while (PhdAdoClass.Read())
                    {
                        fillWorkStruct();
                        workList.AddFromRead(workStruct);
                    }
                }
                catch (Exception ex)
                {
                    throw (new Exception("Unable to load the Products.", ex));
                }
                finally
                {
                    CloseConn(throwaway);
                }

                return (workList);
            }
        }

        /// <summary>
        /// Finds the matching product with BinarySearch under the struc's default comparison, so
        /// workList must be in its default sort order; getByLabel restores that order before it
        /// releases the lock. A hit yields a one-item list holding a Clean copy from fillFromList,
        /// and a miss yields an empty list.
        /// </summary>
        public override phdBaseListCl<CorpProductStruc> getByPk(CorpProductStruc struc)
        {

            phdBaseListCl<CorpProductStruc> returnVal = new phdBaseListCl<CorpProductStruc>();
            CorpProductStruc returnStruc;
            int baseIndex;

            lock (lockObj)
            {
                //if the table hasn't been loaded or the table cache has changed, get it now.
                if (!hasBeenLoaded())
                {
                    workList.Clear();
                    this.getAll();
                }

                baseIndex = workList.BinarySearch(struc);
                if (baseIndex >= 0)
                {
                    returnStruc = this.fillFromList(baseIndex);
                    returnVal.AddFromRead(returnStruc);
                }
            }

            return (returnVal);
        }

        /// <summary>
        /// Looks up a product by label. workList is sorted with SortProductByLabel so that
        /// BinarySearch can use the same comparer, and afterwards it is sorted back to default
        /// order, which the BinarySearch calls in getByPk and setById depend on. Both sorts run
        /// inside the lock, so no other locked caller sees the list in label order.
        /// </summary>
        public override phdBaseListCl<CorpProductStruc> getByLabel(CorpProductStruc struc)
        {
            CorpProductStruc returnStruc;

            phdBaseListCl<CorpProductStruc> returnVal = new phdBaseListCl<CorpProductStruc>();
            SortProductByLabel aComparer = new SortProductByLabel();
            int baseIndex;

            lock (lockObj)
            {
                //if the table hasn't been loaded or the table cache has changed, get it now.
                if (!hasBeenLoaded())
                {
                    this.getAll();
                }

                workList.Sort(aComparer);
                baseIndex = workList.BinarySearch(struc, aComparer);
                if (baseIndex >= 0)
                {
                    returnStruc = this.fillFromList(baseIndex);
                    returnVal.AddFromRead(returnStruc);
                }
                workList.Sort(); //put this back the way it was.
            }
            return (returnVal);
        }

        /// <summary>
        /// Returns a new struc copied field by field from workList[ndx] and marked Clean, so a
        /// caller who edits the result does not change the cached entry's fields or status. Any
        /// field not copied here keeps the value a new CorpProductStruc starts with.
        /// </summary>
        private CorpProductStruc fillFromList(int ndx)
        {
            CorpProductStruc aStruc;

            aStruc = new CorpProductStruc();

            aStruc.CorpProductId = workList[ndx].CorpProductId;
            aStruc.DoNotDelete = workList[ndx].DoNotDelete;
            aStruc.Label = workList[ndx].Label;
            aStruc.Note = workList[ndx].Note;
            aStruc.TypeOf = workList[ndx].TypeOf;
            aStruc.TypeOfLabel = workList[ndx].TypeOfLabel;
            aStruc.Status = RecordStatus.Clean;

            return (aStruc);
        }

        /// <summary>
        /// Read the Corp.Products from a data source that has previously been opened and had the command
        /// executed.
        /// </summary>
        internal phdBaseListCl<CorpProductStruc> readRows(IPhdAdo ado)
        {
            // Rows are collected into a fresh list, merged into the cache by MergeLists, and that
            // fresh list is returned to the caller.
            phdBaseListCl<CorpProductStruc> readList = new phdBaseListCl<CorpProductStruc>();

            lock (lockObj)
            {
                IPhdAdo saveAdo = PhdAdoClass;

                // fillWorkStruct and MergeLists read through PhdAdoClass, so the caller's
                // already-executed reader is swapped in. It is restored after the merge, even if
                // an exception is thrown before that point.
                PhdAdoClass = ado;

                try
                {
                    while (PhdAdoClass.Read())
                    {
                        fillWorkStruct();
                        readList.AddFromRead(workStruct);
                    }
                    this.MergeLists(readList);
                }
                finally
                {
                    PhdAdoClass = saveAdo;
                }
            }

            return (readList);
        }

        /// <summary>
        /// Add the struc to the database if the struc data is 
        /// Added or Changed. Delete the record if it is marked for deletion.
        /// </summary>
        public override CorpProductStruc setById(CorpProductStruc struc)
        {
            // Takes the lock and passes the instance's own PhdAdoClass, so the swap in the
            // two-argument overload replaces it with itself and leaves it unchanged.
            lock (lockObj)
            {
                return (setById(struc, this.PhdAdoClass));
            }
        }
        /// <summary>
        /// Writes one struc. A Delete runs DeleteRowsSql as text, and any other non-Clean status
        /// goes through corp.Upsert_CorpProduct with the id, label, TypeOf as an int and the note.
        /// An Insert then takes the id returned in outAutoId and is placed in workList at its
        /// sorted position; other rows are not added to or removed from workList here. On failure
        /// TransactionError is set before the rethrow, and finally closes the connection and
        /// restores the original ado.
        /// </summary>
        public CorpProductStruc setById(CorpProductStruc struc, IPhdAdo ado)
        {
            bool throwaway = false;
            int aNewId = 0;
            int newBaseNdx;
            CorpProductStruc returnStruc;
            returnStruc = new CorpProductStruc();

            IPhdAdo saveAdo = null;

            lock (lockObj)
            {
                //If an ado has been passed in, use that to pass the rows to the proc.
                if (ado != null)
                {
                    saveAdo = PhdAdoClass;
                    // Every later call in this method goes through PhdAdoClass, so the caller's
                    // connection or transaction replaces it here. It is restored in the finally block,
                    // and the swap happens while the lock is held.
                    PhdAdoClass = ado;  //Highjack the Ado being used.
                }

                try
                {
                    throwaway = OpenConn();
                    if (struc.Status != RecordStatus.Clean)
                    {
                        if (struc.Status == RecordStatus.Delete)
                        {
                            PhdAdoClass.CmdText = DeleteRowsSql;
                            PhdAdoClass.CmdType = CommandType.Text;

                            PhdAdoClass.clearParameters();
                            PhdAdoClass.AddInputParameter("inProductId", struc.CorpProductId);

                            PhdAdoClass.ExecuteNonQuery();
                        }
                        else
                        {
                            PhdAdoClass.clearParameters();
                            PhdAdoClass.AddInputParameter("inProductId", struc.CorpProductId);

                            PhdAdoClass.AddInputParameter("inLabel", struc.Label);
                            PhdAdoClass.AddInputParameter("inTypeOf", (int)struc.TypeOf);
                            PhdAdoClass.AddInputParameter("inNote", struc.Note);

                            // The output parameter is added last, so its index is Count - 1. With
                            // the four inputs above, Count is 5 and index 4 is passed as the
                            // parameter holding the new id.
                            PhdAdoClass.AddOutputParameter<int>("outAutoId");

                            aNewId = PhdAdoClass.ExecuteNonQueryOut(
                                "corp.Upsert_CorpProduct",
                                CommandType.StoredProcedure,
                                (PhdAdoClass.Command.Parameters.Count - 1));
                        }
                        returnStruc = struc;

                        if (struc.Status == RecordStatus.Insert)
                        {
                            returnStruc.CorpProductId = aNewId;
                            returnStruc.Status = RecordStatus.Clean;
                            // Example: with cached ids 2, 5 and 9 and a new id 7, BinarySearch
                            // returns -3, and the row goes in at index 2, between 5 and 9.
                            newBaseNdx = workList.BinarySearch(returnStruc);
                            // BinarySearch returns the bitwise complement of the insertion point
                            // when the id is absent, so ~newBaseNdx keeps workList in its default
                            // sort order. A row that is already in the list is not inserted again.
                            if (newBaseNdx < 0 && !workList.Contains(struc))
                            {
                                workList.Insert(~newBaseNdx, returnStruc);
                            }
                        }
                        returnStruc.Status = RecordStatus.Clean;
                    }
                }
                catch (Exception err)
                {
                    // At this point PhdAdoClass is still the caller's ado if one was passed, so
                    // the error flag is set on the caller's ado rather than the instance's own.
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(err.Message);
                }
                finally
                {
                    CloseConn(throwaway);

                    if (ado != null)
                    {
                        PhdAdoClass = saveAdo;
                    } 
                }
            }
            return (returnStruc);
        }

        /// <summary>
        /// Write the contents of the CorpProduct List to the database making the same
        /// database changes as was done to the work list. Does not rebuild any of the cache's
        /// indexes.
        /// </summary>
        public override void setAll()
        {
            // Opens the connection once around the loop. Each non-Clean row is written with
            // setById and replaced in place by the Clean struc it returns, while Clean rows are
            // skipped without touching the database. Only a PhdDbException sets TransactionError
            // here before it is rethrown with its message.
            CorpProductStruc aStruc;
            aStruc = new CorpProductStruc();

            bool throwaway = false;

            lock (lockObj)
            {
                try
                {
                    throwaway = OpenConn();
                    for (int i = 0; i < workList.Count; i++)
                    {
                        aStruc = workList[i];
                        if (aStruc.Status != RecordStatus.Clean)
                        {
                            workList[i] = setById(aStruc);
                        }
                    }
                    return;
                }
                catch (PhdDbException xcp)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(xcp.Message);
                }
                finally
                {
                    CloseConn(throwaway);
                }
            }
        }

        /// <summary>
        /// Setup the metadata for the tablecache
        /// </summary>
        private void setupSqlStatements()
        {
            // TableName and DeleteRowsSql are used by ImportData and by the delete branch of
            // setById. The delete statement binds @inProductId, the same parameter name that
            // setById adds.
            ProductTableId = TableIdCl.TableId("CorpProduct");
            TableName = "CorpProduct";
            DeleteRowsSql = "delete from Corp.product where CorpProductId = @inProductId";

            buildTableSchema();
        }

        /// <summary>
        /// Reads the current row of PhdAdoClass into the shared workStruct by ordinal: 0 id, 1
        /// label, 2 type, 3 DoNotDelete, 4 type label, 5 note. Callers add workStruct to a list
        /// straight after each call, before the next row overwrites it.
        /// </summary>
        protected override void fillWorkStruct()
        {
            workStruct.CorpProductId = PhdAdoClass.GetInt32(0);
            workStruct.Label = PhdAdoClass.GetString(1).Trim();
            workStruct.TypeOf = (Product_TypesEnum)PhdAdoClass.GetInt32(2);
            // Only Cash labels have '#' turned into '/'. The fillWorkStruct overloads that
            // take an ado do not do this conversion.
            if (workStruct.TypeOf == Product_TypesEnum.Cash)
            {
                // For example, a Cash row whose label reads " A#B " becomes "A/B" after Trim and
                // Replace; every '#' in the label is replaced.
                if (workStruct.Label.Contains("#"))
                {
                    workStruct.Label = workStruct.Label.Replace("#", "/");
                }
            }
            workStruct.DoNotDelete = PhdAdoClass.GetInt32(3);
            workStruct.TypeOfLabel = PhdAdoClass.GetString(4).Trim();
            workStruct.Note = PhdAdoClass.GetString(5).Trim();
        }

        /// <summary>
        /// Find the Product that matches the label for this product.
        /// </summary>
        /// <param name="idToFind"></param>
        override public CorpProductStruc findByLabel(CorpProductStruc idToFind)
        {
            CorpProductStruc returnVal;
            phdBaseListCl<CorpProductStruc> tmp = getByLabel(idToFind);

            // getByLabel yields at most one row, so a miss returns a new struc after Clear.
            if (tmp.Count == 1)
            {
                returnVal = tmp[0];
            }
            else
            {
                returnVal = new CorpProductStruc();
                returnVal.Clear();
            }

            return (returnVal);
        }

        /// <summary>
        /// Return a Cache that contains the list of Products that are "Cash Formulas"
        /// </summary>
        public phdBaseListCl<CorpProductStruc> GetCashFromulaProducts()
        {
            // Reloads first if hasBeenLoaded reports the cache stale or empty, then returns Clean
            // fillFromList copies of the Cash rows in workList order.
            CorpProductStruc aStruc;
            phdBaseListCl<CorpProductStruc> returnVal = new phdBaseListCl<CorpProductStruc>();

            if (hasBeenLoaded() == false)
            {
                getAll();
            }

            for (int i = 0; i < workList.Count; i++)
            {
                if (workList[i].TypeOf == Product_TypesEnum.Cash)
                {

                    aStruc = fillFromList(i);
                    returnVal.AddFromRead(aStruc);
                }
            }

            return (returnVal);
        }

        /// <summary>
        /// Add a new Product to the Product Table for a Cash Formula product. Return the Struc with the ID and the Label and 
        /// notes filled in, and insert it into the read list.
        /// </summary>
        /// <param name="caseConventionId"></param>
        /// <param name="struc"></param>
        /// <param name="readList"></param>
        /// <returns>The struct with the label, notes anc corpproductid </returns>
        public CorpProductStruc AddCashFormulaProduct(int caseConventionId, CorpProductStruc struc, ref phdBaseListCl<CorpProductStruc> readList)
        {
            // Checks the label and convention, then forces the struc to be a new Cash row and
            // saves it with setById, which also adds it to the cached workList. The saved struc is
            // then inserted into readList by label, so readList should already be sorted with
            // SortProductByLabel. The validation errors are thrown as they are, while any error
            // after the save starts is wrapped as "Adding a Cash Formula failed.".
            CorpProductStruc returnVal;
            returnVal = new CorpProductStruc();
            SortProductByLabel aComparer = new SortProductByLabel();

            returnVal.Clear();

            //Verify the Workstruct has a vallid label and convention.
            if (struc.Label == null || struc.Label == string.Empty)
            {
                throw new Exception("Attempt to add a Cash Formula Product with a missing label.");
            }
            if (caseConventionId <= 0)
            {
                throw new Exception("Attempt to add a Cash Formula Product with a missing Convention.");
            }

            //If a read list has been passed, add to that list.
            if (readList == null)
            {
                // readList is passed by ref, so a null argument is replaced here by a new list
                // that the caller receives back.
                readList = new phdBaseListCl<CorpProductStruc>();
            }

            int baseCProdNdx;

            // The id is set to -1 before the upsert; only an id above 0 coming back is accepted as
            // a successful save.
            struc.CorpProductId = -1;
            struc.Status = RecordStatus.Insert;
            struc.TypeOf = Product_TypesEnum.Cash;
            if (struc.Note == null)
            {
                struc.Note = string.Empty;
            }

            lock (lockObj)
            {
                try
                {
                    struc = setById(struc);

                    if (struc.CorpProductId > 0)
                    {
                        // Inserts in label order. For example, with readList labels "A" and "C"
                        // and a new label "B", BinarySearch returns -2, and ~(-2) puts the row at
                        // index 1.
                        baseCProdNdx = readList.BinarySearch(struc, aComparer);
                        if (baseCProdNdx >= 0)
                        {
                            if (baseCProdNdx > readList.Count)
                            {
                                readList.AddFromRead(struc);
                            }
                            else
                            {
                                readList.Insert(baseCProdNdx, struc);
                            }
                        }
                        else if (readList.Count <= 0)
                        {
                            // An empty readList makes BinarySearch return -1, and in that case the
                            // row is appended with AddFromRead rather than inserted.
                            readList.AddFromRead(struc);
                        }
                        else
                        {
                            readList.Insert(~(baseCProdNdx), struc);
                        }
                        returnVal = struc;
                    }
                    else
                    {
                        throw new Exception("Saving of Cash Formulas failed.");
                    }
                }
                catch (Exception xcp)
                {
                    throw new Exception("Adding a Cash Formula failed.", xcp);
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Save the changes in the Read List to the database using it in place of the cache list,
        /// then sort the Read List by label.
        /// </summary>
        /// <param name="readList"></param>
        public void ChangeCashFormulaProduct(ref phdBaseListCl<CorpProductStruc> readList)
        {

            // setAll works only on workList, so readList stands in as workList while each of its
            // non-Clean rows is written, and the cached list is put back in finally even if saving
            // fails. Rows that setById inserts while the swap is in place go into readList. After
            // a successful save, readList is re-sorted by label, which the label search in
            // AddCashFormulaProduct relies on.
            SortProductByLabel aComparer = new SortProductByLabel();

            lock (lockObj)
            {
                //Save off the cache list
                phdBaseListCl<CorpProductStruc> tmpList = this.workList;
                this.workList = readList;

                try
                {
                    //Save the products.
                    this.setAll();
                    readList.Sort(aComparer);
                }
                catch (Exception xcp)
                {
                    throw new Exception("Changing a Cash Formula failed.", xcp);
                }
                finally
                {
                    //restore the work list to the cache.
                    this.workList = tmpList;
                }
            }
        }

        /// <summary>
        /// /Virtuals that have been defined for custom callbacks.
        /// </summary>
        protected override void ListAddEventHandler(Object sender, CorpProductStruc data)
        {
            // Each list event is forwarded through evMgr with the data tagged "CorpProductList",
            // and then the list is marked dirty.
            PhdDbEventArgs<CorpProductStruc> evData = new PhdDbEventArgs<CorpProductStruc>(data, "CorpProductList");

            evMgr.Fire<CorpProductEvEnum, PhdDbEventArgs<CorpProductStruc>>(CorpProductEvEnum.CorpProductListChanged, this, evData);

            this.workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(Object sender, CorpProductStruc data)
        {
            PhdDbEventArgs<CorpProductStruc> evData = new PhdDbEventArgs<CorpProductStruc>(data, "CorpProductList");

            evMgr.Fire<CorpProductEvEnum, PhdDbEventArgs<CorpProductStruc>>(CorpProductEvEnum.CorpProductListChanged, this, evData);
            if (data.Status == RecordStatus.Delete)
            {
                this.WorkList.saveToDeleted(data);
            }
            this.workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(Object sender, CorpProductStruc data)
        {
            PhdDbEventArgs<CorpProductStruc> evData = new PhdDbEventArgs<CorpProductStruc>(data, "CorpProductList");

            // Deletions fire CorpProductListDeleted; additions and changes both fire
            // CorpProductListChanged.
            evMgr.Fire<CorpProductEvEnum, PhdDbEventArgs<CorpProductStruc>>(CorpProductEvEnum.CorpProductListDeleted, this, evData);

            this.workList.ListDirty = true;
        }


        protected void buildTableSchema()
        {
            // Creates the in-memory DataTable named CorpProduct and declares its six columns in
            // order; only CorpProductId gets the extra true argument. setupSqlStatements calls
            // this during construction.
            createDataTable("CorpProduct");

            buildTableSchema("CorpProductId", "int", true);
            buildTableSchema("Label", "string");
            buildTableSchema("TypeOf", "int");
            buildTableSchema("DoNotDelete", "int");
            buildTableSchema("Notes", "string");
            buildTableSchema("RowAction", "int");
        }

        /// <summary>
        /// Get the import data from the import database and import it to the main database.
        /// </summary>
        public void ImportData()
        {
            try
            {
                // Copies rows into the main database through ImportTable, using the TableName set
                // during construction and the import source named below. A PhdDbException is
                // rethrown with its message only, other exceptions pass through, and the
                // connection is closed in finally either way.
                PhdAdoClass.openConnection();
                PhdAdoClass.ImportTable(TableName, "dbo.import_CorpProduct");
            }
            catch (PhdDbException xcp)
            {
                throw new PhdDbException(xcp.Message);
            }
            finally
            {
                PhdAdoClass.closeConnection();
            }
        }

        public static bool cutoffFilter(int productId)
        {
            bool valid = true;

            return (valid);
        }

        public virtual phdBaseListCl<CorpProductStruc> getAllForModels()
        {
            // Reloads if needed, then adds the workList entries that pass modelFilterRef as they
            // are, rather than as fillFromList copies, so their Status is not reset to Clean.
            CorpProductStruc aStruc;
            phdBaseListCl<CorpProductStruc> returnVal = new phdBaseListCl<CorpProductStruc>();

            if (hasBeenLoaded() == false)
            {
                getAll();
            }

            for (int i = 0; i < workList.Count; i++)
            {
                aStruc = workList[i];
                if (modelFilterRef(ref aStruc) == true)
                { 
                    returnVal.AddFromRead(aStruc);
                }
            }

            return (returnVal);
        }

        /// <summary>
        /// Return a list holding the product with CorpProductId 0.
        /// </summary>
        public virtual phdBaseListCl<CorpProductStruc> getForEscalationModels()
        {
            // Reloads if needed, then returns a one-item list holding whatever Find returns for
            // CorpProductId 0.
            phdBaseListCl<CorpProductStruc> returnList = new phdBaseListCl<CorpProductStruc>();

            if (hasBeenLoaded() == false)
            {
                getAll();
            }

            // This is the structure for the case
            CorpProductStruc struc = workList.Find(x => x.CorpProductId == 0);
            returnList.AddFromRead(struc);

            return (returnList);
        }

        /// <summary>
        /// return True if this is a model product.
        /// The product must have a CorpProductId above 0 and either be labelled "Case" or be of
        /// a volume type (Gas or Non_Gas).
        /// </summary>
        /// <param name="struc"></param>
        private bool modelFilterRef(ref CorpProductStruc struc)
        {
            // Examples: id 5 labelled "case" passes because the label test ignores case; id 7 of
            // type Gas passes on its type; id 0 labelled "Case" fails because the id test comes
            // first. The ref parameter is only read.
            bool valid = false;

            if (struc.CorpProductId > 0)
            {
                //Product or Intracompany
                if(string.Compare(struc.Label, "Case", true) == 0) 
                {
                    valid = true;
                }
                else if ((struc.TypeOf == Product_TypesEnum.Gas) ||
                        (struc.TypeOf == Product_TypesEnum.Non_Gas))
                {
                    valid = true;
                }
            }

            return (valid);
        }

        public phdBaseListCl<CorpProductStruc> readRptTablesStandardProducts(IPhdAdo ado)
        {
            // Reads corp.RtpTablesProductList through the caller's ado across several result sets.
            // When one set runs out, NextResultSet moves on and the loop continues with that set's
            // first row. The loop ends as soon as Read finds nothing after a move, so an empty
            // result set stops the read. AddEventsOff is on during the fill and is switched off
            // again in finally, where the ado's connection is also closed.
            phdBaseListCl<CorpProductStruc> returnValue = new phdBaseListCl<CorpProductStruc>();
            bool addRows;

            CorpProductStruc struc;
            struc = new CorpProductStruc();

            ado.clearParameters();
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "corp.RtpTablesProductList";

            try
            {
                returnValue.AddEventsOff = true;
                ado.openConnection();
                ado.ExecuteReader();

                addRows = ado.Read();
                while (addRows == true)
                {
                    fillWorkStruct(ado, ref struc);
                    returnValue.AddFromRead(struc);
                    addRows = ado.Read();
                    if (addRows == false)
                    {
                        ado.NextResultSet();
                        addRows = ado.Read();
                    }
                }
            }
            finally
            {
                returnValue.AddEventsOff = false;
                ado.closeConnection();
            }
            return returnValue;
        }


        public phdBaseListCl<CorpProductStruc> readVolumeMultiProducts()
        {
            // Delegates to readVolumeCutoffProducts with the cases.readVolumeMultProducts
            // procedure; no parameters are sent.
            return (readVolumeCutoffProducts("cases.readVolumeMultProducts"));
        }


        public phdBaseListCl<CorpProductStruc> readCutoffProducts()
        {
            // Reads the cutoff products for the current user's scenario and case, as taken from
            // CurrentUserClass, and builds a new struc for each row. Exceptions propagate
            // unwrapped. The finally closes the connection only if its State is not already
            // Closed.
            phdBaseListCl<CorpProductStruc> returnVal = new phdBaseListCl<CorpProductStruc>();

            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "Cases.readCutoffProducts";

            PhdAdoClass.clearParameters();

            PhdAdoClass.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
            PhdAdoClass.AddInputParameter("inCaseId", CurrentUserClass.Instance.CurrentCaseId);

            try
            {
                PhdAdoClass.openConnection();
                PhdAdoClass.ExecuteReader();

                while (PhdAdoClass.Read() == true)
                {
                    CorpProductStruc struc = fillWorkStruct(PhdAdoClass);

                    returnVal.AddFromRead(struc);
                }
            }
            finally
            {
                if (PhdAdoClass.State != ConnectionState.Closed)
                {
                    PhdAdoClass.closeConnection();
                }
            }

            return returnVal;
        }

        internal phdBaseListCl<CorpProductStruc> readVolumeCutoffProducts(string spName)
        {
            // Runs the named procedure with no parameters on the instance's PhdAdoClass and
            // returns the rows without touching workList. One struc variable is refilled for each
            // row through the ref overload before it is added.
            phdBaseListCl<CorpProductStruc> returnVal = new phdBaseListCl<CorpProductStruc>();
            CorpProductStruc struc;
            struc = new CorpProductStruc();

            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            PhdAdoClass.CmdText = spName;

            try
            {
                PhdAdoClass.openConnection();
                PhdAdoClass.ExecuteReader();

                bool addRows = PhdAdoClass.Read();
                while (addRows == true)
                {
                    fillWorkStruct(PhdAdoClass, ref struc);
                    returnVal.AddFromRead(struc);
                    addRows = PhdAdoClass.Read();
                }
            }
            finally
            {
                if (PhdAdoClass.State != ConnectionState.Closed)
                {
                    PhdAdoClass.closeConnection();
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Read the Corp.Products into the cache using a data source whose connection has
        /// previously been opened.
        /// </summary>
        /// <param name="ado"></param>
        public void readCorpProducts(IPhdAdo ado)
        {
            // Fills the cache from the caller's ado, whose connection must already be open. A
            // current cache returns at once; otherwise workList is cleared and refilled from
            // Corp.Read_Products. Only the reader is closed in finally, which leaves the
            // connection to the caller, and AddEventsOff is reset there even on failure.
            lock (lockObj)
            {
                if (hasBeenLoaded() == true)
                {
                    return;
                }
                workList.Clear();

                CorpProductStruc aStruc;
                aStruc = new CorpProductStruc();

                ado.clearParameters();
                ado.CmdType = System.Data.CommandType.StoredProcedure;
                ado.CmdText = "Corp.Read_Products";

                try
                {
                    workList.AddEventsOff = true;
                    ado.ExecuteReader();

                    while (ado.Read())
                    {
                        fillWorkStruct(ado, ref aStruc);
                        workList.AddFromRead(aStruc);
                    }
                }
                finally
                {
                    workList.AddEventsOff = false;
                    ado.CloseReader();
                }
            }
        }

        protected void fillWorkStruct(IPhdAdo PhdAdoClass, ref CorpProductStruc workStruct)
        {
            // The parameter named PhdAdoClass hides the instance member of that name, so these
            // reads come from the ado that was passed in, using the same six-column ordinal layout
            // as the override.
            workStruct.CorpProductId = PhdAdoClass.GetInt32(0);
            workStruct.Label = PhdAdoClass.GetString(1).Trim();
            workStruct.TypeOf = (Product_TypesEnum)PhdAdoClass.GetInt32(2);
            workStruct.DoNotDelete = PhdAdoClass.GetInt32(3);
            workStruct.TypeOfLabel = PhdAdoClass.GetString(4).Trim();
            workStruct.Note = PhdAdoClass.GetString(5).Trim();
        }

        protected CorpProductStruc fillWorkStruct(IPhdAdo PhdAdoClass)
        {
            // Builds a new struc for each call, so each row added from it is a separate instance,
            // unlike callers of the ref overload, which refill one variable.
            CorpProductStruc aStruc = new CorpProductStruc();

            aStruc.CorpProductId = PhdAdoClass.GetInt32(0);
            aStruc.Label = PhdAdoClass.GetString(1).Trim();
            aStruc.TypeOf = (Product_TypesEnum)PhdAdoClass.GetInt32(2);
            aStruc.DoNotDelete = PhdAdoClass.GetInt32(3);
            aStruc.TypeOfLabel = PhdAdoClass.GetString(4).Trim();
            aStruc.Note = PhdAdoClass.GetString(5).Trim();

            return (aStruc);
        }
    }
}
