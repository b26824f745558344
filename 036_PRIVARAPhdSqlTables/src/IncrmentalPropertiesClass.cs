/*
 * Loads, caches and writes per-case incremental property flags for a scenario through the DAL
 * object inherited from phdSqlBaseTable. A read prepares a stored procedure or text command on
 * PhdAdoClass and runs it between OpenConn and CloseConn, mostly under lockObj. PrimeOrdinals maps
 * the columns into static IncrPropLabelConst positions, and fillPropWorkStruct builds each struct,
 * taking its labels from the IncrPropertyLabelsClass work list. The read paths that build structs
 * load that label list first when it is empty, because PrimeLabels indexes it by fixed position. A
 * write copies structs into the inherited WorkTable with PrimeRow and sends the table to
 * cases.Upsert_IncrementalProperties, and an "IncrementalTreeSaved" event resets the cached
 * graphStruc.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Lookups and insertions use BinarySearch on workList, so their results depend on the list
    /// being ordered the way the struct compares.
    /// </summary>
    public class IncrmentalPropertiesClass : phdSqlBaseTable<IncrementalPropertiesStruc>
    {
        #region "singleton pattern"
        /// <summary>
        /// Shared instance built with the parameterless constructor, which also uses the shared
        /// label-list instance.
        /// </summary>
        private static readonly IncrmentalPropertiesClass instance = new IncrmentalPropertiesClass();
        public static IncrmentalPropertiesClass IncrmentalPropertiesClassInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Returns a new, separate object bound to the given DAL label rather than the singleton,
        /// with its own label list and work list.
        /// </summary>
        public static IncrmentalPropertiesClass IncrmentalPropertiesClassNewInstance(string dalLabel)
        {
            return new IncrmentalPropertiesClass(dalLabel);
        }
        #endregion
        #region "members"
        /// <summary>
        /// Listener that SetupEvents registers with evMgr. It points at ClearStructure.
        /// </summary>
        private Func<object, PhdEventArgs<int>, bool> TreeSaved;
        private IncrPropertyLabelsClass incrPropertyLabels;
        /// <summary>
        /// Last struct read by GetCaseStaticProperites. ClearStructure clears it, or creates it if
        /// none has been read yet.
        /// </summary>
        private IncrementalPropertiesStruc graphStruc;

        private CurrentUserClass currentUser;
        /// <summary>
        /// Guards the read and write sections that run commands on the shared PhdAdoClass, whose
        /// parameters, command text and WorkTable every method reuses.
        /// </summary>
        private object lockObj;
        public SequenceGenerator seqGenerator;
        /// <summary>
        /// Sent as the inGrpType parameter and written into the GroupType column at position 0 of
        /// every row that PrimeRow builds. It is static, so all instances share it.
        /// </summary>
        private static int IncrementalId = 8;
        #endregion



        #region "constructor code"
        internal IncrmentalPropertiesClass()
        {
            // Must run before anything writes: it sets TableName and builds the WorkTable schema
            // that PrimeRow later fills by position.
            setupSqlStatements();
            lockObj = new object();
            currentUser = CurrentUserClass.Instance;
            incrPropertyLabels = IncrPropertyLabelsClass.IncrPropertyLabelsClassInstance;
            // Each constructed instance registers its own listener, so the singleton and every
            // instance from IncrmentalPropertiesClassNewInstance react to the event.
            SetupEvents();
        }

        /// <summary>
        /// Unlike the default constructor, this one reads its property labels through the same
        /// dal label.
        /// </summary>
        internal IncrmentalPropertiesClass(string dalLabel) : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
            currentUser = CurrentUserClass.Instance;
            incrPropertyLabels = IncrPropertyLabelsClass.IncrPropertyLabelsClassNewInstance(dalLabel);
            SetupEvents();
        }

        #endregion

        #region "events"
        private void SetupEvents()
        {
            TreeSaved = ClearStructure;
            evMgr.addEventListner("IncrementalTreeSaved", TreeSaved);
        }

        /// <summary>
        /// Always returns true after resetting graphStruc: it creates a struct when none exists and
        /// otherwise calls Clear on the existing one. The event's integer argument is not used.
        /// </summary>
        private bool ClearStructure(object sender, PhdEventArgs<int> args)
        {
          
            if (graphStruc == null)
            {
                graphStruc = new IncrementalPropertiesStruc();
            }
            else
            {
                graphStruc.Clear();
            }
            return true;
        }
        #endregion

        #region "class functions"
        /// <summary>
        /// Reloads the list with every case of the current user's scenario through
        /// Links.IncrementalPropertiesAll. doTheRead clears base.WorkList before reading, so
        /// entries held before the call are not kept.
        /// </summary>
        public override phdBaseListCl<IncrementalPropertiesStruc> getAll()
        {
            if (incrPropertyLabels.WorkList.Count <= 0)
            {
                incrPropertyLabels.getAll();
            }
            PrepRead();
            doTheRead();
            return workList;
        }

        public virtual phdBaseListCl<IncrementalPropertiesStruc> getAllWStreams(int CaseId = 0)
        {
            if (incrPropertyLabels.WorkList.Count <= 0)
            {
                incrPropertyLabels.getAll();
            }
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.CmdType = CommandType.StoredProcedure;

            if (CaseId > 0)
            {
                base.PhdAdoClass.AddInputParameter("inGrpType", IncrementalId);
                base.PhdAdoClass.AddInputParameter("inScenId", currentUser.ScenarioId);
                base.PhdAdoClass.AddInputParameter("inCaseId", CaseId);
                base.PhdAdoClass.CmdText = "links.readPropertiesOneBranch";
            }
            else
            {
                base.PhdAdoClass.AddInputParameter("@dummyPara", 0);
                base.PhdAdoClass.CmdText = "Links.readPropertiesAll";
            }

            doTheRead();
            return workList;
        }

        /// <summary>
        /// Ignores the cached list and reads the case from disk through GetCaseStaticProperites,
        /// which also stores it in graphStruc. It then replaces workList's contents with that
        /// single struct.
        /// </summary>
        public override phdBaseListCl<IncrementalPropertiesStruc> getByPk(IncrementalPropertiesStruc struc)
        {
            if (incrPropertyLabels.WorkList.Count <= 0)
            {
                incrPropertyLabels.getAll();
            }
            IncrementalPropertiesStruc graph = GetCaseStaticProperites(struc);
            workList.Clear();
            workList.Add(graph);

            return workList;
        }

        /// <summary>
        /// Reads one case through links.IncrementalProperties. When ReadSingle comes back with a
        /// CorpScenarioId of 0 or less, the case is treated as not stored. A default struct is then
        /// built from the requested ids, given labels and the stream categories from
        /// getDefaultStreamList, and inserted into workList. A row that is found has already been
        /// added to workList by ReadSingleRow.
        /// </summary>
        public IncrementalPropertiesStruc getCaseProperites (IncrementalPropertiesStruc struc)
        {
            IncrementalPropertiesStruc graph = null;
            if (incrPropertyLabels.WorkList.Count <= 0)
            {
                incrPropertyLabels.getAll();
            }
            PrepRead(struc.CorpScenarioId, struc.CaseId);
            graph = ReadSingle();
            if (graph.CorpScenarioId <= 0)
            {
                graph.CorpScenarioId = struc.CorpScenarioId;
                graph.CaseId = struc.CaseId;
                PrimeLabels(ref graph);
                graph.StreamProperties = getDefaultStreamList(graph.CorpScenarioId, graph.CaseId);
                AddToList(graph);

            }

            return graph;
        }

        /// <summary>
        /// Works like the one-argument overload but runs on the caller's ado. PhdAdoClass is
        /// swapped to that ado for the read, so getDefaultStreamList also uses it, and the previous
        /// object saved in tempAdo is put back before returning.
        /// </summary>
        public IncrementalPropertiesStruc getCaseProperites(IncrementalPropertiesStruc struc, IPhdAdo ado)
        {
            IPhdAdo tempAdo = base.PhdAdoClass;
            IncrementalPropertiesStruc graph =null;
            
            if (incrPropertyLabels.WorkList.Count <= 0)
            {
                incrPropertyLabels.getAll();
            }
            base.PhdAdoClass = ado;
            PrepRead(struc.CorpScenarioId, struc.CaseId);
            
            graph = ReadSingle();
            if (graph.CorpScenarioId <= 0)
            {
                graph.CorpScenarioId = struc.CorpScenarioId;
                graph.CaseId = struc.CaseId;
                PrimeLabels(ref graph);
                graph.StreamProperties = getDefaultStreamList(graph.CorpScenarioId, graph.CaseId);
                AddToList(graph);

            }
            base.PhdAdoClass = tempAdo;
            return graph;
        }

        /// <summary>
        /// Reads from disk on every call and caches the result in graphStruc, the field that
        /// ClearStructure resets.
        /// </summary>
        public IncrementalPropertiesStruc GetCaseStaticProperites (IncrementalPropertiesStruc struc)
        {
            graphStruc = GetCaseStaticProperitesDisk(struc);
            return graphStruc;
        }

        /// <summary>
        /// Runs cases.loadIncrPropertiesByScenCase for the requested scenario and case. A found row
        /// is mapped by fillPropWorkStruct, and the base-case status then comes from columns read
        /// by fixed position: 14 and 16 as Int16 template ids and 15 as an Int32 base case id. When
        /// no row comes back, the struct carries only the requested ids with IsBaseCase false.
        /// Errors are wrapped in a new exception, and CloseConn runs in finally with the flag
        /// returned by OpenConn.
        /// </summary>
        private IncrementalPropertiesStruc GetCaseStaticProperitesDisk(IncrementalPropertiesStruc struc)
        {

            bool bConnOpen = false;
            short modelStreamTemplateId, modelEcoTemplateId;
            IncrementalPropertiesStruc graph = new IncrementalPropertiesStruc();
            if (incrPropertyLabels.WorkList.Count <= 0)
            {
                incrPropertyLabels.getAll();
            }

            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.AddInputParameter("inScenId", struc.CorpScenarioId);
            base.PhdAdoClass.AddInputParameter("inCaseId", struc.CaseId);
            base.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            base.PhdAdoClass.CmdText = "cases.loadIncrPropertiesByScenCase";
            
            try
            {
                bConnOpen = base.OpenConn(false);
                base.PhdAdoClass.ExecuteReader();
                // Must follow ExecuteReader, because the ordinals are looked up on the current
                // result set before fillPropWorkStruct uses them.
                PrimeOrdinals();
                if (base.PhdAdoClass.Read())
                {
                    graph = fillPropWorkStruct();
                    modelEcoTemplateId = base.PhdAdoClass.GetInt16(16);
                    modelStreamTemplateId = base.PhdAdoClass.GetInt16(14);
                    // Example: eco template 3 with stream template 5 gives a non-base case whose
                    // BaseCaseId comes from column 15. Eco 3 with stream 3 gives a base case. An
                    // eco template of 2 or less gives a base case whatever the stream template is.
                    if (modelEcoTemplateId > 2)
                    {
                        if (modelStreamTemplateId > modelEcoTemplateId)
                        {
                            graph.IsBaseCase = false;
                            graph.BaseCaseId = base.PhdAdoClass.GetInt32(15);
                        }
                        else
                        {
                            graph.IsBaseCase = true;
                            graph.BaseCaseId = 0;
                        }
                    }
                    else
                    {
                        // currently sent to saved model. Need to set it to base 
                        graph.IsBaseCase = true;
                        graph.BaseCaseId = 0;
                    }
                }
                else
                {
                    graph.CorpScenarioId = struc.CorpScenarioId;
                    graph.CaseId = struc.CaseId;
                    graph.IsBaseCase = false;
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception.
                throw new Exception("Read of Incremental Static Properties failed.", ex);
            }
            finally
            {
                base.CloseConn(bConnOpen, false);
            }

            return graph;
        }



        /// <summary>
        /// Builds one stream-property entry per corp.StreamCategory row whose id is above 1 and
        /// below 4 (ids 2 and 3 if the ids are integers). Each entry is stamped with the given
        /// scenario and case, and the list is used as the default for cases with no stored
        /// properties. It does not clear parameters left on PhdAdoClass and takes no lock.
        /// </summary>
        public phdBaseListCl<IncrementalStreamPropertiesStruc> getDefaultStreamList( int scenId, int caseId)
        {
            bool bConnOpen = false;

            IncrementalStreamPropertiesStruc thisItem;
            phdBaseListCl<IncrementalStreamPropertiesStruc> theProperties = new phdBaseListCl<IncrementalStreamPropertiesStruc>();
            base.PhdAdoClass.CmdType = CommandType.Text;
            base.PhdAdoClass.CmdText = "select sc.StreamCategoryId, sc.Label\r\n" +
                      "          from corp.StreamCategory sc \r\n" +
                      "          where (sc.StreamCategoryId > 1 and sc.StreamCategoryId < 4)";

            // Records whether this method opened the connection, so that it closes only a
            // connection it opened itself and leaves a caller's open connection alone.
            if (base.PhdAdoClass.State != ConnectionState.Open)
            {
                base.PhdAdoClass.openConnection();
                bConnOpen = true;
            }
            base.PhdAdoClass.ExecuteReader();

            while (base.PhdAdoClass.Read())
            {
                thisItem = new IncrementalStreamPropertiesStruc();
                thisItem.CorpScenarioId  = scenId;
                thisItem.CaseId = caseId;
                thisItem.StreamCategoryId = base.PhdAdoClass.GetInt32(0);
                // Trim removes padding around the label text.
                thisItem.StreamCategoryLabel = base.PhdAdoClass.GetString(1).Trim();
                theProperties.Add(thisItem);
            }

            if (bConnOpen)
            {
                base.PhdAdoClass.closeConnection();
            }

            return theProperties;
        }



        /// <summary>
        /// Writes workList under lockObj on one connection opened with OpenConn(true). Entries with
        /// status Change go through UpsertTable one at a time. If anything fails, TransactionError
        /// is set on PhdAdoClass and a new exception carrying the message is thrown, and CloseConn
        /// runs in every case.
        /// </summary>
        public override void setAll()
        {

            IncrementalPropertiesStruc mWorkStruct = new IncrementalPropertiesStruc();

            bool bConnOpen = false;

            lock (lockObj)
            {
                try
                {
                    bConnOpen = base.OpenConn(true);

                    for (int i = 0; i < workList.Count; i++)
                    {
                        mWorkStruct = workList[i];
                        switch (mWorkStruct.Status)
                        {
                            case RecordStatus.Insert:
                                {
                                    workList[i] = mWorkStruct;
                                    break;
                                }
                            case RecordStatus.Change:
                                {
                                    UpsertTable(ref mWorkStruct, base.PhdAdoClass);
                                    // The entry is passed by ref and then stored back at index i,
                                    // so the Clean status set by UpsertTable is kept in the list
                                    // even if the element is a value type.
                                    workList[i] = mWorkStruct;
                                    break;
                                }
                        }
                    }
                }
                catch (Exception mode)
                {
                    base.PhdAdoClass.TransactionError = true;
                    throw new Exception(mode.Message);
                }
                finally
                {
                    base.CloseConn(bConnOpen, true);
                }
            }
        }

    /// <summary>
    /// Sends every workList entry, whatever its status, through the caller's ado in a single call
    /// to cases.Upsert_IncrementalProperties. It neither opens nor closes a connection and does not
    /// reset statuses. The rows are built in this object's PhdAdoClass.WorkTable even though the
    /// call goes through ado. On failure, TransactionError is set on ado before a new exception is
    /// thrown.
    /// </summary>
    public void setAllFromIncr(IPhdAdo ado)
    {
      IncrementalPropertiesStruc struc = new IncrementalPropertiesStruc();

      lock (lockObj)
      {
        try
        {
          FillTableForWrite();
          ado.IUD_Table("cases.Upsert_IncrementalProperties", "inTable", base.PhdAdoClass.WorkTable, false);
        }
        catch (Exception mode)
        {
          ado.TransactionError = true;
          throw new Exception(mode.Message);
        }
      }
    }

        /// <summary>
        /// Clears the WorkTable and adds one row per entry, walking from the last index to the
        /// first. Example: a list of cases 4, 7, 9 gives rows in the order 9, 7, 4.
        /// </summary>
        private void FillTableForWrite()
        {
            DataRow thisRow;

            IncrementalPropertiesStruc mWorkStruct = new IncrementalPropertiesStruc();

            base.PhdAdoClass.WorkTable.Rows.Clear();
            for (int i = workList.Count - 1; i >= 0; i--)
            {
                mWorkStruct = workList[i];
                thisRow = PrimeRow(ref mWorkStruct);
                base.PhdAdoClass.WorkTable.Rows.Add(thisRow);
            }
        }

        /// <summary>
        /// Writes one struct according to its status. Insert and Change both go through
        /// UpsertTable, which marks the struct Clean, and Delete runs deleteByPk. Any other status
        /// only opens and closes the connection. The struct is returned so callers receive the
        /// status set during the write.
        /// </summary>
        public IncrementalPropertiesStruc setById(IncrementalPropertiesStruc struc)
        {

            bool bConnOpen = false;

            lock (lockObj)
            {
                try
                {
                    bConnOpen = base.OpenConn(true);
                    switch (struc.Status)
                    {
                        case RecordStatus.Insert:
                            {
                                UpsertTable(ref struc, base.PhdAdoClass);
                                break;
                            }
                        case RecordStatus.Change:
                            {
                                UpsertTable(ref struc, base.PhdAdoClass);
                                break;
                            }
                        case RecordStatus.Delete:
                            {
                                deleteByPk(struc);
                                break;
                            }
                    }
                }
                catch (Exception mode)
                {
                    base.PhdAdoClass.TransactionError = true;
                    throw new Exception(mode.Message);
                }
                finally
                {
                    base.CloseConn(bConnOpen, true);
                }
            }
            return struc;
        }

        /// <summary>
        /// Returns workList.BinarySearch's result unchanged. AddToList reads a negative value as
        /// minus the insert position minus one.
        /// </summary>
        public int FindCasePropertyIndex(ref IncrementalPropertiesStruc struc)
        {
            return workList.BinarySearch(struc);
        }

        /// <summary>
        /// When the search fails, returns a new cleared struct holding the requested scenario,
        /// IsBaseCase false, and the negative search result as its CaseId. A CaseId below zero
        /// therefore tells the caller that no entry was found. When the search succeeds, it returns
        /// the stored entry.
        /// </summary>
        public IncrementalPropertiesStruc FindCaseProperty(ref IncrementalPropertiesStruc struc)
        {
            IncrementalPropertiesStruc returnStruc;
            int ndx = workList.BinarySearch(struc);
            if (ndx < 0)
            {
                returnStruc = new IncrementalPropertiesStruc();
                returnStruc.Clear();
                returnStruc.CorpScenarioId = struc.CorpScenarioId;
                returnStruc.IsBaseCase = false;
                returnStruc.CaseId = ndx;
            }
            else
            {
                returnStruc = workList[ndx];
                   
            }
            return returnStruc;
        }
        #endregion

        #region "convience functions"
        /// <summary>
        /// Deletes the stored row for the struct's scenario and case with a parameterised text
        /// command. It opens no connection itself and relies on the one setById opens.
        /// </summary>
        private void deleteByPk(IncrementalPropertiesStruc struc)
        {
            base.PhdAdoClass.clearParameters();

            base.PhdAdoClass.AddInputParameter("inCorpScenarioId", struc.CorpScenarioId);
            base.PhdAdoClass.AddInputParameter("inCaseId", struc.CaseId);


            base.PhdAdoClass.CmdType = CommandType.Text;
            base.PhdAdoClass.CmdText = "delete from Cases.IncrementalProperties where (CorpScenarioId = @inCorpScenarioId and CaseId = @inCaseId);";

            try
            {
                base.PhdAdoClass.ExecuteNonQuery();
            }
            catch (Exception mode)
            {
                throw new Exception(mode.Message);
            }
        }

        /// <summary>
        /// Builds at most one row in this object's WorkTable and sends the table to
        /// cases.Upsert_IncrementalProperties through phdAdo. A Clean struct leaves the table
        /// empty, but the procedure is still called. In both cases the struct is marked Clean
        /// afterwards.
        /// </summary>
        private void UpsertTable(ref IncrementalPropertiesStruc struc, IPhdAdo phdAdo)
        {
            base.PhdAdoClass.WorkTable.Rows.Clear();
            if (struc.Status != RecordStatus.Clean)
            {
                DataRow workRow = PrimeRow(ref struc);
                base.PhdAdoClass.WorkTable.Rows.Add(workRow);
            }

            phdAdo.IUD_Table("cases.Upsert_IncrementalProperties", "inTable", base.PhdAdoClass.WorkTable, false);
            struc.Status = RecordStatus.Clean;
            
        }

        /// <summary>
        /// Fills a new WorkTable row by column position in buildTableSchema's order, with
        /// IncrementalId first, then the ids and the twelve flags. Because the mapping is by
        /// position, ProjectionsAll lands in the Projections column and Revenue in the Prices
        /// column. The row is returned without being added; callers add it.
        /// </summary>
        private DataRow PrimeRow(ref IncrementalPropertiesStruc struc)
        {
            base.PhdAdoClass.WorkTable.NewRow();
            DataRow workRow = base.PhdAdoClass.WorkTable.NewRow();
            workRow.SetField<int>(0, IncrementalId);
            workRow.SetField<int>(1, struc.CorpScenarioId);
            workRow.SetField<int>(2, struc.CaseId);
            workRow.SetField<bool>(3, struc.DailyData );
            workRow.SetField<bool>(4, struc.Investments);
            workRow.SetField<bool>(5, struc.MonthlyHistory);
            workRow.SetField<bool>(6, struc.Ownership);
            workRow.SetField<bool>(7, struc.ProjectionsAll);
            workRow.SetField<bool>(8, struc.FiscalModels);
            workRow.SetField<bool>(9, struc.EcoOptions);
            workRow.SetField<bool>(10, struc.GeneralInfo);
            workRow.SetField<bool>(11, struc.TestData);
            workRow.SetField<bool>(12, struc.Revenue);
            workRow.SetField<bool>(13, struc.Expenses);
            workRow.SetField<bool>(14, struc.Shrinkage);


            return workRow;
        }


        
        /// <summary>
        /// Prepares the all-cases read for the current user's scenario without running it;
        /// doTheRead runs it.
        /// </summary>
        private void PrepRead()
        {
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
            base.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            base.PhdAdoClass.CmdText = "Links.IncrementalPropertiesAll";
        }
 
        /// <summary>
        /// Prepares the one-case read used by getCaseProperites; ReadSingle runs it.
        /// </summary>
        private void PrepRead(int scenId, int caseId)
        {
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.AddInputParameter("inScenId", scenId);
            base.PhdAdoClass.AddInputParameter("inCaseId", caseId);
            base.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            base.PhdAdoClass.CmdText = "links.IncrementalProperties";
        }
 
        /// <summary>
        /// Adds one struct per run of rows with the same CaseId, creating a new struct only when
        /// the id differs from the previous row's. Example: case ids 4, 4, 7 give two structs, for
        /// 4 and 7. Rows must therefore arrive grouped by CaseId. Because caseId starts at 0, a
        /// leading row with CaseId 0 adds nothing.
        /// </summary>
        private void ReadRows()
        {
            bool doRead;
            IncrementalPropertiesStruc graph = null;
            int idLoop;
            int caseId = 0;

            base.PhdAdoClass.ExecuteReader();
            PrimeOrdinals();
            doRead = base.PhdAdoClass.Read();
            while (doRead)
            {
                idLoop = base.PhdAdoClass.GetInt32(IncrPropLabelConst.CaseIdPos);
                if (idLoop != caseId)
                {
                    graph = fillPropWorkStruct();
                    workList.AddFromRead(graph);
                    caseId = idLoop;
                    phdBaseListCl<IncrementalStreamPropertiesStruc> list = graph.StreamProperties; 
                    List<IncrmentalCashTempOptions> list2 = graph.ModelCashTemplates;
                }
                doRead = base.PhdAdoClass.Read();
            }
        }

        /// <summary>
        /// Maps only the first row, if there is one, and inserts it into workList through
        /// AddToList. With no row, it returns the cleared struct and leaves the list untouched.
        /// </summary>
        private IncrementalPropertiesStruc ReadSingleRow()
        {
            IncrementalPropertiesStruc graph = new IncrementalPropertiesStruc();
            graph.Clear();

            base.PhdAdoClass.ExecuteReader();
            PrimeOrdinals();
            if (base.PhdAdoClass.Read())
            {
                graph = fillPropWorkStruct();
                AddToList(graph);
            }
            return graph;
        }

        /// <summary>
        /// Converts a negative search result r into the index -r-1; for example, -3 gives 2. A
        /// non-negative result, meaning an equal entry is already present, becomes negative and is
        /// clamped to 0. The new struct then goes to the front and the existing entry stays in the
        /// list.
        /// </summary>
        private void AddToList(IncrementalPropertiesStruc struc)
        {
            int foundNdx;
            // An empty list skips the search and appends through AddFromRead.
            if (base.WorkList.Count <= 0)
            {
                workList.AddFromRead(struc);
            }
            else
            {
                foundNdx = workList.BinarySearch(struc);
                foundNdx = foundNdx * -1 - 1;
                if (foundNdx < 0)
                {
                    foundNdx = 0;
                }

                workList.Insert(foundNdx, struc);
            }
        }
        
        /// <summary>
        /// Reads the current reader row using the positions stored by PrimeOrdinals, so
        /// PrimeOrdinals must run after ExecuteReader and before this method. Stream properties and
        /// cash templates start as empty lists.
        /// </summary>
        protected IncrementalPropertiesStruc fillPropWorkStruct()
        {

            IncrementalPropertiesStruc graph = new IncrementalPropertiesStruc();
            graph.CorpScenarioId = base.PhdAdoClass.GetInt32(IncrPropLabelConst.CorpScenarioIdPos);
            graph.CaseId = base.PhdAdoClass.GetInt32(IncrPropLabelConst.CaseIdPos);
            graph.DailyData = base.PhdAdoClass.GetBoolean(IncrPropLabelConst.DailyDataPos);
            graph.Investments = base.PhdAdoClass.GetBoolean(IncrPropLabelConst.InvestmentsPos);
            graph.MonthlyHistory = base.PhdAdoClass.GetBoolean(IncrPropLabelConst.MonthlyHistoryPos);
            graph.Ownership = base.PhdAdoClass.GetBoolean(IncrPropLabelConst.OwnershipPos);
            graph.ProjectionsAll = base.PhdAdoClass.GetBoolean(IncrPropLabelConst.ProjectionsAllPos);
            graph.FiscalModels = base.PhdAdoClass.GetBoolean(IncrPropLabelConst.FiscalModelsPos);
            graph.EcoOptions = base.PhdAdoClass.GetBoolean(IncrPropLabelConst.EcoOptionsPos);
            graph.GeneralInfo = base.PhdAdoClass.GetBoolean(IncrPropLabelConst.GeneralInfoPos);
            graph.TestData = base.PhdAdoClass.GetBoolean(IncrPropLabelConst.TestDataPos);
            graph.Revenue = base.PhdAdoClass.GetBoolean(IncrPropLabelConst.RevenuePos);
            graph.Expenses = base.PhdAdoClass.GetBoolean(IncrPropLabelConst.ExpensePos);
            graph.Shrinkage = base.PhdAdoClass.GetBoolean(IncrPropLabelConst.ShrinkagePos);

            PrimeLabels(ref graph);
            graph.StreamProperties = new phdBaseListCl<IncrementalStreamPropertiesStruc>();
            graph.ModelCashTemplates = new List<IncrmentalCashTempOptions>();
            return graph;
        }

        /// <summary>
        /// Copies labels by fixed index from 0 to 11, in flag order from DailyData to Shrinkage.
        /// The label list must already be loaded with at least twelve entries in that order.
        /// </summary>
        private void PrimeLabels(ref IncrementalPropertiesStruc struc)
        {
            struc.DailyDataLabel = incrPropertyLabels.WorkList[0].Label;
            struc.InvestmentLabel = incrPropertyLabels.WorkList[1].Label;
            struc.MonthlyHistoryLabel = incrPropertyLabels.WorkList[2].Label;
            struc.OwnershipLabel = incrPropertyLabels.WorkList[3].Label;
            struc.ProjectionsAllLabel = incrPropertyLabels.WorkList[4].Label;
            struc.FiscalModelsLabel = incrPropertyLabels.WorkList[5].Label;
            struc.EcoOptionsLabel = incrPropertyLabels.WorkList[6].Label;
            struc.GeneralInfoLabel = incrPropertyLabels.WorkList[7].Label;
            struc.TestDataLabel = incrPropertyLabels.WorkList[8].Label;
            struc.RevenueLabel = incrPropertyLabels.WorkList[9].Label;
            struc.ExpenseLabel = incrPropertyLabels.WorkList[10].Label;
            struc.ShrinkageLabel = incrPropertyLabels.WorkList[11].Label;
        }

        /// <summary>
        /// Resolves column positions by name on the current result set. It stores them in static
        /// IncrPropLabelConst fields that every instance shares, so the latest reader's layout is
        /// what fillPropWorkStruct uses.
        /// </summary>
        private void PrimeOrdinals()
        {
            IncrPropLabelConst.CorpScenarioIdPos = base.PhdAdoClass.GetOrdinal("CorpScenarioId");
            IncrPropLabelConst.CaseIdPos = base.PhdAdoClass.GetOrdinal("CaseId");
            IncrPropLabelConst.DailyDataPos = base.PhdAdoClass.GetOrdinal("DailyData");
            IncrPropLabelConst.InvestmentsPos = base.PhdAdoClass.GetOrdinal("Investments");
            IncrPropLabelConst.MonthlyHistoryPos = base.PhdAdoClass.GetOrdinal("MonthlyHistory");
            IncrPropLabelConst.OwnershipPos = base.PhdAdoClass.GetOrdinal("Ownership");
            IncrPropLabelConst.ProjectionsAllPos = base.PhdAdoClass.GetOrdinal("ProjectionsAll");
            IncrPropLabelConst.FiscalModelsPos = base.PhdAdoClass.GetOrdinal("FiscalModels");
            IncrPropLabelConst.EcoOptionsPos = base.PhdAdoClass.GetOrdinal("EcoOptions");
            IncrPropLabelConst.GeneralInfoPos = base.PhdAdoClass.GetOrdinal("GeneralInfo");
            IncrPropLabelConst.TestDataPos = base.PhdAdoClass.GetOrdinal("TestData");
            IncrPropLabelConst.RevenuePos = base.PhdAdoClass.GetOrdinal("Revenue");
            IncrPropLabelConst.ExpensePos = base.PhdAdoClass.GetOrdinal("Expenses");
            IncrPropLabelConst.ShrinkagePos = base.PhdAdoClass.GetOrdinal("Shrinkage");
        }

        /// <summary>
        /// Under lockObj, clears the list, opens a read connection, runs whatever command was last
        /// prepared on PhdAdoClass, and fills the list through ReadRows. Errors are wrapped with
        /// the original as the inner exception, and CloseConn runs in every case.
        /// </summary>
        private void doTheRead()
        {
            bool bConnOpen = false;
            lock (lockObj)
            {
                base.WorkList.Clear();
                try
                {
                    bConnOpen = base.OpenConn(false);
                    ReadRows();

                }
                catch (Exception mode)
                {
                    throw new Exception("Unable to read the IncrmentalProperties table.", mode);
                }
                finally
                {
                    base.CloseConn(bConnOpen, false);
                }
            }
        }

        /// <summary>
        /// Works like doTheRead but for one row and returns ReadSingleRow's struct. It does not
        /// clear the list first.
        /// </summary>
        private IncrementalPropertiesStruc ReadSingle()
        {

            IncrementalPropertiesStruc retStruc;
            bool bConnOpen = false;
            lock (lockObj)
            {
                try
                {
                    bConnOpen = base.OpenConn(false);
                    retStruc = ReadSingleRow();
                }
                catch (Exception mode)
                {
                    throw new Exception("Unable to read the IncrmentalProperties table.", mode);
                }
                finally
                {
                    base.CloseConn(bConnOpen, false);
                }
            }
            return retStruc;
        }

        /// <summary>
        /// Names the table and builds the WorkTable schema that PrimeRow fills by position.
        /// </summary>
        private void setupSqlStatements()
        {
            base.TableName = "IncrementalProperties";
            buildTableSchema();

            this.seqGenerator = new SequenceGenerator(-1, -1);
        }

        /// <summary>
        /// On an added item, forwards it in an IncrmentalPropertiesListAdded event and marks the
        /// list dirty.
        /// </summary>
        protected override void ListAddEventHandler(object sender, IncrementalPropertiesStruc data)
        {
            PhdDbEventArgs<IncrementalPropertiesStruc> newArgs = new PhdDbEventArgs<IncrementalPropertiesStruc>(data, "IncrmentalPropertiesList");
            evMgr.Fire(IncrmentalPropertiesEvEnum.IncrmentalPropertiesListAdded, this, newArgs);
            workList.ListDirty = true;
        }

        /// <summary>
        /// Forwards changed items in an event. Items whose status is Delete are also handed to
        /// saveToDeleted before the list is marked dirty.
        /// </summary>
        protected override void ListChangeEventHandler(object sender, IncrementalPropertiesStruc data)
        {
            PhdDbEventArgs<IncrementalPropertiesStruc> newArgs = new PhdDbEventArgs<IncrementalPropertiesStruc>(data, "IncrmentalPropertiesList");
            evMgr.Fire(IncrmentalPropertiesEvEnum.IncrmentalPropertiesListChanged, this, newArgs);
            if (data.Status == RecordStatus.Delete)
            {
                base.WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        /// <summary>
        /// Forwards deleted items in an IncrmentalPropertiesListDeleted event and marks the list
        /// dirty.
        /// </summary>
        protected override void ListDeleteEventHandler(object sender, IncrementalPropertiesStruc data)
        {
            PhdDbEventArgs<IncrementalPropertiesStruc> newArgs = new PhdDbEventArgs<IncrementalPropertiesStruc>(data, "IncrmentalPropertiesList");
            evMgr.Fire(IncrmentalPropertiesEvEnum.IncrmentalPropertiesListDeleted, this, newArgs);
            workList.ListDirty = true;
        }

        /// <summary>
        /// The order of these columns fixes the positions PrimeRow writes: GroupType at 0, the
        /// scenario and case ids at 1 and 2, and twelve boolean flags at 3 to 14.
        /// </summary>
        protected void buildTableSchema()
        {
            createDataTable("IncrementalProperties");
            buildTableSchema("GroupType", "int");
            buildTableSchema("CorpScenarioId", "int");
            buildTableSchema("CaseId", "int");
            buildTableSchema("DailyData", "bool");
            buildTableSchema("Investments", "bool");
            buildTableSchema("MonthlyHistory", "bool");
            buildTableSchema("Ownership", "bool");
            buildTableSchema("Projections", "bool");
            buildTableSchema("FiscalModels", "bool");
            buildTableSchema("EcoOptions", "bool");
            buildTableSchema("GeneralInfo", "bool");
            buildTableSchema("TestData", "bool");
            buildTableSchema("Prices", "bool");
            buildTableSchema("Expenses", "bool");
            buildTableSchema("Shrinkage", "bool");
        }
        #endregion
    }
}
