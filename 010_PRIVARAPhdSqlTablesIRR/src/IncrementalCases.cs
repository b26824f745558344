/*
 * Reads incremental cases from the database into an in-memory tree, writes changes to child cases
 * back, moves cases between tree positions, and supplies classification, category and subcategory
 * label lists. Each reader row is a node whose LinkLevel decides where it lands: top-level entries
 * go in workList, and deeper ones go in the Descendants lists of earlier nodes. Writes go through
 * one shared DataTable, tempUpdateTable, which createTempParameter must build or clear before
 * fillTempUpdate adds rows. That table is then sent as a structured parameter to stored procedures
 * on the shared connection. The caseDropped flag, set while dropped cases are added, makes
 * primeDefaultProperties clear every property flag instead of copying per-group defaults.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Microsoft.SqlServer.Types;

using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables.IRR
{
    /// <summary>
    /// Tabular (flatfile) list of incremental cases.
    /// </summary>
    public class IncrementalCases: IRRBase
    {
        /// <summary>
        /// True only while an AddChildCaseDrop overload is running; primeDefaultProperties reads it
        /// to choose all-false flags over the cached per-group defaults.
        /// </summary>
        private bool caseDropped;
        /// <summary>
        /// Cache of the label tree returned by getPRMSLabels; readCategories and readSubCategories
        /// search it and fill it on first use.
        /// </summary>
        private List<ClassificationLabels> classificationList;
        /// <summary>
        /// Cached top-level labels from readClassifications; a non-empty list is returned as is on
        /// later calls.
        /// </summary>
        private List<string> classificationLabels;
        /// <summary>
        /// Rows read back from #wfMonthly after each writeChildCases run, cleared and refilled each
        /// time, ordered by case id.
        /// </summary>
        public List<wfStatus> wfIncremental;
        /// <summary>
        /// Per-group-type default flags keyed by the GroupType column, loaded once by primeDefaults
        /// and kept for the life of the instance.
        /// </summary>
        protected SortedList<int, IncrementalStruct> DefaultPropertyValues;
        /// <summary>
        /// Gets the IncrementalStruct-based tabular list containing the included incremental cases.
        /// </summary>
        /// <value>Returns a phdBaseListCl of type IncrementalStruct</value>
        public phdBaseListCl<IRRBaseStruct> WorkList
        {
            get { return workList; }
        }
        /// <summary>
        /// Sets or gets a flag that will tell if a case group link is a single or multi-mode group.
        /// </summary>
        public bool IsLinked
        {
            // Only code in the same assembly can change the flag; anyone can read it.
            internal set { isLinked = value; }
            get { return isLinked; }
        }
        /// <summary>
        /// Creates an IncrementalCases class with one new work list (phdBaseListCl) of type IncrementalStruct.
        /// </summary>
        public IncrementalCases():
            base(Incr_RecomEnum.Incremental)
        {
        }
        /// <summary>
        /// As the base run, except with the added incremental properties.
        /// </summary>
        /// <param name="caseId"></param>
        /// <returns></returns>
        protected override bool LoadTheCases(int caseId = 0)
        {
            // Stays false when the reader returns no rows, so callers can tell an empty load from
            // a filled one.
            bool recordFound = false;
            bool recordExists;
            int idx = 0;
            // The sequence generator is created once per instance, from the negated highest case
            // id and a step of -1; for a highest id of 250 the arguments are -250 and -1.
            // AddCaseToMultiTable draws child case ids from it.
            if (sg == null)
            {
                int maxCaseId = readMaxCaseId();
                sg = new SequenceGenerator(maxCaseId * -1, -1);
            }
            // Runs whatever command the caller has set up on the connection; this method neither
            // opens nor closes it.
            connection.ExecuteReader();
            // Column ordinals must be looked up after the reader exists and before FillStructure
            // reads any row by position.
            PrimeOrdinals();
            recordExists = connection.Reader.Read();
            while (recordExists)
            {
                IncrementalStruct addCase = new IncrementalStruct();
                FillStructure(addCase);
                // Rows must arrive parents first: a Parent row starts a new top-level entry, a
                // Child row attaches to the last top-level entry, and any deeper level is placed
                // by findChildList under the top-level entry that the latest Child row used.
                switch ((Linklvl)addCase.LinkLevel)
                {
                    case Linklvl.Parent:
                        workList.AddFromRead(addCase);
                        break;
                    case Linklvl.Child:
                        // idx is refreshed only here, so a deeper row that comes before any Child
                        // row is searched for under workList[0].
                        idx = workList.Count - 1;
                        workList[idx].Descendants.AddFromRead(addCase);
                        break;
                    default:
                        // For levels below Child, findChildList is given the node's level and
                        // hierarchy id and returns the Descendants list that should receive it.
                        phdBaseListCl<IRRBaseStruct> child = findChildList(workList[idx], addCase.LinkLevel, addCase.hId);
                        child.AddFromRead(addCase);
                        break;
                }
                recordExists = connection.Reader.Read();
                // Set after the first row is added, so one or more rows makes the result true.
                recordFound = true;
            }
            return recordFound;
        }

        /// <summary>
        /// Extends the base fill with the twelve incremental flags, each read by the ordinal
        /// PrimeOrdinals stored; GetBoolean throws if any of these columns holds NULL.
        /// </summary>
        protected void FillStructure(IncrementalStruct struc)
        {
            base.FillStructure(struc);
            struc.FiscalModels = connection.Reader.GetBoolean(IRRBaseConst.FiscalModelsPos);
            struc.DailyData = connection.Reader.GetBoolean(IRRBaseConst.DailyDataPos);
            struc.Investments = connection.Reader.GetBoolean(IRRBaseConst.InvestmentsPos);
            struc.Monthlyhistory = connection.Reader.GetBoolean(IRRBaseConst.MonthlyPos);
            struc.Ownership = connection.Reader.GetBoolean(IRRBaseConst.OwnershipPos);
            // The Forecasts flag comes from the column that PrimeOrdinals finds under the name
            // "Projections".
            struc.Forecasts = connection.Reader.GetBoolean(IRRBaseConst.ProjectionsPos);
            struc.EcoOptions = connection.Reader.GetBoolean(IRRBaseConst.EcoOptionsPos);
            struc.GeneralInfo = connection.Reader.GetBoolean(IRRBaseConst.GeneralInfoPos);
            struc.TestData = connection.Reader.GetBoolean(IRRBaseConst.TestDataPos);
            struc.Revenue = connection.Reader.GetBoolean(IRRBaseConst.RevenuePos);
            struc.Expenses = connection.Reader.GetBoolean(IRRBaseConst.ExpensesPos);
            struc.Shrinkage = connection.Reader.GetBoolean(IRRBaseConst.ShrinkagePos);
        }

        /// <summary>
        /// Looks up the incremental columns by name after the base ordinals and stores the
        /// positions in IRRBaseConst, where FillStructure reads them; a renamed column makes
        /// GetOrdinal throw here, before any row is read.
        /// </summary>
        protected override void PrimeOrdinals()
        {
            base.PrimeOrdinals();
            IRRBaseConst.MonthlyPos = connection.Reader.GetOrdinal("Monthly");
            IRRBaseConst.ProjectionsPos = connection.Reader.GetOrdinal("Projections");
            IRRBaseConst.GeneralInfoPos = connection.Reader.GetOrdinal("General Info.");
            IRRBaseConst.DailyDataPos = connection.Reader.GetOrdinal("Daily");
            IRRBaseConst.TestDataPos = connection.Reader.GetOrdinal("Test");
            IRRBaseConst.FiscalModelsPos = connection.Reader.GetOrdinal("Fiscal Models");
            IRRBaseConst.InvestmentsPos = connection.Reader.GetOrdinal("Investments");
            IRRBaseConst.OwnershipPos = connection.Reader.GetOrdinal("Ownership");
            IRRBaseConst.EcoOptionsPos = connection.Reader.GetOrdinal("Eco Options");
            IRRBaseConst.RevenuePos = connection.Reader.GetOrdinal("Revenue");
            IRRBaseConst.ExpensesPos = connection.Reader.GetOrdinal("Expenses");
            IRRBaseConst.ShrinkagePos = connection.Reader.GetOrdinal("Shrinkage");
        }

        /// <summary>
        /// Sends one text batch that runs the scenario procedure and then inserts the link row with
        /// offset and riskOfcase both 0.
        /// </summary>
        protected override void insertBaseCase(IRRBaseStruct struc, int scenId)
        {
            string cmdText =
                "exec dbo.LinksIns_Scenario @inGrpType, @inScenId;\r\n" +
                "        insert into cases.linksCaseGroup(LinkNode, GroupType, CorpScenarioId, CaseId, offset, riskOfcase)\r\n" +
                "          values(@inLinkNode, @inGrpType, @inScenId, @inCaseId, 0, 0);";
            connection.Cmd.Parameters.Clear();
            // The hierarchy-id parameter must be added first, because the next line sets the UDT
            // type name on index 0.
            connection.Cmd.Parameters.AddWithValue("@inLinkNode", struc.hId);
            connection.Cmd.Parameters[0].UdtTypeName = "hierarchyId";
            connection.Cmd.Parameters.AddWithValue("@inGrptype", (int)Linktype);
            connection.Cmd.Parameters.AddWithValue("@inScenId", scenId);
            connection.Cmd.Parameters.AddWithValue("@inCaseId", struc.caseId);
            connection.Cmd.CommandType = System.Data.CommandType.Text;
            connection.Cmd.CommandText = cmdText;
            connection.Cmd.ExecuteNonQuery();
        }

        private void writeChildCases()
        {
            // Nothing is sent, and no connection is opened, when no rows were queued.
            if (tempUpdateTable.Rows.Count <= 0)
            {
                return;
            }
            try
            {
                // Every step below runs on this one open connection, because the #wfMonthly
                // temporary table exists only for that session: it is created, used by the update
                // procedure and the linked-scenario calls, read back, and then dropped.
                connection.openConn(false, System.Data.IsolationLevel.ReadCommitted);
                addWaterFloodTemp();
                setupTempUpdateSpCall();
                // Runs the command that setupTempUpdateSpCall prepared, using the rows queued in
                // tempUpdateTable.
                connection.Cmd.ExecuteNonQuery();
                addCaseToLinkedScenarios();
                readWfIncremental();
            }
            catch (Exception excp)
            {
                // Any failure in the steps above is rethrown with one message, keeping the
                // original as the inner exception.
                throw new Exception("Unable to update the Case input.", excp);
            }
            finally
            {
                // Runs on success and on failure so the temporary table is dropped and the
                // connection closed either way.
                dropWaterFloodTemp();
                connection.closeConn(false);
            }
        }

        /// <summary>
        /// Sends the same queued rows once per linked scenario. Before each send, the existing loop
        /// stamps that scenario id into every row; with linked scenarios 7 and 9, the table goes
        /// out twice, first with all rows set to 7 and then all set to 9. With no linked scenarios
        /// nothing is sent.
        /// </summary>
        private void addCaseToLinkedScenarios()
        {
            List<int> linkedScenarios = readLinkedScenarios();
            int idx;
            connection.Cmd.Parameters.Clear();
            // The @inScenId parameter stays at the current scenario on every call; only the
            // table's CorpScenarioId column changes.
            connection.Cmd.Parameters.AddWithValue("@inScenId", cu.ScenarioId);
            connection.Cmd.Parameters.AddWithValue("@inTable", tempUpdateTable);
            connection.Cmd.Parameters[1].SqlDbType = SqlDbType.Structured;
            connection.Cmd.CommandType = System.Data.CommandType.StoredProcedure;
            connection.Cmd.CommandText = "links.updateIRRLinkedScenariosTable";
            // After the loop, the rows keep the last linked scenario id until createTempParameter
            // clears the table.
            idx = tempUpdateTable.Columns.IndexOf("CorpScenarioId");
            for (int i = 0; i < linkedScenarios.Count; i++)
            {
                // Every row gets the linked scenario id before the table is sent.
                foreach (DataRow row in tempUpdateTable.Rows)
                {
                    row.SetField(idx, linkedScenarios[i]);
                }
                connection.Cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Used to update the ChildList after adding a new child via Select, Move or Copy.
        /// Called with individual child.
        /// </summary>
        /// <param name="struc"></param>
        public void UpdateChildCase(IncrementalStruct struc)
        {
            // Top-level cases are never written through this path; only nodes at Child level or
            // deeper are.
            if ((Linklvl)struc.LinkLevel == Linklvl.Parent)
            {
                return;
            }
            // Clears the shared table and queues just this one node, so earlier queued rows are
            // not sent again.
            prepUpdateCall(struc);
            writeChildCases();
        }
        /// <summary>
        /// Used to update all the ChildLists after adding a new child via Select, Move or Copy.
        /// </summary>
        public void updateAllChildCases()
        {
            // Builds or empties the shared table before any rows are queued for this batch.
            createTempParameter();
            for (int i = 0; i < workList.Count; i++)
            {
                for (int j = 0; j < workList[i].Descendants.Count; j++)
                {
                    // The top-level entries themselves are not queued; only their descendants are,
                    // each under one write.
                    IncrementalStruct child = (IncrementalStruct)workList[i].Descendants[j];
                    // The child's own descendants are queued before the child itself. For a parent
                    // P with child A and grandchild B, the rows are queued in the order B then A.
                    addChildToUpdate(child);
                    fillTempUpdate(child);
                }
            }
            writeChildCases();
        }

        /// <summary>
        /// Does the update for the caller.
        /// </summary>
        /// <param name="child"></param>
        private void addChildToUpdate(IncrementalStruct child)
        {
            // Walks the subtree below the given node depth first, queuing each descendant after
            // its own descendants; the given node itself is left to the caller.
            IncrementalStruct nextChild;

            if (child.Descendants.Count <= 0)
            {
                return;
            }
            for (int i = 0; i < child.Descendants.Count; i++)
            {
                nextChild = (IncrementalStruct)child.Descendants[i];
                addChildToUpdate(nextChild);
                fillTempUpdate(nextChild);
            }
        }
        /// <summary>
        /// Used to add one or more cases from the CaseList.
        /// </summary>
        /// <param name="struc">Structure holding the selected case and link level.</param>
        /// <param name="rows">Selected rows from the CaseList.</param>
        public List<IncrementalStruct> AddChildCaseDrop(IncrementalStruct struc, DataRow[] rows)
        {
            // Requires at least one row, since the column positions are taken from the first row's
            // table; an empty array throws here.
            int caseIdPos, casenamePos;
            int addedCaseId;
            List<IncrementalStruct> childrenAdded = new List<IncrementalStruct>();

            caseIdPos = rows[0].Table.Columns.IndexOf("CaseCaseId");
            casenamePos = rows[0].Table.Columns.IndexOf("Case Name");
            // Makes primeDefaultProperties clear every flag on the children created below.
            caseDropped = true;
            for (int i = 0; i < rows.Length; i++)
            {
                addedCaseId = rows[i].Field<int>(caseIdPos);
                // Only cases whose current link level is zero or below are added; rows for cases
                // already placed in the tree are skipped.
                if (getCaseNodeAndLevel(addedCaseId).LinkLevel <= 0)
                {
                    // The overload below returns null when it takes the existing-case path, so the
                    // returned list can hold nulls.
                    childrenAdded.Add(AddChildCaseDrop(struc, rows[i].Field<int>(caseIdPos), rows[i].Field<string>(casenamePos)));
                }
            }
            // Case names are reloaded for the current scenario once, after all rows are handled.
            IncrCaseNames.readIncrNames(CurrentUser.ScenarioId);
            caseDropped = false;
            return childrenAdded;
        }

        /// <summary>
        /// Used to create an add a single new case.
        /// </summary>
        /// <param name="struc">Structure holding the new properties for the case.</param>
        /// <returns>Returns the case structure for the newly added case.</returns>
        protected IncrementalStruct AddChildCaseDrop(IncrementalStruct struc, int childCaseId, string casename = null)
        {
            // Remains null, and is returned as null, when the case already exists and is reloaded
            // rather than created.
            IncrementalStruct child = null;

            caseDropped = true;
            // A non-empty result means the case is already stored, so it is reloaded from the
            // database instead of being created as a new child.
            List<int> addedIncr = LoadExistingCase(childCaseId);
            if (addedIncr != null && addedIncr.Count > 0)
            {
                LoadCases(childCaseId);
            }
            else
            {
                // The new child is written to the database first and only then appended to the
                // parent's in-memory Descendants.
                child = primeChild(struc, childCaseId, casename);
                UpdateChildCase(child);
                struc.Descendants.Add(child);
            }
            caseDropped = false;
            return child;
        }

        /// <summary>
        /// Builds a child node one level below the given parent; for a parent at LinkLevel 1 the
        /// child gets level 2, a new hierarchy id from newChildCaseHId, and the parent's case id.
        /// </summary>
        private IncrementalStruct primeChild(IncrementalStruct struc, int childCaseId, string caseName)
        {
            IncrementalStruct child = new IncrementalStruct();
            SqlHierarchyId newHid = newChildCaseHId(struc);
            child.hId = newHid;
            child.caseId = childCaseId;
            child.parentCaseId = struc.caseId;
            child.LinkLevel = struc.LinkLevel;
            child.LinkLevel += 1;
            // A null or empty name triggers a database lookup; any other value is used exactly as
            // passed.
            if (caseName == null || caseName == string.Empty)
            {
                child.Casename = readChildCaseName(childCaseId);
            }
            else
            {
                child.Casename = caseName;
            }
            primePRMS(struc, child);
            primeDefaultProperties(child);
            // Starts with an empty Descendants list so the recursive walkers see a count of zero
            // rather than a null list.
            child.Descendants = new phdBaseListCl<IRRBaseStruct>();
            return child;
        }
        /// <summary>
        /// Opens and closes its own connection, and returns the trimmed Label of the first matching
        /// row, or an empty string when no row matches.
        /// </summary>
        private string readChildCaseName(int caseId)
        {
            string childCaseName = string.Empty;
            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("@inCaseId", caseId);
            connection.Cmd.CommandType = System.Data.CommandType.Text;
            connection.Cmd.CommandText =
                "select c.Label\r\n" +
                "         from cases.Cases c\r\n" +
                "         where c.CaseCaseId = @inCaseId; ";
            connection.openConn(false, System.Data.IsolationLevel.ReadCommitted);
            connection.ExecuteReader();
            if (connection.Reader.Read())
            {
                childCaseName = connection.Reader.GetString(0).Trim();
            }
            connection.closeConn(false);
            return childCaseName;
        }
        /// <summary>
        /// Sets all three labels of the child to the literal "Holder"; the parent argument is not
        /// read.
        /// </summary>
        private void primePRMS(IncrementalStruct struc, IncrementalStruct child)
        {
            child.Classification = "Holder";
            child.Category = "Holder";
            child.Subcategory = "Holder";
        }
        /// <summary>
        /// Creates and sets up a connection if none exists yet, since primeDefaults below reads
        /// through it.
        /// </summary>
        public void primeDefaultProperties(IncrementalStruct struc)
        {
            if (connection == null)
            {
                connection = new IRRConnection();
                connection.setupSqlConnection();
            }
            // For dropped cases every flag except TestData is set to false; TestData is left as it
            // was in both branches.
            if (caseDropped)
            {
                struc.DailyData = false;
                struc.EcoOptions = false;
                struc.Expenses = false;
                struc.FiscalModels = false;
                struc.GeneralInfo = false;
                struc.Investments = false;
                struc.Monthlyhistory = false;
                struc.Ownership = false;
                struc.Forecasts = false;
                struc.Revenue = false;
                struc.Expenses = false;
                struc.Shrinkage = false;
            }
            else
            {
                primeDefaults();
                // Looks up the defaults for the node's CaseType. If that key is absent, the entry
                // under key 0 is used instead, so CaseType 3 with no row of its own takes group
                // 0's flags. If key 0 is also absent, idx stays -1 and Values[-1] throws.
                int idx = DefaultPropertyValues.IndexOfKey(struc.CaseType);
                if (idx < 0)
                {
                    idx = DefaultPropertyValues.IndexOfKey(0);
                }
                struc.DailyData = DefaultPropertyValues.Values[idx].DailyData;
                struc.EcoOptions = DefaultPropertyValues.Values[idx].EcoOptions;
                struc.Expenses = DefaultPropertyValues.Values[idx].Expenses;
                struc.FiscalModels = DefaultPropertyValues.Values[idx].FiscalModels;
                struc.GeneralInfo = DefaultPropertyValues.Values[idx].GeneralInfo;
                struc.Investments = DefaultPropertyValues.Values[idx].Investments;
                struc.Monthlyhistory = DefaultPropertyValues.Values[idx].Monthlyhistory;
                struc.Ownership = DefaultPropertyValues.Values[idx].Ownership;
                struc.Forecasts = DefaultPropertyValues.Values[idx].Forecasts;
                struc.Revenue = DefaultPropertyValues.Values[idx].Revenue;
                struc.Expenses = DefaultPropertyValues.Values[idx].Expenses;
                struc.Shrinkage = DefaultPropertyValues.Values[idx].Shrinkage;
            }
        }

        private void prepUpdateCall(IncrementalStruct struc)
        {
            createTempParameter();
            fillTempUpdate(struc);
        }

        /// <summary>
        /// The positions in IRRTempTableConst must match the column order that createTempParameter
        /// builds; GroupType is always the incremental value and the scenario is always the current
        /// user's.
        /// </summary>
        protected void fillTempUpdate(IncrementalStruct struc)
        {
            DataRow row = tempUpdateTable.NewRow();
            row.SetField<SqlHierarchyId>(IRRTempTableConst.hIdPos, struc.hId);
            row.SetField<int>(IRRTempTableConst.GroupTypePos, (int)Incr_RecomEnum.Incremental);
            row.SetField<int>(IRRTempTableConst.ScenarioIdPos, cu.ScenarioId);
            row.SetField<int>(IRRTempTableConst.caseIdPos, struc.caseId);
            row.SetField<string>(IRRTempTableConst.ClassificationPos, struc.Classification);
            row.SetField<string>(IRRTempTableConst.CategoryPos, struc.Category);
            row.SetField<string>(IRRTempTableConst.SubcategoryPos, struc.Subcategory);
            row.SetField<bool>(IRRTempTableConst.FiscalModelsPos, struc.FiscalModels);
            row.SetField<bool>(IRRTempTableConst.DailyDataPos, struc.DailyData);
            row.SetField<bool>(IRRTempTableConst.InvestmentsPos, struc.Investments);
            row.SetField<bool>(IRRTempTableConst.MonthlyhistoryPos, struc.Monthlyhistory);
            row.SetField<bool>(IRRTempTableConst.OwnershipPos, struc.Ownership);
            row.SetField<bool>(IRRTempTableConst.EcoOptionsPos, struc.EcoOptions);
            row.SetField<bool>(IRRTempTableConst.ProjectionsPos, struc.Forecasts);
            row.SetField<bool>(IRRTempTableConst.GeneralInfoPos, struc.GeneralInfo);
            row.SetField<bool>(IRRTempTableConst.TestDataPos, struc.TestData);
            row.SetField<bool>(IRRTempTableConst.RevenuePos, struc.Revenue);
            row.SetField<bool>(IRRTempTableConst.ExpensesPos, struc.Expenses);
            row.SetField<bool>(IRRTempTableConst.ShrinkagePos, struc.Shrinkage);
            tempUpdateTable.Rows.Add(row);
        }

        /// <summary>
        /// Reverting only empties the in-memory list; nothing is written to the database.
        /// </summary>
        public override void Revert()
        {
            Clear();
        }

        /// <summary>
        /// Each call takes the next value from sg, so sg must already have been created, which
        /// LoadTheCases does, before rows are added here.
        /// </summary>
        protected override void AddCaseToMultiTable(SqlHierarchyId hid, int caseId)
        {
            DataRow row = CasesAddMultiTable.NewRow();
            // The hierarchy id is stored in its string path form, as produced by
            // SqlHierarchyId.ToString.
            row[IRRBaseConst.HidIndex] = hid.ToString();
            row[IRRBaseConst.LinktypeIndex] = (int)Linktype;
            row[IRRBaseConst.ScenarioIdIndex] = workingScenarioId;
            row[IRRBaseConst.CaseIdIndex] = caseId;
            row[IRRBaseConst.childCaseIdIndex] = sg.NextValue;
            CasesAddMultiTable.Rows.Add(row);
        }

        /// <summary>
        /// Ignores the hid argument: it writes the same literal node string and the same child case
        /// id, -20, as the overload that takes only a case id.
        /// </summary>
        protected override void AddCaseToSingleTable(SqlHierarchyId hid, int caseId)
        {
            DataRow row = CasesAddSingleTable.NewRow();
            row[IRRBaseConst.HidIndex] = "\\1\\1\\";
            row[IRRBaseConst.LinktypeIndex] = (int)Linktype;
            row[IRRBaseConst.ScenarioIdIndex] = workingScenarioId;
            row[IRRBaseConst.CaseIdIndex] = caseId;
            row[IRRBaseConst.childCaseIdIndex] = -20;
            CasesAddSingleTable.Rows.Add(row);
        }

        protected override void AddCaseToSingleTable(int caseId)
        {
            DataRow row = CasesAddSingleTable.NewRow();
            row[IRRBaseConst.HidIndex] = "\\1\\1\\";
            row[IRRBaseConst.LinktypeIndex] = (int)Linktype;
            row[IRRBaseConst.ScenarioIdIndex] = workingScenarioId;
            row[IRRBaseConst.CaseIdIndex] = caseId;
            row[IRRBaseConst.childCaseIdIndex] = -20;
            CasesAddSingleTable.Rows.Add(row);
        }

        /// <summary>
        /// The column schema is built only on the first call; later calls keep the schema and
        /// remove just the rows, so a batch never carries rows from an earlier one.
        /// </summary>
        protected override void createTempParameter()
        {
            if (tempUpdateTable == null)
            {
                tempUpdateTable = new DataTable();
                // The column names match the reader column names used in PrimeOrdinals, and the
                // order must match the IRRTempTableConst positions that fillTempUpdate writes to.
                DataColumn hidCol = new DataColumn("LinkNode", Type.GetType("System.String"));
                tempUpdateTable.Columns.Add(hidCol);
                DataColumn grpTypeCol = new DataColumn("GroupType", Type.GetType("System.Int32"));
                tempUpdateTable.Columns.Add(grpTypeCol);
                DataColumn scenIdCol = new DataColumn("CorpScenarioId", Type.GetType("System.Int32"));
                tempUpdateTable.Columns.Add(scenIdCol);
                DataColumn caseIdCol = new DataColumn("CaseId", Type.GetType("System.Int32"));
                tempUpdateTable.Columns.Add(caseIdCol);
                DataColumn classCol = new DataColumn("Classification", Type.GetType("System.String"));
                tempUpdateTable.Columns.Add(classCol);
                DataColumn catCol = new DataColumn("Category", Type.GetType("System.String"));
                tempUpdateTable.Columns.Add(catCol);
                DataColumn subcatCol = new DataColumn("SubCategory", Type.GetType("System.String"));
                tempUpdateTable.Columns.Add(subcatCol);
                DataColumn fmodelCol = new DataColumn("Fiscal Models", Type.GetType("System.Boolean"));
                tempUpdateTable.Columns.Add(fmodelCol);
                DataColumn ddataCol = new DataColumn("Daily", Type.GetType("System.Boolean"));
                tempUpdateTable.Columns.Add(ddataCol);
                DataColumn invCol = new DataColumn("Investments", Type.GetType("System.Boolean"));
                tempUpdateTable.Columns.Add(invCol);
                DataColumn monCol = new DataColumn("Monthly", Type.GetType("System.Boolean"));
                tempUpdateTable.Columns.Add(monCol);
                DataColumn ownCol = new DataColumn("Ownership", Type.GetType("System.Boolean"));
                tempUpdateTable.Columns.Add(ownCol);
                DataColumn projCol = new DataColumn("Projections", Type.GetType("System.Boolean"));
                tempUpdateTable.Columns.Add(projCol);
                DataColumn ecoCol = new DataColumn("Eco Options", Type.GetType("System.Boolean"));
                tempUpdateTable.Columns.Add(ecoCol);
                DataColumn generalCol = new DataColumn("General Info.", Type.GetType("System.Boolean"));
                tempUpdateTable.Columns.Add(generalCol);
                DataColumn testCol = new DataColumn("Test", Type.GetType("System.Boolean"));
                tempUpdateTable.Columns.Add(testCol);
                DataColumn revCol = new DataColumn("Revenue", Type.GetType("System.Boolean"));
                tempUpdateTable.Columns.Add(revCol);
                DataColumn expCol = new DataColumn("Expenses", Type.GetType("System.Boolean"));
                tempUpdateTable.Columns.Add(expCol);
                DataColumn shrinkCol = new DataColumn("Shrinkage", Type.GetType("System.Boolean"));
                tempUpdateTable.Columns.Add(shrinkCol);
            }
            else
            {
                tempUpdateTable.Rows.Clear();
            }
        }
        /// <summary>
        /// Loads the default flag sets once, ordered by group type; SortedList.Add throws if two
        /// rows share a GroupType.
        /// </summary>
        private void primeDefaults()
        {
            if (DefaultPropertyValues == null)
            {
                DefaultPropertyValues = new SortedList<int, IncrementalStruct>();
                connection.Cmd.Parameters.Clear();
                connection.Cmd.CommandType = System.Data.CommandType.Text;
                // Forecasts is read from ProjectionsAll and Revenue from the Prices column at
                // ordinal 9, so the ordinals below depend on this exact select-list order.
                connection.Cmd.CommandText =
                    "select ip.Grouptype, ip.DailyData, ip.Investments, ip.MonthlyHistory, ip.Ownership,\r\n" +
                    "                 ip.ProjectionsAll, ip.FiscalModels, ip.EcoOptions,\r\n" +
                    "\t               ip.GeneralInfo, ip.Prices, ip.Expenses, ip.TestData, ip.Shrinkage\r\n" +
                    "          from phdDefaults.defaults.IncrementalProperties ip\r\n" +
                    "          order by ip.GroupType;";
                // Opens and closes the connection around this one read; the cached list is reused
                // on every later call.
                connection.openConn(false, System.Data.IsolationLevel.ReadCommitted);
                connection.ExecuteReader();
                while (connection.Reader.Read())
                {
                    int grpType = connection.Reader.GetInt32(0);
                    IncrementalStruct s = new IncrementalStruct();
                    s.DailyData = connection.Reader.GetBoolean(1);
                    s.Investments = connection.Reader.GetBoolean(2);
                    s.Monthlyhistory = connection.Reader.GetBoolean(3);
                    s.Ownership = connection.Reader.GetBoolean(4);
                    s.Forecasts = connection.Reader.GetBoolean(5);
                    s.FiscalModels = connection.Reader.GetBoolean(6);
                    s.EcoOptions = connection.Reader.GetBoolean(7);
                    s.GeneralInfo = connection.Reader.GetBoolean(8);
                    s.Revenue = connection.Reader.GetBoolean(9);
                    s.Expenses = connection.Reader.GetBoolean(10);
                    s.TestData = connection.Reader.GetBoolean(11);
                    s.Shrinkage = connection.Reader.GetBoolean(12);
                    DefaultPropertyValues.Add(grpType, s);
                }
                connection.closeConn(false);

            }
        }
        private void deleteBaseCase(IncrementalStruct child)
        {
            DeleteCase(child);
        }

        /// <summary>
        /// Drops a case from the case list onto a tree node. A case not yet in the tree is added as
        /// a new child; a top-level case is moved under the target. In the other cases a node with
        /// caseId -1 is returned so the caller can tell that nothing changed.
        /// </summary>
        public IncrementalStruct AddChildCaseDropCaseList(IncrementalStruct struc, int childCaseId)
        {
            ExistingCaseIds notUsed = new ExistingCaseIds(connection, tempTableName);
            IncrementalStruct child = null;

            IRRBaseStruct caseStruc = getCaseNodeAndLevel(childCaseId);

            switch ((Linklvl)caseStruc.LinkLevel)
            {
                case Linklvl.NotFound:
                    child = AddChildCaseDrop(struc, childCaseId);
                    refreshWorkList(null);
                    IncrCaseNames.readIncrNames(CurrentUser.ScenarioId);
                    break;
                case Linklvl.Parent:
                    // IsDescendantOf also returns true when the two ids are equal, so dropping a
                    // top-level case onto itself or anywhere in its own subtree is refused.
                    if (struc.hId.IsDescendantOf(caseStruc.hId) == true)
                    {
                        child = new IncrementalStruct();
                        child.caseId = -1;
                    }
                    else
                    {
                        // The top-level case is loaded fresh, with its whole subtree, so the move
                        // carries all of its descendants.
                        List<IRRBaseStruct> childList = LoadTempList(childCaseId);
                        child = (IncrementalStruct)childList[0];
                        MoveCaseInTree(struc, child);
                        refreshWorkList(null);
                    }
                    break;
                default:
                    // A case that already sits below the top level is not moved by this path.
                    child = new IncrementalStruct();
                    child.caseId = -1;
                    break;
            }
            return child;
        }

        /// <summary>
        /// Re-inserts a subtree below the given node: every direct child is linked to the node
        /// first, then each child's own descendants are handled recursively, so a parent's link
        /// always exists before its children are added.
        /// </summary>
        private void addDescendants(IncrementalStruct child)
        {
            if (child.Descendants.Count <= 0)
            {
                return;
            }
            phdBaseListCl<IRRBaseStruct> child_L_1 = child.Descendants;
            for (int i = 0; i < child.Descendants.Count; i++)
            {
                addNewChildCase(child, (IncrementalStruct)child.Descendants[i]);
            }
            for (int i = 0; i < child_L_1.Count; i++)
            {
                addDescendants((IncrementalStruct)child_L_1[i]);
            }
        }

        /// <summary>
        /// Queues the property rows of every node below the given one, each node before its own
        /// descendants, into the shared table.
        /// </summary>
        private void upsertDescendantsIncProperties(IncrementalStruct child)
        {
            if (child.Descendants.Count <= 0)
            {
                return;
            }
            for (int i = 0; i < child.Descendants.Count; i++)
            {
                IncrementalStruct childStruc = (IncrementalStruct)child.Descendants[i];
                fillTempUpdate(childStruc);
                if (childStruc.Descendants.Count > 0)
                {
                    upsertDescendantsIncProperties(childStruc);
                }
            }
            // Runs at the end of every call, nested ones included, and each time sends every row
            // accumulated so far, since the table is not cleared in between.
            writeIncProperties();
        }

        private void writeIncProperties()
        {
            // An empty table means nothing is sent and the connection is not opened.
            if (tempUpdateTable.Rows.Count <= 0)
            {
                return;
            }
            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("@inTable", tempUpdateTable);
            connection.Cmd.Parameters[0].SqlDbType = System.Data.SqlDbType.Structured;
            connection.Cmd.CommandType = System.Data.CommandType.StoredProcedure;
            connection.Cmd.CommandText = "links.updateIRRPropertiesTable";
            try
            {
                connection.openConn(false, System.Data.IsolationLevel.ReadCommitted);
                connection.Cmd.ExecuteNonQuery();
            }
            catch (Exception excp)
            {
                throw new Exception("Unable to update the Case input.", excp);
            }
            finally
            {
                connection.closeConn(false);
            }
        }

        /// <summary>
        /// Links one child to a parent case in the current scenario and stores all of its labels
        /// and flags through links.addNewCase. A parent caseId of -1 is what MoveCaseInTree passes
        /// when the child becomes a top-level case.
        /// </summary>
        public void addNewChildCase(IncrementalStruct parentStruc, IncrementalStruct childStruc)
        {
            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("@inGrpType", Linktype);
            connection.Cmd.Parameters.AddWithValue("@inScenId", CurrentUserClass.Instance.ScenarioId);
            connection.Cmd.Parameters.AddWithValue("@inpCaseId", parentStruc.caseId);
            connection.Cmd.Parameters.AddWithValue("@inchildCaseId", childStruc.caseId);
            connection.Cmd.Parameters.AddWithValue("@inclassification", childStruc.Classification);
            connection.Cmd.Parameters.AddWithValue("@inCategory", childStruc.Category);
            connection.Cmd.Parameters.AddWithValue("@inSubcategory", childStruc.Subcategory);
            connection.Cmd.Parameters.AddWithValue("@inDailyData", childStruc.DailyData);
            connection.Cmd.Parameters.AddWithValue("@inEcoOptions", childStruc.EcoOptions);
            connection.Cmd.Parameters.AddWithValue("@inExpenses", childStruc.Expenses);
            connection.Cmd.Parameters.AddWithValue("@inFiscalModels", childStruc.FiscalModels);
            connection.Cmd.Parameters.AddWithValue("@inForecasts", childStruc.Forecasts);
            connection.Cmd.Parameters.AddWithValue("@inGeneralInfo", childStruc.GeneralInfo);
            connection.Cmd.Parameters.AddWithValue("@inInvestments", childStruc.Investments);
            connection.Cmd.Parameters.AddWithValue("@inMonthlyhistory", childStruc.Monthlyhistory);
            connection.Cmd.Parameters.AddWithValue("@inOwnership", childStruc.Ownership);
            connection.Cmd.Parameters.AddWithValue("@inRevenue", childStruc.Revenue);
            connection.Cmd.Parameters.AddWithValue("@inShrinkage", childStruc.Shrinkage);
            connection.Cmd.Parameters.AddWithValue("@inTestData", childStruc.TestData);
            connection.Cmd.CommandType = CommandType.StoredProcedure;
            connection.Cmd.CommandText = "links.addNewCase";
            // Unlike the other calls in this class, this open and close pass true as the first
            // argument.
            connection.openConn(true, System.Data.IsolationLevel.ReadCommitted);
            connection.Cmd.ExecuteNonQuery();
            connection.closeConn(true);
        }

        /// <summary>
        /// Reads the same row layout as LoadTheCases but into a new list, leaving workList
        /// untouched; a case id of zero or below returns an empty list without touching the
        /// database.
        /// </summary>
        protected phdBaseListCl<IRRBaseStruct> LoadTempList(int caseId)
        {
            bool recordExists;
            int idx = 0;
            IncrementalStruct addCase;
            phdBaseListCl<IRRBaseStruct> tempList = new phdBaseListCl<IRRBaseStruct>();

            if (caseId <= 0)
            {
                return new phdBaseListCl<IRRBaseStruct>();
            }

            // SetupLoadCases prepares the command for the one case id; the connection is then
            // opened here and closed after the last row.
            SetupLoadCases(caseId);
            connection.openConn(false, System.Data.IsolationLevel.ReadCommitted);
            connection.ExecuteReader();
            PrimeOrdinals();

            recordExists = connection.Reader.Read();
            while (recordExists)
            {
                addCase = new IncrementalStruct();
                FillStructure(addCase);
                switch ((Linklvl)addCase.LinkLevel)
                {
                    case Linklvl.Parent:
                        tempList.AddFromRead(addCase);
                        break;
                    case Linklvl.Child:
                        idx = tempList.Count - 1;
                        tempList[idx].Descendants.AddFromRead(addCase);
                        break;
                    default:
                        // As in LoadTheCases, deeper rows are placed under the top-level entry
                        // that the last Child row used.
                        phdBaseListCl<IRRBaseStruct> child = findChildList(tempList[idx], addCase.LinkLevel, addCase.hId);
                        child.AddFromRead(addCase);
                        break;
                }
                recordExists = connection.Reader.Read();
            }
            connection.closeConn(false);
            return tempList;
        }

        /// <summary>
        /// Moves one of the existing incremental child cases to the top of the tree.
        /// </summary>
        /// <param name="child">The existing incremental child case to be moved.</param>
        public void MoveCaseInTree(IncrementalStruct child)
        {
            // A case that is already top-level is left where it is.
            if ((Linklvl)child.LinkLevel == Linklvl.Parent)
            {
                return;
            }
            // The old links are removed first; the case is then re-added with parent id -1, and
            // its descendants are re-linked below it.
            DeleteCase(child);
            IncrementalStruct parentStruct = new IncrementalStruct();
            parentStruct.caseId = -1;
            addNewChildCase(parentStruct, child);
            addDescendants(child);
            refreshWorkList(null);
            // After the work list is rebuilt, the moved case is loaded on its own so that it
            // appears among the top-level entries.
            LoadCases(child.caseId);
            IncrCaseNames.readIncrNames(CurrentUser.ScenarioId);
        }

        
        /// <summary>
        /// Moves one of the existing incremental child cases to another incremental child case.
        /// </summary>
        /// <param name="child">The existing incremental child case to be moved.</param>
        /// <param name="parent">The new imcremental child case where the existing child is to be moved under.</param>
        public void MoveCaseInTree(IncrementalStruct parent, IncrementalStruct child)
        {
            // Removes the case from its old position before it is re-linked under the new parent.
            deleteBaseCase(child);
            List<int> movedCaseIds = new List<int>();
            movedCaseIds.Add(child.caseId);
            // Only the case and its direct descendants are recorded; refreshWorkList compares
            // these ids with top-level ids only.
            foreach (var item in child.Descendants)
            {
                movedCaseIds.Add(item.caseId);
            }
            addNewChildCase(parent, child);
            addDescendants(child);
            // The properties of the descendants are written again after re-linking;
            // createTempParameter first empties the shared table.
            if (child.Descendants.Count > 0)
            {
                createTempParameter();
                upsertDescendantsIncProperties(child);
            }
            refreshWorkList(movedCaseIds);
            IncrCaseNames.readIncrNames(CurrentUser.ScenarioId);
        }

        /// <summary>
        /// Rebuilds workList by reloading every top-level case whose id is not in the moved list.
        /// With top-level ids 10, 20 and 30, where 20 was moved, only 10 and 30 are reloaded. If
        /// every top-level id was moved, the list is left as it was.
        /// </summary>
        private void refreshWorkList(List<int> movedCaseIds = null)
        {
            if (movedCaseIds == null)
            {
                movedCaseIds = new List<int>();
            }
            List<int> notMovedCaseIds = new List<int>();
            for (int i = 0; i < workList.Count; i++)
            {
                if (!movedCaseIds.Contains(workList[i].caseId))
                {
                    notMovedCaseIds.Add(workList[i].caseId);
                }
            }
            if (notMovedCaseIds.Count > 0)
            {
                workList.Clear();
                for (int i = 0; i < notMovedCaseIds.Count; i++)
                {
                    LoadCases(notMovedCaseIds[i]);
                }
            }
        }

        /// <summary>
        /// Returns the cached label list itself when it holds entries; otherwise it fetches the
        /// label tree from the shared ClassificationClass instance and rebuilds both caches.
        /// </summary>
        public List<string> readClassifications()
        {
            ClassificationClass classes = ClassificationClass.ClassificationClassInstance;
            string classString;

            if (classificationList == null)
            {
                classificationList = new List<ClassificationLabels>();
            }
            if (classificationLabels != null && classificationLabels.Count > 0)
            {
                return classificationLabels;
            }
            classificationLabels = new List<string>();
            classificationList = classes.getPRMSLabels();
            for (int i = 0; i < classificationList.Count; i++)
            {
                classString = classificationList[i].label;
                classificationLabels.Add(classString);
            }
            return classificationLabels;
        }

        /// <summary>
        /// Finds the first classification whose label matches while ignoring case, and returns its
        /// category labels; an unknown classification gives an empty list.
        /// </summary>
        public List<string> readCategories(string classLabel)
        {
            List<categoryLabel> categoryLabels;
            List<string> categoriesList = new List<string>(0);
            // find index to classification.
            int idx = -1;
            // Fills the label cache when it is empty so the search below has data to scan.
            if (classificationList == null || classificationList.Count <= 0)
            {
                readClassifications();
            }
            for (int i = 0; i < classificationList.Count; i++)
            {
                if (string.Compare(classLabel, classificationList[i].label, true) == 0)
                {
                    idx = i;
                    break;
                }
            }
            if (idx >= 0)
            {
                categoryLabels = classificationList[idx].categories;
                for (int i = 0; i < categoryLabels.Count; i++)
                {
                    categoriesList.Add(categoryLabels[i].label);
                }
            }
            return categoriesList;
        }

        /// <summary>
        /// Matches the classification, then the category, both ignoring case, and returns that
        /// category's subcategory labels; a miss at either level gives an empty list.
        /// </summary>
        public List<string> readSubCategories(string classLabel, string catLabel)
        {
            List<categoryLabel> categoryLabels = null;
            List<subcategoryLabel> subCatLabels = null;
            List<string> subCategoriesList = new List<string>();
            // find index to classification.
            int idx = -1;
            int idxCat = -1;
            if (classificationList == null || classificationList.Count <= 0)
            {
                readClassifications();
            }
            for (int i = 0; i < classificationList.Count; i++)
            {
                if (string.Compare(classLabel, classificationList[i].label, true) == 0)
                {
                    idx = i;
                    break;
                }
            }
            if (idx < 0)
            {
                return subCategoriesList;
            }
            categoryLabels = classificationList[idx].categories;
            for (int i = 0; i < categoryLabels.Count; i++)
            {
                if (string.Compare(categoryLabels[i].label, catLabel, true) == 0)
                {
                    idxCat = i;
                    break;
                }
            }
            if (idxCat >= 0)
            {
                subCatLabels = classificationList[idx].categories[idxCat].subcategories;
                for (int i = 0; i < subCatLabels.Count; i++)
                {
                    subCategoriesList.Add(subCatLabels[i].label);
                }
            }
            return subCategoriesList;
        }

        /// <summary>
        /// Must run while writeChildCases holds the connection open, because #wfMonthly exists only
        /// in that session; the reader is left open here and dropWaterFloodTemp closes it.
        /// </summary>
        private void readWfIncremental()
        {
            if (wfIncremental == null)
            {
                wfIncremental = new List<wfStatus>();
            }
            else
            {
                wfIncremental.Clear();
            }
            connection.Cmd.Parameters.Clear();
            connection.Cmd.CommandType = System.Data.CommandType.Text;
            connection.Cmd.CommandText = "select wf.caseId, wf.projections, wf.monthly from #wfMonthly wf order by wf.caseid;";
            connection.ExecuteReader();
            while (connection.Reader.Read())
            {
                wfStatus st = new wfStatus();
                st.caseId = connection.Reader.GetInt32(0);
                st.Projections = connection.Reader.GetBoolean(1);
                st.Monthly = connection.Reader.GetBoolean(2);
                wfIncremental.Add(st);
            }
        }
        /// <summary>
        /// The primary key on (scenId, caseId) allows one row per scenario and case pair, so each
        /// case id appears at most once per scenario in what readWfIncremental reads back.
        /// </summary>
        private void addWaterFloodTemp()
        {
            connection.Cmd.Parameters.Clear();
            connection.Cmd.CommandType = System.Data.CommandType.Text;
            connection.Cmd.CommandText = "create table #wfMonthly(scenId int, caseId int, projections bit, monthly bit primary key(scenId,caseId));";
            connection.Cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Closes the reader first, since by default SqlClient will not run another command on a
        /// connection that still has an open data reader. The drop uses "if exists", so it also
        /// works when the create never ran.
        /// </summary>
        private void dropWaterFloodTemp()
        {
            connection.Reader.Close();
            connection.Cmd.Parameters.Clear();
            connection.Cmd.CommandType = System.Data.CommandType.Text;
            connection.Cmd.CommandText = "drop table if exists #wfMonthly;";
            connection.Cmd.ExecuteNonQuery();
        }
    }
}
