/*
 * Builds the model of an Oracle schema from the dictionary views. GetDataBase runs three queries
 * in order: tables and views, then columns with their primary-key constraint, then foreign keys.
 * Each later step finds its rows by the table and column names loaded in the earlier steps, so the
 * order matters. Every query goes through Read, which binds one positional value per '?'.
 * ReadNames turns results that have a single NAME column into lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Interfaces;
using VisualQueryBuilder.Model;

namespace VisualQueryBuilder.Managers
{
    /// <summary>
    /// Reads Oracle metadata from the ALL_* dictionary views over the OLE DB connection that
    /// ConnectionModel opens for Oracle. The "database" is a schema (owner), named by the
    /// upper-cased login.
    /// </summary>
    public class OracleDataManager : DataManager
    {
        /// <summary>
        /// Lists every user as a possible schema. This query takes no parameter.
        /// </summary>
        private const string SELECT_SCHEMAS = "SELECT USERNAME AS NAME FROM ALL_USERS ORDER BY USERNAME";

        /// <summary>
        /// Gives each distinct data type used by a column in the owner's tables. The owner is the
        /// one '?'.
        /// </summary>
        private const string SELECT_DATATYPES = "SELECT DISTINCT DATA_TYPE AS NAME FROM ALL_TAB_COLUMNS WHERE OWNER = ? ORDER BY DATA_TYPE";

        /// <summary>
        /// The query has two '?', so callers pass the owner twice. Views are tagged 'VIEW', tables
        /// 'BASE TABLE'.
        /// </summary>
        private const string SELECT_TABLES = @"SELECT TABLE_NAME, 'BASE TABLE' AS TABLE_TYPE FROM ALL_TABLES WHERE OWNER = ?
                                               UNION ALL SELECT VIEW_NAME, 'VIEW' FROM ALL_VIEWS WHERE OWNER = ?";

        /// <summary>
        /// PK_NAME is the name of a primary-key constraint that contains the column. It is null
        /// when there is none, and MAX picks one name if several match. Ordering by COLUMN_ID keeps
        /// the columns in the table's defined order.
        /// </summary>
        private const string SELECT_COLUMNS = @"SELECT C.TABLE_NAME, C.COLUMN_NAME, C.DATA_TYPE, C.NULLABLE,
                                                (SELECT MAX(K.CONSTRAINT_NAME) FROM ALL_CONSTRAINTS K JOIN ALL_CONS_COLUMNS KC
                                                   ON KC.OWNER = K.OWNER AND KC.CONSTRAINT_NAME = K.CONSTRAINT_NAME
                                                 WHERE K.CONSTRAINT_TYPE = 'P' AND K.OWNER = C.OWNER AND KC.TABLE_NAME = C.TABLE_NAME
                                                   AND KC.COLUMN_NAME = C.COLUMN_NAME) AS PK_NAME
                                                FROM ALL_TAB_COLUMNS C WHERE C.OWNER = ? ORDER BY C.TABLE_NAME, C.COLUMN_ID";

        /// <summary>
        /// One row per foreign-key column with the column it references.
        /// </summary>
        private const string SELECT_FOREIGN_KEYS = @"SELECT A.TABLE_NAME, A.COLUMN_NAME, B.TABLE_NAME AS REF_TABLE, B.COLUMN_NAME AS REF_COLUMN
                                                     FROM ALL_CONSTRAINTS K
                                                     JOIN ALL_CONS_COLUMNS A ON A.OWNER = K.OWNER AND A.CONSTRAINT_NAME = K.CONSTRAINT_NAME
                                                     JOIN ALL_CONS_COLUMNS B ON B.OWNER = K.R_OWNER AND B.CONSTRAINT_NAME = K.R_CONSTRAINT_NAME
                                                       AND B.POSITION = A.POSITION
                                                     WHERE K.CONSTRAINT_TYPE = 'R' AND K.OWNER = ?";

        private readonly IMetadataManager _metaDataManager = new MetadataManager();

        public OracleDataManager(ConnectionModel connectionModel)
            : base(connectionModel)
        {
        }

        /// <summary>
        /// The reader comes back open, and the caller must dispose it. The command is disposed here
        /// only when ExecuteReader throws.
        /// </summary>
        public override IDataReader ExecuteQuery(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                throw new ArgumentNullException("Query is null or empty");
            }

            var command = new OleDbCommand(query, Connection as OleDbConnection);
            try
            {
                return command.ExecuteReader();
            }
            catch
            {
                command.Dispose();
                throw;
            }
        }

        public override List<string> GetDataBaseNames()
        {
            return ReadNames(SELECT_SCHEMAS);
        }

        public override List<string> GetDataTypes()
        {
            // The types come from the schema named by the login in upper case, whichever database
            // is chosen. Oracle stores unquoted names in upper case.
            return ReadNames(SELECT_DATATYPES, ConnectionModel.Login.ToUpper());
        }

        public override DataBaseEntity GetDataBase(string dataBaseName)
        {
            if (string.IsNullOrEmpty(dataBaseName))
            {
                throw new ArgumentException("Database name is empty");
            }

            var dataBase = new DataBaseEntity { Name = dataBaseName, Tables = new List<TableEntity>() };
            try
            {
                // The name fills both '?' in SELECT_TABLES.
                using (IDataReader reader = Read(SELECT_TABLES, dataBaseName, dataBaseName))
                {
                    while (reader.Read())
                    {
                        dataBase.Tables.Add(new TableEntity
                        {
                            TableCatalog = dataBaseName,
                            TableSchema = dataBaseName,
                            Name = reader["TABLE_NAME"].ToString(),
                            TableType = reader["TABLE_TYPE"].ToString(),
                            DataBase = dataBase,
                            Columns = new List<ColumnEntity>()
                        });
                    }
                }
                // The UNION ALL puts tables before views, so the combined list is sorted by name
                // here.
                dataBase.Tables = dataBase.Tables.OrderBy(t => t.Name).ToList();

                using (IDataReader reader = Read(SELECT_COLUMNS, dataBaseName))
                {
                    while (reader.Read())
                    {
                        // Column rows whose table was not loaded are skipped.
                        TableEntity table = dataBase.Tables.FirstOrDefault(t => t.Name == reader["TABLE_NAME"].ToString());
                        if (table == null)
                            continue;
                        // A null PK_NAME reads as an empty string, which makes IsPrimaryKey false
                        // and leaves Constraint_Name empty.
                        string primaryKey = reader["PK_NAME"].ToString();
                        table.Columns.Add(new ColumnEntity
                        {
                            Name = reader["COLUMN_NAME"].ToString(),
                            DataType = reader["DATA_TYPE"].ToString(),
                            IsNullable = reader["NULLABLE"].ToString() == "Y",
                            IsPrimaryKey = primaryKey.Length > 0,
                            Constraint_Name = primaryKey,
                            Table = table
                        });
                    }
                }

                using (IDataReader reader = Read(SELECT_FOREIGN_KEYS, dataBaseName))
                {
                    while (reader.Read())
                    {
                        ColumnEntity column = FindColumn(dataBase, reader["TABLE_NAME"].ToString(), reader["COLUMN_NAME"].ToString());
                        ColumnEntity refColumn = FindColumn(dataBase, reader["REF_TABLE"].ToString(), reader["REF_COLUMN"].ToString());
                        if (column == null || refColumn == null)
                            continue;
                        // The link is set both ways. If several foreign keys point at the same
                        // column, that column's RefColumn ends up as the last row read.
                        column.IsForeignKey = true;
                        column.RefColumn = refColumn;
                        refColumn.RefColumn = column;
                    }
                }
            }
            catch (Exception e)
            {
                // An error is reported, and the tables and columns loaded up to that point are
                // still returned.
                MessagesManager.Create(MessageType.Error, "Could not retreive the schema information", e, true);
            }

            // Runs even after a failed read, on whatever part of the schema was loaded.
            _metaDataManager.LoadMetadata(dataBase);
            return dataBase;
        }

        private static ColumnEntity FindColumn(DataBaseEntity dataBase, string tableName, string columnName)
        {
            // Null when either the table or the column is not in the loaded model.
            return dataBase.Tables.FirstOrDefault(t => t.Name == tableName)?.Columns.FirstOrDefault(c => c.Name == columnName);
        }

        /// <summary>
        /// Null when the names cannot be read.
        /// </summary>
        private List<string> ReadNames(string query, params string[] parameters)
        {
            // Null marks a failed read, which is not the same as an empty list.
            try
            {
                var names = new List<string>();
                using (IDataReader reader = Read(query, parameters))
                {
                    while (reader.Read())
                        names.Add(reader["NAME"].ToString());
                }
                return names;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// OLE DB parameters are positional: one value for each '?' in the query.
        /// </summary>
        private IDataReader Read(string query, params string[] parameters)
        {
            // The returned reader is open. Callers wrap it in using, as GetDataBase and ReadNames
            // do.
            var command = new OleDbCommand(query, Connection as OleDbConnection);
            foreach (string parameter in parameters)
                command.Parameters.AddWithValue("?", parameter);
            return command.ExecuteReader();
        }
    }
}
