using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;     // We use this for this connection
using System.Linq;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Constants;

namespace PRIVARA.PhdSql.Tables.IRR
{
    /// <summary>
    /// Holds one shared command; every public method clears its parameters before adding new ones
    /// and opens and closes the connection around each read.
    /// </summary>
    public class ExistingCaseIds
    {
        private IRRConnection  connection;
        private string tableName;

        /// <summary>
        /// This class is used to find cases that are already in the links table in the 
        /// IRRParentChildIds table.  
        /// </summary>
        /// <param name="conn">- This should be an active IRR Database Connection</param>
        /// <param name="tName">- This should be the full lookup table name - 
        /// Example: "links.lookUpCorpGrouping"</param>
        public ExistingCaseIds(IRRConnection conn, string tName)
        {
            connection = conn;
            connection.setupSqlConnection();
            tableName = tName;
        }

        /// <summary>
        /// This method is used to lookup a list of cases that already exist in the links.IRRParentChildIds 
        /// table.  This table can be read into the Links table to speed up generation and updating.
        /// </summary>
        /// <param name="typeId">- This is the type of group to query.</param>
        /// <param name="rows">- This is an array of DataRows that has the CaseIds that are used for the lookup.</param>
        /// <returns> - This is the List of lookUpCase classes that are from the links.lookUpCorpGrouping Table.
        ///             They are queried from the links.IRRParentChildIds tables to save regeneration time.
        /// </returns>
        public List<lookUpCase> LoadExistingCases(DataRow[] rows, Incr_RecomEnum typeId)
        {
            List<lookUpCase> finalConditions = null;
            if (rows == null || rows.Length == 0)
            {
                // Null rather than an empty list when no rows are given, so callers must check for
                // null.
                return finalConditions;
            }
            DataTable tbl = makeTable(); // Make the table that will be used for the data.
            FillTable(rows, tbl);
            SetupRead(typeId, tbl); // Setup the connection with the procedure

            finalConditions = ReadExisting(); // Read the data from the procedure and return the data.
            return finalConditions;
        }

        /// <summary>
        /// This method is used to lookup the level of the single case given.  It looks up in the 
        /// corp.IRRParentChildIds to get the LinkLevel field. 
        /// </summary>
        /// <param name="caseId">- This should be the case looking for LinkLevel.</param>
        /// <param name="typeId">- This should be the type of grouping looked for.</param>
        /// <returns>short - This is the LinkLevel from the LinkLevel field of the corp.IRRParentChildIds table.</returns>
        public short LookupCaseLevel(int caseId, Incr_RecomEnum typeId)
        {
            short ret = (short)Linklvl.NotFound;
            lookUpCase info = new lookUpCase();
            // Case ids of zero or below are never sent to the database; -1 is returned as the
            // not-found level.
            if (caseId <= 0)
            {
                return ret;
            }
            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("@inGrpTypeId", (int)typeId);
            connection.Cmd.Parameters.AddWithValue("@inScenId", CurrentUserClass.Instance.ScenarioId);
            connection.Cmd.Parameters.AddWithValue("@inCaseId", caseId);
            connection.Cmd.CommandType = CommandType.Text;
            // The table name cannot be passed as a parameter, so it is spliced into the text after
            // quoting; the filter values stay as parameters.
            connection.Cmd.CommandText = @"select lcg.LinkLevel
          from #tName# lcg 
          where lcg.GroupType = @inGrpTypeId and 
                lcg.CorpScenarioId = @inScenId and 
          	    lcg.CaseId = @inCaseId
          order by lcg.LinkNode;".Replace("#tName#", QuoteTableName(tableName));
            connection.openConn();
            connection.ExecuteReader();
            // If several rows match, the last one in LinkNode order wins; with no rows the -1
            // default is kept.
            while (connection.Reader.Read())
            {
                ret = connection.Reader.GetInt16(0);
            }
            connection.closeConn(false);
            return ret;
        }

        /// <summary>
        /// This method is used to lookup a single case in the links.IRRParentChildIds table.
        /// This table can be read into the Links table to speed up generation and updating.
        /// </summary>
        ///<param name="caseId">- This is the case looking for an updated links.IRRParentChildIds DB Table entry.</param>
        /// <param name="typeId">- This is the type of group to query.</param>
        /// <returns>lookUpCase - This is the lookUpCase class that is from the links.lookUpCorpGrouping Table.
        ///             They are queried from the links.IRRParentChildIds tables to save regeneration time.
        /// </returns>
        public lookUpCase LoadExistingCase(int caseId, Incr_RecomEnum typeId)
        {
            lookUpCase ret;
            List<lookUpCase> resp = null;
            if (caseId <= 0)
            {
                return new lookUpCase();
            }
            DataTable tbl = makeTable(); // Make the table that will be used for the data.
            FillTable(caseId, tbl);
            SetupRead(typeId, tbl); // Setup the connection with the procedure

            resp = ReadExisting(); // Read the data from the procedure and return the data.

            // A case that comes back zero times or more than once is treated as not found and
            // yields an empty lookUpCase.
            if (resp.Count ==1)
            {
                ret = resp[0];
            }
            else
            {
                ret = new lookUpCase();
            }

            return ret;
        }

        /// <summary>
        /// This method is used to lookup a single case in the links.IRRParentChildIds table.
        /// This table can be read into the Links table to speed up generation and updating.
        /// </summary>
        ///<param name="caseId">- This is a case looking for an updated links.IRRParentChildIds DB Table entry.</param>
        /// <param name="typeId">- This is the type of group to query.</param>
        /// <returns>List of lookUpCase - This is the lookUpCase class that is from the links.lookUpCorpGrouping Table.
        ///             They are queried from the links.IRRParentChildIds tables to save regeneration time.
        /// </returns>
        public List<lookUpCase> LoadExistingCases(int caseId, Incr_RecomEnum typeId)
        {
            List<lookUpCase> finalConditions = null;
            if (caseId <= 0)
            {
                // Returns null, not an empty list, for a non-positive id; after a query the list
                // is empty rather than null when nothing matches.
                return finalConditions;
            }
            DataTable tbl = makeTable(); // Make the table that will be used for the data.
            FillTable(caseId, tbl);
            SetupRead(typeId, tbl); // Setup the connection with the procedure

            finalConditions = ReadExisting(); // Read the data from the procedure and return the data.
            return finalConditions;
        }

        /// <summary>
        /// Column order is fixed by the procedure: node, case id, parent id, name, level. Node and
        /// name are trimmed; the reads expect no null values in these columns.
        /// </summary>
        private List<lookUpCase> ReadExisting()
        {
            lookUpCase theCase;
            List<lookUpCase> finalConditions = new List<lookUpCase>();
            connection.openConn();
            connection.ExecuteReader();
            while (connection.Reader.Read())
            {
                theCase = new lookUpCase();
                // A null in any of these columns makes the typed getter throw.
                theCase.LinkNode = connection.Reader.GetString(0).Trim();
                theCase.caseId = connection.Reader.GetInt32(1);
                theCase.parentCaseId = connection.Reader.GetInt32(2);
                theCase.Casename = connection.Reader.GetString(3).Trim();
                theCase.LinkLevel = connection.Reader.GetInt16(4);
                finalConditions.Add(theCase);
            }
            connection.closeConn(false);
            return finalConditions;
        }

        private void SetupRead(Incr_RecomEnum typeId, DataTable dt)
        {
            connection.Cmd.CommandType = CommandType.StoredProcedure;
            connection.Cmd.CommandText = "links.findExistingIRRCases";
            AddParameters(typeId, dt);
        }

        private void AddParameters(Incr_RecomEnum typeId, DataTable dt)
        {
            connection.Cmd.Parameters.Clear();
            connection.Cmd.Parameters.AddWithValue("@inGrpTypeId", (int)typeId);
            connection.Cmd.Parameters.AddWithValue("@inScenId", CurrentUserClass.Instance.ScenarioId);
            // Taken before adding so it indexes the table parameter just added, which follows the
            // two scalar parameters.
            int ndx = connection.Cmd.Parameters.Count; // Used for the type assignment.
            connection.Cmd.Parameters.AddWithValue("@inTable", dt);
            // A DataTable must be sent as a structured parameter of the matching server table
            // type, or the procedure call fails.
            connection.Cmd.Parameters[ndx].TypeName = "RptData.CaseIdType";
            connection.Cmd.Parameters[ndx].SqlDbType = System.Data.SqlDbType.Structured;
        }

        private void FillTable(int caseId, DataTable dt)
        {
            DataRow row;
            row = dt.NewRow();
            row[0] = caseId;
            dt.Rows.Add(row);
        }
        
        private void FillTable(DataRow[] rows, DataTable dt)
        {
            DataRow est;
            for (int ndx = 0; ndx < rows.Length; ndx++)
            {
                est = dt.NewRow();
                // Only the first column of each source row is read, and it must hold a non-null
                // int.
                est[0] = rows[ndx].Field<int>(0);
                dt.Rows.Add(est);
            }
        }

        private DataTable makeTable()
        {
            DataTable tbl = new DataTable();
            // One Int32 column, matching the single CaseId column that the server table type is
            // given.
            DataColumn col = new DataColumn("CaseId", System.Type.GetType("System.Int32"));
            tbl.Columns.Add(col);
            return tbl;
        }

        // Quotes each part of a (schema.)table name so it can be placed safely in the SQL text.
        private static string QuoteTableName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            // For example, links.lookUpCorpGrouping becomes [links].[lookUpCorpGrouping]; names
            // that already carry brackets lose them first so they are not doubled.
            string[] parts = name.Split('.');
            for (int ndx = 0; ndx < parts.Length; ndx++)
            {
                string part = parts[ndx].Trim().TrimStart('[').TrimEnd(']');
                // A closing bracket inside a part is doubled so it cannot end the quoted name
                // early.
                parts[ndx] = "[" + part.Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }
    }
}
