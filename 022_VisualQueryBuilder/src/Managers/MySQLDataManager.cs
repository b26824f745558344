#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Interfaces;
using VisualQueryBuilder.Model;
using VisualQueryBuilder.Windows;

#endregion

namespace VisualQueryBuilder.Managers
{
  /// <summary>
  /// This class reads MySQL metadata from INFORMATION_SCHEMA over the ODBC connection that
  /// ConnectionModel opens for MySQL.
  /// </summary>
  public class MySQLDataManager : DataManager
  {
    #region Fields

    private IMetadataManager _metaDataManager;

    private string _schemaName;

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="MySQLDataManager"/> class.
    /// </summary>
    public MySQLDataManager(ConnectionModel model)
      : base(model)
    {
      // This manager fills in metadata once the tables, columns and links are built.
      this._metaDataManager = new MetadataManager();
    }

    #region Queries

    /// <summary>
    /// Queries to get list of Databases from the connection.
    /// </summary>
    private const string SELECT_DATABASE_LIST = "SELECT DISTINCT TABLE_SCHEMA AS NAME FROM INFORMATION_SCHEMA.TABLES";

    /// <summary>
    /// Queries to get list of tables form the database. 
    /// </summary>
    private const string SELECT_TABLES = @"SELECT TABLE_SCHEMA, TABLE_CATALOG, TABLE_NAME, TABLE_TYPE
                                                FROM INFORMATION_SCHEMA.TABLES
                                                WHERE TABLE_SCHEMA = ?
                                                ORDER BY TABLE_NAME ASC";

    /// <summary>
    /// Each row is one foreign-key column. PARENT_TABLE/REF_KEYCOL are the referencing table and
    /// column, and CHILD_TABLE/FKEY_COL are the referenced ones.
    /// </summary>
    private const string CONSTRAINTS_LIST = @"SELECT K.TABLE_NAME AS PARENT_TABLE, K.REFERENCED_TABLE_NAME AS CHILD_TABLE, K.CONSTRAINT_NAME AS FKEY_NAME,
                                                    K.REFERENCED_COLUMN_NAME AS FKEY_COL,K.COLUMN_NAME AS REF_KEYCOL
                                                    FROM information_schema.KEY_COLUMN_USAGE K
                                                    WHERE K.CONSTRAINT_NAME IN (SELECT DISTINCT C.CONSTRAINT_NAME FROM
                                                    information_schema.table_constraints C
                                                    WHERE C.constraint_type LIKE 'foreign key')
                                                    AND K.TABLE_SCHEMA = ?";

    /// <summary>
    /// Queries to get list of columns form the database.
    /// </summary>
    private const string SELECT_COLUMNS = @"SELECT C.TABLE_NAME AS TABLENAME, C.COLUMN_NAME AS 'COLUMN', C.DATA_TYPE AS TYPE,
                                                CASE WHEN C.IS_NULLABLE = 'YES' THEN TRUE ELSE FALSE END AS 'ISNULLABLE',
                                                CASE WHEN C.COLUMN_KEY = 'PRI' THEN TRUE ELSE FALSE END AS 'ISPRIMARYKEY',
                                                CASE WHEN C.COLUMN_KEY = 'MUL' THEN TRUE ELSE FALSE END AS 'ISFOREIGNKEY'
                                                FROM information_schema.`COLUMNS` C
                                                WHERE C.TABLE_SCHEMA = ?";

    #endregion

    /// <summary>
    /// Execute queries and return Datareader of result.
    /// </summary>
    /// <param name="query"></param>
    /// <returns></returns>
    public override IDataReader ExecuteQuery(string query)
    {
      // The exception's parameter name holds the message text.
      if (String.IsNullOrEmpty(query))
      {
        throw new ArgumentNullException("Query is null or empty");
      }

      /* Get the datareader from the connection. */
      OdbcCommand command = new OdbcCommand(query, Connection as OdbcConnection);

      // On success the caller owns the reader and must dispose it. On failure the command is
      // cancelled and disposed before the exception is rethrown.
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
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Returns DataBase Name
    /// </summary>
    /// <returns></returns>
    public override List<string> GetDataBaseNames()
    {
      // Any failure returns null rather than an empty list, so callers must check for null.
      try
      {
        List<string> databaseNames = new List<string>();

        OdbcCommand command = new OdbcCommand(SELECT_DATABASE_LIST, Connection as OdbcConnection);

        /* Get the datareader from the connection. */
        using (OdbcDataReader reader = command.ExecuteReader())
        {
          while (reader.Read())
          {
            // The reader finds the "NAME" alias by a case-insensitive lookup, and the column names
            // used below rely on the same lookup.
            databaseNames.Add(reader["Name"].ToString());
          }
        }

        return databaseNames;
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Gets the Database by name.
    /// </summary>
    /// <param name="dataBaseName">Database Name</param>
    /// <returns>The instance of DBData Structure of requested database.</returns>
    /// <exception cref="System.ArgumentException">Database name is empty</exception>
    public override DataBaseEntity GetDataBase(string dataBaseName)
    {
      if (String.IsNullOrEmpty(dataBaseName))
      {
        throw new ArgumentException("Database name is empty");
      }

      /* Load the DataBase */
      DataBaseEntity dataBase = new DataBaseEntity() { Name = dataBaseName.ToUpper() };
      _schemaName = dataBaseName;

      /* Load all tables */
      dataBase.Tables = GetTables(dataBase).OrderBy(x => x.Name).ToList<TableEntity>();

      /* Load list of columns & tables and fill into structure of database. */
      FillDataBaseWithColumns(dataBase);

      /* Set all Constraint/Relation */
      SetConstraints(dataBase);

      /* Load metadata in the database */
      _metaDataManager.LoadMetadata(dataBase);

      // The order matters: columns attach to tables that already exist, and constraints look up
      // those columns. The schema queried is dataBaseName as passed, while the entity name is
      // upper-cased.
      return dataBase;
    }

    /// <summary>
    /// Gets the tables in the database.
    /// </summary>
    /// <param name="dataBase"></param>
    private List<TableEntity> GetTables(DataBaseEntity dataBase)
    {
      List<TableEntity> tables = new List<TableEntity>();
      if (dataBase == null)
      {
        throw new ArgumentNullException("dataBase");
      }

      if (string.IsNullOrEmpty(dataBase.Name))
      {
        throw new ArgumentException("Database name is empty");
      }

      // A closed connection yields an empty list instead of an exception.
      if (Connection.State != ConnectionState.Open)
      {
        return tables;
      }

      OdbcCommand setSchema = new OdbcCommand(SELECT_TABLES, Connection as OdbcConnection);
      // ODBC binds "?" placeholders by position. The "@schema" name is not matched against the
      // SQL, so parameters must be added in placeholder order.
      setSchema.Parameters.AddWithValue("@schema", _schemaName ?? string.Empty);
      setSchema.ExecuteNonQuery();

      OdbcCommand command = new OdbcCommand(SELECT_TABLES, Connection as OdbcConnection);
      command.Parameters.AddWithValue("@schema", _schemaName ?? string.Empty);

      /* Get the datareader from the connection. */
      using (OdbcDataReader reader = command.ExecuteReader())
      {
        /* Create Tables for the database. */
        while (reader.Read())
        {
          /* Create and fill the table. */
          TableEntity table = new TableEntity()
          {
            TableCatalog = reader["TABLE_CATALOG"].ToString().ToUpper(),
            Name = reader["TABLE_NAME"].ToString().ToUpper(),
            TableSchema = reader["TABLE_SCHEMA"].ToString().ToUpper(),
            TableType = reader["TABLE_TYPE"].ToString().ToUpper(),
            DataBase = dataBase
          };
          tables.Add(table);
        }
      }
      return tables;
    }

    /// <summary>
    /// Fills the database with columns.
    /// </summary>
    /// <param name="dataBase">The data base.</param>
    /// <exception cref="System.ArgumentNullException">dataBase</exception>
    /// <exception cref="System.ArgumentException">Database name is empty</exception>
    private List<ColumnEntity> FillDataBaseWithColumns(DataBaseEntity dataBase)
    {
      /* Validate the dat abase.*/
      if (dataBase == null)
      {
        throw new ArgumentNullException("dataBase");
      }

      if (string.IsNullOrEmpty(dataBase.Name))
      {
        throw new ArgumentException("Database name is empty");
      }

      /* Local data */
      List<ColumnEntity> allColumns = new List<ColumnEntity>();

      /* check if the connect is open or not.*/
      if (Connection.State != ConnectionState.Open)
      {
        return allColumns;
      }

      OdbcCommand command = new OdbcCommand(SELECT_COLUMNS, Connection as OdbcConnection);
      command.Parameters.AddWithValue("@schema", _schemaName ?? string.Empty);

      /* Get the datareader from the connection. */
      using (OdbcDataReader reader = command.ExecuteReader())
      {
        /* Add Columns to respective tables from database*/
        while (reader.Read())
        {
          string tableName = reader["TableName"].ToString().ToUpper();

          /* Find table where this column belongs to. */
          TableEntity table = new TableEntity();
          // After this loop, table is either the matching table or null, since every non-match
          // resets it.
          foreach (TableEntity t in dataBase.Tables)
          {
            if (t.Name.ToUpper() == tableName.ToUpper())
            {
              table = t;
              break;

            }
            table = null;
          }

          /* Check if columns collection exist. If not , add. */
          if (table.Columns == null)
          {
            table.Columns = new List<ColumnEntity>();
          }

          /* Create the column from current record.*/
          ColumnEntity column = new ColumnEntity()
          {
            Name = reader["Column"].ToString().ToUpper(),
            DataType = reader["Type"].ToString().ToUpper(),
            IsNullable = Convert.ToBoolean(reader["IsNullable"]),
            IsPrimaryKey = Convert.ToBoolean(reader["IsPrimaryKey"]),
            IsForeignKey = Convert.ToBoolean(reader["IsForeignKey"])
          };

          // The match is case-insensitive. If a column comes back more than once, its key flags
          // are OR-ed rather than the column being added twice.
          var col = table.Columns.Where(x => x.Name.Equals(column.Name, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

          if (col != null)
          {
            /* Since this column exist, let us just update the flag. */
            col.IsForeignKey = column.IsForeignKey || col.IsForeignKey;
            col.IsPrimaryKey = column.IsPrimaryKey || col.IsPrimaryKey;
          }
          else
          {
            // The column points back to its table, which the relation code relies on.
            column.Table = table;

            /* Add the column in specific table. */
            table.Columns.Add(column);

            /* Add the column in dat abase. */
           allColumns.Add(column);
          }
        }
      }

      // The list holds only the newly added columns, and GetDataBase does not use it.
      return allColumns;
    }

    /// <summary>
    /// Sets the constraints.
    /// </summary>
    /// <param name="dataBase"></param>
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

      if (Connection.State != ConnectionState.Open)
      {
        return;
      }

      OdbcCommand command = new OdbcCommand(CONSTRAINTS_LIST, Connection as OdbcConnection);
      command.Parameters.AddWithValue("@schema", _schemaName ?? string.Empty);

      using (OdbcDataReader reader = command.ExecuteReader())
      {
        while (reader.Read())
        {
          // Tables are matched by upper-cased name, the same way FillDataBaseWithColumns does.
          string tablename = reader["Parent_Table"].ToString().ToUpper();
          TableEntity table = new TableEntity();
          foreach (TableEntity t in dataBase.Tables)
          {
            if (t.Name.ToUpper() == tablename.ToUpper())
            {
              table = t;
              break;


            }
            table = null;
          }

          string columnName = reader["Ref_KeyCol"].ToString().ToUpper();
          ColumnEntity sourceColumn = new ColumnEntity();
          if (table != null)
          {
            // First throws InvalidOperationException if the named column was not loaded for the
            // table.
            sourceColumn = table.Columns.Where(t => t.Name.ToUpper() == columnName.ToUpper()).First();

          }

          tablename = reader["Child_Table"].ToString().ToUpper();
          TableEntity table1 = new TableEntity();
          foreach (TableEntity t in dataBase.Tables)
          {
            if (t.Name.ToUpper() == tablename.ToUpper())
            {
              table1 = t;
              break;


            }
            table1 = null;
          }

          columnName = reader["FKey_Col"].ToString().ToUpper();
          ColumnEntity destinationColumn = new ColumnEntity();
          if (table1 != null)
          {
            destinationColumn = table1.Columns.Where(t => t.Name.ToUpper() == columnName.ToUpper()).First();
          }

          // The link is two-way and overwritten on each row. A column in several foreign keys
          // keeps only the partner from the last row read. When a table is not found, its side is
          // a detached placeholder column.
          sourceColumn.RefColumn = destinationColumn;
          destinationColumn.RefColumn = sourceColumn;
        }
      }
    }
  }
}
