/*
 * Loads, edits, deletes and runs stored SQL scripts through SqlScriptsClass. LoadQueries fills one
 * shared six-column DataTable from all scripts or from one code group. SaveQuery(int) and
 * PrintToXml then read that same table, so a load has to come first. The other SaveQuery and
 * DeleteQuery write single records from the values passed in. ExecuteQuery runs SQL text over the
 * connection string given to the string constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Constants;

namespace PhdAdhoc
    {
    public class LoadAdhocCode
        {
        /// <summary>
        /// Built once by buildTable and then reused. Each load clears its rows, so a table returned
        /// by an earlier call is emptied and refilled by the next load.
        /// </summary>
        DataTable queryTable;
        PhdSqlConnStrCl connStr;
        /// <summary>
        /// Set only by the string constructor and read only by ExecuteQuery.
        /// </summary>
        string connectStr;

        public LoadAdhocCode (PhdSqlConnStrCl connStr)
            {
            this.connStr = connStr;
            }

        public LoadAdhocCode (string connStr)
            {
            connectStr = connStr;
            }

        public DataTable LoadQueries ()
            {
            DataRow row;
            SqlScriptsClass sqlScript = new SqlScriptsClass ();
            SqlScriptsStruc sqlRow = new SqlScriptsStruc ();

            buildTable ();

            // getAll fills sqlScript.WorkList, and each entry becomes a new row. Indices 0 to 5
            // follow the column order that buildTable creates.
            sqlScript.getAll ();
            for (int i = 0; i < sqlScript.WorkList.Count; i++)
                {
                row = queryTable.NewRow ();
                sqlRow = sqlScript.WorkList[i];
                row[0] = sqlRow.CodeGroup;
                row[1] = sqlRow.CodeLabel;
                row[2] = sqlRow.Description;
                row[3] = sqlRow.SqlStatement;
                row[4] = sqlRow.OrigCodeGroup;
                row[5] = sqlRow.OrigCodeLabel;
                queryTable.Rows.Add (row);
                }
            return queryTable;
            }

        public DataTable LoadQueries (string filterCriteria)
            {
            DataRow row;
            SqlScriptsClass sqlScript = new SqlScriptsClass ();
            SqlScriptsStruc sqlRow = new SqlScriptsStruc ();

            buildTable ();

            // Only CodeGroup is set on the search record, so the filter reaches getByGroupLabel as
            // a group value.
            sqlRow.CodeGroup = filterCriteria;
            sqlScript.getByGroupLabel (sqlRow);
            
            for (int i = 0; i < sqlScript.WorkList.Count; i++)
                {
                row = queryTable.NewRow ();
                sqlRow = sqlScript.WorkList[i];
                row[0] = sqlRow.CodeGroup;
                row[1] = sqlRow.CodeLabel;
                row[2] = sqlRow.Description;
                row[3] = sqlRow.SqlStatement;
                row[4] = sqlRow.OrigCodeGroup;
                row[5] = sqlRow.OrigCodeLabel;
                queryTable.Rows.Add (row);
                }
            return queryTable;
            }

        public List<string> LoadGroups ()
            {
            List<string> groups = new List<string> ();
            SqlScriptsClass sql = new SqlScriptsClass ();
            return sql.ReadGroups ();
            }

        void buildTable ()
            {
            // On first use the six string columns are created. Later calls keep the columns and
            // only drop the rows, so the layout that SaveQuery(int) reads by position never
            // changes between loads.
            if (queryTable == null)
                {
                queryTable = new DataTable ();
                // build the queries table
                DataColumn col = new DataColumn ("Code Group", System.Type.GetType ("System.String"));
                queryTable.Columns.Add (col);
                col = new DataColumn ("Code Label", System.Type.GetType ("System.String"));
                queryTable.Columns.Add (col);
                col = new DataColumn ("Description", System.Type.GetType ("System.String"));
                queryTable.Columns.Add (col);
                col = new DataColumn ("Statement", System.Type.GetType ("System.String"));
                queryTable.Columns.Add (col);
                col = new DataColumn ("OrigCodeGroup", System.Type.GetType ("System.String"));
                queryTable.Columns.Add (col);
                col = new DataColumn ("OrigCodeLabel", System.Type.GetType ("System.String"));
                queryTable.Columns.Add (col);
                }
            else
                queryTable.Rows.Clear ();
            }

        public void SaveQuery (string grp, string lbl, string des, string statement, string origGrp, string origLbl)
            {
            SqlScriptsStruc sqlRow = new SqlScriptsStruc ();
            SqlScriptsClass sqlScript = new SqlScriptsClass ();

            // Every argument, null included, is copied as given. No check is made here before
            // setById.
            sqlRow.CodeGroup = grp;
            sqlRow.CodeLabel = lbl;
            sqlRow.Description = des;
            sqlRow.SqlStatement = statement;
            sqlRow.OrigCodeGroup = origGrp;
            sqlRow.OrigCodeLabel = origLbl;
            sqlRow.Status = PRIVARA.Common.RecordStatus.Change;
            sqlScript.setById (sqlRow);
            }

        public void DeleteQuery (string origGrp, string origLbl)
            {
            SqlScriptsStruc sqlRow = new SqlScriptsStruc ();
            SqlScriptsClass sqlScript = new SqlScriptsClass ();
            // Only the original group and label are filled in, with status Delete, so deleteByPk
            // gets no other field values.
            sqlRow.OrigCodeGroup = origGrp;
            sqlRow.OrigCodeLabel = origLbl;
            sqlRow.Status = PRIVARA.Common.RecordStatus.Delete;
            sqlScript.deleteByPk (sqlRow);
            }

        /// <summary>
        /// Index is a position in the last loaded table, so LoadQueries must run first. All six
        /// columns are copied, and the record is marked Modified.
        /// </summary>
        public void SaveQuery (int index)
            {
            SqlScriptsStruc sqlRow = new SqlScriptsStruc ();
            SqlScriptsClass sqlScript = new SqlScriptsClass ();
            // Rows[index] throws IndexOutOfRangeException when index lies outside the loaded rows.
            // It throws NullReferenceException when no load has built queryTable yet.
            DataRow sqlTable = queryTable.Rows[index];

            // Values are read by column position from the in-memory row, so any edits a caller
            // made to the table are what get saved. A DBNull cell comes back as null.
            sqlRow.CodeGroup = sqlTable.Field<string> (0);
            sqlRow.CodeLabel = sqlTable.Field<string> (1);
            sqlRow.Description = sqlTable.Field<string> (2);
            sqlRow.SqlStatement = sqlTable.Field<string> (3);
            sqlRow.OrigCodeGroup = sqlTable.Field<string> (4);
            sqlRow.OrigCodeLabel = sqlTable.Field<string> (5);
            sqlRow.Status = PRIVARA.Common.RecordStatus.Change;
            sqlScript.setById (sqlRow);
            }

        public DataTable ExecuteQuery (string query)
            {
            DataTable dataTable = new DataTable ();
            SqlConnection Cn = new SqlConnection ();

            // Fill opens the connection itself when it is closed and closes it again afterwards,
            // so no explicit Open is needed.
            Cn.ConnectionString = connectStr;
            SqlDataAdapter da = new SqlDataAdapter (query, Cn);
            // A parameter named dummy with value 0 is attached to the command. The query text
            // itself is passed through unchanged.
            da.SelectCommand.Parameters.AddWithValue ("dummy", 0);
            // Fill creates the columns of dataTable from the result, so the returned table takes
            // whatever shape the query produces.
            da.Fill (dataTable);  
            return dataTable;
            }

        public void PrintToXml ()
            {
            DataSet ds = new DataSet ();
            // A DataTable can belong to only one DataSet, so a copy of the table is added.
            ds.Tables.Add (queryTable.Copy ());
            // WriteXml creates the file, replacing any existing one at that path. queryTable must
            // already have been built by a load, or Copy fails on null.
            ds.WriteXml ("d:\\books\\test.xml");
            }
        }
    }
