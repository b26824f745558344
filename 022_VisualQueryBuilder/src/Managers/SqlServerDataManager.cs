/*
 * Reads SQL Server catalog information over the connection held by the base class and builds a
 * DataBaseEntity model from it; it also runs ad-hoc queries into the main window's data and lists
 * database names and type names. GetDataBase drives the build in a fixed order: GetTables fills
 * dataBase.Tables, FillDataBaseWithColumns attaches columns to those tables, SetConstraints links
 * foreign-key columns to the columns they reference, and the metadata manager runs last. Each
 * later step looks up objects made by the earlier ones, so the order cannot change. Each of the
 * three steps first switches the shared connection to the chosen database with USE. A failing step
 * reports an error through MessagesManager and keeps whatever it had already built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Interfaces;
using VisualQueryBuilder.Model;
using VisualQueryBuilder.Windows;

namespace VisualQueryBuilder.Managers
{
    public class SqlServerDataManager : DataManager
    {
        /// <summary>
        /// Created once in the constructor and used only at the end of GetDataBase, after tables,
        /// columns and foreign-key links are all in place.
        /// </summary>
        private IMetadataManager _metaDataManager;

        #region Sql Queries

        /// <summary>
        /// GetDataBaseNames reads the Name column of each row, so the alias must stay Name.
        /// </summary>
        private const string SELECT_DATABASE_LIST = @"SELECT Name FROM sys.databases ORDER BY Name";

        /// <summary>
        /// Excludes tables whose names start with "sys", the dtproperties table and
        /// INFORMATION_SCHEMA views. The TABLE_CATALOG, TABLE_NAME, TABLE_SCHEMA and TABLE_TYPE
        /// columns that GetTables reads come from T.*.
        /// </summary>
        private const string SELECT_TABLES = @"SELECT T.* 
												FROM INFORMATION_SCHEMA.TABLES T
												WHERE T.TABLE_NAME NOT LIKE 'sys%'
												AND T.TABLE_NAME <> 'dtproperties'
												AND T.TABLE_SCHEMA <> 'INFORMATION_SCHEMA' ORDER BY T.TABLE_NAME ASC";

		/// <summary>
		/// Returns one row per user table, with its MS_Description extended property as the
		/// description. The text ends inside an open string literal, so it is only valid SQL once a
		/// table name and a closing quote are appended.
		/// </summary>
		public const string SELECT_TABLES_FILTERED = @"SELECT DISTINCT DTA.NAME AS 'Table Name',
																			DTA.TableDescription AS 'Table Description',
																			S1.CREATE_DATE AS 'Creation Date',
																			S1.MODIFY_DATE AS 'Modification Date',
																			T1.TABLE_CATALOG AS 'Table Catalog',
																			T1.TABLE_SCHEMA AS 'Table Schema',
																			S1.TYPE_DESC AS 'Table Type',
																			S1.MAX_COLUMN_ID_USED AS 'Max Column ID Used'										                       						
																			FROM  (SELECT DISTINCT td.value AS 'TableDescription',
																			T.NAME
																			FROM            sysobjects t 
																			INNER JOIN  sysusers u 
																				ON          u.uid = t.uid 
																			LEFT OUTER JOIN sys.extended_properties td 
																				ON          td.major_id = t.id 
																				AND         td.minor_id = 0 
																				AND         td.name = 'MS_Description' 
																			WHERE t.type = 'u') AS DTA,
																			INFORMATION_SCHEMA.TABLES T1
																			INNER JOIN SYS.TABLES S1 ON T1.TABLE_NAME = S1.NAME
																			WHERE T1.TABLE_NAME NOT LIKE 'sys%'
																			AND T1.TABLE_NAME <> 'dtproperties'
																			AND T1.TABLE_SCHEMA <> 'INFORMATION_SCHEMA'
																			AND T1.TABLE_NAME = DTA.NAME
																			AND T1.TABLE_NAME = '";

        /// <summary>
        /// Returns one row per column pair in each foreign key, with the schema, table and column
        /// names for both the child side and the referenced side. SetConstraints reads these by
        /// their aliases.
        /// </summary>
        private const string CONSTRAINTS_LIST = @"SELECT f.name AS ForeignKey,
  SCHEMA_NAME(f.SCHEMA_ID) ChildSchemaName,
  OBJECT_NAME(f.parent_object_id) AS ChildTableName,
  COL_NAME(fc.parent_object_id,fc.parent_column_id) AS FKeyColumnName,
  SCHEMA_NAME(o.SCHEMA_ID) ReferenceSchemaName,
  OBJECT_NAME (f.referenced_object_id) AS ReferenceTableName,
  COL_NAME(fc.referenced_object_id,fc.referenced_column_id) AS ReferenceColumnName
FROM sys.foreign_keys AS f
INNER JOIN sys.foreign_key_columns AS fc 
  ON f.OBJECT_ID = fc.constraint_object_id
INNER JOIN sys.objects AS o 
  ON o.OBJECT_ID = fc.referenced_object_id";

		/// <summary>
		/// Same parent, child and column pairing as CONSTRAINTS_LIST but built from the
		/// sysforeignkeys and syscolumns compatibility views, and without schema names.
		/// </summary>
		private const string CONSTRAINTS_LIST_OLD = @"SELECT 
												object_name(rkeyid) Parent_Table,
												object_name(fkeyid) Child_Table,
												object_name(constid) FKey_Name,
												c1.name FKey_Col,
												c2.name Ref_KeyCol
												FROM
												sys.sysforeignkeys s
												INNER JOIN sys.syscolumns c1
												ON ( s.fkeyid = c1.id And s.fkey = c1.colid )
												INNER JOIN syscolumns c2
												ON ( s.rkeyid = c2.id And s.rkey = c2.colid )";

		/// <summary>
		/// One row per column, per key constraint the column takes part in; a column in both a
		/// primary key and a foreign key appears twice. IsPrimaryKey DESC puts primary-key rows
		/// first within each table, which sets both the column order and which row's
		/// Constraint_Name is kept when FillDataBaseWithColumns merges duplicates. The flags come
		/// back as 1 or 0 so Convert.ToBoolean can read them.
		/// </summary>
		private const string SELECT_COLUMNS = @"SELECT T.TABLE_NAME AS 'TableName', 
		T.TABLE_SCHEMA AS 'TableSchema',
		C.COLUMN_NAME AS 'Column', 
		C.DATA_TYPE AS 'DataType',
		CASE 
			WHEN C.IS_NULLABLE = 'YES' THEN 1
			ELSE 0
			END AS 'IsNullable',
		CASE
			WHEN U.CONSTRAINT_NAME IN (SELECT NAME
		FROM   sys.objects WHERE  TYPE = 'PK') THEN 1
		ELSE 0
		END AS IsPrimaryKey,
		CASE
		WHEN U.CONSTRAINT_NAME IN (SELECT NAME
		FROM   sys.objects WHERE  TYPE = 'F') THEN 1
		ELSE 0
		END AS IsForeignKey,
		U.CONSTRAINT_NAME AS Constraint_Name,
		A.table_desc AS Table_Desc,
		A.column_desc AS Column_Desc
		FROM INFORMATION_SCHEMA.TABLES T JOIN INFORMATION_SCHEMA.COLUMNS C 
		ON T.TABLE_NAME = C.TABLE_NAME
			AND T.TABLE_SCHEMA = C.TABLE_SCHEMA
		LEFT JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE U
		ON C.TABLE_CATALOG = U.TABLE_CATALOG
			AND C.TABLE_SCHEMA = U.TABLE_SCHEMA
			AND C.TABLE_NAME = U.TABLE_NAME
			AND C.COLUMN_NAME = U.COLUMN_NAME
		LEFT JOIN  (SELECT  T.NAME AS _TableName, 
					TD.VALUE AS Table_Desc, 
					C.NAME AS _ColumnName, 
					CD.VALUE AS Column_Desc 
					FROM SYSOBJECTS T 
					INNER JOIN  SYSUSERS U 
						ON U.UID = T.UID 
					LEFT OUTER JOIN SYS.EXTENDED_PROPERTIES TD
						ON TD.MAJOR_ID = T.ID
						AND TD.MINOR_ID = 0 
						AND TD.NAME = 'MS_Description' 
					INNER JOIN  SYSCOLUMNS C
						ON C.ID = T.ID
					LEFT OUTER JOIN SYS.EXTENDED_PROPERTIES CD 
						ON CD.MAJOR_ID = C.ID
						AND CD.MINOR_ID = C.COLID 
						AND CD.NAME = 'MS_Description' 
					WHERE T.TYPE = 'u') A
					ON T.TABLE_NAME = A._TableName
					AND C.COLUMN_NAME = A._ColumnName
		WHERE T.TABLE_NAME NOT LIKE 'sys%'
		AND T.TABLE_NAME <> 'dtproperties'
		AND T.TABLE_SCHEMA <> 'INFORMATION_SCHEMA'
		ORDER BY TableSchema, TableName, IsPrimaryKey DESC, C.COLUMN_NAME, C.ORDINAL_POSITION";

        private const string SELECT_DATATYPES = "SELECT NAME FROM SYS.TYPES";

        /// <summary>
        /// Filters on the referenced (parent) table, not the child. Like the other *_FILTERED texts
        /// it ends in an open quote and needs a table name and closing quote appended.
        /// </summary>
        public const string SELECT_FK_FILTERED = @"SELECT 
												object_name(rkeyid) AS 'Parent Table',
												object_name(fkeyid) AS 'Child Table',
												object_name(constid) AS 'Foreign Key Name',
												c1.name AS 'Foreign Key Column',
												c2.name AS 'Reference Key Column'
												FROM
												sys.sysforeignkeys s
												INNER JOIN sys.syscolumns c1
												ON ( s.fkeyid = c1.id And s.fkey = c1.colid )
												INNER JOIN syscolumns c2
												ON ( s.rkeyid = c2.id And s.rkey = c2.colid )
												WHERE object_name(rkeyid) = '";

		/// <summary>
		/// Matches every sys.objects row whose type_desc ends in CONSTRAINT, such as primary key,
		/// foreign key, check and default constraints, for the named parent table.
		/// </summary>
		public const string SELECT_CONSTRAINTS_FILTERED = @"SELECT OBJECT_NAME(OBJECT_ID) AS 'Constraint Name',
												 SCHEMA_NAME(schema_id) AS 'Schema Name',
												 OBJECT_NAME(parent_object_id) AS 'Table Name',
												 type_desc AS 'Constraint Type'
												 FROM sys.objects
												 WHERE type_desc LIKE '%CONSTRAINT'
												 AND OBJECT_NAME(parent_object_id) = '";

		/// <summary>
		/// Limited to nonclustered (type 2) indexes that are neither unique nor primary keys, on
		/// user tables, with one row per index column.
		/// </summary>
		public const string SELECT_INDEX_FILTERED = @"SELECT  
											i.name as 'Index Name',  
											o.name as 'Table Name',  
											ic.key_ordinal as 'Column Order', 
											ic.is_included_column as 'Is Included',  
											co.name as 'Column Name' 
											FROM sys.indexes i  
											JOIN sys.objects o on i.object_id = o.object_id 
											JOIN sys.index_columns ic on ic.object_id = i.object_id  
												and ic.index_id = i.index_id 
											JOIN sys.columns co on co.object_id = i.object_id  
												and co.column_id = ic.column_id 
											WHERE i.type = 2  
											AND i.is_unique = 0  
											AND i.is_primary_key = 0 
											AND o.type = 'U' 
											AND o.name = '";

		/// <summary>
		/// Display version of SELECT_COLUMNS: IS_NULLABLE is returned as its YES/NO text, the
		/// aliases contain spaces, and there are no key flags.
		/// </summary>
		public const string SELECT_ALLCOLUMNS_FILTERED = @"SELECT T.TABLE_NAME AS 'Table Name', 
												C.COLUMN_NAME AS 'Column Name', 
												C.DATA_TYPE AS 'Data Type',
												C.IS_NULLABLE AS 'Nullable',
												U.CONSTRAINT_NAME AS 'Constraint Name',
												A.table_desc AS 'Table Description',
												A.column_desc AS 'Column Description'
												FROM INFORMATION_SCHEMA.TABLES T JOIN INFORMATION_SCHEMA.COLUMNS C 
												ON T.TABLE_NAME = C.TABLE_NAME
												LEFT JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE U
												ON C.TABLE_CATALOG = U.TABLE_CATALOG
												  AND C.TABLE_SCHEMA = U.TABLE_SCHEMA
												  AND C.TABLE_NAME = U.TABLE_NAME
												  AND C.COLUMN_NAME = U.COLUMN_NAME
												LEFT JOIN  (SELECT  T.NAME AS _TableName, 
															TD.VALUE AS Table_Desc, 
															C.NAME AS _ColumnName, 
															CD.VALUE AS Column_Desc 
															FROM SYSOBJECTS T 
															INNER JOIN  SYSUSERS U 
																ON U.UID = T.UID 
															LEFT OUTER JOIN SYS.EXTENDED_PROPERTIES TD
																ON TD.MAJOR_ID = T.ID
																AND TD.MINOR_ID = 0 
																AND TD.NAME = 'MS_Description' 
															INNER JOIN  SYSCOLUMNS C
																ON C.ID = T.ID
															LEFT OUTER JOIN SYS.EXTENDED_PROPERTIES CD 
																ON CD.MAJOR_ID = C.ID
																AND CD.MINOR_ID = C.COLID 
																AND CD.NAME = 'MS_Description' 
															WHERE T.TYPE = 'u') A
															ON T.TABLE_NAME = A._TableName
															AND C.COLUMN_NAME = A._ColumnName
												WHERE T.TABLE_NAME NOT LIKE 'sys%'
												AND T.TABLE_NAME <> 'dtproperties'
												AND T.TABLE_SCHEMA <> 'INFORMATION_SCHEMA'
												AND T.TABLE_NAME = '";

        #endregion Sql Queries

        public SqlServerDataManager(ConnectionModel model)
		    : base(model)
	    {
		    _metaDataManager = new MetadataManager();
	    }

	    /// <summary>
	    /// Returns null in every case; the rows go into GlobalAccess.MainUserInterface._currentData
	    /// instead. SqlDataAdapter.Fill opens a closed connection for the call and leaves it in the
	    /// state it found it.
	    /// </summary>
	    public override IDataReader ExecuteQuery(string query)
	    {
		    if (string.IsNullOrEmpty(query))
		    {
			    throw new ArgumentNullException("Query is null or empty");
		    }

		    try
		    {
                using (var adapter = new SqlDataAdapter(query, this.Connection as SqlConnection))
                {
                    adapter.Fill(GlobalAccess.MainUserInterface._currentData);
                }
                return null;
            }
            catch
            {
                throw;
            }
	    }

	    /// <summary>
	    /// Returns null, not an empty list, if the command fails, so callers have to check for
	    /// null. The connection must already be open, because ExecuteReader does not open it.
	    /// </summary>
	    public override List<string> GetDataTypes()
	    {
		    try
		    {
			    List<string> dataTypes = new List<string>();

			    SqlCommand command = new SqlCommand(SELECT_DATATYPES, this.Connection as SqlConnection);

			    using (SqlDataReader reader = command.ExecuteReader())
			    {
					while (reader.Read())
				    {
					    dataTypes.Add(reader["Name"].ToString());
				    }
			    }

			    return dataTypes;
		    }
		    catch (Exception)
		    {
			    return null;
		    }
	    }

	    /// <summary>
	    /// Same pattern as GetDataTypes: returns sorted database names, or null on any exception.
	    /// </summary>
	    public override List<string> GetDataBaseNames()
	    {
		    try
		    {
			    List<string> dataBaseNames = new List<string>();

			    SqlCommand command = new SqlCommand(SELECT_DATABASE_LIST, this.Connection as SqlConnection);

			    using (SqlDataReader reader = command.ExecuteReader())
			    {					
					while (reader.Read())
				    {
					    dataBaseNames.Add(reader["Name"].ToString());
				    }
			    }

			    return dataBaseNames;
		    }
		    catch (Exception)
		    {
			    return null;
		    }
	    }

	    /// <summary>
	    /// Throws for a null or empty name. If the connection is not open, each step returns
	    /// without querying, so the result has an empty Tables list.
	    /// </summary>
	    public override DataBaseEntity GetDataBase(string dataBaseName)
	    {
		    if (string.IsNullOrEmpty(dataBaseName))
		    {
			    throw new ArgumentException("Database name is empty");
		    }

            DataBaseEntity dataBase = new DataBaseEntity { Name = dataBaseName };

			// The OrderBy re-sorts the SQL-ordered names with the .NET string comparer. The list
			// must be in place before FillDataBaseWithColumns, which looks tables up in it.
			dataBase.Tables = GetTables(dataBase)
				.OrderBy(x => x.Name)
				.ToList();

		    // The column list it returns is not used here; its effect is the columns it adds to
		    // each table in dataBase.Tables.
		    FillDataBaseWithColumns(dataBase);
		    // Must run after columns are loaded, because it looks up columns inside each table.
		    SetConstraints(dataBase);

            _metaDataManager.LoadMetadata(dataBase);

            return dataBase;
	    }

        /// <summary>
        /// Builds one TableEntity per catalog row, each pointing back to dataBase. It does not set
        /// dataBase.Tables; the caller does that.
        /// </summary>
        private List<TableEntity> GetTables(DataBaseEntity dataBase)
	    {
		    if (dataBase == null)
		    {
			    throw new ArgumentNullException("dataBase");
		    }

		    if (string.IsNullOrEmpty(dataBase.Name))
		    {
			    throw new ArgumentException("Database name is empty");
		    }

		    List<TableEntity> tableNames = new List<TableEntity>();

		    // A closed or broken connection gives an empty list rather than an exception.
		    if (this.Connection.State != ConnectionState.Open)
		    {
			    return tableNames;
		    }

		    try
		    {
			    // Wraps the name in double quotes and doubles any embedded quote, so a database
			    // named my"db produces USE "my""db". The USE changes the database for the shared
			    // connection, so every later command on it runs there as well.
			    SqlCommand useDbCommand = new SqlCommand(string.Format("USE \"{0}\"", dataBase.Name.Replace("\"", "\"\"")), this.Connection as SqlConnection);
			    int result = useDbCommand.ExecuteNonQuery();

			    SqlCommand tablesCommand = new SqlCommand(SELECT_TABLES, this.Connection as SqlConnection);
					    
			    using (SqlDataReader reader = tablesCommand.ExecuteReader())
			    {
				    while (reader.Read())
				    {
					    TableEntity table = new TableEntity
					    {
						    TableCatalog = reader["TABLE_CATALOG"].ToString(),
						    Name = reader["TABLE_NAME"].ToString(),
						    TableSchema = reader["TABLE_SCHEMA"].ToString(),
						    TableType = reader["TABLE_TYPE"].ToString(),
						    DataBase = dataBase
					    };

					    tableNames.Add(table);
				    }
			    }
		    }
		    catch (Exception e)
		    {
                // The list returned holds the tables read before the failure, possibly none.
                MessagesManager.Create(MessageType.Error, "Could not retreive table information", e, true);
				return tableNames;
		    }

		    return tableNames;
	    }

	    /// <summary>
	    /// Attaches each column to its table through table.Columns and returns only the columns
	    /// that were newly added. Merged duplicate rows are not in the returned list.
	    /// </summary>
	    private List<ColumnEntity> FillDataBaseWithColumns(DataBaseEntity dataBase)
	    {
		    if (dataBase == null)
		    {
			    throw new ArgumentNullException("dataBase");
		    }

		    if (string.IsNullOrEmpty(dataBase.Name))
		    {
			    throw new ArgumentException("Database name is empty");
		    }

		    List<ColumnEntity> columns = new List<ColumnEntity>();

		    if (this.Connection.State != ConnectionState.Open)
		    {
			    return columns;
		    }

		    try
		    {
			    SqlCommand useDbCommand = new SqlCommand(string.Format("USE \"{0}\"", dataBase.Name.Replace("\"", "\"\"")), this.Connection as SqlConnection);
			    int result = useDbCommand.ExecuteNonQuery();

			    SqlCommand tablesCommand = new SqlCommand(SELECT_COLUMNS, this.Connection as SqlConnection);

			    using (SqlDataReader reader = tablesCommand.ExecuteReader())
			    {
				    while (reader.Read())
				    {
					    string tableName = reader["TableName"].ToString();
                        string tableSchema = reader["TableSchema"].ToString();

					    // Matches on both name and schema, so tables with the same name in
					    // different schemas stay apart. If a row's table is not in
					    // dataBase.Tables, First throws; the catch reports the error and returns
					    // the columns gathered up to that point.
					    TableEntity table = dataBase.Tables.First(t => t.Name == tableName && t.TableSchema == tableSchema);

					    ColumnEntity column = new ColumnEntity
					    {
						    Name = reader["Column"].ToString(),
						    DataType = reader["DataType"].ToString(),
						    IsNullable = Convert.ToBoolean(reader["IsNullable"]),
						    IsPrimaryKey = Convert.ToBoolean(reader["IsPrimaryKey"]),
						    IsForeignKey = Convert.ToBoolean(reader["IsForeignKey"]),
                            Column_Desc = reader["Column_Desc"].ToString(),
                            Constraint_Name = reader["Constraint_Name"].ToString(),
                            Table_Desc = reader["Table_Desc"].ToString()                            
					    };

					    // Columns is created on the first column for each table, so a table with
					    // no column rows keeps whatever Columns value it already had.
					    if (table.Columns == null)
					    {
						    table.Columns = new List<ColumnEntity>();
					    }

					    // A second row for the same column, matched without regard to case, only
					    // ORs its key flags into the first one. For example, a column that has a
					    // primary-key row and then a foreign-key row ends up with both flags true
					    // and keeps the first row's Constraint_Name.
					    ColumnEntity columnExisting = table.Columns.FirstOrDefault(x => x.Name.Equals(column.Name, StringComparison.InvariantCultureIgnoreCase));

					    if (columnExisting != null)
					    {
						    columnExisting.IsForeignKey = column.IsForeignKey || columnExisting.IsForeignKey;
						    columnExisting.IsPrimaryKey = column.IsPrimaryKey || columnExisting.IsPrimaryKey;
					    }
					    else
					    {
						    // The column gets its back-reference to the table only when it is
						    // first added.
						    column.Table = table;
						    table.Columns.Add(column);
						    columns.Add(column);
					    }
				    }
			    }
		    }
		    catch (Exception e)
		    {
                MessagesManager.Create(MessageType.Error, "Could not retreive column information", e, true);
				return columns;
		    }

		    return columns;
	    }

	    /// <summary>
	    /// Links the two sides of each foreign-key column pair through RefColumn. A referenced
	    /// column points to the child column from the last row that mentions it, so when several
	    /// foreign keys target the same column, each later row overwrites the link.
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

		    if (this.Connection.State != ConnectionState.Open)
		    {
			    return;
		    }

		    try
		    {
			    SqlCommand useDbCommand = new SqlCommand(string.Format("USE \"{0}\"", dataBase.Name.Replace("\"", "\"\"")), this.Connection as SqlConnection);
			    int result = useDbCommand.ExecuteNonQuery();

			    SqlCommand constraintCommand = new SqlCommand(CONSTRAINTS_LIST, this.Connection as SqlConnection);

			    using (SqlDataReader reader = constraintCommand.ExecuteReader())
			    {
				    while (reader.Read())
				    {
					    #region Reference Constraint

                        string tableName = reader["ReferenceTableName"].ToString();
                        string refSchemaName = reader["ReferenceSchemaName"].ToString();

						// FirstOrDefault lets the referenced table be missing from the model. In
						// that case columnRef stays a new, detached ColumnEntity, and the link is
						// set on an object that is not reachable from the model.
						TableEntity tableRef = dataBase.Tables.FirstOrDefault(t => t.Name == tableName && t.TableSchema == refSchemaName);
						string columnName = reader["ReferenceColumnName"].ToString();

						ColumnEntity columnRef = new ColumnEntity();

						if (tableRef != null)
						{
							// First throws when the referenced table is loaded but the column is
							// not. The catch then ends the loop, and the rows after it are not
							// linked.
							columnRef = tableRef.Columns.First(t => t.Name == columnName);
						}

					    #endregion Reference Constraint

					    #region Child Constraint

					    tableName = reader["ChildTableName"].ToString();
                        string childSchemaName = reader["ChildSchemaName"].ToString();

                        TableEntity tableChild = dataBase.Tables.FirstOrDefault(t => t.Name == tableName && t.TableSchema == childSchemaName);
						columnName = reader["FKeyColumnName"].ToString();

						ColumnEntity columnChild = new ColumnEntity();

						if (tableChild != null)
						{
							// Unlike the reference side, a missing child column gives null. The
							// reference column's RefColumn is then set to null, and nothing is set
							// on the child side.
							columnChild = tableChild.Columns.FirstOrDefault(c => c.Name == columnName);
						}

						#endregion Child Constraint

						columnRef.RefColumn = columnChild;

						if (columnChild != null)
						{
							columnChild.RefColumn = columnRef;
						}
				    }
			    }
		    }
		    catch (Exception e)
		    {
				// Unlike GetTables and FillDataBaseWithColumns, this reports only the exception
				// message, using a different MessagesManager.Create overload. Links made before
				// the failure remain.
				MessagesManager.Create(MessageType.Error, e.Message, string.Empty);
		    }
	    }
    }
}
