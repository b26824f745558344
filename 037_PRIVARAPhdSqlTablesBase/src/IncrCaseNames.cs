/*
 * Builds display names for incremental cases. It reads increment rows from stored procedures into
 * shared static lists, then rewrites case names in data tables or in single labels. Rows arrive
 * grouped: a row with LinkLevel 3 names a main case, and the rows after it are its increments,
 * numbered LinkLevel minus 3. The label template is read once from a defaults table, and its #id#
 * marker is replaced by that number. The read methods must run before the update methods, which
 * walk incrNames or genInfoIncrNames and use the template without loading it. All state is static,
 * so every caller shares the same lists and connection object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;
using struc = System.Collections.Generic.List<PRIVARA.PhdSql.Tables.Base.IncrCaseNamesStruc>;

namespace PRIVARA.PhdSql.Tables.Base
{
    public static class IncrCaseNames
    {
        static IncrCaseNames()
        {
            ado = phdSqlDalCl.CreatePhdSqlDal(false, "");
            currentUser = CurrentUserClass.Instance;
            incrNames = new struc();
            genInfoIncrNames = new struc();
        }

        private static int caseIdPos;
        private static int caseNamePos;
        private static int majorPhaseIdPos;
        private static int LinkLevelPos;
        private static int GeneralInfoPos;
        private static IPhdAdo ado;
        /// <summary>
        /// Label template, null until readIncrText loads it. Once set, it stays loaded, since
        /// nothing here resets it.
        /// </summary>
        private static string incrText = null;
        private const string defaultCaseIdSerach = "CaseId";
        /// <summary>
        /// Fallback template used when the defaults table returns no row. #id# is replaced by the
        /// increment number; for example, LinkLevel 5 gives " (Incr 2)".
        /// </summary>
        private const String defaultIncrLabel = " (Incr #id#)";

        static CurrentUserClass currentUser;
        /// <summary>
        /// Scenario-wide rows, filled by readIncrNames(int) and walked by the three table update
        /// methods.
        /// </summary>
        static struc incrNames;
        /// <summary>
        /// Rows for one case, filled by readIncrName and walked by updateCaseName.
        /// </summary>
        static struc genInfoIncrNames;
        static Object lockObj = new Object();
        public static bool ReloadRequired { get; set; }

        /// <summary>read all increments for a given Case Id</summary>
        /// <param name="caseId"></param>
        /// <returns></returns>
        public static struc readIncrName(int caseId)
        {
            // Clears and refills the shared genInfoIncrNames, so a list returned by an earlier
            // call changes as well.
            genInfoIncrNames.Clear();
            // readIncrText clears the parameters and replaces the command, so it must run before
            // this method sets up its own query.
            if (incrText == null)
                readIncrText();
            ado.clearParameters();
            ado.AddInputParameter<int>("inGrpTypeId", (int)Incr_RecomEnum.Incremental);
            ado.AddInputParameter<int>("inScenId", currentUser.ScenarioId);
            ado.AddInputParameter<int>("inCaseId", caseId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "corp.readIncrNameOneCase";
            // false routes the rows into genInfoIncrNames instead of incrNames.
            readResult(false);
            return genInfoIncrNames;
        }

        /// <summary>read all increments of the cases of a scenario</summary>
        /// <param name="scenId"></param>
        /// <returns></returns>
        public static struc readIncrNames(int scenId)
        {
            // Clears the shared incrNames instance and returns that same instance; the next call
            // clears and refills it again.
            incrNames.Clear();
            if (incrText == null)
                readIncrText();
            ado.clearParameters();
            ado.AddInputParameter<int>("inGrpTypeId", (int)Incr_RecomEnum.Incremental);
            ado.AddInputParameter<int>("inScenId", scenId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "corp.readIncrNames";
            readResult();
            return incrNames;
        }

        /// <summary>Read the Increment Names</summary>
        /// <returns></returns>
        public static struc readIncrNames()
        {
            // Returns whatever the last readIncrNames(int) loaded, or the empty list if none has
            // run yet.
            return incrNames;
        }

        /// <summary>
        /// Opens the connection only when it is not already open, and closes it only in that case,
        /// so a connection the caller opened is left as it was. Any failure is rethrown as a new
        /// Exception whose message starts with "Load failed. " followed by the original message.
        /// </summary>
        private static void readResult(bool fullRead = true)
        {
            bool disconnect = false;

            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    disconnect = true;
                }

                ado.ExecuteReader();
                primeOrdinals();

                // Each row goes to incrNames for a scenario read or to genInfoIncrNames for a
                // one-case read; neither list is cleared here.
                while (ado.Read())
                {

                    IncrCaseNamesStruc struc = fillStructure();
                    if (fullRead)
                    {
                        incrNames.Add(struc);
                    }
                    else
                    {
                        genInfoIncrNames.Add(struc);
                    }
                }
            }

            catch (Exception ex)
            {
                throw new Exception("Load failed. " + ex.Message);
            }

            finally
            {
                if (disconnect)
                {
                    if (ado.State != ConnectionState.Closed)
                    {
                        ado.closeConnection();
                    }
                }
            }

        }

        /// <summary>Get ordinals from the ADO</summary>
        private static void primeOrdinals()
        {
            caseIdPos = ado.GetOrdinal("caseId");
            caseNamePos = ado.GetOrdinal("caseName");
            majorPhaseIdPos = ado.GetOrdinal("majorPhaseId");
            LinkLevelPos = ado.GetOrdinal("LinkLevel");
            GeneralInfoPos = ado.GetOrdinal("GeneralInfo");
        }

        /// <summary>
        /// Reads columns by fixed position 0 to 4: case id, trimmed case name, major phase id,
        /// LinkLevel as a 16-bit value, and the GeneralInfo flag.
        /// </summary>
        private static IncrCaseNamesStruc fillStructure()
        {
            IncrCaseNamesStruc struc = new IncrCaseNamesStruc();

            struc.caseId = ado.GetInt32(0);
            struc.caseName = ado.GetString(1).Trim();
            struc.majorPhaseId = ado.GetInt32(2);
            struc.LinkLevel = ado.GetInt16(3);
            struc.GeneralInfo = ado.GetBoolean(4);

            return struc;
        }

        /// <summary>
        /// Rewrites the "Case name" column for increment rows found in CaseIdList. CaseIdList maps
        /// a case id to its row index in dt and must be sorted for BinarySearch. Does nothing when
        /// incrNames is empty. A LinkLevel 3 row sets the current main name and phase. A
        /// non-general increment keeps its table name and appends the label when the next row has
        /// the same level; otherwise it becomes the new main name. A general-info increment gets
        /// the main name plus the label, and the main phase id. Example: main "North" and a general
        /// row at level 4 give "North" + " " + label, with #id# as 1.
        /// </summary>
        public static void updateCaseNames(DataTable dt, List<CaseIdIndexCl> CaseIdList)
        {
            int ptr = 0;
            int taPos, majorPhaseIdPos;
            IncrCaseNamesStruc row;
            string maincase = "";
            int mainPhaseId = 0;
            // One key object is reused for every search; only its caseId changes.
            CaseIdIndexCl key = new CaseIdIndexCl(0, 0);
            int where;
            int rowCount = dt.Rows.Count;
            int rowsFilled = 0;

            taPos = dt.Columns.IndexOf("Case name");
            // Local index of the MajorPhaseId column in dt, not the static reader ordinal of the
            // same name.
            majorPhaseIdPos = dt.Columns.IndexOf("MajorPhaseId");
            if (incrNames == null || incrNames.Count <= 0) { return; }

            for (int i = 0; i < incrNames.Count; i++)
            {
                row = incrNames[i];

                if (row.LinkLevel == 3)
                {
                    maincase = row.caseName;
                    mainPhaseId = row.majorPhaseId;
                }
                else
                {
                    if (!row.GeneralInfo)
                    {
                        key.caseId = row.caseId;
                        ptr = CaseIdList.BinarySearch(key);

                        // The i + 1 bound keeps the look-ahead inside the list. A row that is last
                        // or not found is still counted below.
                        if (ptr >= 0 && i + 1 < incrNames.Count)
                        {
                            if (incrNames[i + 1].LinkLevel == row.LinkLevel)
                            {
                                // Only append increment # when case is intermediate increment
                                where = CaseIdList[ptr].index;
                                dt.Rows[where].SetField(taPos, dt.Rows[where].Field<string>(taPos).Trim() + " " + incrText.Replace("#id#", (row.LinkLevel - 3).ToString()));
                            }
                            else
                            {
                                maincase = row.caseName.Trim();
                                where = CaseIdList[ptr].index;
                                dt.Rows[where].SetField(taPos, maincase.Trim() + " " + incrText.Replace("#id#", (row.LinkLevel - 3).ToString()));
                                mainPhaseId = row.majorPhaseId;
                            }
                            rowsFilled++;
                        }
                        else
                        {
                            rowsFilled++;
                        }
                    }

                    if (row.GeneralInfo)
                    {
                        key.caseId = row.caseId;
                        ptr = CaseIdList.BinarySearch(key);
                        if (ptr >= 0)
                        {
                            where = CaseIdList[ptr].index;
                            dt.Rows[where].SetField(taPos, maincase.Trim() + " " + incrText.Replace("#id#", (row.LinkLevel - 3).ToString()));
                            dt.Rows[where].SetField(majorPhaseIdPos, mainPhaseId);
                            rowsFilled++;
                        }
                    }

                    // Stops once the count exceeds dt's row count, for example after the 11th
                    // counted row of a 10-row table.
                    if (rowsFilled > rowCount) { break; }
                }
            }
        }
        /// <summary>
        /// Grid variant of updateCaseNames. A non-general increment found in CaseIdList only sets
        /// the running main name to its own name plus the label, and writes nothing. Only
        /// general-info rows are written to the table, and the MajorPhaseId column is left
        /// untouched.
        /// </summary>
        public static void updateCaseNamesGridEdit(DataTable dt, List<CaseIdIndexCl> CaseIdList)
        {
            int ptr = 0;
            int taPos;
            IncrCaseNamesStruc row;
            string maincase = "";
            CaseIdIndexCl key = new CaseIdIndexCl(0, 0);
            int where;
            int rowCount = dt.Rows.Count;
            int rowsFilled = 0;

            taPos = dt.Columns.IndexOf("Case name");

            for (int i = 0; i < incrNames.Count; i++)
            {
                row = incrNames[i];

                if (row.LinkLevel == 3)
                {
                    maincase = row.caseName;
                }
                else
                {
                    if (!row.GeneralInfo)
                    {
                        key.caseId = row.caseId;
                        ptr = CaseIdList.BinarySearch(key);
                        if (ptr >= 0)
                        {
                            maincase = row.caseName.Trim() + " " + incrText.Replace("#id#", (row.LinkLevel - 3).ToString());
                            rowsFilled++;
                        }
                    }

                    if (row.GeneralInfo)
                    {
                        key.caseId = row.caseId;
                        ptr = CaseIdList.BinarySearch(key);
                        if (ptr >= 0)
                        {
                            where = CaseIdList[ptr].index;
                            dt.Rows[where].SetField(taPos, maincase.Trim() + " " + incrText.Replace("#id#", (row.LinkLevel - 3).ToString()));
                            rowsFilled++;
                        }
                    }

                    if (rowsFilled > rowCount) { break; }
                }
            }
        }

        /// <summary>
        /// Finds rows with DataTable.Select instead of an index list. With no column given it uses
        /// CaseId, or "[Case id]" when dt has no CaseId column; the brackets let the filter
        /// expression name a column that contains a space. Only the first matching row is updated,
        /// for example for the filter "CaseId = 42".
        /// </summary>
        public static void updateCaseNames(DataTable dt, String searchColumn = "")
        {
            int taPos;
            DataRow[] rows;
            IncrCaseNamesStruc row;
            string maincase = "";
            int rowCount = dt.Rows.Count;
            int rowsFilled = 0;

            if (searchColumn == String.Empty)
            {
                searchColumn = defaultCaseIdSerach;
                if (dt.Columns.IndexOf(searchColumn) < 0)
                {
                    searchColumn = "[Case id]";
                }
            }
            taPos = dt.Columns.IndexOf("Case name");

            for (int i = 0; i < incrNames.Count; i++)
            {
                row = incrNames[i];
                if (row.LinkLevel == 3)
                {
                    maincase = row.caseName;
                }
                else
                {
                    if (!row.GeneralInfo)
                    {
                        rows = dt.Select(searchColumn + " = " + row.caseId.ToString());
                        if (rows.Length != 0)
                        {
                            rowsFilled++;
                        }
                        // The running main name moves to this increment even when the increment is
                        // not in dt.
                        maincase = row.caseName;
                    }
                    if (row.GeneralInfo)
                    {
                        rows = dt.Select(searchColumn + " = " + row.caseId.ToString());
                        if (rows.Length != 0)
                        {
                            rows[0].SetField(taPos, maincase.Trim() + " " + incrText.Replace("#id#", (row.LinkLevel - 3).ToString()));
                            rowsFilled++;
                        }
                    }
                    if (rowsFilled > rowCount) { break; }
                }
            }
        }

        /// <summary>Update the case name with the increment name</summary>
        /// <param name="label"></param>
        /// <param name="caseId"></param>
        /// <returns></returns>
        public static String updateCaseName(String label, int caseId)
        {
            IncrCaseNamesStruc row;
            string maincase = label;

            // Searches genInfoIncrNames, so readIncrName must have loaded the case first. A
            // non-general match returns its own name. A general-info match returns the latest main
            // name with the label appended directly, with no space added. With no match, the
            // result is the last LinkLevel 3 name seen, or label when there is none.
            for (int i = 0; i < genInfoIncrNames.Count; i++)
            {
                row = genInfoIncrNames[i];

                if (row.LinkLevel == 3)
                {
                    maincase = row.caseName;
                }
                else if (row.caseId == caseId)
                {
                    if (!row.GeneralInfo)
                    {
                        maincase = genInfoIncrNames[i].caseName;
                        break;
                    }
                    else
                    {
                        maincase = maincase.Trim() + incrText.Replace("#id#", (row.LinkLevel - 3).ToString());
                        break;
                    }
                }
            }

            return maincase;
        }

        /// <summary>
        /// Loads the label template from the first row of the defaults table, trimmed, or falls
        /// back to defaultIncrLabel when the table is empty. Opens and closes the connection only
        /// if it was not already open.
        /// </summary>
        private static void readIncrText()
        {
            bool disconnect = false;

            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.CmdText = @"select clm.IncrText
          from PhdDefaults.defaults.caseLevelMsg clm;";

            if (ado.State != ConnectionState.Open)
            {
                ado.openConnection();
                disconnect = true;
            }

            ado.ExecuteReader();
            if (ado.Read())
            {
                incrText = ado.GetString(0).Trim();
            }
            else
            {
                incrText = defaultIncrLabel;
            }

            if (disconnect)
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }
    }
}
