/*
 * Builds a database model from an ODBC data source for the visual query builder. GetDataBase is
 * the entry point: GetTables reads the table list from the DSN's schema, GetColumns attaches
 * columns to those tables by matching names, SetConstraints checks its input, and the metadata
 * manager then loads metadata into the same entity. Table and column names are uppercased, and the
 * schema name comes from the shared login on UcVisualQueryBuilder.Connection. ExecuteQuery runs
 * SQL on the base class connection, while the schema readers each open their own short-lived
 * connection from ConnectionModel.DSN.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Interfaces;
using VisualQueryBuilder.Model;
using VisualQueryBuilder.Windows;
using PRIVARA.Constants;


namespace VisualQueryBuilder.Managers
{
    public class DSNDataManager : DataManager
    {
        public string mSelectedTable;
        /// <summary>
        /// Created in the constructor and used only by GetDataBase, after tables and columns are in
        /// place.
        /// </summary>
        private IMetadataManager _metaDataManager;

        public DSNDataManager(ConnectionModel model)
            : base(model)
        {
            _metaDataManager = new MetadataManager();
        }

        public override IDataReader ExecuteQuery(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                throw new ArgumentNullException("Query is null or empty");
            }

            // The base connection is cast to OdbcConnection, so this manager expects the base
            // class to hold an ODBC connection.
            OdbcCommand command = new OdbcCommand(query, (Connection as OdbcConnection));

            try
            {
                return command.ExecuteReader();
            }
            catch
            {
                command.Cancel();
                command.Dispose();

                throw;
            }
        }

        public override List<string> GetDataTypes()
        {
            try
            {
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// The order of steps matters: GetColumns finds each column's table by name in
        /// dataBase.Tables, so tables must be loaded first. Metadata loads last, onto the filled
        /// entity.
        /// </summary>
        public override DataBaseEntity GetDataBase(string dataBaseName)
        {
            if (string.IsNullOrEmpty(dataBaseName))
            {
                throw new ArgumentException("Datasource name is empty");
            }

            var dataBase = new DataBaseEntity() { Name = dataBaseName };
            dataBase.Tables = new List<TableEntity>();

            dataBase.Tables = this.GetTables();
            // The column list GetColumns returns is not kept here; the columns reach the model
            // through each table's Columns list.
            this.GetColumns(dataBase);
            this.SetConstraints(dataBase);
            _metaDataManager.LoadMetadata(dataBase);

            return dataBase;
        }

        /// <summary>
        /// Gives a single entry, the uppercased login of the shared connection, which GetTables
        /// also uses as each table's schema.
        /// </summary>
        public override List<string> GetDataBaseNames()
        {
            var dataBaseNames = new List<string>()
            {
                UcVisualQueryBuilder.Connection.Login.ToUpper()
            };

            return dataBaseNames;
        }

        #region Helper Methods

        /// <summary>
        /// Reads the ODBC Tables schema collection and returns entities sorted by name. If the
        /// connection or schema read fails, a message box is shown and the tables gathered so far
        /// are returned, possibly none.
        /// </summary>
        private List<TableEntity> GetTables()
        {
            var tables = new List<TableEntity>();
            try
            {
                using (OdbcConnection con = new OdbcConnection(ConnectionModel.DSN.ToString()))
                {
                    con.Open();

                    string TableName;

                    foreach (DataRow row in con.GetSchema(OdbcMetaDataCollectionNames.Tables).Rows)
                    {
                        try
                        {
                            // Names containing "$" are wrapped in double quotes, so "Sheet1$"
                            // becomes "\"SHEET1$\"". GetColumns strips these quotes again before
                            // it compares names.
                            if (row["TABLE_NAME"].ToString().Contains("$"))
                            {
                                TableName = @"""" + row["TABLE_NAME"].ToString().ToUpper() + @"""";
                            }
                            else
                            {
                                TableName = row["TABLE_NAME"].ToString().ToUpper();
                            }

                            var table = new TableEntity
                            {
                                TableCatalog = row["TABLE_QUALIFIER"].ToString(),
                                Name = TableName,
                                TableSchema = UcVisualQueryBuilder.Connection.Login.ToUpper()
                                ,
                                TableType = "BASE TABLE"
                            };

                            tables.Add(table);
                        }
                        catch(Exception ex)
                        {
                            if (row["TABLE_NAME"].ToString().Contains("$"))
                            {
                                TableName = @"""" + row["TABLE_NAME"].ToString().ToUpper() + @"""";
                            }
                            else
                            {
                                TableName = row["TABLE_NAME"].ToString().ToUpper();
                            }

                            var table = new TableEntity
                            {
                                TableCatalog = UcVisualQueryBuilder.Connection.Login.ToUpper(),
                                Name = TableName,
                                TableSchema = UcVisualQueryBuilder.Connection.Login.ToUpper()
                                ,
                                TableType = "BASE TABLE"
                            };

                            tables.Add(table);
                        }
                    }

                    return tables.OrderBy(p => p.Name).ToList();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to open database schema.\n\nMessage is: " + ex.ExceptionInfo(true));
            }

            return tables.OrderBy(p => p.Name).ToList();
        }

        /// <summary>
        /// Adds each row of the ODBC Columns schema to the table whose unquoted name equals the
        /// row's uppercased TABLE_NAME. Rows whose table is not in the list are skipped. The method
        /// also returns a flat list of every column it added.
        /// </summary>
        private List<ColumnEntity> GetColumns(DataBaseEntity dataBase)
        {
            if (dataBase == null)
            {
                throw new ArgumentNullException("dataBase");
            }

            if (string.IsNullOrEmpty(dataBase.Name))
            {
                throw new ArgumentException("Database name is empty");
            }

            var columns = new List<ColumnEntity>();
            // Gives every table a non-null Columns list first, so the sort at the end can read
            // Count on tables that got no columns.
            foreach (TableEntity table in dataBase.Tables)
            {
                if (table.Columns == null)
                {
                    table.Columns = new List<ColumnEntity>();
                }
            }

            try
            {
                using (OdbcConnection con = new OdbcConnection(ConnectionModel.DSN.ToString()))
                {
                    con.Open();


                    DataTable columnDetailTable = con.GetSchema(OdbcMetaDataCollectionNames.Columns);

                    bool NullableColumn = false;

                    foreach (System.Data.DataRow row in columnDetailTable.Rows)
                    {
                        string TableName = row["TABLE_NAME"].ToString().ToUpper();

                        try
                        {
                            if (dataBase.Tables.Where(t => t.Name.Replace(@"""", "").ToString() == TableName).Count() > 0)
                            {
                                var table = dataBase.Tables.Where(t => t.Name.Replace(@"""", "").ToString() == TableName).First();

                                // The NULLABLE value is checked as text, so any value whose text
                                // contains "1" counts as nullable.
                                if (row["NULLABLE"].ToString().Contains("1"))
                                {
                                    NullableColumn = true;
                                }
                                else
                                {
                                    NullableColumn = false;
                                }


                                // The data type joins type name and length, so TYPE_NAME "varchar"
                                // with LENGTH 50 becomes "VARCHAR 50".
                                var column = new ColumnEntity
                                {
                                    Name = row["COLUMN_NAME"].ToString().ToUpper(),
                                    DataType = row["TYPE_NAME"].ToString().ToUpper() + " " + row["LENGTH"].ToString().ToUpper(),
                                    IsNullable = NullableColumn,
                                    IsPrimaryKey = false,
                                    IsForeignKey = false
                                };

                                if (table.Columns == null) { table.Columns = new List<ColumnEntity>(); }

                                var duplicateColumn = table.Columns
                                   .Where(x => x.Name.Equals(column.Name, StringComparison.InvariantCultureIgnoreCase))
                                   .FirstOrDefault();

                                // Column names are compared without regard to case, so only the
                                // first row for a given name is kept in each table.
                                if (duplicateColumn == null)
                                {
                                    column.Table = table;
                                    table.Columns.Add(column);
                                    columns.Add(column);
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            if (dataBase.Tables.Where(t => t.Name.Replace(@"""", "").ToString() == TableName).Count() > 0)
                            {
                                var table = dataBase.Tables.Where(t => t.Name.Replace("\"", "").ToString() == TableName).First();

                                NullableColumn = false;


                                var column = new ColumnEntity
                                {
                                    Name = row["COLUMN_NAME"].ToString().ToUpper(),
                                    DataType = row["TYPE_NAME"].ToString().ToUpper(),
                                    IsNullable = NullableColumn,
                                    IsPrimaryKey = false,
                                    IsForeignKey = false
                                };

                                if (table.Columns == null) { table.Columns = new List<ColumnEntity>(); }

                                var duplicateColumn = table.Columns
                                   .Where(x => x.Name.Equals(column.Name, StringComparison.InvariantCultureIgnoreCase))
                                   .FirstOrDefault();

                                if (duplicateColumn == null)
                                {
                                    column.Table = table;
                                    table.Columns.Add(column);
                                    columns.Add(column);
                                }
                            }
                        }
                    }

                    foreach (var table in dataBase.Tables)
                    {
                        // Sorts each table's columns by name; lists with zero or one column are
                        // left as they are.
                        if (table.Columns.Count > 1)
                            table.Columns = table.Columns.OrderBy(p => p.Name).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is reported through the application dispatcher so the message is
                // created on the UI thread. Columns added before the failure stay on their tables.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessagesManager.Create(MessageType.Error, "An error occured while retrieving service data.", ex);
                });
            }

            return columns;
        }

        /// <summary>
        /// Only checks that the entity exists and has a name; it throws ArgumentNullException or
        /// ArgumentException otherwise and changes nothing on the entity.
        /// </summary>
        private void SetConstraints(DataBaseEntity dataBase)
        {
            if (dataBase == null)
            {
                throw new ArgumentNullException("dataBase");
            }

            if (string.IsNullOrEmpty(dataBase.Name))
            {
                throw new ArgumentException("Database name is empty");
            }
        }
        #endregion
    }
}
