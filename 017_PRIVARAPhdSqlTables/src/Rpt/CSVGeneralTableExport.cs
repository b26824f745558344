using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using d = PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Tables.Rpt {
	//------------------------------------------------------------------------
	// This class is used to export a general table from any PHD database.
	// Currently used for PHD_dates.
	//------------------------------------------------------------------------
	public class CSVGeneralTableExport : CSVTableExport {
		//-------------------------------------------------------------
		// Constructors
		//-------------------------------------------------------------
		public CSVGeneralTableExport(PhdSqlConnStrCl connStr) : base(connStr) {}

		/// <summary>
		/// The join text and select list are stored for the base class; the export methods here do
		/// not use them.
		/// </summary>
		public CSVGeneralTableExport(string srvName, string databaseName, StringBuilder sb, List<TableMetaDataStruct> l) : this(srvName, databaseName) {
			csvJoin = sb;
			csvSelect = l;
		}
		public CSVGeneralTableExport(string srvName, string databaseName) : base(srvName, databaseName) {}
		public CSVGeneralTableExport(string srvName, string databaseName, string userId, string pw) : this(srvName, databaseName) {
			// Using SQL Authentication instead of WindowsIntegrated Security
			connStr.UserName = userId;
			connStr.PassW = pw;
			connStr.IntegratedSecurity = false;
		}
		//-------------------------------------------------------------
		public string OrderByColumns {
			get { return orderByColumns; }
			set { orderByColumns = value; }
		}
		//--------------------------------------------------------------
		// CSVExport: Exports the selected table.
		//--------------------------------------------------------------
		public bool CSVExport(string schemaName, string tableName, string outPath, string fileName, string colAlias) {
			// format the output filename
			outputPath = outPath + "\\" + fileName + DefaultExtesion;
			//
			// open the output CSV file
			bool rc = OpenOutputFile();
			if (rc) {
				//
				// get the column names from the database for a select statement
				rc = metaDataRead(schemaName, tableName, databaseName); // Also builds List<tableMetaDataStruct> metaData;
				if (rc) {
					processHeaderLine(); // Writes file's column header line in logic = true
					// read the data and write it out to the CSV file
					rc = tableOutputText(schemaName, tableName, colAlias);
				}
				// The output file is closed on every path once it has opened, even when reading
				// the metadata or the data fails.
				CloseOutputFile();
			}
			return rc;
		}
		//--------------------------------------------------------------
		// CSVExport: Exports the selected table.
		//--------------------------------------------------------------
		public bool CSVExport(string schemaName, string tableName, string outPath, string fileName, string colAlias, string orderByCols) {
			// The order columns set here stay in effect for later calls to the other CSVExport
			// overload on this instance.
			OrderByColumns = orderByCols;
			// format the output filename
			outputPath = outPath + "\\" + fileName + DefaultExtesion;
			//
			// open the output CSV file
			bool rc = OpenOutputFile();
			if (rc) {
				//
				// get the column names from the database for a select statement
				rc = metaDataRead(schemaName, tableName, databaseName); // Also builds List<tableMetaDataStruct> metaData;
				if (rc) {
					processHeaderLine(); // Writes file's column header line in logic = true
					// read the data and write it out to the CSV file
					rc = tableOutputText(schemaName, tableName, colAlias);
				}
				CloseOutputFile();
			}
			return rc;
		}
		//---------------------------------------------------------------
		// tableOutPutText
		//---------------------------------------------------------------
		protected bool tableOutputText(string schemaName, string tableName, string colAlias) {
			bool rc = true;
			//
			// setup database query
			setupQuery();
			buildQuery(schemaName, tableName, colAlias);
			//
			// execute database query
			ado.CmdText = queryString.ToString();
			// The query text is copied into the command and the builder is released, so a later
			// export must build it again through setupQuery.
			queryString.Remove(0, queryString.Length);
			queryString = null;
			try {
				ado.openConnection();
				ado.ExecuteReader();
				readAndWrite();
			} catch (Exception e) {
				// Errors are reported through errorMessage and a false return instead of an
				// exception.
				errorMessage = "Unable to read the requested table. System Error -> " + e.Message;
				rc = false;
			} finally {
				if (ado.State != ConnectionState.Closed) {
					ado.closeConnection();
				}
				// The DAL made for this export is destroyed even after a failure; each export
				// allocates a new one.
				disposeAdo(CVSExportLabel);
			}
			return rc;
		}
		//---------------------------------------------------------------
		// buildQuery: builds the select statement for all columns of the table,
		// ordered by the given columns or by the primary key columns
		//---------------------------------------------------------------
		protected void buildQuery(string schemaName, string tableName, string colAlias) {
			StringBuilder sbOrderBy = new StringBuilder();
			// Every identifier is put in brackets, with any closing bracket doubled. For example,
			// a]b becomes [a]]b].
			string alias = quoteName(colAlias);
			queryString = new StringBuilder();
			for (int i = 0; i < metaData.TableColumns.Count; i++) {
				if (queryString.Length > 0) {
					queryString.Append(DefaultDelimiter);
				}
				queryString.Append(alias + "." + quoteName(metaData.TableColumns[i].ColumnName));
				// Primary key columns are collected only when no order columns were given;
				// otherwise the given list alone decides the order.
				if (OrderByColumns == null || OrderByColumns == string.Empty) {
					addPkColumn(sbOrderBy, i, alias);
				}
			}
			finishQuery(schemaName, tableName, alias);
			addOrderBy(sbOrderBy, alias);
		}
		//------------------------------------------------------------------------------
		// readAndWrite: read the selected table's records and write the lines to the CSV fileLines
		//-------------------------------------------------------------------------------
		private void readAndWrite() {
			int columnCnt = ado.NumberColumns();
			while (ado.Read()) {
				for (int i = 0; i < columnCnt; i++) {
					FormatDataColumn(ado, i);
				}
				writeOutput();
			}
		}
		//-------------------------------------------------------------------------------
		// setupQuery: allocates the ADO and prepares a text command after
		// clearing the parameters
		//-------------------------------------------------------------------------------
		private void setupQuery() {
			allocateAdo(CVSExportLabel);
			dataLine = new StringBuilder();
			queryString = new StringBuilder();
			ado.clearParameters();
			// This parameter is not used in the query text; it is added only so the command has at
			// least one parameter.
			ado.AddInputParameter<int>("dummy", 0);
			ado.CmdType = CommandType.Text;
		}
		//-------------------------------------------------------------------------------
		// finishQuery: Finish building the select statement to obtain all records from table
		//-------------------------------------------------------------------------------
		private void finishQuery(string schemaName, string tableName, string colAlias) {
			queryString.Insert(0, "select ");
			// The table alias is added here without brackets, but the column references use the
			// bracketed form.
			queryString.Append(" from " + quoteName(schemaName) + "." + quoteName(tableName) + " " + colAlias);
		}
		//-------------------------------------------------------------------------------
		// quoteName: delimits an identifier so it cannot alter the statement
		//-------------------------------------------------------------------------------
		private static string quoteName(string name) {
			if (string.IsNullOrEmpty(name)) {
				return name;
			}
			return "[" + name.Replace("]", "]]") + "]";
		}
		//-------------------------------------------------------------------------------
		// orderByList: builds the order by list from comma separated column names,
		// each optionally followed by asc or desc
		//-------------------------------------------------------------------------------
		private static string orderByList(string columns, string alias) {
			StringBuilder sb = new StringBuilder();
			foreach (string item in columns.Split(',')) {
				string col = item.Trim();
				string direction = string.Empty;
				// Only a last word of asc or desc, in any case, is taken as the direction. For
				// example, "Name desc" gives [Name] desc, while a name with spaces and no
				// direction is kept whole.
				int space = col.LastIndexOf(' ');
				if (space > 0) {
					string word = col.Substring(space + 1);
					if (word.Equals("asc", StringComparison.OrdinalIgnoreCase)) {
						direction = " asc";
						col = col.Substring(0, space).TrimEnd();
					} else if (word.Equals("desc", StringComparison.OrdinalIgnoreCase)) {
						direction = " desc";
						col = col.Substring(0, space).TrimEnd();
					}
				}
				// A name given in brackets is unwrapped first, so quoting it again does not double
				// the brackets.
				if (col.Length > 1 && col.StartsWith("[") && col.EndsWith("]")) {
					col = col.Substring(1, col.Length - 2).Replace("]]", "]");
				}
				if (sb.Length > 0) {
					sb.Append(", ");
				}
				sb.Append(alias + "." + quoteName(col) + direction);
			}
			return sb.ToString();
		}
		//-------------------------------------------------------------------------------
		// methods used to build the query's parts
		//-------------------------------------------------------------------------------
		private void addOrderBy(StringBuilder sb, string colAlias) {
			if (OrderByColumns != null && OrderByColumns != string.Empty) {
				queryString.Append(" order by " + orderByList(OrderByColumns, colAlias));
			} else {
				// A table with no primary key and no order columns is exported with no order by
				// clause.
				if (sb.Length > 0) {
					sb.Insert(0, " order by ");
					queryString.Append(" " + sb.ToString() + ";");
				}
			}
		}
		private void addPkColumn(StringBuilder sb, int index, string colAlias) {
			if (metaData.TableColumns[index].isPkColumn) {
				if (sb.Length > 0) {
					sb.Append(DefaultDelimiter);
				}
				sb.Append(colAlias + "." + quoteName(metaData.TableColumns[index].ColumnName));
			}
		}
		//-------------------------------------------------------------------------------
		// methods to manage created and destroy the shadow ADO and DAL
		//-------------------------------------------------------------------------------
		private void allocateAdo(String adoLabel) {
			ado = d.phdSqlDalCl.CreatePhdSqlDal(adoLabel, connStr);
		}
		private void disposeAdo(String adoLabel) {
			d.phdSqlDalCl.DestroyPhdSqlDal(adoLabel);
		}
	}
}
