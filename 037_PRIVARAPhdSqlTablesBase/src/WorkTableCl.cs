using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;

using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Base {
    /// <summary>
    /// One column definition. For entries in the primary key list, DataType holds the sort
    /// direction rather than a SQL type.
    /// </summary>
    public class TableAttributes {
        public string  Label { get; internal set; }                   // Column Name
        public string  DataType { get; internal set; }                // Column type
        public string  maxSize { get; internal set; }                 // Maxum size for the column
        public bool    IsIdentity { get; internal set; }              // Is the column an identity column
        public string  NullAble { get; internal set; }                // Can the column contain nulls
        public bool    IsPkField { get; internal set; }               // Is the column a primary key column
    }

    /// <summary>
    /// Holds a table definition, an in-memory DataTable mirror of it, and the SQL built from it to
    /// create, fill, merge and drop the table. Database work on one instance is serialised through
    /// lockObj.
    /// </summary>
    public class WorkTableCl {
        #region SQLDefaultProperties  ************************************************************************
        SqlTypeLabelCl typeLabels = PRIVARA.PhdSql.Framework.Dal.SqlTypeLabelCl.instance;

        const int MergeRowsValue = 0;

        #region Variables
        IPhdAdo ado;
        List<TableAttributes> tableColumns;             // List to store the attributes of the new table
        List<TableAttributes> PkColumns;                // List to store the attributes of the Pk fields
        object lockObj;
        public DataTable workTable;
        #endregion

        #region PrivateProperties
        // This is the name of the table that is the subject of this instance of the class.
        public string TableName { get; set; }

        // This is the name of the Primary Key, which is the first field in the table. Note that the table
        // may have other primary key fields, so the parameter does not signify the Unique
        // index on the table.
        private string PkName { get; set; }
        private string CreateStatement { get; set; }
        #endregion

        #region PublicProperties  It is assumed that there are no more than 2 schemas per database. dbo, phd
        string defaultSchema;
        public string DefaultSchema {
            get { return defaultSchema; }
            set { defaultSchema = value; }
        }
        public List<TableAttributes> TableColumns {
            get { return tableColumns; }
        }
        public bool WithWorkTable { get; set; }
        #endregion

        #endregion

        /// <summary>
        /// This is the main constructor. It does not read the definition, since it is
        /// assumed that the caller generally has that.
        /// </summary>
        /// <param name="tName"></param>
        public WorkTableCl(IPhdAdo ado, string tName) {
            this.ado = ado;
            this.TableName = tName;
            // The table name plus a new Guid gives each instance its own primary key constraint
            // name. Any '#' is removed when the name is used, so a name like "#tmp" still gives a
            // valid constraint name.
            this.PkName = tName + System.Guid.NewGuid().ToString();
            this.workTable = new DataTable(tName);
            this.lockObj = new object();
            WithWorkTable = true;
            // Splits a "schema.table" name; a name with no dot uses dbo.
            SetDefaultSchemaName(tName);
        }

        public WorkTableCl(string tName) {
            ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true, "WorkTableCl" + tName);
            this.TableName = tName;
            this.PkName = tName + System.Guid.NewGuid().ToString();
            workTable = new System.Data.DataTable(tName);
            this.lockObj = new object();
            WithWorkTable = true;
            SetDefaultSchemaName(tName);
        }

        /// <summary>
        /// This constructor takes the name as given without splitting it. WithWorkTable stays at
        /// its default of false.
        /// </summary>
        public WorkTableCl(string tName, string schemaName) {
            ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true, "WorkTableCl" + tName);
            workTable = new System.Data.DataTable(tName);
            this.TableName = tName;
            this.lockObj = new object();
            this.DefaultSchema = schemaName;
            this.PkName = tName + System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The finalizer runs on the garbage collector's thread at an unpredictable time, and only
        /// then is ado removed from the TableIdCl list.
        /// </summary>
        ~WorkTableCl() {
            PRIVARA.PhdSql.Framework.Dal.TableIdCl.removeFromList(ado);
        }

        /// <summary>
        /// This method adds a new column to the temporary table. This method is used when the
        /// user does not specify the size of the column.
        /// </summary>
        /// <param name="label">The label of the column to be added.</param>
        /// <param name="colType">The column type as it appears in the database.</param>
        public void AddColumn(string label, string colType, bool isIdentity) {
            if (tableColumns == null) {
                tableColumns = new List<TableAttributes>();
            }

            TableAttributes attribs = new TableAttributes();
            attribs.Label = label;
            attribs.DataType = colType;
            // A size of "0" means BuildCreateStatement writes no size suffix after the type.
            attribs.maxSize = "0";
            attribs.IsIdentity = isIdentity;
            attribs.NullAble = " not null ";

            tableColumns.Add(attribs);

            AddDtColumn(label, colType, 0, isIdentity);
        }

        public void AddRptColumn(string label, string colType, int maxSize, bool isIdentity, bool nullAble) {
            if (tableColumns == null) {
                tableColumns = new List<TableAttributes>();
            }

            TableAttributes attribs = new TableAttributes();
            attribs.Label = label;
            attribs.DataType = colType;

            // A negative size becomes "max"; for example, nvarchar with -1 gives nvarchar(max).
            if (maxSize < 0) {
                attribs.maxSize = "max";
            } else {
                attribs.maxSize = maxSize.ToString(); 
            }

            attribs.IsIdentity = isIdentity;

            // Nullable takes precedence. FiscalYears and Scenario get their defaults only when the
            // column is not null. This method adds no DataTable column.
            if (nullAble) {
                attribs.NullAble = " null ";

            } else if (label == "FiscalYears") {
                attribs.NullAble = " not null default(0) ";

            } else if (label == "Scenario") {
                attribs.NullAble = " not null default('Missing') ";

            } else {
                attribs.NullAble = " not null ";
            }
            tableColumns.Add(attribs);
        }

        /// <summary>
        /// This method adds a new column to the temporary table.
        /// </summary>
        /// <param name="label">The label of the column to be added.</param>
        /// <param name="colType">The column type as it appears in the database.</param>
        /// <param name="maxSize">The maximum width of the data in the column.</param>
        public void AddColumn(string label, string colType, int maxSize, bool isIdentity) {
            if (tableColumns == null) {
                tableColumns = new List<TableAttributes>();
            }

            TableAttributes attribs = new TableAttributes();
            attribs.Label = label;
            attribs.DataType = colType;

            if (maxSize < 0) {
                attribs.maxSize = "max";
            } else {
                attribs.maxSize = maxSize.ToString(); 
            }

            attribs.IsIdentity = isIdentity;
            attribs.NullAble = " not null ";

            tableColumns.Add(attribs);

            AddDtColumn(label, colType, maxSize, isIdentity);
        }
        public void AddNullableColumn(string label, string colType, int maxSize, bool isIdentity) {
            if (tableColumns == null) {
                tableColumns = new List<TableAttributes>();
            }

            TableAttributes attribs = new TableAttributes();
            attribs.Label = label;
            attribs.DataType = colType;
            if (maxSize < 0) {
                attribs.maxSize = "max";
            } else {
                attribs.maxSize = maxSize.ToString(); 
            }
            attribs.IsIdentity = isIdentity;
            attribs.NullAble = " null ";
            tableColumns.Add(attribs);

            AddDtColumn(label, colType, maxSize, isIdentity);
        }

        public void AddNullableColumn(string label, string colType) {
            // this overload is added just to segregate the nullable
            // columns from the rest of the columns. 
            AddColumn(label, colType, false);
            // This relies on AddColumn appending the new column at the end of the list.
            tableColumns[tableColumns.Count - 1].NullAble = " null ";
        }

        public void AddNullableColumn(string label, string colType, int maxSize) {
            // this overload is added just to segregate the nullable
            // columns from the rest of the columns. 
            AddColumn(label, colType, maxSize, false);
            tableColumns[TableColumns.Count - 1].NullAble = " null ";
        }

        public void AddRptNullableColumn(string label, string colType, int maxSize) {
            // this overload is added just to segregate the nullable
            // columns from the rest of the columns. 
            AddRptColumn(label, colType, maxSize, false, false);
            // The column is first added as not null and then overwritten to null, so the
            // FiscalYears and Scenario defaults never apply through this method.
            tableColumns[tableColumns.Count - 1].NullAble = " null ";
        }

        /// <summary>
        /// This method is called to mark the columns that make up the primary key for the table.
        /// </summary>
        /// <param name="label">This is the column label.</param>
        /// <param name="dir">The direction to use. Asc, Desc, or Empty.</param>
        public void AddPkColumn(string label, string dir = "") {
            if (PkColumns == null) {
                PkColumns = new List<TableAttributes>();
            }

            TableAttributes attribs = new TableAttributes();
            // The direction is appended directly after the label, so it must carry its own
            // surrounding spaces, as " asc " does.
            if (dir != string.Empty) {
                attribs.DataType = dir;
            } else {
                attribs.DataType = " asc ";
            }
            attribs.Label = label;

            PkColumns.Add(attribs);
        }

        /// <summary>
        /// This method adds a column to the working table in the form of an empty data column.
        /// This column is added when the new table is set up.
        /// </summary>
        /// <param name="label">The label of the column to be added.</param>
        /// <param name="colType">The column type as it appears in the database.</param>
        /// <param name="maxSize">The maximum width of the data in the column, or zero when
        /// the column has no width.</param>
        public void AddDtColumn(string label, string colType, int maxSize, bool isIdentity) {
            string workType;
            DataColumn c = new DataColumn();

            // The short SQL type name is mapped to a .NET type name; Type.GetType returns null
            // when that name is not found.
            workType = typeLabels.getSysShortToLong(colType);

            c.ColumnName = label;
            c.AutoIncrement = false;
            c.DataType = Type.GetType(workType);

            // Any nonzero size, including -1 for max, gives an empty-string default. Otherwise
            // DateTime columns default to 1799-12-31 and all other columns default to 0. The
            // identity flag is not applied to the DataColumn.
            if (maxSize != 0) {
                c.MaxLength = maxSize;
                c.DefaultValue = "";
            } else if (c.DataType == Type.GetType("System.DateTime")) {
                c.DefaultValue = new DateTime(1799, 12, 31);
            } else {
                c.DefaultValue = 0;
            }

            workTable.Columns.Add(c);
        }
        public bool readDataTable(string srcServer, string srcDatabase, string srcTable, string tableDefinition) {
            PhdSqlConnStrCl cnStrObj = new PhdSqlConnStrCl();
            IPhdAdo xxx;            // The label is intentionally generic to ensure that nothing
                                    // gets overwritten.
            bool success = true;

            cnStrObj.SrvLabel = srcServer;
            cnStrObj.DataBaseLabel = srcDatabase;
            cnStrObj.IntegratedSecurity = true;

            // Read the column labels for this tableDefinition.
            // There should be at least 1, or something is wrong.
            string dtSql = "select rd.ColumnLabel, rd.ColumnType, rd.MaxSIze, rd.IsPkField" + Environment.NewLine +
            "        from #srcDatabase# rd" + Environment.NewLine +
            "        where rd.Label = @defLabel" + Environment.NewLine +
            "        order by rd.Label, rd.ColumnSequence;";

            TableAttributes ta;

            // The database and table names go into the SQL as text; only the definition label is
            // passed as a parameter.
            dtSql = dtSql.Replace("#srcDatabase#", srcDatabase + "." + srcTable);

            xxx = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal("readTableDef", cnStrObj);
            xxx.clearParameters();
            xxx.AddInputParameter("defLabel", tableDefinition);
            xxx.CmdType = System.Data.CommandType.Text;
            xxx.CmdText = dtSql;
            if (tableColumns == null) {
                tableColumns = new List<TableAttributes>();
            }

            try {
                xxx.openConnection();
                xxx.ExecuteReader();
                while (xxx.Read()) {
                    ta = new TableAttributes();

                    ta.Label = xxx.GetString(0).Trim();
                    ta.DataType = xxx.GetString(1).Trim();
                    // A size of 0 read here later produces a type with no size suffix.
                    ta.maxSize = Convert.ToString(xxx.GetInt32(2));
                    ta.IsPkField = xxx.GetBoolean(3);

                    tableColumns.Add(ta);

                    // if this is a PK column, add it to the PkColumns collection.
                    if (ta.IsPkField) {
                        // Key columns read here always use ascending order.
                        this.AddPkColumn(ta.Label);
                    }
                }
            } catch (Exception) {
                // Errors are not rethrown; the caller sees false and an empty column list.
                success = false;
                tableColumns.Clear();
            } finally {
                if (xxx.State != ConnectionState.Closed) {
                    xxx.closeConnection();
                }
                PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal("readTableDef");

                // A definition that returns no rows also counts as a failure.
                if (tableColumns.Count <= 0) {
                    success = false;
                }
            }

            return success;
        }

        private void SetDefaultSchemaName(string tName) {
            // Only the first dot splits the name; for example, "a.b.c" gives schema "a" and table
            // "b.c".
            int dotLoc = tName.IndexOf(".");

            if (dotLoc >= 0) {
                DefaultSchema = tName.Substring(0, dotLoc);
                TableName = tName.Substring(dotLoc + 1);
            } else {
                DefaultSchema = "dbo";
            }
        }

        /// <summary>
        /// This method creates a working table (memory-based table) based on the definition of the
        /// name of the table for this class instance. The working table will have no rows in it, it
        /// will simply be the inmemory representation of the supplied table.
        /// </summary>
        /// <returns>A DataTable of the table, with no rows in it.</returns>
        public DataTable createWorkTableFromDb(string databaseLabel) {
            SqlDataAdapter da = new SqlDataAdapter();

            // this method, otherwise known as the "copy" method accesses data from the
            // database, so it needs to be protected.
            lock (lockObj) {
                // set up the command that is going to be used sometime in the future.
                da.SelectCommand = new SqlCommand();
                da.SelectCommand.CommandType = CommandType.Text;
                // A three-part name is used here, so the table can be read in a database other
                // than the connection's current one.
                da.SelectCommand.CommandText = "select * from " + databaseLabel + "." + defaultSchema + "." + TableName;
                da.SelectCommand.Connection = (SqlConnection)ado.getConnection();

                workTable = new DataTable(TableName);

                // fill the table with the columns, so they can be eliminated
                // the columns are left as is.
                da.Fill(workTable);

                // clear out any rows. The command should return the entire table, so 
                // theoretically the user can use this table and bulkcopy it back into the
                // real table, if they so choose.
                if (workTable.Rows.Count > 0) {
                    // The rows are cleared so only the structure remains, but the whole table is
                    // still read from the server first.
                    workTable.Rows.Clear();
                }
            }
            return workTable;
        }

        /// <summary>
        /// This method reads the entire table from a database and places it into a DataTable class object. 
        /// Returns the temporary table for use by the caller. THIS IS A REAL TABLE. 
        /// It returns the entire table to the caller. 
        /// It is assumed that the table to be accessed resides on the same server as the source
        /// data, and may be accessed directly through the connection that is open to support the 
        /// source data.
        /// </summary>
        /// <returns>A DataTable containing all the rows from the designated table.</returns>
        public DataTable ReadWorkTable() {
            SqlDataAdapter da = new SqlDataAdapter();

            // this function reads from the table, so it must be protected.
            lock (lockObj) {
                da.SelectCommand = new SqlCommand();
                da.SelectCommand.CommandType = CommandType.Text;
                // A two-part name is used here, so the table is read from the connection's current
                // database.
                da.SelectCommand.CommandText = "select * from " + defaultSchema + "." + TableName;
                da.SelectCommand.Connection = (SqlConnection)ado.getConnection();

                workTable = new DataTable(TableName);
                da.Fill(workTable);
            }
            return workTable;
        }

        /// <summary>
        /// Override to create a new datatable. The existing datatable remains in place,
        /// and a new DataTable is created, leaving the existing one.
        /// </summary>
        public void CreateWorkTable() {
            workTable = new DataTable(TableName);
        }

        /// <summary>
        /// This method creates a new DataRow object, from the existing DataTable class.
        /// </summary>
        /// <returns>A DataRow object, per the column structure of the related temporary table.</returns>
        public DataRow NewDtRow() {
            return workTable.NewRow();
        }

        /// <summary>
        /// Called when the user wants to create a table in the database. This method
        /// creates all the columns in the working table, flags the PrimaryKey, and 
        /// creates the unique index for the PrimaryKey.
        /// </summary>
        public void CreateTable() {
            bool dbConnOpen = false;

            lock (lockObj) {
                this.BuildCreateStatement();

                if ((CreateStatement == null) || (CreateStatement == string.Empty)) {
                    throw new Exception("The statement to create the table has not been set.");
                }

                try {
                    // A transaction is started only when the connection is opened here. On an
                    // already open connection the statement runs under whatever the caller set up.
                    if (ado.State != ConnectionState.Open) {
                        ado.openConnection();
                        ado.BeginTransaction();
                        dbConnOpen = true;
                    }

                    ado.CmdType = CommandType.Text;
                    ado.CmdText = CreateStatement;

                    ado.ExecuteNonQuery();

                    ado.CloseReader();
                } catch (Exception exc) {
                    // The error flag is set before the finally block calls EndTransaction, which
                    // sees it.
                    ado.TransactionError = true;
                    throw new Exception("Unable to create the working table, " + TableName + ".", exc);
                } finally {
                    if (dbConnOpen && (ado.State != ConnectionState.Closed)) {
                        ado.EndTransaction();
                        ado.closeConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Called when the user wants to create a table in the database. This method
        /// creates all the columns in the working table, flags the PrimaryKey, and 
        /// creates the unique index for the PrimaryKey.
        /// </summary>
        public void CreateTable(int rptId = 0, string tName = "") {
            bool dbConnOpen = false;

            lock (lockObj) {
                this.BuildCreateStatement();

                if ((CreateStatement == null) || (CreateStatement == string.Empty)) {
                    throw new Exception("The statement to create the table has not been set.");
                }

                try {
                    if (ado.State != ConnectionState.Open) {
                        ado.openConnection();
                        ado.BeginTransaction();
                        dbConnOpen = true;
                    }

                    ado.CmdType = CommandType.Text;
                    ado.CmdText = CreateStatement;

                    ado.ExecuteNonQuery();

                    ado.CloseReader();

                    // Here we account for some special cases where non-standard tables are produced. This
                    // is done to reduce the overhead for these same tables. Also, this makes it easier to
                    // change the indices in the future.

                    // the section below is used to add a custom index to the table.
                    // The indices are not all defined for the created tables. Note
                    // that the custom indices reference the rptId argument (which is a
                    // globally defined report id).
                    if (ado.CmdText.Contains("phdRpt.ReportCaseList")) {
                        ado.CmdText = @"create nonclustered index [IX_ReportCaseList_#rptId#] on 
                 [PhdRpt].[ReportCaseList_#rptId#]([ReportRunCaseId] asc,	[Label] asc, [NumberCases] asc);"
                 .Replace("#rptId#", rptId.ToString());

                        ado.ExecuteNonQuery();
                        ado.CloseReader();
                    }

                    if (ado.CmdText.Contains("phdRpt.ReportSummaries")) {
                        ado.CmdText = @"create nonclustered index [IX_ReportSummaries_#rptId#] on 
                 [PhdRpt].[ReportSummaries_#rptId#](
	                 [SumCaseId] asc);"
                 .Replace("#rptId#", rptId.ToString());

                        ado.ExecuteNonQuery();
                        ado.CloseReader();
                    }

                    if (ado.CmdText.Contains("phdRpt.SummaryEcoIndicators")) {
                        ado.CmdText = 
                @"create nonclustered index [SumEcoIndicators_#rptId#]
                on [PhdRpt].[SummaryEcoIndicators_#rptId#] ([ReportRunCaseId])
                include ([BaseIncr],[CFDate],[CFVal],[CFECLVal],[CFType])"
                .Replace("#rptId#", rptId.ToString());

                        ado.ExecuteNonQuery();
                        ado.CloseReader();
                    }

                    if (ado.CmdText.Contains("phdRpt.RptCaseEco_")) {
                        ado.CmdText = @"create nonclustered index [IX_RptCaseEco_#rptId#] on [PhdRpt].[RptCaseEco_#rptId#](
	                [EcoDate] asc,
	                [Scenario] asc,
	                [FiscalYears] asc)".Replace("#rptId#", rptId.ToString());

                        ado.ExecuteNonQuery();
                        ado.CloseReader();
                    }

                    if (ado.CmdText.Contains("phdRpt.RptCaseEcoTot")) {
                        ado.CmdText = @"create nonclustered index [IX_RptCaseEcoTot_#rptId#] on [PhdRpt].[RptCaseEcoTot_#rptId#](
	                [EcoDate] asc,
	                [Scenario] asc,
	                [FiscalYears] asc)".Replace("#rptId#", rptId.ToString());

                        ado.ExecuteNonQuery();
                        ado.CloseReader();
                    }

                    // this adds the working table to a list to be dropped later, 
                    // if it is present.
                    if (tName != null && tName != "") {
                        PRIVARA.PhdSql.Framework.Dal.TableIdCl.AddWorkingTable(ado, tName);
                    }

                    // this adds the working table to the list of tables to drop after
                    // the report is run.
                    if (rptId > 0) {
                        ado.CmdType = CommandType.Text;
                        ado.CmdText = @"insert into PhdReports.PhdRpt.DropWorkTables(ReportControlId, TableName)
              values  (@inReportId, @inTableName);";

                        ado.clearParameters();
                        ado.AddInputParameter("inReportId", rptId);
                        ado.AddInputParameter("inTableName", this.TableName);
                        ado.ExecuteNonQuery();
                    }


                } catch (Exception exc) {
                    ado.TransactionError = true;
                    throw new Exception("Unable to create the working table.", exc);
                } finally {
                    if (dbConnOpen && (ado.State != ConnectionState.Closed)) {
                        ado.EndTransaction();
                        ado.closeConnection();
                    }
                }
            }
        }

        /// <summary>
        /// This method creates a schema in the database. If the schema exists, no 
        /// action is taken and the method returns to the caller.
        /// </summary>
        /// <param name="schemaName"></param>
        public void CreateSchema(string schemaName) {
            // quotename brackets the schema name. The existence check makes repeated calls do
            // nothing.
            string cmd = " declare @sqlCode nvarchar(300) = 'create schema ' + quotename(@inSchemaName) + ';' "
              + " if (not exists(select * from sys.schemas where name = @inSchemaName)) begin "
              + " exec sp_executesql @sqlCode; \r\n        end";

            ado.clearParameters();
            ado.AddInputParameter("inSchemaName", schemaName);
            ExecuteSqlCode(cmd);
        }

        /// <summary>
        /// This method is used to delete a schema from the database.
        /// </summary>
        /// <param name="schemaName">
        /// The schema to remove from the database. Note that if it does
        /// not exist, no action is taken and no exception is thrown.
        /// </param>
        public void DropSchema(string schemaName) {
            // A schema that does not exist is skipped without an error.
            string cmd = "if (exists(select * from sys.schemas where name = @inSchemaName)) begin "
              + " declare @sqlCode nvarchar(300) = 'drop schema ' + quotename(@inSchemaName); "
              + " exec sp_executesql @sqlCode; end";

            ado.clearParameters();
            ado.AddInputParameter("inSchemaName", schemaName);
            ExecuteSqlCode(cmd);
        }

        /// <summary>
        /// This method allows the user to drop the table. Once dropped, this instance of the class
        /// is useless.
        /// </summary>
        public void DropTable() {
            if (defaultSchema != null && defaultSchema != string.Empty) {
                DropTable(defaultSchema + "." + this.TableName);
            } else {
                DropTable(this.TableName);
            }

            // The in-memory table loses both its rows and its columns, so new columns must be
            // added before it is used again.
            workTable.Rows.Clear();
            workTable.Columns.Clear();
        }

        /// <summary>
        /// This method drops the defined table.
        /// </summary>
        /// <param name="tName">The name of the table to be dropped.</param>
        private void DropTable(string tName) {
            bool dbConnOpen = false;
            int schemaLoc = tName.IndexOf('.');
            // Without a dot, IndexOf gives -1 and the whole name is kept. The existence check
            // compares only the bare name, so a table with that name in any schema passes it.
            string tableName = tName.Substring(schemaLoc + 1);

            string cmd = "if (exists(select * from sys.all_objects where name = @inTableName"
              + " and type = 'U')) begin drop table " + tName + " end;";

            if ((tName == null) || (tName == string.Empty)) {
                throw new Exception("The statement to drop a table requires the table name.");
            }

            lock (lockObj) {
                try {
                    if (ado.State != ConnectionState.Open) {
                        ado.openConnection();
                        dbConnOpen = true;
                    }

                    ado.clearParameters();
                    ado.AddInputParameter("inTableName", tableName);
                    ado.CmdType = CommandType.Text;
                    ado.CmdText = cmd;

                    ado.ExecuteNonQuery();
                } catch (Exception exc) {
                    throw new Exception("Unable to drop the table " + tName.Trim() + ".", exc);
                } finally {
                    if (dbConnOpen && (ado.State != ConnectionState.Closed)) {
                        ado.closeConnection();
                    }
                }
            }
        }

        /// <summary>
        /// This method creates (by construction of a string) the SQL merge statement that
        /// will be used to manage data in the tables that already exist in the database.
        /// </summary>
        private string BuildMergeStatement() {
            StringBuilder sb = new StringBuilder();

            // The target is matched on all primary key columns joined with "and", and the @inTable
            // parameter is the source.
            sb.Append("merge " + this.DefaultSchema + "." + this.TableName + " as target using @inTable as source on target.");

            for (int i = 0; i < PkColumns.Count; i++) {
                if (i > 0) {
                    sb.Append(" and ");
                }
                sb.Append(PkColumns[i].Label + " = source." + PkColumns[i].Label);
            }

            sb.Append(" when matched then update set ");
            for (int i = 0; i < tableColumns.Count; i++) {
                // Identity columns are left out of the update and the insert, so the database
                // keeps generating their values.
                if (!tableColumns[i].IsIdentity) {
                    sb.Append("target." + tableColumns[i].Label + " = source." + tableColumns[i].Label);

                    if (i < tableColumns.Count - 1) {
                        sb.Append(", ");
                    }
                }
            }

            sb.Append(" when not matched then insert(");
            for (int i = 0; i < tableColumns.Count; i++) {
                if (!tableColumns[i].IsIdentity) {
                    sb.Append(tableColumns[i].Label);

                    if (i < tableColumns.Count - 1) {
                        sb.Append(", ");
                    }
                }
            }

            sb.Append(") values (");
            for (int i = 0; i < tableColumns.Count; i++) {
                if (!tableColumns[i].IsIdentity) {
                    sb.Append("source." + tableColumns[i].Label);

                    if (i < tableColumns.Count - 1) {
                        sb.Append(", ");
                    }
                }
            }

            sb.Append(");");
            return sb.ToString();
        }

        /// <summary>
        /// This method creates (by means of a string) the SQL that creates the table 
        /// defined by the class construct.
        /// </summary>
        private void BuildCreateStatement() {
            StringBuilder sb = new StringBuilder();

            if (defaultSchema != null && defaultSchema != string.Empty) {
                sb.Append("create table " + defaultSchema + "." + TableName + "(");
            } else {
                sb.Append("create table " + TableName + "(");
            }
            for (int i = 0; i < tableColumns.Count; i++) {
                sb.Append(tableColumns[i].Label + " ");

                if (tableColumns[i].IsIdentity) {
                    // An identity column is always written as int identity(1, 1), whatever its
                    // DataType says.
                    sb.Append(" int identity(1, 1) not null ");
                } else {

                    sb.Append(tableColumns[i].DataType);

                    // For example, varchar with size "50" becomes "varchar(50) not null ".
                    if (tableColumns[i].maxSize != "0") {
                        sb.Append("(" + tableColumns[i].maxSize + ")");
                    }

                    sb.Append(tableColumns[i].NullAble);
                }

                if (i < tableColumns.Count - 1) {
                    sb.Append(", ");
                }
            }

            if (PkColumns != null && PkColumns.Count > 0) {
                // With one key column "Id" this writes: constraint [name] primary key clustered (
                // Id asc ).
                sb.Append(" constraint [" + PkName.Replace("#", "") + "] primary key clustered ( ");

                for (int i = 0; i < PkColumns.Count; i++) {
                    sb.Append(PkColumns[i].Label + PkColumns[i].DataType);

                    if (i < PkColumns.Count - 1) {
                        sb.Append(", ");
                    }
                }

                sb.Append(") ");
            }

            // The table is created on the primary filegroup.
            sb.Append(") on [primary];");

            CreateStatement = sb.ToString();
        }

        /// <summary>
        /// This method copies the rows of the working table into the database table.
        /// Nothing is done when the working table has no rows.
        /// </summary>
        public void BulkInsert() {
            // A working table with no rows sends nothing to the database.
            if (workTable.Rows.Count <= 0) {
                return;
            }

            if (workTable.Rows.Count <= 0) {
                MergeTable();
            } else {
                // The rows are bulk copied into the schema-qualified table; the name is trimmed
                // first.
                ado.bulkInsert((DefaultSchema + "." + TableName.Trim()), workTable, false);
            }

        }

        private void MergeTable() {
            string mergeCmd;

            mergeCmd = this.BuildMergeStatement();

            ado.clearParameters();
            ExecuteSqlCode(mergeCmd);
        }

        private void ExecuteSqlCode(string sqlCode) {
            bool dbConnOpen = false;

            lock (lockObj) {
                try {
                    // Same ownership rule as CreateTable: the transaction and the connection are
                    // opened and closed here only if this method opened them.
                    if (ado.State != ConnectionState.Open) {
                        ado.openConnection();
                        ado.BeginTransaction();
                        dbConnOpen = true;
                    }

                    ado.CmdType = CommandType.Text;
                    ado.CmdText = sqlCode;

                    ado.ExecuteNonQuery();
                } catch (Exception exc) {
                    ado.TransactionError = true;
                    throw new Exception("Unable to Create or Drop the Schema.", exc);
                } finally {
                    if (dbConnOpen && (ado.State != ConnectionState.Closed)) {
                        ado.EndTransaction();
                        ado.closeConnection();
                    }
                }
            }
        }

        public bool doesTableExist() {
          bool returnValue = true;

          this.ado.clearParameters();
          this.ado.AddInputParameter("inTableName", defaultSchema + "." + TableName);
          // The connection is opened and closed here whatever state it was in before.
          this.ado.openConnection();
          object value = this.ado.ExecuterScalar<object>("select object_id(@inTableName, 'U')", CommandType.Text);
          // object_id returns NULL for a missing user table, and NULL arrives here as DBNull.
          if (value == System.DBNull.Value) {
            returnValue = false;
          }
          this.ado.closeConnection();

          return returnValue;
        }
    }
}
