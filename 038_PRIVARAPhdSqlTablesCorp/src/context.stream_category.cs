/*
 * Loads the corp.StreamCategory table into a cached list and, while LoadWithStreams is true, also
 * nests each category's rows from corp.Stream inside it. getAll reads the table only while the
 * cached list is empty. PrepRead picks the query from LoadWithStreams, PrimeOrdinals records
 * column positions in the static StrCatOrds, and ReadRows folds the joined rows into one record
 * per category. Stream rows are built by the CorpStreamClass singleton's PrimeOrdinals and
 * primeFields, so both classes share that class's static ordinal state during a joined read. Two
 * interest-type lists are fetched from a separate defaults database whenever LoadWithStreams is
 * switched on.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// Class to encapsulate the Stream category codes used for Corp streams and interests. This class is a singleton,
    /// therefore a new instance of the class can not be created directly.
    /// </summary>
    public class CorpStreamCategoryClass : phdSqlBaseTable<CorpStreamCategoryStruc>
    {
        #region Properties  

        /// <summary>
        /// LoadInterestTypes replaces both lists with new instances, so a list obtained earlier
        /// from NetInterestList or EclInterestList is not refreshed by a reload; switching
        /// LoadWithStreams off clears the current instances in place instead.
        /// </summary>
        private List<InterestTypeClass> netInterestList { get; set; }
        private List<InterestTypeClass> eclInterestList { get; set; }
        private object lockObj;

        public PRIVARA.Common.SequenceGenerator seqGenerator;        

        /// <summary>
        /// LoadInterestTypes reads this backing field directly, while PrepRead, ReadRows and
        /// PrimeOrdinals read the property; together they decide the query shape and whether
        /// interest types are fetched.
        /// </summary>
        private bool loadWithStreams { get; set; }

        /// <summary>
        /// Get the list of NET Interest types
        /// </summary>
        public List<InterestTypeClass> NetInterestList
        {
            get
            {
                return netInterestList;
            }
        }

        /// <summary>
        /// Get the list of ECL interest types
        /// </summary>
        public List<InterestTypeClass> EclInterestList
        {
            get
            {
                return eclInterestList;
            }
        }

        /// <summary>
        /// Get/set a value indicating if this class was loaded with streams of each category. If it
        /// was, set a flag to load it with streams. If loading without the streams, setting this property
        /// will clear the list. It will have to be loaded again.
        /// </summary>
        public bool LoadWithStreams
        {
            get
            {
                return loadWithStreams;
            }
            set
            {
                loadWithStreams = value;
                // Switching off only empties the interest lists, while switching on queries them
                // again even if the flag was already on. The cached category list is not cleared
                // either way, so getAll keeps returning records in the earlier shape until that
                // list is emptied.
                if (!loadWithStreams)
                {
                    eclInterestList.Clear();
                    netInterestList.Clear();
                }
                else
                {
                    LoadInterestTypes();
                }
            }
        }

        /// <summary>
        /// Fixed reader positions used by GetInterestList; they must follow its select list order:
        /// InterestTypeId, Label, Description, TypeOf.
        /// </summary>
        private static int itc_InterestTypeIdPos = 0;
        private static int itc_LabelPos = 1;
        private static int itc_DescriptionPos = 2;
        private static int itc_TypeOfPos = 3;

        /// <summary>
        /// Built on first use of the type, and its constructor queries the interest types, so the
        /// database has to be reachable then; a failure shows up as a type initialization error.
        /// </summary>
        private static readonly CorpStreamCategoryClass
            instance = new CorpStreamCategoryClass();

        /// <summary>
        /// Get an instance of this class. This instance is shared by the entire application.
        /// </summary>
        public static CorpStreamCategoryClass CorpStreamCategoryClassInstance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Get a new instance of this class for setting up a different cnxn string.
        /// </summary>
        public static CorpStreamCategoryClass CorpStreamCategoryClassNewInstance(string dalLabel)
        {
            return new CorpStreamCategoryClass(dalLabel);
        }

        internal CorpStreamCategoryClass() :base()
        {
            // The property setter runs LoadInterestTypes, and setupSqlStatements runs it again, so
            // construction reads the interest types twice and keeps the lists from the second
            // read.
            LoadWithStreams = true;
            setupSqlStatements();
            lockObj = new object();
        }

        internal CorpStreamCategoryClass(string dalLabel) : base(dalLabel)
        {
            LoadWithStreams = true;
            setupSqlStatements();
            lockObj = new object();
        }

        /// <summary>
        /// Now check if we loaded.
        /// </summary>
        public bool hasBeenLoaded()
        {
            bool empty = false;

            // The result is true when the list holds at least one record. An empty table therefore
            // never counts as loaded and is read again on every getAll.
            if (workList != null &&  workList.Count > 0)
            {
                empty = true;
            }

            return empty;
        }
        #endregion

        #region Methods       
        /// <summary>
        /// Get all of the stream category records from the database
        /// </summary>
        /// <returns>Reference to the collection</returns>
        public override phdBaseListCl<CorpStreamCategoryStruc> getAll()
        {            
            bool opened = false;

            // A non-empty cached list is returned as is, so later database changes are not seen
            // until the list is emptied.
            if (hasBeenLoaded())
            {
                return workList;
            }

            PrepRead();
            Clear();

            try
            {
                opened = OpenConn(false);

                ReadRows();
            }
            catch (Exception exr)
            {
                throw new Exception("Unable to read the Corp.StreamCategory table.", exr);
            }
            finally
            {
                CloseConn(opened, false);
            }

            return workList;
        }

        //  Common function SetupUpdate
        //      inputs: out struc record to read and the phd ado class instance
        //      sets the parameters for the update.
        private void SetupUpdate(CorpStreamCategoryStruc struc, IPhdAdo phdAdo)
        {
            //  Define the input and out parameters;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inStreamCategoryId", struc.StreamCategoryId);
            phdAdo.AddInputParameter<int>("inCorpQualifierTypeId", struc.CorpQualifierTypeId);
            phdAdo.AddInputParameter<string>("inDisplayLabel", struc.DisplayLabel);
            // A null or empty Label is sent as the DisplayLabel, so the Label column always
            // receives a value.
            if (struc.Label == null || struc.Label == String.Empty)
            {
                struc.Label = struc.DisplayLabel;
            }
            phdAdo.AddInputParameter<string>("inLabel", struc.Label);
            // Spaces in the abbreviation are stored as underscores, e.g. "Net Income" is written
            // as "Net_Income"; fillWorkStruct reverses this on read.
            phdAdo.AddInputParameter<string>("inAbbr", struc.abbr.Replace(' ', '_'));
            phdAdo.AddInputParameter<bool>("inDoNotDelete", struc.DoNotDelete);

            // The output parameter is added last, which is why UpsertTable passes Parameters.Count
            // - 1 as its index.
            phdAdo.AddOutputParameter<int>("outAutoId");
        }

        //  Common function - UpsertTable
        //      inputs: out struc record to read and the phd ado class instance
        //      returns the result code of the stored procedure.
        private int UpsertTable(ref CorpStreamCategoryStruc struc, IPhdAdo phdAdo)
        {
            int retVal = 0;   
         
            // Set the parameters
            SetupUpdate(struc, phdAdo);

            // execute update
            retVal = phdAdo.ExecuteNonQueryOut(PhdSqlCode.UpsertStatement, CommandType.Text,
                                phdAdo.Command.Parameters.Count - 1);

            // The status becomes Clean only when the statement ran without throwing; on failure
            // the record keeps its original status.
            struc.Status = RecordStatus.Clean;

            return retVal;
        }

     

        //  Prepare the object for reading all of the table
        private void PrepRead()
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.Text;
            if (LoadWithStreams)
            {
                // The inner join drops categories that have no streams. The ordering by
                // StreamCategoryId puts each category's rows next to each other, which ReadRows
                // needs for grouping. The cs_ aliases are the column names that
                // CorpStreamClass.PrimeOrdinals looks up.
                PhdAdoClass.CmdText = "select sc.StreamCategoryId, sc.CorpQualifierTypeId, sc.DisplayLabel,\r\n" +
                "                   sc.Label, sc.Abbr, sc.DoNotDelete,\r\n" +
                "                   s.StreamId [cs_streamId], s.Label [cs_label], s.StreamType [cs_streamCategoryId], \r\n" +
                "                   s.Abbr [cs_Abbr], s.ECLInterest [cs_EclInterest], s.NetInterest [cs_NetInterest],\r\n" +
                "                   s.InputStream [cs_InputStream], s.InputInterest [cs_inputInterest],\r\n" +
                "                   s.DoNotDelete [cs_donotDelete], s.AnnualSum [cs_AnnualSum], '' [cs_TypeLabel]          \r\n" +
                "            from corp.StreamCategory sc \r\n" +
                "            inner join corp.Stream s on \r\n" +
                "              s.StreamType = sc.StreamCategoryId\r\n" +
                "            order by sc.StreamCategoryId";
            }
            else
            {
                // This plain read yields one row per category, ordered by Label rather than by id.
                PhdAdoClass.CmdText = "select sc.StreamCategoryId, sc.CorpQualifierTypeId, sc.DisplayLabel, sc.Label, sc.Abbr, sc.DoNotDelete " +
                    "from corp.[StreamCategory] sc order by sc.Label";
            }
        }

        //  Read the rows from the ADO class.
        private void ReadRows()
        {
            int curId;
            // The -1 start makes the first row always open a category, unless a category id is
            // itself -1.
            int lastId = -1;
            bool entered = false;

            PhdAdoClass.ExecuteReader();

            PrimeOrdinals();

            entered = PhdAdoClass.Read();

            while (entered)
            {
                curId = PhdAdoClass.GetInt32(StrCatOrds.streamCategoryIdPos);
                // A new category starts only when the id differs from the previous row. For
                // example, rows with ids 3, 3, 5 give category 3 with two streams and category 5
                // with one. An id that reappears later, out of order, would add a second record
                // for it.
                if (curId != lastId)
                {
                    fillWorkStruct();
                    workList.AddFromRead(workStruct);
                    lastId = curId;
                }

                // Each joined row carries one stream, which is added to the category most recently
                // started.
                if (LoadWithStreams)
                {
                    CorpStreamStruc cs = FillStreamStruc();
                    workStruct.streams.AddFromRead(cs);
                }

                entered = PhdAdoClass.Read();
            }
        }

        /// <summary>
        /// Fill the struc used to insert, update in the list of strucs from a PhdAdo
        /// </summary>

        protected override void fillWorkStruct()
        {
            workStruct = new CorpStreamCategoryStruc();

            workStruct.StreamCategoryId = PhdAdoClass.GetInt32(StrCatOrds.streamCategoryIdPos);
            workStruct.CorpQualifierTypeId = PhdAdoClass.GetInt32(StrCatOrds.corpQualifierTypeIdPos);
            workStruct.DisplayLabel = PhdAdoClass.GetString(StrCatOrds.displayLabelPos).Trim();
            workStruct.Label = PhdAdoClass.GetString(StrCatOrds.labelPos).Trim();
            // Underscores stored by SetupUpdate are turned back into spaces, so the in-memory Abbr
            // matches what the user entered.
            workStruct.Abbr = PhdAdoClass.GetString(StrCatOrds.abbrPos).Trim().Replace('_', ' ');
            workStruct.DoNotDelete = PhdAdoClass.GetBoolean(StrCatOrds.doNotDeletePos);
            // Each category gets its own empty stream list, which ReadRows fills when streams are
            // loaded.
            workStruct.streams = new phdBaseListCl<CorpStreamStruc>();
        }

        private CorpStreamStruc FillStreamStruc ()
        {
            // The stream record is built by the stream table singleton, which relies on the
            // ordinals primed in PrimeOrdinals for the current reader.
            return CorpStreamClass.CorpStreamClassInstance.primeFields(PhdAdoClass);
        }

        private void PrimeOrdinals()
        {
            // The positions go into static fields shared by every instance, so they must be primed
            // after each ExecuteReader and before reading any row.
            StrCatOrds.streamCategoryIdPos = PhdAdoClass.GetOrdinal(StrCatOrds.streamCategoryIdLbl);
            StrCatOrds.corpQualifierTypeIdPos = PhdAdoClass.GetOrdinal(StrCatOrds.corpQualifierTypeIdLbl);
            StrCatOrds.displayLabelPos = PhdAdoClass.GetOrdinal(StrCatOrds.displayLabelLbl);
            StrCatOrds.labelPos = PhdAdoClass.GetOrdinal(StrCatOrds.labelLbl);
            StrCatOrds.abbrPos = PhdAdoClass.GetOrdinal(StrCatOrds.abbrLbl);
            StrCatOrds.doNotDeletePos = PhdAdoClass.GetOrdinal(StrCatOrds.doNotDeleteLbl);
            if (LoadWithStreams)
            {
                // Stream column positions are needed only for the joined query; the plain query
                // has no cs_ columns.
                CorpStreamClass.CorpStreamClassInstance.PrimeOrdinals(PhdAdoClass);
            }
        }
        /// <summary>
        /// set all the sql statements based on the table name.
        /// </summary>
        private void setupSqlStatements()
        {
            TableName = "StreamCategory";
                   
            buildTableSchema();

            LoadInterestTypes();

            seqGenerator = new SequenceGenerator(-1, -1);
        }

        private void LoadInterestTypes()
        {
            // Fresh empty lists are assigned first, so both lists exist even when interest types
            // are not loaded.
            netInterestList = new List<InterestTypeClass>();
            eclInterestList = new List<InterestTypeClass>();
            if (!loadWithStreams)
            {
                return;
            }
            // Each call runs the same query with TypeOf fixed at 1, so both lists are filled from
            // identical rows as separate instances.
            netInterestList = GetInterestList();

            eclInterestList = GetInterestList();
        }
        /// <summary>
        /// Use a binary search to find a stream category record
        /// </summary>
        /// <param name="idToFind"></param>
        /// <returns></returns>
        public override CorpStreamCategoryStruc findByLabel(CorpStreamCategoryStruc idToFind)
        {
            int indx;
            CorpStreamCategoryStruc retStruc;

            // An empty list raises an error here instead of triggering a load, so getAll must have
            // run first.
            if (workList.Count <= 0)
            {
                throw new System.Exception("Attempt to locate a record with an empty list. Reload the list and try again.");
            }

            // get the item
            indx = workList.BinarySearch(idToFind);
            // A negative index means no match, and a cleared new record is returned rather than
            // null.
            if (indx >= 0)
            {
                retStruc = workList[indx];
            }
            else
            {
                retStruc = new CorpStreamCategoryStruc();
                retStruc.Clear();
            }

            return retStruc;
        }

        /// <summary>
        /// Find a stream category record by the abbreviation.
        /// </summary>
        public CorpStreamCategoryStruc findByAbbr(CorpStreamCategoryStruc idToFind)
        {
            CorpStreamCategoryStruc retStruc = new CorpStreamCategoryStruc();

            if (workList.Count <= 0)
            {
                throw new System.Exception("Attempt to locate a record with an empty list. Reload the list and try again.");
            }
            retStruc.Clear();

            for (int i = 0; i < workList.Count; i++)
            {
                // The comparison ignores case and the first match wins. For example, "net income"
                // finds "Net Income". Stored abbreviations use spaces, so a search key with
                // underscores will not match.
                if (string.Compare(idToFind.Abbr, workList[i].Abbr, true) == 0)
                {
                    retStruc = workList[i];
                    break;
                }
            }
            return retStruc;
        }
        #endregion

        #region EventHandlers
        protected override void ListAddEventHandler(object sender, CorpStreamCategoryStruc data)
        {
            var e = new PhdDbEventArgs<CorpStreamCategoryStruc>(data, "StreamCategoryList");
            evMgr.Fire(StreamCategoryEvEnum.StreamCategoryListAdded, this, e);
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, CorpStreamCategoryStruc data)
        {
            var e = new PhdDbEventArgs<CorpStreamCategoryStruc>(data, "StreamCategoryList");
            evMgr.Fire(StreamCategoryEvEnum.StreamCategoryListChanged, this, e);                
            if (data.Status == RecordStatus.Delete )
            {
                // A record changed to Delete status is moved to the deleted list so that it can
                // still be acted on when the list is saved.
                WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, CorpStreamCategoryStruc data)
        {
            var e = new PhdDbEventArgs<CorpStreamCategoryStruc>(data, "StreamCategoryList");
            evMgr.Fire(StreamCategoryEvEnum.StreamCategoryListDeleted, this, e);
            workList.ListDirty = true;
        }
        #endregion

        #region SqlObjects

        //  Build table schema
        protected void buildTableSchema()
        {
            createDataTable("StreamCategory");
            buildTableSchema("StreamCategoryId", "int", true);
            buildTableSchema("DisplayLabel", "string");
            buildTableSchema("Label", "string");
            buildTableSchema("DoNotDelete", "bool");
            buildTableSchema("RowAction", "int");
        }
        #endregion
        #region Miscellaneous
        /// <summary>
        /// Using SQL server extraction in select statement. Not recommended for use with other
        /// database sources.
        /// </summary>
        public List<InterestTypeClass> GetInterestList()
        {
            bool opened = false;
            List<InterestTypeClass> list = new List<InterestTypeClass>();

            PhdAdoClass.clearParameters();
            // The type filter is always 1 here; no other value is passed.
            PhdAdoClass.AddInputParameter<int>("inTypeOf", 1);        
            PhdAdoClass.CmdType = CommandType.Text;
            // The three-part name reads from another SQL Server database on the same connection,
            // which is why the summary warns against other sources.
            PhdAdoClass.CmdText = "select loit.InterestTypeId, loit.Label, loit.Description, loit.TypeOf\r\n" +
                "          from PhdDefaults.Labels.OwnerInterestType loit \r\n" +
                "          where loit.TypeOf = @inTypeOf\r\n" +
                "          order by loit.InterestTypeId;";
           
            try
            {
                // The connection is opened and closed here, so this method can run on its own, as
                // it does during construction.
                opened = OpenConn(false);

                PhdAdoClass.ExecuteReader();
                while (PhdAdoClass.Read())
                {
                    InterestTypeClass itc = new InterestTypeClass();
                    itc.InterestTypeId = PhdAdoClass.GetInt32(itc_InterestTypeIdPos);
                    itc.Label = PhdAdoClass.GetString(itc_LabelPos).Trim();
                    itc.Description = PhdAdoClass.GetString(itc_DescriptionPos).Trim();
                    itc.TypeOf = PhdAdoClass.GetInt32(itc_TypeOfPos);
                    list.Add(itc);
                } 
            }
            catch (Exception exr)
            {
                throw new Exception("Unable to load the Interest Types.", exr);
            }
            finally
            {
                CloseConn(opened, false);
            }

            return list;
        }
        #endregion
    }

    /// <summary>
    /// Define the static ordinal positions for reading from the database.
    /// </summary>
    class StrCatOrds
    {
        /// <summary>
        /// These positions are static and are set by CorpStreamCategoryClass.PrimeOrdinals; all
        /// instances share them.
        /// </summary>
        internal static int streamCategoryIdPos;
        internal static int corpQualifierTypeIdPos;
        internal static int displayLabelPos;
        internal static int labelPos;
        internal static int abbrPos;
        internal static int doNotDeletePos;

        /// <summary>
        /// These are the column names looked up in the reader; both queries return columns under
        /// these names.
        /// </summary>
        internal const string streamCategoryIdLbl = "streamCategoryId";
        internal const string corpQualifierTypeIdLbl = "corpQualifierTypeId";
        internal const string displayLabelLbl = "DisplayLabel";
        internal const string labelLbl = "label";
        internal const string abbrLbl = "abbr";
        internal const string doNotDeleteLbl = "doNotDelete";
    }

    public class InterestTypeClass
    {
        public int InterestTypeId { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public int TypeOf { get; set; }
    }
}
