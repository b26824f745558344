using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;

using System.Data;
using System.Data.SqlClient;

using Microsoft.SqlServer.Types;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.Common;
using PRIVARA.Constants;

namespace PRIVARA.PhdSql.Tables.IRR
{
    public class IRRBase : IComparer<IRRBaseStruct>
    {
        #region Initialization
        List<int> caseIds;
        // Collections.
        protected SequenceGenerator sg;
        protected CurrentUserClass cu;
        protected string tempTableName;     // The temp table used for selects and
        // Updates.
        protected DataTable tempUpdateTable;
        protected Boolean ToTempDone;
        protected IRRConnection connection;
        const string caseIdColumn = "CaseId";

        // IRR method parameters.
        public phdBaseListCl<IRRBaseStruct> workList;
        protected IRRBaseStruct workStruc;
        CaseIdIndexCl caseNameLookupId;
        CaseListCl cl;

        protected int workingScenarioId;

        protected Boolean isLinked;

        private int CurrentScenarioId;

        protected HashSet<int> _allBaseCases;
        public HashSet<int> AllBaseCases
        {
            get
            {
                if (_allBaseCases == null) 
                { 
                    _allBaseCases = new HashSet<int>(); 
                }
                return _allBaseCases;
            }
        }

        public string TempTableName
        {
            get { return tempTableName; }
        }

        public bool FilteredOut { get; internal set; }

        // This method is keeping each structure in the proper sequance.
        public int Compare(IRRBaseStruct ls, IRRBaseStruct rs)
        {
            // Nodes are ordered by case-insensitive comparison of the LinkNode path text, and
            // every BinarySearch on workList depends on this order.
            return (String.Compare(ls.LinkNode, rs.LinkNode, true));
        }

        // This method tells whether this object is for corporate
        // or incremental.
        public Incr_RecomEnum Linktype { get; set; }

        // Constructor.
        public IRRBase(Incr_RecomEnum Linktype)
        {
            cu = CurrentUserClass.Instance;

            this.Linktype = Linktype;
            workList = new phdBaseListCl<IRRBaseStruct>();
            ToTempDone = false;

            if (Linktype == Incr_RecomEnum.Incremental)
            {
                // Only incremental trees get a working table name, made unique by the application
                // id. For other link types the name stays null, and any text that uses it has no
                // table.
                tempTableName = "cases.IncrLinks_" +
                                TableIdCl.AppId.ToString().Replace("-", "");
            }

            CurrentScenarioId = PRIVARA.Common.CurrentUserClass.Instance.ScenarioId;
            caseNameLookupId = new CaseIdIndexCl(0, 0);
            cl = CaseListCl.Instance;
        }

        public int Count
        {
            get
            {
                return workList.Count;
            }
        }

        public void Clear()
        {
            // Clear the current case structures.
            workList.Clear();
        }

        public void setup()
        {
            if (connection == null)
            {
                connection = new IRRConnection();
                connection.setupSqlConnection();
            }


            CheckForLinked();
        }

        public void CleanUp()
        {
            Clear();
        }
        #endregion

        #region Read methods
        // This methods reads the database for the various structures.
        public virtual void LoadCases()
        {
            LoadCases(0);
        }

        public virtual Boolean LoadCases(int caseId)
        {
            SetupLoadCases(caseId);
            try
            {
                // Read the database for the requested cases.
                connection.openConn(false, IsolationLevel.ReadCommitted);

                Boolean results = LoadTheCases(caseId);

                // Go into the tree and update the case name to the most current value.
                updateCaseNameAfterLoad();
                return results;
            }
            catch (Exception ex)
            {
                throw new Exception(
                            "Read for the cases failed.",             // Message text.
                            ex);                                      // Underlying exception.
            }
            finally
            {
                // Close connection and reader.
                connection.closeConn(false, false);
            }
        }

        protected virtual Boolean LoadTheCases(int caseId = 0)
        {
            throw new SystemException(
                        "This method must be overridden in the derived class.");
        }
        protected void SetupLoadCases(int caseId = 0)
        {
            if (connection == null)
            {
                connection = new IRRConnection();
                connection.setupSqlConnection();
            }

            // A change of the user's scenario since the last load makes the working tables out of
            // date, so ToTempDone is reset to force them to be rebuilt.
            if (CurrentScenarioId != CurrentUserClass.Instance.ScenarioId)
            {
                ToTempDone = false;
            }

            if (!ToTempDone)
            {
                CheckForLinked();
                CurrentScenarioId = CurrentUserClass.Instance.ScenarioId;
            }

            // CheckForLinked runs again on every load, even after it ran in the block above, so
            // the linked scenario id and the exclusion set are always refreshed before the
            // parameters are added.
            CheckForLinked();

            assignSpName();

            AddParameters(caseId);
        }

        private void AddParameters(int caseId)
        {
            connection.Cmd.Parameters.Clear();

            // Note that this parameter may be overridden by the derived class
            // The corporate reserves never are stored in working tables, however,
            // so this will work.
            connection.Cmd.Parameters.AddWithValue("@inScenId", workingScenarioId);
            connection.Cmd.Parameters.AddWithValue("@inGrpTypeId", (int)Linktype);
            connection.Cmd.Parameters.AddWithValue("@inCaseId", caseId);
        }

        // Assign proper stored procedure name according to the parameters of the
        // Incremental/Reclass/Other.
        private void assignSpName()
        {
            connection.Cmd.CommandType = CommandType.StoredProcedure;
            switch (Linktype)
            {
                case Incr_RecomEnum.Incremental:
                    connection.Cmd.CommandText = "links.read_IncrementalTree";
                    break;
                case Incr_RecomEnum.Recompletion:
                    connection.Cmd.CommandText = "links.read_RecompletionTree";
                    break;
                case Incr_RecomEnum.RiskTree:
                    connection.Cmd.CommandText = "links.read_RiskTree";
                    break;
            }
        }

        // Load a phdIrrStruc with data from the IRR_RecomGroups table.
        protected void FillStructure(IRRBaseStruct struc)
        {
            // hId and LinkNode are both read from the same path column: one is parsed and the
            // other is kept as trimmed text.
            struc.hId = SqlHierarchyId.Parse(connection.Reader.GetString(IRRBaseConst.LinkNodePos));
            struc.caseId = connection.Reader.GetInt32(IRRBaseConst.CaseIdPos);
            struc.parentCaseId = connection.Reader.GetInt32(IRRBaseConst.parentCaseIdPos);
            struc.Casename = connection.Reader.GetString(IRRBaseConst.CasenamePos).Trim();
            struc.LinkNode = connection.Reader.GetString(IRRBaseConst.LinkNodePos).Trim();
            struc.LinkLevel = connection.Reader.GetInt16(IRRBaseConst.LinkLevelPos);
            struc.Classification = connection.Reader.GetString(IRRBaseConst.ClassificationPos).Trim();
            struc.Category = connection.Reader.GetString(IRRBaseConst.CategoryPos).Trim();
            struc.Subcategory = connection.Reader.GetString(IRRBaseConst.SubcategoryPos).Trim();
            struc.CaseType = connection.Reader.GetByte (IRRBaseConst.CaseTypePos);

            // Create a new descendants list.
            struc.Descendants = new phdBaseListCl<IRRBaseStruct>();
        }

        protected virtual void PrimeOrdinals()
        {
            // The column positions are stored in shared static fields, so every instance reads
            // with the ordinals from the last reader that was primed.
            IRRBaseConst.CaseIdPos = connection.Reader.GetOrdinal(caseIdColumn);
            IRRBaseConst.parentCaseIdPos = connection.Reader.GetOrdinal("parentCaseId");
            IRRBaseConst.CasenamePos = connection.Reader.GetOrdinal("Case name");
            IRRBaseConst.LinkNodePos = connection.Reader.GetOrdinal("NewPath");
            IRRBaseConst.LinkLevelPos = connection.Reader.GetOrdinal("LinkLevel");
            IRRBaseConst.ClassificationPos = connection.Reader.GetOrdinal("Classification");
            IRRBaseConst.CategoryPos = connection.Reader.GetOrdinal("Category");
            IRRBaseConst.SubcategoryPos = connection.Reader.GetOrdinal("Subcategory");
            IRRBaseConst.CaseTypePos = connection.Reader.GetOrdinal("CaseType");
        }
        #endregion

        #region Base selection for request methods
        // Return the base case structure by caseId.
        public IRRBaseStruct findBaseCaseByid(IRRBaseStruct struc)
        {
            IRRBaseStruct retStruc = null;  // Default to not found.
            for (int i = 0; i < workList.Count; i++)
            {
                if (struc.caseId == workList[i].caseId)
                {
                    retStruc = workList[i];
                    break;

                }
            }

            return retStruc;
        }

       // Return the board case structure by Sql hierarchy id. Level must be 
        // base level, 3.
        public IRRBaseStruct findCaseByHid(IRRBaseStruct struc)
        {
            IRRBaseStruct found = null;
            IRRBaseStruct srchStrc = new IRRBaseStruct();


            // Create a sql hierarchy id for the base case node.
            srchStrc.LinkNode = formatBaseCaseNode(struc);

            int idx = FindIndex(srchStrc);

            if (idx < 0)
            {
                // A miss returns a new empty structure rather than null, so callers test its
                // fields instead of testing for null.
                found = new IRRBaseStruct();  // Default to not found.
            }
            else
            {
                // This finds the base case from the first three path steps, then searches down
                // from it using the requested level and hierarchy id.
                found =  findCaseList (workList[idx], struc.LinkLevel, struc.hId); 
            }

            return found;
        }


        // Return the child or parent case list by case id.
        protected phdBaseListCl<IRRBaseStruct> findChildList(IRRBaseStruct baseCase, short levelRead, 
                                          SqlHierarchyId idRead)

        {

            IRRBaseStruct emptyStruc = new IRRBaseStruct();
            
            // Four case major categories, IRR Cases, Reclass, Incremental, and New Cased added.
            // Find that category.
            int idx = findFouthLevel(baseCase.Descendants, levelRead, idRead);

            // Drill down the hierarchy to find the case.
            IRRBaseStruct workStruc = baseCase.Descendants[idx];
            while (workStruc.LinkLevel < levelRead)
            {
                emptyStruc = workStruc;
                // findChildList follows the last descendant at each level, while findCaseList
                // follows the first, so the two methods can reach different branches for the same
                // id.
                workStruc = workStruc.Descendants[workStruc.Descendants.Count - 1];
                if (workStruc.Descendants.Count <= 0 || idRead.IsDescendantOf(workStruc.hId) != true)
                {
                    break;
                }
            }

            if (workStruc.Descendants.Count > 0)
                workStruc = workStruc.Descendants[workStruc.Descendants.Count - 1];

            // When the final node is not an ancestor of the requested id, the last parent passed
            // on the way down is used instead. If no step was taken, that is a new empty
            // structure.
            if (idRead.IsDescendantOf(workStruc.hId) == false)
                workStruc = emptyStruc;


            return workStruc.Descendants;
        }

        // Return the case for which the list has been located.
        protected IRRBaseStruct findCaseList(IRRBaseStruct baseCase, short levelRead, SqlHierarchyId idRead)
        {
            IRRBaseStruct emptyStruc = new IRRBaseStruct();  // Default to not found

            // Four case major categories, IRR Cases, Reclass, Incremental, and New Cased added.
            // Find that category.


            int idx = findFouthLevel(baseCase.Descendants, levelRead, idRead);

            // Drill down the hierarchy to find the case.
            IRRBaseStruct workStruc = baseCase.Descendants[idx];
            // The loop stops at the depth of the hierarchy id itself, not at the passed level, so
            // it finds the node that holds idRead.
            while (workStruc.LinkLevel <idRead .GetLevel ())
            {
                emptyStruc = workStruc;
                workStruc = workStruc.Descendants[0];
                if (workStruc.Descendants.Count <= 0 || idRead.IsDescendantOf(workStruc.hId) != true)
                {
                    break;

                }
            }

            if (idRead.IsDescendantOf(workStruc.hId) == false)
                workStruc = emptyStruc;


            return workStruc;
        }


        // For the first descendant we need to go to the third level.
        // Just return the index for the fourth level.
        protected int findFouthLevel(phdBaseListCl<IRRBaseStruct> list, short levelRead, SqlHierarchyId idRead)
        {
            IncrementalStruct incrlist = new IncrementalStruct();

            //Get The hierarchy id of the cases fourth level ancestor.
            incrlist.hId = idRead.GetAncestor(levelRead - 4);
            // BinarySearch needs the descendant list sorted the same way as its comparer. A miss
            // gives a negative index, which the callers use directly as a list index.
            return list.BinarySearch (incrlist);
        }

        #endregion

        #region Linking methods.

        // This method makes sure that we are working with the proper scenario id
        // And that the working tables have been updated.
        private void CheckForLinked()
        {
            // The scenario id is reset first so a link that was removed falls back to the user's
            // own scenario below. RiskTree never uses a linked parent.
            workingScenarioId = 0;
            switch (Linktype)
            {
                case Incr_RecomEnum.Incremental:
                    int incrScenarioId = IsLinkedIncrScenario();
                    if (incrScenarioId > 0)
                    {
                        isLinked = true;
                        workingScenarioId = incrScenarioId;

                        // Get all the incremental ids for exclusion from this list.
                        getAllBaseIncRecIds(incrScenarioId, Incr_RecomEnum.Incremental);
                    }
                    else
                    {
                        isLinked = false;
                    }

                    break;

                case Incr_RecomEnum.Recompletion:
                    // Recompletion scenario Id may also be assigned here if the scenario
                    // is linked to a parent.
                    int recompScenarioId = IsLinkedRecompScenario();
                    if (recompScenarioId > 0)
                    {
                        isLinked = true;
                        workingScenarioId = recompScenarioId;

                        // Get all the recompletion ids for exclusion from this list.
                        getAllBaseIncRecIds(recompScenarioId, Incr_RecomEnum.Recompletion);
                    }
                    else
                    {
                        isLinked = false;
                    }
                    break;

                case Incr_RecomEnum.RiskTree:
                    break;
            }

            // A zero or negative id means no link was found, so the user's own scenario is used.
            if (workingScenarioId <= 0)
                workingScenarioId = cu.ScenarioId;

        }
        // If the current scenario has a row in cross reference labels
        // The "inScenarioId param is the current scenario Id.
        private int IsLinkedIncrScenario()
        {
            int returnValue = 0;

            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("inChildId", cu.ScenarioId);


            try
            {
                connection.Cmd.CommandType = CommandType.StoredProcedure; ;
                connection.Cmd.CommandText = ("corp.getLinkedIncrScenarioId_a");
                connection.openConn(false, IsolationLevel.ReadCommitted);

                connection.ExecuteReader();
                if (connection.Reader.Read())
                {
                    returnValue = connection.Reader.GetInt32(0);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(
                            "Attempt to read Linked Scenarios failed.",         // Message text.
                            ex);                                                // Underlying exception.
            }
            finally
            {
                // Close connection and reader.
                connection.closeConn(false, false);
            }

            return returnValue;
        }

        private void getAllBaseIncRecIds(int scenrioId, Incr_RecomEnum groupType)
        {
            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("inScenarioId", scenrioId);
            connection.Cmd.Parameters.AddWithValue("inGroupType", (int)groupType);
            try
            {
                connection.Cmd.CommandType = CommandType.StoredProcedure; ;
                connection.Cmd.CommandText = ("corp.getAllBaseIncRecIds");
                connection.openConn(false, IsolationLevel.ReadCommitted);

                connection.ExecuteReader();
                // The set is cleared, not replaced, so a caller still holding AllBaseCases sees
                // the new ids.
                if (_allBaseCases == null)
                    _allBaseCases = new HashSet<int>();
                else
                    _allBaseCases.Clear();

                while (connection.Reader.Read())
                {
                    _allBaseCases.Add(connection.Reader.GetInt32(0));
                }
            }
            catch (Exception ex)
            {
                throw new Exception(
                            "Attempt to read Linked Scenarios failed.",         // Message text.
                            ex);                                                // Underlying exception.
            }
            finally
            {
                // Close connection and reader.
                connection.closeConn(false, false);
            }
        }

        // If the current scenario has a row in cross reference labels
        // then this is a linked scenario and it has a parent. So this 
        // returns the parent scenario's id. 
        private int IsLinkedRecompScenario()
        {
            int returnValue = 0;

            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("inChildId", cu.ScenarioId);


            try
            {
                connection.Cmd.CommandType = CommandType.StoredProcedure; ;
                connection.Cmd.CommandText = ("corp.getLinkedRecompScenarioId_A");
                connection.openConn(false, IsolationLevel.ReadCommitted);

                connection.ExecuteReader();
                if (connection.Reader.Read())
                {
                    returnValue = connection.Reader.GetInt32(0);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(
                            "Attempt to read Linked Scenarios failed.",         // Message text.
                            ex);                                                // Underlying exception.
            }
            finally
            {
                // Close connection and reader.
                connection.closeConn(false, false);
            }

            return returnValue;
        }
        #endregion


        #region data changing methods.
        public void MarkFilteredCases(DataTable dt)
        {
            if (workList == null || workList.Count <= 0)
                return;

            // A table with no CaseId column leaves every FilteredOut flag as it was.
            if (dt.Columns.IndexOf(caseIdColumn) < 0)
                return;




            // Workout each row caseId in the list of workList nodes.
            for (int j = 0; j < workList .Count; j++)
            {
                IRRBaseStruct s = workList[j];
                // A case missing from the filter table is marked as filtered out, and any case
                // that is present has its earlier mark cleared. The filter text is built from an
                // integer, so the Select expression stays numeric.
                if (dt.Select("CaseId = " + s.caseId.ToString()).Length == 0)
                    s.FilteredOut = true;
                else
                    s.FilteredOut = false;
            }
        }
        protected int readCaseId(IRRBaseStruct struc)
        {
            return struc.caseId;
        }

        public IRRBaseStruct AddBaseCases(DataRow[] rows)
        {
            int caseId;
            IRRBaseStruct ret = null;


            IRRBaseStruct struc = null;
            // Add to changed list.
            for (int i = 0; i < rows.Length; i++)
            {
                caseId = rows[i].Field<Int32>(0);

                // Determine if the case is already in a work table.
                // Send the caseId back.
                struc = getCaseNodeAndLevel(caseId);
                // getCaseNodeAndLevel returns caseId -1 when the case is not in this group and
                // scenario, so a positive id means it already has a node.
                if (struc.caseId > 0)   // Case is found.
                {
                    // Look through the main structures to find this caseId.
                    // If not found, the do it.
                    if (!isMemberAndDisplayed(struc ))
                    {
                        // Rebuild the list.
                        if (LoadCases(struc.caseId))
                            ret = findBaseCaseByid(struc);
                    }
                }
                // Insert the new case temporarily, then update the working
                // tables with just this caseId. This process gives time to
                // resolve issues with automatic incremental handling across the
                // system.
               else
                {
                    // A case with no node first gets a new base node in the current scenario and
                    // in every synced linked scenario, and is then loaded into the tree.
                    insertDroppedBaseCase(caseId);

                    // If I remove this line of code then the structures already
                    // in place are not collapsed.  
                    LoadCases(caseId);
                }
            }

            // only if this list is for incremental do we need to update the list 
            // in the current tree; i.e., Incremental Base Cases.
            if (Linktype == Incr_RecomEnum.Incremental)
            {
                // Incremental names are reread only for the incremental tree, after all the rows
                // are processed.
                IncrCaseNames.readIncrNames(PRIVARA.Common.CurrentUser.ScenarioId);
            }
            return ret;
        }

        public IRRBaseStruct AddBaseCase(IRRBaseStruct struc)
        {
            IRRBaseStruct ret = null;
            // Determine if the case is already in a work table.
            // Send the caseId back.

            IRRBaseStruct checkStruc = getCaseNodeAndLevel(struc.caseId);
            if (checkStruc.caseId > 0)   // Case is found.
            {
                // Look through the main structures to find this caseId.
                // If not found, the do it.
                if (isMemberAndDisplayed(checkStruc ))
                {
                    return struc;
                }
                else
                {
                    // Rebuild the list.
                    if (LoadCases(struc.caseId))
                    {
                        ret = findBaseCaseByid(struc);
                        return ret;
                    }
                }
            }
            // Insert the new case temporarily, then update the working
            // tables with just this caseId. This process gives time to
            // resolve issues with automatic incremental handling across the
            // system.
            else
            {
                insertDroppedBaseCase(struc.caseId);

                // If I remove this line of code then the structures already
                // in place are not collapsed.  
                LoadCases(struc.caseId);
            }

            IncrCaseNames.ReloadRequired = true;

            // only if this list is for incremental do we need to update the list 
            // in the current tree; i.e., Incremental Base Cases.
            if (Linktype == Incr_RecomEnum.Incremental)
            {
                IncrCaseNames.readIncrNames(PRIVARA.Common.CurrentUser.ScenarioId);
            }
            return ret;

        }

        protected void updateCaseNameAfterLoad()
        {
            // Go into the tree and update the case name to the most current value.
            for (int i = 0; i < workList.Count; i++)
            {
                // We are only working with Recompletion case names, this check should prevent any
                // errors with incremental names using the case list.
                if (Linktype == Incr_RecomEnum.Recompletion)
                    formatChildName(workList[i]);


                for (int j = 0; j < workList[i].Descendants.Count; j++)
                {
                    IRRBaseStruct s = workList[i].Descendants[j];
                    formatChildName(s);
                }
            }
        }

        protected void formatChildName(IRRBaseStruct child)
        {
            // Children are named before their parent, so the whole subtree below each node takes
            // its name from the case list.
            for (int k = 0; k < child.Descendants.Count; k++)
            {
                formatChildName(child.Descendants[k]);
            }

            // Find the ordinal for the case name column, it has been moved.
            int nameOrdinal = cl.caseListTable.CaseListTable.Columns.IndexOf("Case Name");
            caseNameLookupId.caseId = child.caseId;
            // BinarySearch needs CaseIdList to be sorted by case id.
            int index = cl.CaseIdList.BinarySearch(caseNameLookupId);
            // Names are replaced only when the case id is found and its row index is still inside
            // the table. Otherwise the name read from the database is kept.
            if (index >= 0 && cl.CaseIdList[index].index < cl.caseListTable.CaseListTable.Rows.Count)
                child.Casename = cl.caseListTable.CaseListTable.Rows[cl.CaseIdList[index].index].Field<String>(nameOrdinal);
        }


        // This method adselects the list work list in st an attempt to avoid the 
        // I/O and processing needed to reload the entire case list.
        // NOTE: There was an idea about handling the incrementals and Reclass
        // differently that does not appear to be worth the effort. But at one point
        // Recom could be assumed to follow the incremental methods.
        protected IRRBaseStruct updateTreeAfter(IRRBaseStruct struc)
        {
            LoadCases(struc.caseId);

            IRRBaseStruct returnStruc;

            // Return the proper structure.
            if (workList.Count == 1)
            {
                returnStruc = workList[0];
            }
            else
            {
                // With more than one tree loaded, the structure is found by binary search on
                // LinkNode. A miss gives a negative index and fails here.
                int idx = FindIndex(struc);
                returnStruc = workList[idx];
            }
            
            return returnStruc;
        }



        protected IRRBaseStruct updateTreeAfter(DataRow[] rows)
        {
            IRRBaseStruct pusherStruc = null;

            List <int> caseIds = new List<int>();


            for (int i = 0; i < workList.Count; i++)
            {
                caseIds.Add(workList[i].caseId);
            }

            // Return the proper structure.
            if (workList.Count == 1)
            {
                pusherStruc = workList[0];
            }
            else
            {
                caseIds.Sort();

                workList.Clear();

                // Every tree that was loaded before the clear is reloaded.
                for (int i = 0; i < caseIds.Count; i++)
                {
                    LoadCases(caseIds[i]);
                }
            }

            return pusherStruc;

        }
        #endregion

        #region child node level determination methods
        protected void insertDroppedBaseCase(int caseId)
        {
            // Get the database connection.
            connection.openConn(false, IsolationLevel.ReadCommitted);
            // The same structure is reused for each linked scenario, and every scenario gets its
            // own new base hierarchy id at level 3.
            IRRBaseStruct struc = new IRRBaseStruct();
            struc.hId = NewBaseCaseHid();
            struc.caseId = caseId;
            struc.Descendants = new phdBaseListCl<IRRBaseStruct>();
            struc.LinkLevel = IRRBaseConst.baseCaseLevel;
            struc.LinkNode = struc.hId.ToString();


            // The base case goes to the current scenario first, then to each synced linked
            // scenario.
            insertBaseCase(struc , cu.ScenarioId);

            List<int> linkedScenIds = readLinkedScenarios();
            for (int i = 0; i < linkedScenIds.Count; i++)
            {
                struc.hId = NewBaseCaseHid();
                struc.caseId = caseId;
                struc.Descendants = new phdBaseListCl<IRRBaseStruct>();
                struc.LinkLevel = IRRBaseConst.baseCaseLevel;
                struc.LinkNode = struc.hId.ToString();

                insertBaseCase(struc, linkedScenIds[i]);
            }
            connection.closeConn(false, false);
        }

        // This method just validates that the current base hid is descentant of one
        // of the main structures.
        protected virtual Boolean isMemberAndDisplayed(IRRBaseStruct struc)
        {
            Boolean retValue = false;
            for (int i = 0; i < workList.Count; i++)
            {
                SqlHierarchyId hid = struc.hId;
                if (hid.IsDescendantOf(workList[i].hId) == true)
                {
                    retValue = true;
                    break;
                }
            }

            return retValue;
        }

        // Insert a new base case. Select case info from the cases table to insert
        // into the Based Case table.
        protected virtual void insertBaseCase(IRRBaseStruct struc, int scenId)
        {
            string query = "insert into @tableName@(LinkNode, GroupType, CorpScenarioId, CaseId, Classification, Category, Subcategory)\r\n" +
          "values(@inLinkNode, @inGrpType, @inScenId, @inCaseId, \r\n" +
          "(select cla.Label from cases.Cases c inner join corp.Classification cla on cla.ClassSortNumber = c.ClassSortNumber where c.CaseCaseId = @inCaseId), \r\n" +
          "(select rcla.Label from cases.Cases c inner join corp.RsvClass rcla on rcla.RsvClassSortNumber = c.RsvClassSortNumber where c.CaseCaseId = @inCaseId), \r\n" +
          "(select rcat.Label from cases.Cases c inner join corp.RsvCategory rcat on rcat.RsvCatSortNumber = c.RsvCatSortNumber where c.CaseCaseId = @inCaseId))";

            // The table name is put into the text because SQL parameters cannot name a table. The
            // three lookups pull the case's labels from cases.Cases by @inCaseId.
            query = query.Replace("@tableName@", tempTableName);
            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("@inLinkNode", struc.hId);
            // The hierarchy id has to be sent as the hierarchyid UDT, not as text.
            connection.Cmd.Parameters[0].UdtTypeName = "hierarchyId";
            connection.Cmd.Parameters.AddWithValue("@inGrptype", (int)Linktype);
            connection.Cmd.Parameters.AddWithValue("@inScenId", scenId);
            connection.Cmd.Parameters.AddWithValue("@inCaseId", struc.caseId);

            connection.Cmd.CommandType = CommandType.Text;
            connection.Cmd.CommandText = query;
            connection.Cmd.ExecuteNonQuery();
        }
        #endregion

        #region Deletion methods

        // This removes the orphan base when it does not have any descendants
        // and redo's the node according to the link node that is sent in.
        // This method currently works only for incremental; it could be used for recompletions
        // if we modify the parameters for the stored procedure. The tablename does not have
        // the "Incr" in it.
        public virtual void removeWithoutDescendant(int scenarioId = 0)
        {
            Boolean transRequired = false;

            // Zero or below means the current user's scenario.
            if (scenarioId <= 0)
                scenarioId = cu.ScenarioId;

            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("@inGrpTypeid", (int)Linktype);
            connection.Cmd.Parameters.AddWithValue("@inScenId", scenarioId);

            connection.Cmd.CommandType = CommandType.StoredProcedure;
            connection.Cmd.CommandText = "links.deleteLoneBase";
            try
            {
                connection.openConn(true, IsolationLevel.ReadCommitted);

                connection.Cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // The flag is set before the new exception is thrown, so the finally block passes
                // it to closeConn and the transaction is ended as failed.
                transRequired = true;
                throw new Exception(
                                "Unable to remove cases without descendants.",      // Message text.
                                e);                                                 // Underlying exception.
            }
            finally
            {
                connection.closeConn(true, transRequired);
            }
        }
        public void DeleteCase(IRRBaseStruct struc)
        {
            if (caseIds == null)
            {
                caseIds = new List<int>();
            }
            else
            {
                caseIds.Clear();
            }

            // The ids of the trees shown now are saved before the delete, so those trees can be
            // reloaded afterwards. DeleteCaseFromTable adds the ids of the moved children to the
            // same list.
            for (int i = 0; i < workList.Count; i++)
            {
                caseIds.Add(workList[i].caseId);
            }

            //---------------------------
            // The first call deletes the case in the base table for the current
            // scenario, along with the descending cases, so the links are removed also.
            // The following loop does the same for the linked scenarios.
            DeleteCaseFromTable(struc, -1);

            List<int> linkedScenarios = readLinkedScenarios();
            for (int i = 0; i < linkedScenarios.Count; i++)
            {
                DeleteCaseFromTable(struc, linkedScenarios[i]);
            }

            workList.Clear();

            for (int i = 0; i < caseIds.Count; i++)
            {
                LoadCases(caseIds[i]);
            }

            IncrCaseNames.readIncrNames(PRIVARA.Common.CurrentUser.ScenarioId);
        }
        public void DeleteCaseFromTable(IRRBaseStruct struc, int scenarioId)
        {
            // Add a connection here for temporary WorkTable methods.
            string idHolder = "idHolder" + TableIdCl.AppId.ToString().Replace("-", "");

            // Crerate the idHolder temp table.
            WorkTableCl workIdTable = new WorkTableCl(idHolder);
            workIdTable.AddColumn("caseId", "int", false);
            workIdTable.CreateTable();

            // Setting the remaining of the procedure call.
            connection.Cmd.Parameters.Clear();

            connection.Cmd.Parameters.AddWithValue("@inGroup", (int)Linktype );

            if (scenarioId <= 0)
            {
                connection.Cmd.Parameters.AddWithValue("@inScenId", cu.ScenarioId);
            }
            else
            {
                connection.Cmd.Parameters.AddWithValue("@inScenId", scenarioId);
            }

            connection.Cmd.Parameters.AddWithValue("@inCaseId", struc.caseId);
            connection.Cmd.Parameters.AddWithValue("@inTname", idHolder);

            connection.Cmd.CommandType = CommandType.StoredProcedure;
            connection.Cmd.CommandText = "links.deleteMoveChildren";
            // Execute procedure to move the parent nodes up, and remove
            // records.
            connection.openConn(true, IsolationLevel.ReadCommitted);
            // The stored procedure moves the deleted case's children up, removes the rows, and
            // writes the affected case ids into the id-holder table, which is read back next.
            connection.Cmd.ExecuteNonQuery();
            connection.closeConn(true, false);

            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("dummy", 0);
            connection.Cmd.CommandType = CommandType.Text;
            connection.Cmd.CommandText = "select caseId from #tableName# order by caseId;".Replace("#tableName#", idHolder);

            connection.openConn(false, IsolationLevel.ReadCommitted);
            connection.ExecuteReader();

            while (connection.Reader.Read())
            {
                // The ids are appended to the shared caseIds list, so callers must set it up
                // first. DeleteCase does this.
                caseIds.Add(connection.Reader.GetInt32(0));
            }

            
            connection.closeConn(false, false);
            workIdTable.DropTable();
        }
        #endregion

        #region Position determining methods.
        // Determine if this selection is the first selection of the category.
        protected Boolean isFirstDescendant(IRRBaseStruct struc)
        {
            Boolean isFirst = true;
            // Only the first tree in workList is searched, and this fails on an empty list.
            if (findChildList(workList[0], struc.LinkLevel, struc.hId)[0].hId != struc.hId)
            {
                isFirst = false;
            }

            return isFirst;
        }

        // Determine if this selection is the last selection of the category.
        protected Boolean isLastDescendant(IRRBaseStruct struc)
        {
            Boolean isLast = true;
            phdBaseListCl<IRRBaseStruct> lastlist = findChildList(workList[0], struc.LinkLevel, struc.hId);
            int lastIndex = lastlist.Count - 1;
            // An empty child list gives lastIndex -1, which fails here.
            if (lastlist[lastIndex].hId != struc.hId)
            {
                isLast = false;
            }

            return isLast;
        }

        // Return the index of the structure in the work list.
        public virtual int FindIndex(IRRBaseStruct struc)
        {
            return workList.BinarySearch(struc);
        }
        #endregion

        #region New Base Case and Child Case Sequence Generation Methods.
        // Generates hierarchy Ids For the new base case sent in.
        protected SqlHierarchyId NewBaseCaseHid()
        {
            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("@inGroupType", (int)Linktype);
            connection.Cmd.Parameters.AddWithValue("@inScenId", workingScenarioId);

            addHidOutParameter("@newid");
            try
            {
                return executeHidSp("links.readNextParentHid");
            }
            catch (Exception e)
            {
                throw new Exception(
                                "Unable to create a new base Case Id.",  // Message text.
                                e);                                      // Underlying exception.
            }
        }

        private SqlHierarchyId executeHidSp(String spName)
        {
            connection.Cmd.CommandType = CommandType.StoredProcedure;
            connection.Cmd.CommandText = spName;

            // The index is taken before execution, while the hierarchy output parameter is still
            // the last one in the collection.
            int idx = connection.Cmd.Parameters.Count - 1;

            connection.Cmd.ExecuteNonQuery();

            // The output parameter is read by position: idx is the last parameter, so
            // addHidOutParameter must be the last parameter added before this call, and the output
            // text must parse as a hierarchy id.
            return SqlHierarchyId.Parse((string)connection.Cmd.Parameters[idx].Value);
        }

        protected SqlHierarchyId newChildCaseHId(IRRBaseStruct struc)
        {
            Boolean alreadyOpen = false;
            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("@inparentHid", struc.hId);
            connection.Cmd.Parameters[0].UdtTypeName = "HierarchyId";
            addHidOutParameter("@outChildHid");
            try
            {
                // The connection is opened here only if it was closed, and only a connection
                // opened here is closed in finally. The flag name reads the opposite way to its
                // meaning.
                if (connection.State != ConnectionState.Open)
                {
                    connection.openConn(false, IsolationLevel.ReadCommitted);
                    alreadyOpen = true;
                }

                return executeHidSp("cases.readChildParentHid");
            }
            catch (Exception e)
            {
                throw new Exception(
                                "Unable to create a new base Case Id.",  // Message text.
                                e);                                      // Underlying exception.
            }
            finally
            {
                if (alreadyOpen && connection.State != ConnectionState.Closed)
                {
                    connection.closeConn(false, false);
                }
            }

        }

        private void addHidOutParameter(string pName)
        {
            SqlParameter p = connection.Cmd.CreateParameter();
            p.ParameterName = pName;
            // Size 100 limits the returned hierarchy path to 100 characters.
            p.Size = 100;
            p.SqlDbType = SqlDbType.NVarChar;
            p.Direction = ParameterDirection.Output;
            connection.Cmd.Parameters.Add(p);
        }
        #endregion

        #region Create working tables.
        protected virtual void fillTempUpdate(DataRow dr, IRRBaseStruct struc)
        {
            dr[0] = struc.LinkNode;
            dr[1] = struc.LinkLevel;
            dr[2] = struc.caseId;
            dr[3] = struc.parentCaseId;
        }

        protected virtual void createTempParameter()
        {
            // override method takes action.
        }

        // This method creates the base table and the IRRworkingTable, It copies the
        // node information from the IRR_Recomgroup or IRR_Incrgroup base tables.
        private void primeTempTable()
        {
            // Create the temp tables (irrWorkingTable) and copy
            // the Parent Base Case Info to the table.
            createTempTable();
            copyToTemp();

        }

        // This method resets the working tables and copies in 
        // the info from the base database table.
        public virtual void Revert()
        {
            // Create the working table.
            primeTempTable();
        }

        protected virtual void setupTempUpdateSpCall()
        {
            connection.Cmd.Parameters.Clear();

            connection.Cmd.Parameters.AddWithValue("@inTable", tempUpdateTable);
            connection.Cmd.Parameters[0].SqlDbType = SqlDbType.Structured;

            connection.Cmd.CommandType = CommandType.StoredProcedure;
            connection.Cmd.CommandText = "links.updateIRRTempTable";
        }
        // This method copies in the information for the base table copy in createTempTable.
        protected void copyToTemp()
        {
            Boolean trans = false;
            connection.Cmd.Parameters.Clear();

            connection.Cmd.Parameters.AddWithValue("@inScenId", workingScenarioId);
            connection.Cmd.Parameters.AddWithValue("@inTableName", tempTableName);

            // Only incremental trees set the procedure. For other link types the command keeps
            // whatever text and type it had before.
            if (Linktype == Incr_RecomEnum.Incremental)
            {
                connection.Cmd.CommandType = CommandType.StoredProcedure;
                connection.Cmd.CommandText = "links.copyRecToTemp";
            }

            try
            {
                connection.openConn(true, IsolationLevel.ReadCommitted);
                connection.Cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                trans = true;
                throw new Exception(
                                "Unable to copy the data to the working tables.",   // Message text.
                                e);                                                 // Underlying exception.
            }
            finally
            {
                connection.closeConn(true, trans);
            }
        }

        // This methods copies the working table into the main working tables.
        protected void CopyToTable()
        {
            Boolean trans = false;

            connection.Cmd.Parameters.Clear();
            if (Linktype == Incr_RecomEnum.Incremental)
            {
                // The enum value is passed as it is, not cast to int like the other group-type
                // parameters.
                connection.Cmd.Parameters.AddWithValue("@inGroupTypeId", Incr_RecomEnum.Incremental);
                connection.Cmd.Parameters.AddWithValue("@inScenId", workingScenarioId);
                connection.Cmd.Parameters.AddWithValue("@inTableName", tempTableName);

                connection.Cmd.CommandText = "links.copyTempToTable";
            }

            connection.Cmd.CommandType = CommandType.StoredProcedure;

            try
            {
                // Serializable keeps other sessions from changing the source rows while the
                // working table is copied back.
                connection.openConn(true, IsolationLevel.Serializable);

                connection.Cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                trans = true;
                throw new Exception(
                                "Unable to copy the data to the working tables.",   // Message text.
                                e);                                                 // Underlying exception.

            }
            finally
            {
                connection.closeConn(true, trans);
            }
        }

        // Removes the temp tables when they are no longer needed.
        protected void dropTempTable()
        {
            try
            {
                connection.openConn(false, IsolationLevel.ReadCommitted);

                TableIdCl.RemoveWorkingTable(connection.Cmd, tempTableName);

            }
            catch (Exception ex)
            {
                throw new Exception(
                                "Unable to drop the working tables for the Incremental Cases update.",   // Message text.
                                ex);                                                 // Underlying exception.
            }
            finally
            {
                connection.closeConn(false, false);
            }
        }

        // This method creates the temp tables for use in the application. The 
        // method is used to select a small table and make it assimilate the IRRGrp
        // table. Then it is used to generate incremental cases from the Corporate Reserves
        // class and category matrix.
        //
        protected void createTempTable()
        {
            Boolean trans = false;

            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("@inTableName", tempTableName);

            connection.Cmd.CommandType = CommandType.StoredProcedure;
            if (Linktype == Incr_RecomEnum.Incremental)
            {
                connection.Cmd.CommandText = "links.createIncrTempTable";
            }

            try
            {
                connection.openConn(true, IsolationLevel.ReadCommitted);

                connection.Cmd.ExecuteNonQuery();

                // The new working table is registered so dropTempTable can remove it later through
                // TableIdCl.
                TableIdCl.mergeWorkingTable(connection.Cmd, tempTableName);


            }
            catch (Exception ex)
            {
                trans = true;
                throw new Exception(
                                "Unable to create the working tables for the Incremental Cases update.",   // Message text.
                                ex);                                                 // Underlying exception.
            }
            finally
            {
                connection.closeConn(true, trans);
            }
        }
        #endregion

        #region add incremental cases to base and change the work tables.
        // MAIN ADD ALL CASES!!
        private void addAllCases()
        {
            DataRow[] dr = CaseListCl.Instance.caseListTable.CaseListTable.Select();
            AddCases(dr);
        }

        // BlindId selections
        public Boolean AddCases(DataRow blindRow)
        {
            // The stopwatch times the whole blind add, but its result is never read.
            Stopwatch sw = new Stopwatch();         // (C# 3.0)
            Boolean retVal = false;
            CaseListCl cl = CaseListCl.Instance;

            sw.Start();

            if (String.Compare(blindRow.Table.TableName, "Blinds", true) != 0)
                return retVal;

            DataRow[] rows;
            DataTable newtable;

            long blindId = blindRow.Field<long>(0);

            // Find the start of the desired selection. If Blindrow Id == 0 then all the cases are being
            // copied and the add all method is used.
            // Else the rows we need are determined by finding the proper rows that are beyond
            // 10 blinds out and then copy that many rows.
            if (blindId == 0)
            {
                addAllCases();
                return true;
            }

            int numRows = blindRow.Field<int>(2);
            int stIndex;
            int end = findCaseIndex(blindId);
            // stIndex is the exclusive end index, so rows [end, end + numRows) are copied. For
            // example, a start index of 40 with 10 rows copies rows 40 to 49.
            stIndex = numRows + end;

            newtable = cl.caseListTable.CaseListTable.Clone();
            
            // Load the new table according to the bounds sent in.
            for (int i = end; i < stIndex; i++)
            {
                // Need to make this a data table.
                newtable.ImportRow(cl.caseListTable.CaseListTable.Rows[i]);
            }

            rows = newtable.Select();
            AddCases(rows);
            sw.Stop();

            // Memory managment.
            newtable.Rows.Clear();
            return true;
        }

        private int findCaseIndex(long BlindId)
        {

            CaseListCl cl = CaseListCl.Instance;

            DataRow[] dr;
            
            // Find the row closest but less than the blindid passed. This verification
            // is done so the user does not have to know exactly where what blind case
            // is stored in the table.
            while (true)
            {
                dr = cl.CaseListTable.Select("BlindId = " + BlindId.ToString());
                if (dr.Length != 0)
                    break;

                // A long blind id is incremented here while the table is searched with a text
                // filter, so each pass runs a new Select over the whole case list.
                BlindId++;
            }


            return cl.CaseListTable.Rows.IndexOf(dr[0]);
        }




        // Just pass through method to allow the PHD case list to create incremental cases.
        public virtual void CreateIncrementalCases(DataRow[] rows)
        {
            AddCases(rows);
        }

        // Main entrance to cases add procedure
        public virtual void AddCases(DataRow[] rows)
        {
            // Determine first if we should be getting the blind rows and making
            // the request for cases.
            if (rows.Length == 1 && String.Compare(rows[0].Table.TableName, "Blinds", true) == 0)
            {
                AddCases(rows[0]);
                return;
            }
           
            // Add to changed list.
            MakeMultiTable();
            connection.openConn(false, IsolationLevel.ReadCommitted);

            for (int i = 0; i < rows.Length; i++)
            {
               
                AddCaseToSingleTable(rows[i].Field<int>(0));

                // A split is unavoidable, because if the user cancels out of this process then
                // no message will apprear and the program will be stuck and deadlock.
                if (CasesAddSingleTable.Rows.Count > 50)
                {
                    writeNewCases();
                    CasesAddSingleTable.Rows.Clear();
                }
            }


            // A partial final batch is written and then the tree is reloaded. If every batch was
            // already written, only the reload runs.
            if (CasesAddSingleTable.Rows.Count > 0)
            {
                SaveAndLoadNewCases(rows);
            }
            else
            {
                loadAfterSave(rows);
            }

            connection.closeConn(false, false);


            IncrCaseNames.readIncrNames(PRIVARA.Common.CurrentUser.ScenarioId);
        }

        protected void loadAfterSave(DataRow[] rows)
        {
            workList.Clear();
            for (int i = 0; i < rows.Length; i++)
            {
                LoadCases(rows[i].Field<int>(0));
            }
        }

        protected void SaveAndLoadNewCases(DataRow [] rows)
        {
            writeNewCases();

            loadAfterSave(rows);

        }

        // This method just adds pair information to the container.
        protected void addMissingCases(ref SqlHierarchyId startingHid,
                                        SqlHierarchyId baseHid, int caseId )
        {
            AddPair(startingHid, caseId);

            // startingHid is passed by reference and moved to the next sibling under baseHid, so
            // repeated calls lay the cases out in order. For example, with base /1/ and start
            // /1/1/, the next start becomes /1/2/.
            startingHid = baseHid.GetDescendant(startingHid, SqlHierarchyId.Null);
        }

        // This methods is only called after and after the additional reclass/Recompletions
        // are determined.
        protected virtual void writeNewCases()
        {
            Boolean alreadyOpen = false;

            connection.Cmd.CommandType = CommandType.StoredProcedure;
            try
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.openConn(true, IsolationLevel.ReadCommitted);
                    alreadyOpen = true;
                }

                writeNewSingleCases();
            }
            catch(Exception e ){
                throw new Exception(
                            "Unable to update the working table for the add.",   // Message text.
                            e);                                                 // Underlying exception.
            }
            finally
            {
                if (alreadyOpen && connection.State != ConnectionState.Closed)
                {
                    connection.closeConn(true, false);
                }
            }

        }


        // Write the new single cases, and call method for the linked scenarios.
        protected virtual void writeNewSingleCases()
        {
            Boolean alreadyOpen = false;

            // An empty batch writes nothing, so linked scenarios are also not updated.
            if (CasesAddSingleTable.Rows.Count <= 0)
                return;

            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("@inScenId", CurrentUserClass.Instance.ScenarioId);
            connection.Cmd.Parameters.AddWithValue("@intable", CasesAddSingleTable);

            // The table-valued parameter must match Corp.MultiIRRCasesType column for column,
            // which is the layout built in MakeMultiTable.
            connection.Cmd.Parameters[1].TypeName = "Corp.MultiIRRCasesType";
            connection.Cmd.Parameters[1].SqlDbType = SqlDbType.Structured;

            connection.Cmd.CommandType = CommandType.StoredProcedure;
            if (Linktype == Incr_RecomEnum.Recompletion)
            {
                connection.Cmd.CommandText = "links.insertSingleCases";
            }
            else
            {
                connection.Cmd.CommandText = "links.insertSingleCases";
            }

            try
            {
                if (connection.State != ConnectionState.Open )
                {
                    connection.openConn(false, IsolationLevel.ReadCommitted);
                    alreadyOpen = true;
                }

                connection.Cmd.ExecuteNonQuery();

                // Each synced linked scenario is updated on the same connection right after the
                // insert, so both run in the same connection state.
                updateLinkedScenarios();
            }
            catch (Exception e)
            {
                throw new Exception(
                                "Unable to update the working table for the add.",   // Message text.
                                e);                                                 // Underlying exception.
            }
            finally
            {
                if (alreadyOpen && connection.State != ConnectionState.Closed)
                {
                    connection.closeConn(false, false);
                }
            }
        }

        // Just cover method for the hard work of updating the multiple scenario tables linked  
        // to this one.
        protected void updateLinkedScenarios()
        {
            List<int> linkedScenarios = readLinkedScenarios();

            for (int i = 0; i < linkedScenarios.Count; i++)
            {
                updateScenarios(linkedScenarios[i]);
            }
        }

        // This method updates the scenarios linked to this one.
        protected void updateScenarios(int childScenId)
        {
            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("inGrpType", (int)Linktype);
            connection.Cmd.Parameters.AddWithValue("inScenId", CurrentUserClass.Instance.ScenarioId);
            connection.Cmd.Parameters.AddWithValue("inchildScenId", childScenId);
            connection.Cmd.CommandType = CommandType.StoredProcedure;
            connection.Cmd.CommandText = "Corp.addIncrCasesAfterLink";

            connection.Cmd.ExecuteNonQuery();

            // The reader is closed after the command runs, so this method expects a reader left
            // open by an earlier call on the same command; with no reader it would fail on a null
            // reader.
            connection.Reader.Close();
        }

        protected List<int> readLinkedScenarios()
        {
            Boolean alreadyOpen = false;

            List<int> linkedScenIds = new List<int>();

            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("inScenId", CurrentUserClass.Instance.ScenarioId);
            connection.Cmd.CommandType = CommandType.Text;
            // Only linked scenarios flagged with SyncIncrementals = 1 are returned; scenarios are
            // matched through their labels, so a renamed scenario label drops out of the link
            // until the link row is changed to match.
            connection.Cmd.CommandText = "select s1.CorpScenarioId\r\n" +
                   "         from corp.LinkedScenarios ls\r\n" +
                   "         inner join corp.Scenario s on \r\n" +
                   "           s.Label = ls.ParentLabel\r\n" +
                   "         inner join corp.Scenario s1 on \r\n" +
                   "           s1.Label = ls.LinkedLabel\r\n" +
                   "         where s.CorpScenarioId = @inScenId and \r\n" +
                   "                ls.SyncIncrementals = 1; ";

            if (connection.State != ConnectionState.Open)
            {
                connection.openConn(false, IsolationLevel.ReadCommitted);
                alreadyOpen = true;

            }
            connection.ExecuteReader();


            while (connection.Reader.Read())
            {
                linkedScenIds.Add(connection.Reader.GetInt32(0));
            }
            connection.Reader.Close();

            if (alreadyOpen)
                connection.closeConn(false, false);

            return linkedScenIds;

        }

        protected virtual void loadNewCases(DataRow[] rows)
        {
            Boolean alreadyOpen = false;

            DataTable idtable = new DataTable();
            DataColumn idcol = new DataColumn("caseId", System.Type.GetType("System.Int32"));
            idtable.Columns.Add(idcol);
            DataRow dr;

            // Load the id table from the rows sent in.
            for (int i = 0; i < rows.Length; i++)
            {
                dr = idtable.NewRow();
                dr[0] = rows[i].Field<int>(0);
                idtable.Rows.Add(dr);
            }

            if (connection.State != ConnectionState.Open)
            {
                connection.openConn(false, IsolationLevel.ReadCommitted);
                alreadyOpen = true;

            }

            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("@inScenId", cu.ScenarioId);
            connection.Cmd.Parameters.AddWithValue("@inTableName", tempTableName);
            connection.Cmd.Parameters.AddWithValue("@idtable", idtable);
            // The id table must match RptData.CaseIdType: a single int column.
            connection.Cmd.Parameters[2].TypeName = "RptData.CaseIdType";
            connection.Cmd.Parameters[2].SqlDbType = SqlDbType.Structured;
            connection.Cmd.CommandType = CommandType.StoredProcedure;
            connection.Cmd.CommandText = "links.loadNewIncrementalCases";

            // LoadTheCases reads from the command set up just above, so this relies on the
            // override using connection.Cmd as it stands.
            LoadTheCases();

            if (alreadyOpen)
                connection.closeConn(false, false);
        }


        // The rows sent in must be for a phases table.
        // Re-implimet this call for Reclass where we only need this call after the positions
        // are already established.
        // I assume for the linked scenario that the linked scenario should be the parent.
        protected virtual short lookupCaseLevel(int caseId)
        {
            ExistingCaseIds e = new ExistingCaseIds(connection, tempTableName);
            return e.LookupCaseLevel(caseId, Linktype);
        }


        // Executing the procedure with this call is very risky as the IRRGrp Tables
        // could be temporary in this instance.
        // The query table for the incremental is used for this call after any
        // detailed adjustments are made. Which in this case is none required for
        // the results of an incremental add.
        protected virtual List<int> LoadExistingCase(int caseId)
        {
            List<int> retList = new List<int>();

            ExistingCaseIds e = new ExistingCaseIds(connection, tempTableName);
            List<lookUpCase> lookups  = e.LoadExistingCases(caseId, Linktype );

            if (lookups != null && lookups.Count > 0)
            {
                retList.Add(lookups[0].caseId);
            }

            return retList;
        }

        protected virtual List<lookUpCase> LoadExistingCases(DataRow [] rows)
        {
            ExistingCaseIds e = new ExistingCaseIds(connection, "cases.linksCaseGroup");
            return e.LoadExistingCases(rows, Linktype);
        }
  
        // Note: the first level and second level make a pair in the RR_Incr_TCGroup table
        // for both incremental cases (phase/type) and recompletion cases (subcategory/type).
        protected virtual void AddPair(SqlHierarchyId startingHid, int caseId)
        {
            IRRBaseStruct struc = new IRRBaseStruct();

            // Make sure the generator exists.
            if (sg == null)
            {
                // Added for case Name lookup by virtual caseId.
                int retCaseId = readMaxCaseId();

                // sg is a postive number.
                sg = new SequenceGenerator(retCaseId * -1, -1);
            }

            struc.hId = startingHid;
            struc.caseId = caseId;

            AddCaseToMultiTable(struc.hId, caseId);

            // The child node is created under the pair's own node, so the child pair always sits
            // one level below the pair just added.
            startingHid = startingHid.GetDescendant(SqlHierarchyId.Null, SqlHierarchyId.Null);

            // create the new hierarchy id and caseid for the hypothetical child node.
            // This will be the IRR basecase for (phase/type) and recompuset (subcat/type)
            // respectively.
            newChildCaseHId(struc);

            // Add the child pair with a new child case id.
            AddCaseToMultiTable(startingHid, sg.NextValue);
        }
        #endregion

        #region multi-table operations

        protected DataTable CasesAddMultiTable;
        protected DataTable CasesAddSingleTable;

        protected int readMaxCaseId()
        {
            PhdSqlConnStrCl dfltConnStr = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr();
            IPhdAdo phdSqlAdo = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal("maxId", dfltConnStr);
            phdSqlAdo.clearParameters();
            phdSqlAdo.openConnection();
            // The 100000 added to the highest case id widens the gap between real ids and the
            // negative placeholder ids made from this value.
            int maxId = phdSqlAdo.ExecuterScalar<int>("select max(c.casecaseId) from cases.Cases c;", CommandType.Text) + 100000;
            phdSqlAdo.closeConnection();
            PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal("maxId");

            return maxId;

        }

        // This method determines whether the current case is a pair or a single and
        // pushes that info onto the appropriate table.
        protected virtual void AddCaseToMultiTable(SqlHierarchyId hid, int caseId)
        {
            // Intentionally left blank.
        }

        // This method determines whether the current case Faramter A or B method.
        protected virtual void AddCaseToSingleTable(int caseId)
        {
        }

        // Overload for the parameter A or B method.
        protected virtual void AddCaseToSingleTable(SqlHierarchyId hid, int caseId)
        {
        }

        protected void MakeMultiTable()
        {
            DataColumn n;

            // The tables are built once and cleared on later calls, so their column layout stays
            // the same between batches.
            if (CasesAddMultiTable == null)
            {
                CasesAddMultiTable = new DataTable("MultiCases");
                n = new DataColumn("LinkNode", Type.GetType("System.String"));
                CasesAddMultiTable.Columns.Add(n);
                n = new DataColumn("GroupType", Type.GetType("System.Int32"));
                CasesAddMultiTable.Columns.Add(n);
                n = new DataColumn("CorpScenarioId", Type.GetType("System.Int32"));
                CasesAddMultiTable.Columns.Add(n);
                n = new DataColumn("CaseId", Type.GetType("System.Int32"));
                CasesAddMultiTable.Columns.Add(n);
                n = new DataColumn("childCaseId", Type.GetType("System.Int32"));
                CasesAddMultiTable.Columns.Add(n);
                n = new DataColumn("offset", Type.GetType("System.Int32"));
                CasesAddMultiTable.Columns.Add(n);
                n = new DataColumn("riskOfCase", Type.GetType("System.Double"));
                CasesAddMultiTable.Columns.Add(n);
            }
            else
            {
                CasesAddMultiTable.Rows.Clear();
            }

            if (CasesAddSingleTable == null)
            {
                CasesAddSingleTable = new DataTable("singelCases");
                n = new DataColumn("LinkNode", Type.GetType("System.String"));
                CasesAddSingleTable.Columns.Add(n);
                n = new DataColumn("GroupType", Type.GetType("System.Int32"));
                CasesAddSingleTable.Columns.Add(n);
                n = new DataColumn("CorpScenarioId", Type.GetType("System.Int32"));
                CasesAddSingleTable.Columns.Add(n);
                n = new DataColumn("CaseId", Type.GetType("System.Int32"));
                CasesAddSingleTable.Columns.Add(n);
                n = new DataColumn("childCaseId", Type.GetType("System.Int32"));
                CasesAddSingleTable.Columns.Add(n);
                n = new DataColumn("offset", Type.GetType("System.Int32"));
                CasesAddSingleTable.Columns.Add(n);
                n = new DataColumn("riskOfCase", Type.GetType("System.Double"));
                CasesAddSingleTable.Columns.Add(n);
            }
            else
            {
                CasesAddSingleTable.Rows.Clear();
            }
        }
        #endregion
        #region Utility Methods.
        // Trim off the hyphenated portion of the base case Node.
        private string formatBaseCaseNode(IRRBaseStruct struc)
        {
            string versionNode;

            // Extract the part we need from the proper node.
            string[] substrings;

            if (struc.LinkNode == null)
                substrings = struc.hId.ToString().Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            else
                substrings = struc.LinkNode.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            // determine if we have the proper hId.
            if (substrings.Length < 3)
            {
                versionNode = string.Empty;
            }
            else
            {
                // This keeps only the first three path steps, the base case level. For example,
                // "/1/4/2/7/" becomes "/1/4/2/". A path with fewer than three steps gives an empty
                // string, which FindIndex will not find.
                versionNode = "/" + substrings[0] + "/" + substrings[1] + "/" + substrings[2] + "/";
            }

            return versionNode;
        }

        // Formats line to return the node and level of the case.
        // NOET: Left as is cause somem other classes rely on this classes method implimentation.
        protected IRRBaseStruct getCaseNodeAndLevel(int caseid)
        {
            IRRBaseStruct struc = new IRRBaseStruct();

            connection.Cmd.Parameters.Clear();
            // The enum is passed without a cast, so the provider picks the parameter type from the
            // enum's underlying type.
            connection.Cmd.Parameters.AddWithValue("inGrpTypeId", Linktype);
            connection.Cmd.Parameters.AddWithValue("inScenId", CurrentUserClass.Instance.ScenarioId);
            connection.Cmd.Parameters.AddWithValue("inCaseId", caseid);

            connection.Cmd.CommandType = CommandType.Text;
            connection.Cmd.CommandText = "select lcg.LinkNode.ToString(), lcg.LinkLevel\r\n" +
          "from cases.linksCaseGroup lcg\r\n" +
          "where lcg.GroupType = @inGrpTypeId and \r\n" +
                "lcg.CorpScenarioId = @inScenId and \r\n" +
	              "lcg.CaseId = @inCaseId;";


            connection.openConn(false, IsolationLevel.ReadCommitted);
            connection.ExecuteReader();
            if (connection.Reader.Read())
            {
                struc.caseId = caseid;
                struc.LinkNode  = connection.Reader.GetString(0).Trim();
                struc.hId = SqlHierarchyId.Parse(struc.LinkNode);
                struc.LinkLevel = connection.Reader.GetInt16(1);
            }
            else
            {
                // -1 marks not found. Callers test for caseId > 0.
                struc.caseId = -1;
                struc.LinkLevel = (short)Linklvl.NotFound;
            }

            connection.closeConn(false, false);



            return struc;
        }
        #endregion
    }
}
