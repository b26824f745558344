/*
 * Holds SQL text in two forms: statements loaded from the Corp.SqlCode table into a dictionary
 * keyed by upper-cased type, and statements built from SQL Server catalog views. loadStatements
 * fills the dictionary, using either a caller's data access object or one of its own, and
 * getStatement looks entries up without regard to case. BuildSelectStatment lists a table's
 * columns into the builder behind BaseSelect. BuildUpsertStatment combines the primary-key columns
 * and all columns into a merge statement that reports an identity value through @outAutoId and
 * also stores the text in UpsertStatement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using PRIVARA;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Tables.Base
{

/// <summary>
/// This class reads the SQL code table for a given tableId and stores the statements
/// in a dictionary keyed by their type.
/// 
/// Also, the class is also used to build the upsert and select SQL code.
/// </summary>
    public class phdSqlCodeTable
    {
        /// <summary>
        /// Keys are the trimmed, upper-cased typeOf values; a second row with the same key makes
        /// Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, string> sqlStatements = null;

        /// <summary>
        /// Reads and replaces the builder content; setting it discards whatever BuildSelectStatment
        /// appended.
        /// </summary>
        public string BaseSelect
        {
            get { return sb.ToString(); }
            set { sb.Remove(0, sb.Length);  sb.Append(value); }
        }

        public string UpsertStatement { get; set; }

        /// <summary>
        /// For building the SQL staement
        /// </summary>

        private StringBuilder sb = new StringBuilder();
        
        /// <summary>
        /// Constructor for the class.  Primes the dictionary.
        /// </summary>

        public phdSqlCodeTable()
        {
            sqlStatements = new Dictionary<string, string>();

            if (sqlStatements == null)
            {
                throw new Exception("Unable to allocate memory for the Statement Dictionary.");
            }
        }

        /// <summary>
        /// Loads the input table (tableId) into a collection of values and strings. 
        /// </summary>
        /// <param name="tableId"></param>
        /// <param name="phdAdo"></param>
        public void loadStatements(string tableId, IPhdAdo phdAdo)
        {
            // Uses the caller's object and leaves its lifetime to the caller, but opens and closes
            // the connection here. Rows are added to any loaded earlier, so loading a second table
            // that shares a type key throws.
            string cmdText = null;
            // One record is reused across rows; each row's strings are added to the dictionary
            // before the next read.
            phdSqlStatement record = new phdSqlStatement();

            phdAdo.clearParameters();
            phdAdo.AddInputParameter("inTableId", tableId);

            cmdText = "select tableId, typeOf, statement \r\n                     from Corp.SqlCode \r\n                     where (tableId = @inTableId)\r\n                     order by tableId, typeOf;";
            phdAdo.openConnection();
            phdAdo.ExecuteReader(cmdText);

            while (phdAdo.Read())
            {
                // Column 1 is typeOf and column 2 the statement text, matching the select list;
                // column 0 is not read.
                record.TypeOf = phdAdo.GetString(1).Trim().ToUpper() ;
                record.SqlCode = phdAdo.GetString(2);

                sqlStatements.Add(record.TypeOf, record.SqlCode);
            }

            phdAdo.CloseReader();
            phdAdo.closeConnection();
        }

        /// <summary>
        /// Loads the input table into a collection of values and strings.  This version
        /// creates and disposes its own data access object.
        /// </summary>
        /// <param name="tableId"></param>
        public void loadStatements(string tableId)
        {
            // Runs the same query as the other overload, but this version creates its own data
            // access object and disposes its connection at the end.
            string cmdText = null;
            IPhdAdo phdAdoLocal = phdSqlDalCl.CreatePhdSqlDal(false, "");

            phdSqlStatement record = new phdSqlStatement();

            phdAdoLocal.clearParameters();
            phdAdoLocal.AddInputParameter("inTableId", tableId);

            cmdText = "select tableId, typeOf, statement \r\n                     from Corp.SqlCode \r\n                     where (tableId = @inTableId)\r\n                     order by tableId, typeOf;";
            phdAdoLocal.openConnection();
            phdAdoLocal.ExecuteReader(cmdText);

            while (phdAdoLocal.Read())
            {
                record.TypeOf = phdAdoLocal.GetString(1).Trim().ToUpper();
                record.SqlCode = phdAdoLocal.GetString(2);

                sqlStatements.Add(record.TypeOf, record.SqlCode);
            }

            phdAdoLocal.CloseReader();
            phdAdoLocal.closeConnection();
            phdAdoLocal.disposeConnection();
        }

        /// <summary>
        /// Upper-cases the key, so "select" and "SELECT" find the same entry. An unknown key throws
        /// with the key in the message.
        /// </summary>
        public string getStatement(string id)
        {
            string returnString = string.Empty;

            if (!sqlStatements.TryGetValue(id.ToUpper(), out returnString))
            {
                throw new Exception("Request for an Sql Statement with an invalid key.  Key input " + id);
            }

            return returnString;
        }

        /// <summary>
        /// Reads the statements returned by the given command into the dictionary.
        /// </summary>
        /// <param name="cmd"></param>

        private void readTable(IDbCommand cmd)
        {
            // Reads through a plain IDbCommand, with the same column layout and duplicate-key rule
            // as loadStatements.
            phdSqlStatement record = new phdSqlStatement();
            IDataReader reader = cmd.ExecuteReader();

            while (reader.Read())
            {
                record.TypeOf = reader.GetString(1).Trim().ToUpper();
                record.SqlCode = reader.GetString(2);

                sqlStatements.Add(record.TypeOf, record.SqlCode);
            }
            
            reader.Close();
        }


        /// <summary>
        /// Builds the select statement for the given table input.  The caller specifies the schema
        /// wanted as well as the alias used for the table access in the select statemnt.  The
        /// returned statement is stored in the class and can be retrieved using "BaseSelect".
        /// </summary>
        /// <param name="tName"></param>
        /// <param name="schemaName"></param>
        /// <param name="alias"></param>
        public void BuildSelectStatment(string tName, string schemaName, string alias)
        {
            // Each column found is appended as alias.name, separated by commas; then the from
            // clause is added and "select " is put at the front. Example: columns id and name,
            // alias t, schema s and table T give "select t.id, t.name from s.[T] t". The builder
            // is appended to rather than cleared, so set BaseSelect to an empty string before a
            // second build.
            IPhdAdo phdAdoLocal = phdSqlDalCl.CreatePhdSqlDal(false, "");
            
            phdAdoLocal.clearParameters();
            phdAdoLocal.AddInputParameter("inTableName", tName);
            phdAdoLocal.AddInputParameter("inSchemaName", schemaName);
            phdAdoLocal.CmdType = CommandType.Text;
            // Type 'U' limits the match to user tables, and column_id order keeps the select list
            // in table order.
            phdAdoLocal.CmdText = "select cols.name\r\n          from sys.all_objects objs\r\n          inner join sys.columns cols on \r\n            cols.object_id = objs.object_id\r\n          where objs.name = @inTableName and objs.type = 'U' and objs.schema_id = schema_id(@inSchemaName)\r\n          order by cols.column_id";

            try
            {
                phdAdoLocal.openConnection();
                phdAdoLocal.ExecuteReader();

                while (phdAdoLocal.Read())
                {
                    // A separator goes before every column except the first, so no trailing comma
                    // appears.
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(alias + "." + phdAdoLocal.GetString(0).Trim());
                }
            }
            catch (Exception e)
            {
                throw new Exception("Unable to build the select statement.", e);
            }
            finally
            {
                if (phdAdoLocal.State != ConnectionState.Closed)
                {
                    phdAdoLocal.closeConnection();
                }
            }

            // The table name is bracketed, but the schema and alias are inserted as given. With no
            // column rows the result is "select  from s.[T] t", with an empty list.
            sb.Append(" from " + schemaName + ".[" + tName + "] " + alias);
            sb.Insert(0, "select ");
        }

        /// <summary>
        /// Builds the upsert statement for tale input.  Note that only one out scalar is assumed. 
        /// The index is used to know the inserted row.  The returned statement is also stored
        /// in the class and can be retrieved using "UpsertStatement".
        /// </summary>
        /// <param name="tName"></param>
        /// <param name="schemaName"></param>
        /// <param name="alias"></param>

        public string BuildUpsertStatment(string tName, string schemaName, string alias)
        {
            // A local builder, separate from the field behind BaseSelect.
            StringBuilder sb = new StringBuilder();

            // ixList holds only the primary-key columns and drives the on clause; colList holds
            // every column and drives the source row and the update and insert lists.
            List<indexColumns> ixList = getIndexColums(tName, schemaName);
            List<indexColumns> colList = getColums(tName, schemaName);
            
            // Example: for table s.T with columns Id (identity, primary key), Name and Qty, the
            // text becomes "merge s.T as target using (select @inId, @inName, @inQty) as
            // source(Id, Name, Qty) on target.Id = source.Id when matched then update set
            // target.Name = source.Name, target.Qty = source.Qty when not matched then
            // insert(Name, Qty) values(source.Name, source.Qty); set @outAutoId = ...".
            sb.Append("merge " + schemaName + "." + tName + " as target using (select ");

                for (int i = 0; i < colList.Count; i++)
                {
                    // Parameter names are "@in" plus the column name, so callers must supply a
                    // parameter for every column, the identity column included.
                    sb.Append("@in" + colList[i].colLabel);

                    if (i < colList.Count - 1)
                    {
                        sb.Append(", ");
                    }
                }

            sb.Append(") as source(");

                for (int i = 0; i < colList.Count; i++)
                {
                    sb.Append(colList[i].colLabel);

                    if (i < colList.Count - 1)
                    {
                        sb.Append(", ");
                    }
                }

            sb.Append(") on ");

                // Multiple key columns are joined with " and "; a table without a primary key
                // gives an empty on clause.
                for (int i = 0; i < ixList.Count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(" and ");
                    }

                    sb.Append("target." + ixList[i].colLabel + " = source." + ixList[i].colLabel);
                }

                    sb.Append(BuildUpdateBlock(colList));

                    sb.Append(BuildInsertBlock(colList));
              
             // @outAutoId gets scope_identity(), or -1 when that is null or not positive; for
             // example, null becomes -1.
             sb.Append("set @outAutoId = scope_identity();" +
                       "\r\n          if (@outAutoId is null) or (@outAutoId <= 0) begin " +
                       "\r\n            set @outAutoId = -1;\r\n          end ");

                       UpsertStatement = sb.ToString();
             return UpsertStatement;
        }

        /// <summary>
        /// Lists every non-identity column as target = source, since SQL Server does not allow
        /// identity columns to be updated.
        /// </summary>
        private string BuildUpdateBlock(List<indexColumns> cols)
        {
            StringBuilder sb = new StringBuilder();
            
            sb.Append(" when matched then update set ");

                for (int i = 0; i < cols.Count; i++)
                {
                    if (!cols[i].isIdentity)
                    {
                        sb.Append("target." + cols[i].colLabel + " = source." + cols[i].colLabel);

                        // A comma follows only when a later non-identity column remains, so a
                        // skipped identity column in last place leaves no trailing comma.
                        if (cols.Skip(i + 1).Any(c => !c.isIdentity))
                        {
                            sb.Append(", ");
                        }
                    }
                }
            return sb.ToString();
        }

        /// <summary>
        /// Identity columns are left out of both the column list and the values list, so SQL Server
        /// generates them. Both lists follow the same rule, which keeps them aligned.
        /// </summary>
        private string BuildInsertBlock(List<indexColumns> cols)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(" when not matched then insert(");

                for (int i = 0; i < cols.Count; i++)
                {
                    if (!cols[i].isIdentity)
                    { 
                        sb.Append(cols[i].colLabel);

                        if (cols.Skip(i + 1).Any(c => !c.isIdentity))
                        {
                            sb.Append(", ");
                        }
                    }
                }

            sb.Append(") values(");

                for (int i = 0; i < cols.Count; i++)
                {
                    if (!cols[i].isIdentity)
                    {
                        sb.Append("source." + cols[i].colLabel);

                        if (cols.Skip(i + 1).Any(c => !c.isIdentity))
                        {
                            sb.Append(", ");
                        }
                    }
                }
                sb.Append("); ");

            return sb.ToString();
        }
        /// <summary>
        /// Reads the columns of the table's primary-key index with their key, index type and
        /// identity flags. The query has no order by, so the row order is not fixed.
        /// </summary>
        public List<indexColumns> getIndexColums(string tName, string schemaName)
        {
            indexColumns colData;

            List<indexColumns> colList = new List<indexColumns>();
            IPhdAdo phdAdoLocal = phdSqlDalCl.CreatePhdSqlDal(false, "");

            phdAdoLocal.clearParameters();
            phdAdoLocal.AddInputParameter("inTableName", tName);
            phdAdoLocal.AddInputParameter("inSchemaName", schemaName);
            phdAdoLocal.CmdType = CommandType.Text;
            phdAdoLocal.CmdText = "select cols.name, ind.is_primary_key, ind.type,\r\n                 cols.is_identity\r\n          from sys.all_objects objs\r\n          inner join sys.indexes ind on \r\n            ind.object_id = objs.object_id\r\n          inner join sys.index_columns indcols on \r\n            ind.object_id = indcols.object_id and\r\n            ind.index_id = indcols.index_id and \r\n            ind.is_primary_key = 1\r\n          inner join sys.columns cols on \r\n            cols.object_id = indcols.object_id and \r\n            cols.column_id = indcols.column_id \r\n          where (objs.name = @inTableName and \r\n                 objs.schema_id = schema_id(@inSchemaName) and \r\n                 objs.type = 'U')  ";
            try
            {
                phdAdoLocal.openConnection();
                phdAdoLocal.ExecuteReader();

                while (phdAdoLocal.Read())
                {
                    colData = new indexColumns();
                    
                    colData.colLabel = phdAdoLocal.GetString(0).Trim();
                    colData.isPk = phdAdoLocal.GetBoolean(1);
                    // ind.type is a tinyint, hence GetByte; in SQL Server's catalog, 1 means
                    // clustered.
                    colData.isCluster = phdAdoLocal.GetByte(2);
                    colData.isIdentity = phdAdoLocal.GetBoolean(3);

                    colList.Add(colData);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Unable to build the select statement.", e);
            }
            finally
            {
                if (phdAdoLocal.State != ConnectionState.Closed)
                {
                    phdAdoLocal.closeConnection();
                }
            }
            return colList;
        }

        /// <summary>
        /// Reads the columns of the given table in column order, flagging identity columns.
        /// </summary>
        /// <param name="tName"></param>
        /// <param name="schemaName"></param>

        public List<indexColumns> getColums(string tName, string schemaName)
        {
            indexColumns colData;
            List<indexColumns> colList = new List<indexColumns>();
            IPhdAdo phdAdoLocal = phdSqlDalCl.CreatePhdSqlDal(false, "");

            phdAdoLocal.clearParameters();
            phdAdoLocal.AddInputParameter("inTableName", tName);
            phdAdoLocal.AddInputParameter("inSchemaName", schemaName);
            phdAdoLocal.CmdType = CommandType.Text;
            // Uses the same filters as the select builder's query, plus is_identity, which the
            // update and insert blocks use to drop identity columns.
            phdAdoLocal.CmdText = "select cols.name, cols.is_identity\r\n          from sys.all_objects objs\r\n          inner join sys.columns cols on \r\n            cols.object_id = objs.object_id\r\n          where objs.name = @inTableName  and \r\n                objs.schema_id = schema_id(@inSchemaName) and \r\n                objs.type = 'U'\r\n          order by cols.column_id;";
            try
            {
                phdAdoLocal.openConnection();
                phdAdoLocal.ExecuteReader();

                while (phdAdoLocal.Read())
                {
                    colData = new indexColumns();

                    colData.colLabel = phdAdoLocal.GetString(0).Trim();
                    colData.isIdentity = phdAdoLocal.GetBoolean(1);

                    colList.Add(colData);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Unable to build the select statement.", e);
            }
            finally
            {
                if (phdAdoLocal.State != ConnectionState.Closed)
                {
                    phdAdoLocal.closeConnection();
                }
            }
            return colList;
        }
    }
}
