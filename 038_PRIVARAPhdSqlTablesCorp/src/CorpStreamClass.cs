using System;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.EventManager;
using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// This class will manage the CorpStream table. This table tracks outputs from the corporation that are not related to ownership. Each 
    /// stream - this class maintains list of streams and processes updates. This is a singleton class that is accessed using the 
    /// CorpStreamClassInstance property.
    /// </summary>
    public class CorpStreamClass : phdSqlBaseTable<CorpStreamStruc>
    {
        #region Properties    
        private static readonly CorpStreamClass 
            instance = new CorpStreamClass();      

        public PRIVARA.Common.SequenceGenerator seqGenerator;

        private object lockObj;

        #region Get/Set
        /// <summary>
        /// Get a new instance to this class
        /// </summary>
        public static CorpStreamClass CorpStreamClassInstance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Get a new instance of this class for setting up a different cnxn string.
        /// </summary>
        /// <returns></returns>
        public static CorpStreamClass CorpStreamClassNewInstance(string dalLabel)
        {
            return new CorpStreamClass(dalLabel);
        }
        #endregion

        internal CorpStreamClass() : base()
        {
            setupSqlStatements();
            lockObj = new object();
            // Only the default instance sets the generator here. setupSqlStatements has already
            // created one for both constructors.
            seqGenerator = new SequenceGenerator(-1, -1);
        }

        internal CorpStreamClass(string dalLabel) : base(dalLabel)
        {
            setupSqlStatements();           
            lockObj = new object();
        }

       

        /// <summary>
        /// Determine if the list has already been loaded, and therefore should skip the load function
        /// </summary>
        public bool hasBeenLoaded()
        {
            // The cache counts as current only when the update-guid check reports corp.stream as
            // current and the list also holds rows. An empty table is therefore always reloaded.
            bool exists = UpdateGuidList.readIsCurrent("corp", "stream");
            if (exists)
            {
                if (workList == null || workList.Count < 1)
                {
                    exists = false;
                }
            }
            return exists;
        }

       
        #endregion

        #region Methods

        //  Read all the records in the table
        public override phdBaseListCl<CorpStreamStruc> getAll()
        {               
            bool opened = false;

            if (hasBeenLoaded())
            {
                return workList;
            }

            // Clear runs before the read, so if the read fails the list is left empty.
            PrepRead(PhdAdoClass);
            Clear();

            try
            {
                opened = OpenConn(false);

                ReadRows(PhdAdoClass);
                PhdAdoClass.CloseReader();
            }
            catch (Exception exr)
            {
                throw new Exception("Unable to read the Corp. Stream table", exr);
            }
            finally
            {
                CloseConn(opened, false);
            }

            return workList;           
        }

        /// <summary>
        /// Return all of the records for a requested stream type.
        /// </summary>
        /// <param name="streamCategoryId">Type of stream to retrieve</param>
        /// <returns>The list of streams that the caller wants.</returns>
        public phdBaseListCl<CorpStreamStruc> getByStreamType(int streamCategoryId)
        {
            CorpStreamStruc struc = new CorpStreamStruc();
            struc.StreamCategoryId = streamCategoryId;

            return getByStreamType(struc);
        }

        //  Instantiate a list and add the record
        public phdBaseListCl<CorpStreamStruc> getByStreamType(CorpStreamStruc struc)
        {
            CorpStreamStruc Temp = null;
            phdBaseListCl<CorpStreamStruc> ListWork = new phdBaseListCl<CorpStreamStruc>();

            bool found = false;
            if (!hasBeenLoaded())
            {
                getAll();
            }
            // Returns every stream with the matching category id. When there is no match, the list
            // holds one default record instead of being empty.
            for ( int i = 0; i < workList.Count; i++)
            {
                if (workList[i].StreamCategoryId == struc.StreamCategoryId)
                {
                    Temp = workList[i];
                    ListWork.AddFromRead(Temp);
                    found = true;
                }
            }

            if (!found)
            {
                Temp = new CorpStreamStruc();
                ListWork.AddFromRead(Temp);
            }

            return ListWork;
        }

        //  Instantiate a list and add the record
        public override phdBaseListCl<CorpStreamStruc> getByPk(CorpStreamStruc struc)
        {            
            phdBaseListCl<CorpStreamStruc> ListWork = new phdBaseListCl<CorpStreamStruc>();
            CorpStreamStruc Temp = null;

            if (!hasBeenLoaded())
            {
                getAll();
            }

            // Requires workList to be sorted the way CorpStreamStruc compares, since BinarySearch
            // gives meaningless results on an unsorted list.
            int pos = workList.BinarySearch(struc);
            if (pos >= 0)
            {
                Temp = workList[pos];
            }
            else
            {
                Temp = new CorpStreamStruc();                
            }
            ListWork.AddFromRead(Temp);
            return ListWork;
        }

        //  Instantiate a list and add the record
        public override phdBaseListCl<CorpStreamStruc> getByLabel(CorpStreamStruc struc)
        {
            CorpStreamStruc Temp = null;
            phdBaseListCl<CorpStreamStruc> ListWork = new phdBaseListCl<CorpStreamStruc>();

            bool found = false;
            
            if (!hasBeenLoaded())
            {
                getAll();
            }
            for ( int i = 0; i < workList.Count; i++)
            {
                // Label and Abbr are compared with ordinal, case-sensitive string equality. Labels
                // are stored with underscores turned into spaces and trimmed, so the search value
                // has to match that form.
                if (workList[i].Label == struc.Label)
                {
                    Temp = workList[i];
                    ListWork.AddFromRead(Temp);
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                Temp = new CorpStreamStruc();
                ListWork.AddFromRead(Temp);
            }

            return ListWork;
        }

        //  Instantiate a list and add the record
        public phdBaseListCl<CorpStreamStruc> getByAbbr(CorpStreamStruc struc)
        {
            CorpStreamStruc Temp = null;
            phdBaseListCl<CorpStreamStruc> ListWork = new phdBaseListCl<CorpStreamStruc>();

            bool found = false;

            if (!hasBeenLoaded())
            {
                getAll();
            }
            for (int i = 0; i < workList.Count; i++)
            {
                if (workList[i].Abbr == struc.Abbr)
                {
                    Temp = workList[i];
                    ListWork.AddFromRead(Temp);
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                Temp = new CorpStreamStruc();
                ListWork.AddFromRead(Temp);
            }

            return ListWork;
        }

        //  Create the list as it is needed for a transaction list processing.
        public override void setAll()
        {
            // Order matters here. Deletes run first, both queued ones and records flagged in the
            // list, then updates, then inserts. Running deletes before inserts lets a new row take
            // a label or abbreviation that a deleted row was using.
            lock (lockObj)
            {

                CorpStreamStruc struc = new CorpStreamStruc();
                bool opened = false;

                try
                {
                    opened = OpenConn(true);

                    // The deleted list is walked from the end. DeleteStream does not remove items,
                    // so the order only decides which delete reaches the database first.
                    for (int i = workList.DeletedList.Count - 1; i >= 0; i--)
                    {
                        struc = workList.DeletedList[i];
                        DeleteStream(struc);
                    }
                    workList.DeletedList.Clear();

                    for (int i = 0; i < workList.Count; i++)
                    {
                        struc = workList[i];
                        if (struc.Status == RecordStatus.Delete)
                        {
                            DeleteStream(struc);
                        }
                    }

                    for (int i = 0; i < workList.Count; i++)
                    {
                        struc = workList[i];
                        if (struc.Status == RecordStatus.Change)
                        {
                            UpsertStream(ref struc, PhdAdoClass);
                            workList[i] = struc;
                        }
                    }

                    for (int i = 0; i < workList.Count; i++)
                    {
                        struc = workList[i];
                        if (struc.Status == RecordStatus.Insert)
                        {
                            // For a new record, the value returned by the upsert is stored as
                            // StreamId, replacing the temporary id.
                            struc.StreamId = UpsertStream(ref struc, PhdAdoClass);
                            workList[i] = struc;
                        }
                    }
                }
                catch (Exception exr)
                {
                    // if caused by the server, report this message instead and throw this exception to the 
                    // caller.
                    PhdAdoClass.TransactionError = true;
                    // Only the message is rethrown, so the inner exception and stack trace are
                    // lost. TransactionError is set so the finally block skips the reload.
                    throw new Exception(exr.Message);
                }
                finally
                {
                    // Closing with true ends the transaction that OpenConn(true) opened. When
                    // there was no error, the list is then reloaded so it holds ids and rows as
                    // the server has them.
                    CloseConn(opened, true);
                    if (!PhdAdoClass.TransactionError)
                    {
                        workList.Clear();
                        getAll();
                    }
                }
            }
        }

        //  Add, update, delete the target record.
        public override CorpStreamStruc setById(CorpStreamStruc struc)
        {
            bool opened = false;
            lock (lockObj)
            {
                try
                {
                    opened = OpenConn(false);

                    switch (struc.Status)
                    {
                        case RecordStatus.Insert:
                            {
                                struc.StreamId = UpsertStream(ref struc, PhdAdoClass);
                                break;
                            }

                        case RecordStatus.Change:
                            {
                                UpsertStream(ref struc, PhdAdoClass);
                                break;
                            }

                        case RecordStatus.Delete:
                            {
                                DeleteStream(struc);
                                break;
                            }
                    }
                }
                catch (Exception exr)
                {
                    // if caused by the server, report this message instead and throw this exception to the 
                    // caller.
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(exr.Message);
                }
                finally
                {
                    CloseConn(opened, false);
                }
            }
            return struc;
        }
        
        //  Delete the selected record.
        private void DeleteStream(CorpStreamStruc struc)
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inStreamId", struc.StreamId);

            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = "delete from corp.Stream \r\n" +
            "            where (streamId = @inStreamId);";

            PhdAdoClass.ExecuteNonQuery();
        }

        //  Common function to add or update a record in the database
        private int UpsertStream(ref CorpStreamStruc struc, IPhdAdo phdAdo)
        {
            int retVal;
            // A new record must already have a non-zero StreamId, usually a negative temporary id
            // from seqGenerator. Zero is rejected before anything reaches the database.
            if (struc.StreamId == 0 && struc.Status == RecordStatus.Insert)
            {
                throw new Exception("Attempt to insert a record into the Corp Stream table with an ID of Zero.");
            }
          
            // Set the parameters
            SetupUpdate(struc, phdAdo);

            // execute update
            retVal = phdAdo.ExecuteNonQueryOut("corp.upsert_Streams", CommandType.StoredProcedure,
                         phdAdo.Command.Parameters.Count - 1);

            struc.Status = RecordStatus.Clean;
            return retVal;
        }
        #endregion


        #region SqlWork
        //   Common function to set up parameters for insert and update operations
        private void SetupUpdate(CorpStreamStruc struc, IPhdAdo phdAdo)
        {
            //  Define the input and out parameters;
            phdAdo.clearParameters();

            phdAdo.AddInputParameter<int>("inStreamId", struc.StreamId);
            phdAdo.AddInputParameter<string>("inLabel", struc.label);
            phdAdo.AddInputParameter<string>("inAbbr", struc.abbr);
            phdAdo.AddInputParameter<int>("inStreamType", struc.StreamCategoryId);
            phdAdo.AddInputParameter<int>("inECLInterest", struc.ECLInterest);
            phdAdo.AddInputParameter<int>("inNetInterest", struc.NetInterest);
            phdAdo.AddInputParameter<int>("inInputStream", struc.InputStream);
            phdAdo.AddInputParameter<int>("inInputInterest", struc.InputInterest);
            phdAdo.AddInputParameter<int>("inDoNotDelete", struc.DoNotDelete);
            phdAdo.AddInputParameter<bool>("inAnnualSum", struc.AnnualSum);
            // The record status is passed as RowAction so the stored procedure can choose between
            // insert and update.
            phdAdo.AddInputParameter<int>("inRowAction", (int)struc.Status);  
            phdAdo.AddOutputParameter<int>("outAutoId");

        }

        /// <summary>
        /// Common function to prepare to read the table.
        /// </summary>
        /// <param name="streamId">Optional record ID to locate.</param>
        private void PrepRead(IPhdAdo PhdAdoClass, int streamId = -1)
        {
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdText = "corp.read_Streams";
        }

        //   Common function to read the rows from the table.
        private void ReadRows(IPhdAdo PhdAdoClass)
        {
            PhdAdoClass.ExecuteReader();
            PrimeOrdinals(PhdAdoClass);

            while (PhdAdoClass.Read())
            {
                fillWorkStruct(PhdAdoClass);
                workList.AddFromRead(workStruct);
            }
        }

        /// <summary>
        /// Fill the struc used to insert, update in the list of strucs from a PhdAdo
        /// </summary>
        protected override void fillWorkStruct()
        {
            workStruct = primeFields(PhdAdoClass);
        }


       
        #endregion
        #region SqlObjects
        /// <summary>
        /// Set up the sql statements for accessing the table.
        /// </summary>
        private void setupSqlStatements()
        {
            TableName = "Stream";
           
            buildTableSchema();

            seqGenerator = new SequenceGenerator(-1, -1);
        }
        #endregion

        /// <summary>
        /// Use a binary search to find a stream record
        /// </summary>
        /// <param name="idToFind"></param>
        /// <returns></returns>
        public override CorpStreamStruc findByLabel(CorpStreamStruc idToFind)
        {
            CorpStreamStruc retStruc = null;
            int indx = 0;

            if (workList.Count <= 0)
            {
                 getByLabel(idToFind);
                 indx = workList.BinarySearch(idToFind);
            }
            else
            {
                // If the search misses, getByLabel reloads the list if it is out of date, and the
                // search runs again. getByLabel's result is not used.
                indx = workList.BinarySearch(idToFind);
                if (indx < 0)
                {
                    getByLabel(idToFind);
                    indx = workList.BinarySearch(idToFind);
                }

            }

            if (workList.Count <= 0 || indx < 0)
            {
                retStruc = new CorpStreamStruc();
                   retStruc.Clear();
            }
            else
            {
                retStruc = workList[indx];
            }
            return retStruc;
        }
        #region EventHandlers
        protected override void ListAddEventHandler(object sender, CorpStreamStruc data)
        {
            var e = new PhdDbEventArgs<CorpStreamStruc>(data, "StreamList");
            // Adding a stream fires the Changed event; there is no separate Added event.
            evMgr.Fire(CorpStreamEvEnum.CorpStreamListChanged, this, e);
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, CorpStreamStruc data)
        {
            var e = new PhdDbEventArgs<CorpStreamStruc>(data, "StreamList");
            evMgr.Fire(CorpStreamEvEnum.CorpStreamListChanged, this, e);
            if (data.Status == RecordStatus.Delete)
            {
                WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, CorpStreamStruc data)
        {
            var e = new PhdDbEventArgs<CorpStreamStruc>(data, "StreamList");
            evMgr.Fire(CorpStreamEvEnum.CorpStreamListDeleted, this, e);
            workList.ListDirty = true;
        }

        #endregion

        #region SqlObjects
        //  Build table schema
        protected void buildTableSchema()
        {
            createDataTable("Stream");
            buildTableSchema("StreamId", "int", true);
            buildTableSchema("Label", "string");
            buildTableSchema("Abbr", "string");
            buildTableSchema("StreamType", "int");
            buildTableSchema("DoNotDelete", "int");
            buildTableSchema("RowAction", "int");
        } 
        #endregion

        #region Other Classes
        /// <summary>
        /// Common function to read the rows from the table. This function does not take an open connection; it uses the connection of the calling
        /// function.
        /// </summary>
        internal void GetAll(IPhdAdo ado)
        {
            // Reuses the caller's open connection and reader, and so it never opens or closes the
            // connection itself. Only the reader is closed afterwards.
            if (hasBeenLoaded())
            {
                return;
            }

            PrepRead(ado);
            workList.Clear();

            try
            {
                ReadRows(ado);
            }
            catch (Exception exr)
            {
                throw new Exception("Load of Streams failed, Current Case.", exr);
            }
            finally
            {
                ado.CloseReader();
            }
        }

        /// <summary>
        /// Fill the struc used to insert, update in the list of strucs from a PhdAdo
        /// </summary>
        protected void fillWorkStruct(IPhdAdo PhdAdoClass)
        {
            workStruct = primeFields(PhdAdoClass);
        }

        /// <summary>
        /// Common function to prime the ordinal positions from the ADO reader
        /// </summary>
        internal void PrimeOrdinals(IPhdAdo PhdAdoClass)
        {
            // These column names must match the cs_ aliases in both corp.read_Streams and the
            // stream-category join query, because both readers go through primeFields.
            CorpStreamOrds.cs_streamIdPos = PhdAdoClass.GetOrdinal("cs_streamId");
            CorpStreamOrds.cs_labelPos = PhdAdoClass.GetOrdinal("cs_Label");
            CorpStreamOrds.cs_abbrPos = PhdAdoClass.GetOrdinal("cs_abbr");
            CorpStreamOrds.cs_streamCategoryIdPos = PhdAdoClass.GetOrdinal("cs_streamCategoryId");
            CorpStreamOrds.cs_eclInterestPos = PhdAdoClass.GetOrdinal("cs_eclInterest");
            CorpStreamOrds.cs_netInterestPos = PhdAdoClass.GetOrdinal("cs_netInterest");
            CorpStreamOrds.cs_inputStreamPos = PhdAdoClass.GetOrdinal("cs_inputStream");
            CorpStreamOrds.cs_inputInterestPos = PhdAdoClass.GetOrdinal("cs_inputInterest");
            CorpStreamOrds.cs_doNotDeletePos = PhdAdoClass.GetOrdinal("cs_doNotDelete");
            CorpStreamOrds.cs_typeLabelPos = PhdAdoClass.GetOrdinal("cs_typeLabel");
            CorpStreamOrds.cs_annualSumPos = PhdAdoClass.GetOrdinal("cs_annualSum");
        }

        //  Common function to set the fields in the new struc from the PhdAdo fields
        internal CorpStreamStruc primeFields(IPhdAdo PhdAdoClass)
        {
            return new CorpStreamStruc
            {
                StreamId = PhdAdoClass.GetInt32(CorpStreamOrds.cs_streamIdPos),
                Label = PhdAdoClass.GetString(CorpStreamOrds.cs_labelPos).Replace('_', ' ').Trim(),
                Abbr = PhdAdoClass.GetString(CorpStreamOrds.cs_abbrPos).Trim(),
                StreamCategoryId = PhdAdoClass.GetInt32(CorpStreamOrds.cs_streamCategoryIdPos),
                ECLInterest = PhdAdoClass.GetInt32(CorpStreamOrds.cs_eclInterestPos),
                NetInterest = PhdAdoClass.GetInt32(CorpStreamOrds.cs_netInterestPos),
                InputStream = PhdAdoClass.GetInt32(CorpStreamOrds.cs_inputStreamPos),
                InputInterest = PhdAdoClass.GetInt32(CorpStreamOrds.cs_inputInterestPos),
                DoNotDelete = PhdAdoClass.GetInt32(CorpStreamOrds.cs_doNotDeletePos),
                TypeLabel = String.Empty,
                AnnualSum = PhdAdoClass.GetBoolean(CorpStreamOrds.cs_annualSumPos)
            };
        }
        #endregion

        internal void SetStreams(IPhdAdo ado, phdBaseListCl<CorpStreamStruc> streams)
        {
            // Temporarily swaps in the caller's ado and stream list so that setAll saves them
            // inside the caller's transaction, then puts the originals back, even if setAll
            // throws.
            IPhdAdo phdAdo = PhdAdoClass;
            phdBaseListCl<CorpStreamStruc> lst = workList;

            PhdAdoClass = ado;
            workList = streams;
            try
            {
                setAll();
            }
            finally
            {
                workList = lst;
                PhdAdoClass = phdAdo;
            }
        }
    }
}   
