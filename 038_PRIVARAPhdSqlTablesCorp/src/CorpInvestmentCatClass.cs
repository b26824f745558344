using System;
using System.Collections.Generic;
using System.Data;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Corp
{
    #region CorpInvestmentCatClass

    /// <summary>
    /// A class to provide CRUD operations on the <c>InvestmentCat</c>
    /// table.
    /// </summary>
    public class CorpInvestmentCatClass : phdSqlBaseTable<CorpInvestmentCatStruc>
    {
        #region Data Members - Private
        private static readonly CorpInvestmentCatClass instance = new CorpInvestmentCatClass();
        private readonly object lockObj;
        /// <summary>
        /// Holds ids read from Cases.Investment in ascending order so BinarySearch can be used on
        /// it.
        /// </summary>
        private List<int> inUseCasesList;

        #endregion Data Members - Private

        #region Data Members - Public

        /// <summary>
        /// Public and created in setupSqlStatements with start and step of -1, so each call to
        /// NextValue gives a new temporary negative id.
        /// </summary>
        public SequenceGenerator seqGenerator;

        #endregion Data Members - Public

        #region Properties - Public

        #region CorpInvestmentCatClassInstance

        /// <summary>
        /// Implements a static <c>CorpInvestmentCatClass</c> that references 
        /// the <c>PhdAdoClass</c> copy in the DAL layer.
        /// </summary>
        public static CorpInvestmentCatClass CorpInvestmentCatClassInstance
        {
            get
            {
                return instance;
            }
        }

        #endregion CorpInvestmentCatClassInstance

        /// <summary>
        /// Creates a new instance of the <c>CorpInvestmentCatClass</c> with it's own copy of 
        /// the <c>PhdClass</c>.
        /// </summary>
        public static CorpInvestmentCatClass CorpInvestmentCatClassNewInstance(string dalLabel)
        {
            return new CorpInvestmentCatClass(dalLabel);
        }

        #endregion Properties - Public

        #region InvestmentCatClass

        #region Constructors and Finalizers

        /// <exclude/>
        internal CorpInvestmentCatClass()
        {
            setupSqlStatements();
            lockObj = new object();
        }

        /// <exclude/>
        internal CorpInvestmentCatClass(string dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }

        #endregion Constructors and Finalizers

        #region InvestmentCatClass Methods - Public

        #region getAll

        /// <summary>
        /// Gets all the rows of data from <c>InvestmentCat</c>.
        /// </summary>
        /// <returns>A phdListCl List Object of CorpInvestmentCatStruc structures.</returns>
        public override phdBaseListCl<CorpInvestmentCatStruc> getAll()
        {
            bool weOpened = false;

            #region Prepare For Read
            PrepRead();
            // The cached list is emptied before every read, so getAll always reloads from the
            // database rather than returning a cache.
            Clear();
            #endregion Prepare For Read

            #region Read Equipment Info
            try
            {
                weOpened = OpenConn(false);
                ReadRows();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read the Corp.InvestmentCat table.", ex);
            }
            finally
            {
                CloseConn(weOpened, false);
            }
            #endregion Read Equipment Info

            // Runs after the read so the in-use flags are applied to the freshly loaded rows.
            LoadInUseByCases();
            return workList;
        }

        #endregion getAll

        #region getInvestmentList

        /// <summary>
        /// Gets all the rows of data from <c>InvestmentCat</c> preceded by a <c>&lt;None&gt;</c> entry.
        /// </summary>
        /// <returns>A phdListCl List Object of CorpInvestmentCatStruc structures.</returns>
        public phdBaseListCl<CorpInvestmentCatStruc> getInvestmentList()
        {
            // Add first choice for combo box.
            phdBaseListCl<CorpInvestmentCatStruc> returnList;
            CorpInvestmentCatStruc equipmentStruc = new CorpInvestmentCatStruc();
            equipmentStruc.Clear();
            equipmentStruc.Label = "<None>";
            
            bool weOpened = false;

            #region Prepare For Read
            PrepRead();
            #endregion Prepare For Read

            #region Read Equipment Info
            try
            {
                weOpened = OpenConn(false);

                // Rows are read into a new list, leaving the cached workList unchanged.
                returnList = ReadInvRows();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read the Corp.InvestmentCat table.", ex);
            }
            finally
            {
                CloseConn(weOpened, false);
            }
            #endregion Read Equipment Info
            // The <None> entry is inserted only into the returned list, so the cached list never
            // holds it.
            returnList.Insert(0, equipmentStruc);
            // Flags are set on workList, not on returnList, so the in-use values in the returned
            // list come only from the query.
            LoadInUseByCases();
            return returnList;
        }

        #endregion getInvestmentList

        #region getByLabel

        /// <summary>
        /// Gets one instance of class <c>InvestmentCatStruc</c> from the master list.
        /// </summary>
        /// <param name="inLabel">A string that is the Label that will be searched for in the
        /// master list. Note that you need to prepend labels that with
        /// a leading digit with an 'x'.</param>
        public CorpInvestmentCatStruc getByLabel(string inLabel)
        {
            bool weOpened = false;
            CorpInvestmentCatStruc people = new CorpInvestmentCatStruc();
            people.Label = inLabel;

            // Get the row from the list, not the database.
            people = loadFromListByLabel(people);

            #region if row not in List, get it from database
            // An id of zero or less means the label was not found in the cached list.
            if (people.InvestmentCatId <= 0)
            {
                PhdAdoClass.clearParameters();
                PhdAdoClass.AddInputParameter("inLabel", inLabel?.Replace(' ', '_'));
                // The where clause uses the ic alias, so it depends on a base select that aliases
                // the table as ic.
                PhdAdoClass.CmdText = baseSelect.Replace("order by ic.Label;",
                                     "and ic.Label = @inLabel;");

                PhdAdoClass.CmdType = CommandType.Text;

                #region Read rows
                try
                {
                    weOpened = OpenConn(false);
                    // Matching rows are appended to the cached list, so the second lookup below
                    // can find them; a label with no row still returns a cleared struc.
                    ReadRows();
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to read the Corp.InvestmentCat table.", ex);
                }
                finally
                {
                    CloseConn(weOpened, false);
                }

                #endregion read rows
                 
                people.Label = inLabel;
                people = loadFromListByLabel(people);
            }

            #endregion if row not in List, get it from database

            return people;
        }
        #endregion getByLabel

        #region AddInvestmentCategory

        /// <summary>
        /// Adds a new, blank investment category.
        /// </summary>
        public CorpInvestmentCatStruc AddInvestmentCategory()
        {
            bool weOpened = false;
            List<string> comboList = new List<string>();
            CorpInvestmentCatStruc invStruct = new CorpInvestmentCatStruc();

            int newInvestmentNum = 0;

            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.Text;
            // The pattern's underscore is a single-character wildcard in SQL, matching stored
            // labels in which spaces were replaced by underscores.
            PhdAdoClass.CmdText = @"  select ic.Label
            from Corp.InvestmentCat ic
            where ic.Label like 'New_Investment_Category%'
            order by ic.InvestmentCatId; ";

            try
            {
                // Opened with the transactional flag, so the read, the insert and the close share
                // one transaction.
                weOpened = OpenConn(true);
                PhdAdoClass.ExecuteReader();

                while (PhdAdoClass.Read())
                {
                    comboList.Add(PhdAdoClass.GetString(0).Trim());
                }
                PhdAdoClass.CloseReader();

                for (int i = 0; i < comboList.Count; i++)
                {
                    // Twenty-three characters is the length of the base name with no number, which
                    // counts as number 0 and makes the next name number 1.
                    if (comboList[i].Length <= 23)
                    {
                        newInvestmentNum = 1;
                    }
                    else
                    {
                        // The number starts after the base name and its separator, so
                        // "New_Investment_Category_4" gives 4 and the next label becomes
                        // "...Category 5".
                        if (int.TryParse(comboList[i].Substring(24), out int labelNum))
                        {
                            if (labelNum >= newInvestmentNum)
                            {
                                newInvestmentNum = labelNum + 1;
                            }
                        }
                    }
                }

                // With no existing default name the label has no number; the first repeat becomes
                // "New Investment Category 1".
                if (newInvestmentNum > 0)
                {
                    invStruct.Label = "New Investment Category " + newInvestmentNum.ToString();
                }
                else
                {
                    invStruct.Label = "New Investment Category";
                }

                // These negative values mark an unsaved row; SetupUpdate supplies a new id from
                // seqGenerator for added rows.
                invStruct.InvestmentCatId = -1;
                invStruct.ReportCategoryId = -1;
                invStruct.RunAfterEcl = 0;
                invStruct.Status = RecordStatus.Insert;

                // setById sets the status to NoAction; it is then marked Changed before being
                // added so a later setAll updates it again.
                invStruct = setById(invStruct);
                invStruct.Status = RecordStatus.Change;
                workList.Add(invStruct);
                
            }
            catch (Exception ex)
            {
                PhdAdoClass.TransactionError = true;
                throw new Exception("Unable to add a New Investment Category.", ex);
            }
            finally
            {
                CloseConn(weOpened, true);
            }
            return invStruct;

        }
        #endregion AddInvestmentCategory

        #region SetInvestmentCat

        /// <summary>
        /// A method to add a new Investment Category to the incoming list.
        /// </summary>
        /// <param name="rptGrpList"> An instance of the Investment Category list.</param>
        /// <param name="label"> The label of the Investment Category to add.</param>
        public int SetInvestmentCat(ref phdBaseListCl<CorpInvestmentCatStruc> rptGrpList, string label)
        {
            int outValue = -1;
            CorpInvestmentCatStruc iStruc = new CorpInvestmentCatStruc();

            // Rejects null or empty labels before any database call.
            if (label == null || label == string.Empty)
            {
                throw new Exception("Attempt to add a Report Category with a missing Label.");
            }

            iStruc.Label = label;
            iStruc.RunAfterEcl = 0;
            iStruc.Status = RecordStatus.Insert;
            // A temporary negative id from seqGenerator; SetupUpdate asks for another for the
            // insert, and setById then replaces the id with the one the procedure returns.
            iStruc.InvestmentCatId = seqGenerator.NextValue;
            iStruc.InUse = 0;
            
            iStruc = setById(iStruc);

            // Only a positive returned id counts as saved; otherwise -1 is returned and the list
            // is left unchanged.
            if (iStruc.InvestmentCatId > 0)
            {
                rptGrpList.Add(iStruc);
                outValue = iStruc.InvestmentCatId;
            }
            return outValue;
        }
        #endregion SetInvestmentCat

        #region setAll

        /// <summary>
        /// Updates the Corp.InvestmentCat table. The order of 
        /// processing the updates is deletes, changes then
        /// adds.
        /// </summary>
        /// <exclude/>
        public override void setAll()
        {
            CorpInvestmentCatStruc struc = new CorpInvestmentCatStruc();
            bool wasOpened = false;

            lock (lockObj)
            {
                try
                {
                    wasOpened = OpenConn(true);
                    // Delete deleted rows first but...
                    // Because we insert/update one struc at a time,
                    // we can't wirte to a datatable and then do a
                    // bulk update.
                    for (int i = 0; i < workList.Count; i++)
                    {
                        if (workList[i].Status == RecordStatus.Delete)
                        {
                            struc = workList[i];
                            // setById resets the status to NoAction, so a row is never sent twice
                            // across the three passes.
                            setById(struc);
                        }
                    }

                    // Update next.
                    for (int i = 0; i < workList.Count; i++)
                    {
                        if (workList[i].Status == RecordStatus.Change)
                        {
                            struc = workList[i];
                            setById(struc);
                        }
                    }

                    // New ones last.
                    for (int i = 0; i < workList.Count; i++)
                    {
                        if (workList[i].Status == RecordStatus.Insert)
                        {
                            struc = workList[i];
                            setById(struc);
                        }
                    }
                }
                catch (Exception ex)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally
                {
                    CloseConn(wasOpened, true);
                }
            }
        }
        #endregion setAll

        #region setById

        /// <summary>
        /// Updates, inserts or deletes the passed struc based
        /// on its <c>RecordStatus</c>.
        /// </summary>
        /// <param name="struc">The struc to be updated.</param>
        public override CorpInvestmentCatStruc setById(CorpInvestmentCatStruc struc)
        {
            bool weOpened = false;

            try
            {
                weOpened = OpenConn(false);

                switch (struc.Status)
                {
                    case RecordStatus.Insert:
                        // Only inserts take the id returned by the procedure; changes and deletes
                        // keep their existing id.
                        struc.InvestmentCatId = UpsertTable(ref struc, PhdAdoClass);
                        
                        break;
                    case RecordStatus.Change:
                        UpsertTable(ref struc, PhdAdoClass);
                        break;
                    case RecordStatus.Delete:
                        UpsertTable(ref struc, PhdAdoClass);
                        break;
                }
            }
            catch (Exception ex)
            {
                PhdAdoClass.TransactionError = true;
                throw new Exception(ex.Message);
            }
            finally
            {
                CloseConn(weOpened, false);
            }
            return struc;
        }
        #endregion setById

        #endregion InvestmentCatClass Methods - Public

        #region InvestmentCatClass Methods - Private

        #region SetupUpdate
        private void SetupUpdate(CorpInvestmentCatStruc struc, IPhdAdo phdAdo)
        {
            phdAdo.clearParameters();

            if (struc.Status == RecordStatus.Insert)
            {
                // Added rows get a fresh negative id from seqGenerator, never the id on the struc.
                phdAdo.AddInputParameter("inInvestmentCatId", seqGenerator.NextValue);
            }
            else
            {
                phdAdo.AddInputParameter("inInvestmentCatId", struc.InvestmentCatId);
            }

            // Spaces are stored as underscores; fillWorkStruct turns them back into spaces when
            // reading.
            phdAdo.AddInputParameter("inLabel", struc.Label.Replace(' ', '_'));
            // Every save sends DoNotDelete as 0, whatever the struc holds.
            phdAdo.AddInputParameter("inDoNotDelete", 0);
            phdAdo.AddInputParameter("inRunAfterEcl", struc.RunAfterEcl);
            // Any report category below -1 is clamped to -1; -1 and higher pass through.
            if (struc.ReportCategoryId < -1)
            {
                phdAdo.AddInputParameter("inReportCategoryId", -1);
            }
            else
            {
                phdAdo.AddInputParameter("inReportCategoryId", struc.ReportCategoryId);
            }

            phdAdo.AddInputParameter("inStatus", (int)struc.Status);
            // The output parameter is added last; UpsertTable reads it by the index of the last
            // parameter.
            phdAdo.AddOutputParameter<int>("outAutoId");
        }
        #endregion SetupUpdate

        #region UpsertTablePostNA
        private int UpsertTable(ref CorpInvestmentCatStruc struc, IPhdAdo phdAdo)
        {
            SetupUpdate(struc, phdAdo);

            int retId = phdAdo.ExecuteNonQueryOut("corp.upsert_investmentcat",
                                                   CommandType.StoredProcedure,
                                                   phdAdo.Command.Parameters.Count - 1);

            // Sets NoAction on the caller's struc by reference once the procedure returns without
            // error.
            struc.Status = RecordStatus.Clean;
            return retId;
        }
        #endregion UpsertTablePostNA

        #region PrepRead

        /// <summary>
        /// A utility method to set the PhdAdoClass instance for a read.
        /// </summary>
        private void PrepRead()
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.readInvestmentCat";
        }
        #endregion PrepRead

        #region ReadRows

        /// <summary>
        /// A utility method to read the rows returned from the query
        /// and add the rows to the list.
        /// </summary>
        private void ReadRows()
        {
            PhdAdoClass.ExecuteReader();

            while (PhdAdoClass.Read())
            {
                fillWorkStruct();
                workList.AddFromRead(workStruct);
            }
        }

        /// <summary>
        /// A utility method to read the rows returned from the query
        /// and add the rows to a new list.
        /// </summary>
        private phdBaseListCl<CorpInvestmentCatStruc> ReadInvRows()
        {
            phdBaseListCl<CorpInvestmentCatStruc> returnList = new phdBaseListCl<CorpInvestmentCatStruc>();
            PhdAdoClass.ExecuteReader();

            while (PhdAdoClass.Read())
            {
                fillWorkStruct();
                returnList.AddFromRead(workStruct);
            }

            return returnList;
        }
        #endregion ReadRows

        #region fillWorkStruct
        
        /// <summary>
        /// A method to read the row in the reader and fill the
        /// corresponding fields in a struc.
        /// </summary>
        protected override void fillWorkStruct()
        {
            // A new struc per row prevents rows added to a list from sharing one object.
            workStruct = new CorpInvestmentCatStruc();
            workStruct.InvestmentCatId = PhdAdoClass.GetInt32(0);
            workStruct.Label = PhdAdoClass.GetString(1).Trim().Replace('_', ' ');
            // Column 2 is the computed DoNotDelete value from the select, stored here as InUse.
            workStruct.InUse = PhdAdoClass.GetInt32(2);
            workStruct.RunAfterEcl = PhdAdoClass.GetInt32(3);
            workStruct.ReportCategoryId = PhdAdoClass.GetInt32(4);
            workStruct.ReportCategoryLabel = PhdAdoClass.GetString(5).Trim();
        }

        #endregion fillWorkStruct

        #region LoadInUseByCases

        /// <summary>
        /// A utility method to set a flag in the master list if the
        /// investment cat is in use in the Cases database.
        /// </summary>
        private void LoadInUseByCases()
        {
            int listRowId;
            bool weOpened = false;

            if (inUseCasesList == null)
            {
                inUseCasesList = new List<int>();
            }
            else
            {
                inUseCasesList.Clear();
            }



            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.Text;
            // Categories referenced by saved cases; distinct and ascending order are required for
            // the BinarySearch below.
            PhdAdoClass.CmdText = @"select distinct ci.DepreciationCatId
          from Cases.Investment ci
          order by ci.DepreciationCatId";

            #region Read Investment Categories in use by Cases
            try
            {
                weOpened = OpenConn(false);
                PhdAdoClass.ExecuteReader();
                while (PhdAdoClass.Read())
                {
                    inUseCasesList.Add(PhdAdoClass.GetInt32(0));
                }

                for (int i = 0; i < workList.Count; i++)
                {
                    listRowId = workList[i].InvestmentCatId;
                    
                    // Sets InUse to 1 only; rows not found keep the value read from the database.
                    if (inUseCasesList.BinarySearch(listRowId) >= 0)
                    {
                        workList[i].InUse = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to load Cases to validate in use Investment Categories.", ex);
            }
            finally
            {
                CloseConn(weOpened, false);
            }
            #endregion Read Investment Categories in use by Cases
        }
        #endregion LoadInUseByCases

        #region loadFromListByLabel

        /// <summary>
        /// Loads a struc from the List instance of the class looking up an row
        /// with the corresponding label.
        /// </summary>
        /// <param name="struc">The struc that will be loaded.</param>
        /// <returns>The struc filled with the table s entry for the label.
        /// The struc is cleared if the table s row does not exist.</returns>
        private CorpInvestmentCatStruc loadFromListByLabel(CorpInvestmentCatStruc struc)
        {
            CorpInvestmentCatStruc locStruc = new CorpInvestmentCatStruc();
            locStruc.Clear();

            for (int i = 0; i < workList.Count; i++)
            {
                if (string.Compare(workList[i].Label, struc.Label, ignoreCase: true) == 0)
                {
                    locStruc = workList[i];
                    break;
                }
            }
            return locStruc;
        }

        /// <summary>
        /// Loads a struc from the List instance of the class whose primary key matches
        /// the primary key of the passed struc.
        /// </summary>
        /// <param name="struc">The struc that will be loaded.</param>
        /// <returns>The struc filled with the table s entry for the primary key value.
        /// The struc is undefined if the table s row does not exist.</returns>
        private CorpInvestmentCatStruc loadFromList(CorpInvestmentCatStruc struc)
        {
            int index;

            // Uses the default comparison of the struc type and assumes the list is ordered the
            // same way.
            index = workList.BinarySearch(struc);

            if (index >= 0)
            {
                struc = workList[index];
            }
            else
            {
                // Clears and returns the caller's own struc on a miss.
                struc.Clear();
            }

            return struc;
        }

        #endregion loadFromListByLabel

        #endregion InvestmentCatClass Methods - Private

        #region InvestmentCatClass Methods - Protected

        #region setupSqlStatements

        /// <summary>
        /// A method to setup the <c>PhdSqlCode</c> object
        /// with sql.
        /// </summary>
        private void setupSqlStatements()
        {
            TableName = "InvestmentCat";

            // Get all the data we need to fill the dialog box even if 
            // we don't use all of it in code.
            baseSelect = @"select ic.InvestmentCatId, ic.Label, 
                 case ic.DoNotDelete 
                 when 0 then 
                   case isnull(pi.InvestmentCatId, 0)
                   when 0 then 0
                   else 1
                   end 
                 when 1 then 1
                 end [DoNotDelete], 
                 ic.RunAfterEcl,
                 rc.ReportCategoryId, rc.Label [rc_Label]
          from corp.InvestmentCat ic
          inner join Corp.ReportCategory rc on 
            rc.ReportCategoryId = ic.ReportCategoryId
          left outer join 
            (select distinct InvestmentCatId 
             from corp.PurposeInvestment) pi on
               pi.InvestmentCatId = ic.InvestmentCatId
          where ic.InvestmentCatId >= 0
          order by ic.Label;";

            buildTableSchema();
            seqGenerator = new SequenceGenerator(-1, -1);
        }



        #endregion setupSqlStatements

        #region findByLabel

        /// <summary>
        /// A method to load a struc with a label that matches the <c>Label</c> from the incoming <c>idToFind</c> struc.
        /// </summary>
        /// <param name="idToFind"> The struc to search the list with.</param>
        /// <returns> The struc that matches the <c>Label</c> in the incoming struc or an empty struc.</returns>
        public override CorpInvestmentCatStruc findByLabel(CorpInvestmentCatStruc idToFind)
        {
            CorpInvestmentCatStruc outStruc = new CorpInvestmentCatStruc();
            if (workList.Count <= 0)
            {
                throw new Exception("Attempt to locate a record with an empty list. Reload the list and try again.");
            }
            for (int i = 0; i < workList.Count; i++)
            {
                if (string.Compare(workList[i].Label, idToFind.Label, ignoreCase: true) == 0)
                {
                    outStruc = workList[i];
                    break;
                }
            }
            return outStruc;
        }
        #endregion findByLabel

        #region Events

        #region ListAddEventHandler

        /// <summary>
        /// Implements the ListAddEventHandler.
        /// </summary>
        /// <param name="sender">A reference to the calling class.</param>
        /// <param name="data">The struc where the event occurred.</param>
        protected override void ListAddEventHandler(object sender, CorpInvestmentCatStruc data)
        {
            // Fire Event.
            PhdDbEventArgs<CorpInvestmentCatStruc> PhdAddEvArgs = new PhdDbEventArgs<CorpInvestmentCatStruc>(data, "InvestmentCatList");
            evMgr.Fire(InvestmentCatEvEnum.InvestmentCatListAdded, this, PhdAddEvArgs);
            workList.ListDirty = true;
        }
        #endregion ListAddEventHandler

        #region ListChangeEventHandler

        /// <summary>
        /// Implements the ListChangeEventHandler.
        /// </summary>
        /// <param name="sender">A reference to the calling class.</param>
        /// <param name="data">The struc where the event occurred.</param>
        protected override void ListChangeEventHandler(object sender, CorpInvestmentCatStruc data)
        {
            // Fire Event.
            PhdDbEventArgs<CorpInvestmentCatStruc> PhdAddEvArgs = new PhdDbEventArgs<CorpInvestmentCatStruc>(data, "InvestmentCatList");
            evMgr.Fire(InvestmentCatEvEnum.InvestmentCatListChanged, this, PhdAddEvArgs);

            // We don't delete the struc because we need it for an IUD delete later.
            if (data.Status == RecordStatus.Delete)
            {
                WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }
        #endregion ListChangeEventHandler

        #region ListDeleteEventHandler

        /// <summary>
        /// Implements the ListDeleteEventHandler.
        /// </summary>
        /// <param name="sender">A reference to the calling class.</param>
        /// <param name="data">The struc where the event occurred.</param>
        protected override void ListDeleteEventHandler(object sender, CorpInvestmentCatStruc data)
        {
            // Fire Event.
            PhdDbEventArgs<CorpInvestmentCatStruc> PhdAddEvArgs = new PhdDbEventArgs<CorpInvestmentCatStruc>(data, "InvestmentCatList");
            evMgr.Fire(InvestmentCatEvEnum.InvestmentCatListDeleted, this, PhdAddEvArgs);
            workList.ListDirty = true;
        }

        #endregion ListDeleteEventHandler

        #endregion Events

        #region buildTableSchema

        /// <summary>
        /// A method to build the <c>DataTable</c> that will be used
        /// to update the Corp.InvestmentCat table based on <c>RecordStatus</c>.
        /// </summary>
        protected void buildTableSchema()
        {
            createDataTable("InvestmentCat");
            buildTableSchema("InvestmentCatId", "int", true);
            buildTableSchema("Label", "string");
            buildTableSchema("DoNotDelete", "int");
            buildTableSchema("RunAfterEcl", "int");
            buildTableSchema("RowAction", "int");

        }
        #endregion buildTableSchema

        #endregion InvestmentCatClass Methods - Protected

        #region loadGridEditValidation
        /// <summary>
        /// A method for loading the validation list used in gridview.
        /// </summary>
        public phdBaseListCl<CorpInvestmentCatStruc> loadGridEditValidation()
        {
            phdBaseListCl<CorpInvestmentCatStruc> outList = new phdBaseListCl<CorpInvestmentCatStruc>();

            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = @"select ic.InvestmentCatId, ic.Label, ic.ReportCategoryId
         from corp.InvestmentCat ic
         where ic.InvestmentCatId >= 1
         order by ic.label; ";

            // The connection is not closed if the read throws.
            PhdAdoClass.openConnection();
            PhdAdoClass.ExecuteReader();
            while (PhdAdoClass.Read())
            {
                CorpInvestmentCatStruc struc = new CorpInvestmentCatStruc();
                struc.InvestmentCatId = PhdAdoClass.GetInt32(0);
                struc.Label = PhdAdoClass.GetString(1).Trim();
                struc.ReportCategoryId = PhdAdoClass.GetInt32(2);

                outList.AddFromRead(struc);
            }
            PhdAdoClass.closeConnection();

            return outList;
        }
        #endregion loadGridEditValidation

        #endregion InvestmentCatClass
    }
    #endregion CorpInvestmentCatClass
}
