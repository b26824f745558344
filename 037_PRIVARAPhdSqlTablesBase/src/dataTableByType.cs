/*
 * Builds an empty DataTable whose columns mirror a SQL Server user-defined table type. It reads
 * the type's columns from the system catalog, then maps each SQL type name to a .NET column type.
 * create calls getTableDefinition, which resets the column list, sets up the parameterised query,
 * opens the connection only if needed, and reads ordinals and then rows into tableColumns.
 * buildTable then turns that list into columns, with an optional primary key made from the index
 * columns. A failed catalog read yields a table named "Failed", but an unmapped type name throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Base
{
    public class dataTableByType
    {
        /// <summary>
        /// Reader ordinals are static, so every instance shares them, and primeOrdinals overwrites
        /// them on each read; they only fit the query built in setupCall.
        /// </summary>
        private static int colNamePos;
        private static int max_lengthPos;
        private static int precisionPos;
        private static int scalePos;
        private static int typeNamePos;
        private static int isIndexColPos;
        private IPhdAdo ado;
        private PhdSqlConnStrCl connstr;
        private List<tableTypeStruc> tableColumns;
        private static int systemTypeId = 243;

        /// <summary>
        /// Both constructors set this to true; when false, buildTable adds no primary key even if
        /// index columns exist.
        /// </summary>
        public bool usePrimaryKey { get; set; }

        public dataTableByType(PhdSqlConnStrCl connstr)
        {
            this.connstr = connstr;
            ado = phdSqlDalCl.CreatePhdSqlDal(this.connstr);
            usePrimaryKey = true;
        }

        /// <summary>
        /// With a caller-supplied data access object, connstr stays null, and getTableDefinition
        /// leaves an already open connection open.
        /// </summary>
        public dataTableByType(IPhdAdo ado)
        {
            this.ado = ado;
            usePrimaryKey = true;
        }

        /// <summary>
        /// A type name that matches nothing returns no rows without error, so the result is then a
        /// table with the type's name and no columns. Only an exception during the read gives the
        /// "Failed" table.
        /// </summary>
        public DataTable create(string schemaName, string tableTypeName)
        {
            DataTable dt;
            if (getTableDefinition(schemaName, tableTypeName))
            {
                dt = buildTable(tableTypeName);
            }
            else
            {
                dt = new DataTable("Failed");
            }
            return dt;
        }

        private DataTable buildTable(string tableTypeName)
        {
            DataColumn dc = null;
            List<DataColumn> primarColumnList = new List<DataColumn>();

            DataTable retTable = new DataTable(tableTypeName);
            for (int ic = 0; ic < tableColumns.Count; ic++)
            {
                dc = makeDataColumn(tableColumns[ic]);
                retTable.Columns.Add(dc);
                // isIndexCol is true for a column that appears in any index of the table type, not
                // only the key.
                if (tableColumns[ic].isIndexCol)
                {
                    primarColumnList.Add(dc);
                }
            }
            // Example: a type with Id in its key and Name outside it gets PrimaryKey = {Id}; a
            // type with no indexed columns gets no key.
            if (usePrimaryKey && primarColumnList.Count > 0)
            {
                retTable.PrimaryKey = primarColumnList.ToArray();
            }
            return retTable;
        }

        /// <summary>
        /// tinyint and smallint are widened to Int32. The switch sits outside the try in
        /// getTableDefinition, so its exception reaches the caller of create.
        /// </summary>
        private DataColumn makeDataColumn(tableTypeStruc struc)
        {
            DataColumn dc = null;
            switch (struc.typeName)
            {
                case "bit":
                    dc = new DataColumn(struc.colName, Type.GetType("System.Boolean"));
                    break;
                case "tinyint":
                    dc = new DataColumn(struc.colName, Type.GetType("System.Int32"));
                    break;
                case "smallint":
                    dc = new DataColumn(struc.colName, Type.GetType("System.Int32"));
                    break;
                case "int":
                    dc = new DataColumn(struc.colName, Type.GetType("System.Int32"));
                    break;
                case "bigint":
                    dc = new DataColumn(struc.colName, Type.GetType("System.Int64"));
                    break;
                case "varchar":
                case "nvarchar":
                case "char":
                case "nchar":
                    dc = new DataColumn(struc.colName, Type.GetType("System.String"));
                    // max_length comes from sys.all_columns, which counts bytes, so nvarchar(50)
                    // gives 100 and a (max) column gives -1, which DataColumn treats as no limit.
                    dc.MaxLength = struc.max_length;
                    break;
                case "float":
                    dc = new DataColumn(struc.colName, Type.GetType("System.Double"));
                    break;
                case "date":
                    dc = new DataColumn(struc.colName, Type.GetType("System.DateTime"));
                    break;
                case "uniqueidentifier":
                    dc = new DataColumn(struc.colName, Type.GetType("System.Guid"));
                    break;
                // Any SQL type not listed above, such as decimal or datetime, ends the build with
                // this exception.
                default:
                    throw new SystemException("Data type not found for the table type. Type input was " + struc.typeName);
            }
            return dc;
        }

        /// <summary>
        /// Returns false on any exception during the read. The finally block closes the connection
        /// only when this method opened it.
        /// </summary>
        private bool getTableDefinition(string schemaName, string tableTypeName)
        {
            bool retVal = true;
            bool localOpen = false;

            makeLists();
            setupCall(schemaName, tableTypeName);
            try
            {
                // open connection
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    // This flag lets finally close only what this call opened, leaving a caller's
                    // open connection as it found it.
                    localOpen = true;
                }

                ado.ExecuteReader();
                // Ordinals can only be looked up after ExecuteReader has produced the result set.
                primeOrdinals();
                readTableCols();
            }
            catch (Exception)
            {
                retVal = false;
            }
            finally
            {
                if (localOpen)
                {
                    ado.closeConnection();
                }
            }

            return retVal;
        }

        private void readTableCols()
        {
            tableTypeStruc struc;

            while (ado.Read())
            {
                struc = new tableTypeStruc();
                struc.colName = ado.GetString(colNamePos).Trim();
                struc.max_length = ado.GetInt16(max_lengthPos);
                struc.precision = ado.GetByte(precisionPos);
                struc.scale = ado.GetByte(scalePos);
                struc.typeName = ado.GetString(typeNamePos).Trim();
                // index_column_id is 0 only when the left join found no index row, so any positive
                // id becomes true.
                struc.isIndexCol = Convert.ToBoolean(ado.GetInt32(isIndexColPos));

                tableColumns.Add(struc);
            }
        }

        private void primeOrdinals()
        {
            colNamePos = ado.GetOrdinal("Name");
            max_lengthPos = ado.GetOrdinal("max_length");
            precisionPos = ado.GetOrdinal("precision");
            scalePos = ado.GetOrdinal("scale");
            typeNamePos = ado.GetOrdinal("typeName");
            isIndexColPos = ado.GetOrdinal("isIndexCol");
        }

        private void setupCall(string schemaName, string typeName)
        {
            // The data access object may come from the caller or from an earlier call, so old
            // parameters are cleared first.
            ado.clearParameters();
            ado.AddInputParameter("typeName", typeName);
            ado.AddInputParameter("schemaName", schemaName);
            ado.AddInputParameter("sysTypeId", systemTypeId);
            ado.CmdType = CommandType.Text;
            // Joins the table type to its columns, their type names and any index membership,
            // filtered by type name, schema and system type id.
            ado.CmdText = @"select ac.name, ac.max_length, t.precision, t.scale, st.name [typeName], isnull(ic.index_column_id, 0) [isIndexCol]
        from sys.table_types t
        inner join sys.all_columns ac on 
          ac.object_id = t.type_table_object_id
        left outer join sys.index_columns ic on 
          ic.object_id = t.type_table_object_id and 
          ic.column_id = ac.column_id
        inner join sys.types st on 
          st.user_type_id = ac.user_type_id
        where t.name = @typeName and 
              t.schema_id = schema_id(@schemaName) and 
        	  t.system_type_id = @sysTypeId; ";
        }

        /// <summary>
        /// Reuses one list per instance, so each create starts from an empty column list.
        /// </summary>
        private void makeLists()
        {
            if (tableColumns == null)
            {
                tableColumns = new List<tableTypeStruc>();
            }
            else
            {
                tableColumns.Clear();
            }
        }
    }

    /// <summary>
    /// Holds one catalog row describing a single column of the table type.
    /// </summary>
    public class tableTypeStruc
    {
        public string colName { get; set; }

        public string typeName { get; set; }

        public short max_length { get; set; }

        public byte precision { get; set; }

        public byte scale { get; set; }

        public bool isIndexCol { get; set; }
    }
}
