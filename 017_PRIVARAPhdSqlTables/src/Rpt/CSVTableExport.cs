using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Rpt
{
    /// <summary>
    /// CSVTableExport class provides the common attributes for the export of the data from one or more tables into
    /// a CVS format.  It allows a user to take a selected set of report run case results and export them to a flat
    /// file that can be imported into a spread sheet or other data storage method for analysis.
    /// 
    /// The attribute orderByColumn is the set of columns that are used as a order by clause on the output.  This will
    /// enable you to sort the report's results as you see fit.  It will add a comma separated list of columns to the
    /// end of the query that is generated to select all the data from the table.
    /// 
    /// The attribute csvJoin allows you to pass a StringBuilder with the entire join portion of the query, with all of the inner
    /// joins required to get those additional columns that are required to be output along with the tables in the states
    /// reference porition.
    /// 
    /// The attribute csvSelect allows you to pass a TableMetaDataStuct list with the names of additional columns from the
    /// the csvJoin. Use the alias required in the join in the names.
    /// </summary>
    public class CSVTableExport : CSVExport
    {
        protected StringBuilder queryString;
        protected string orderByColumns;
        /// <summary>
        /// Alias of the base table in the built query; it must match the " rce " alias in the from
        /// clause.
        /// </summary>
        const string caseEcoAlias = "rce.";
        /// <summary>
        /// Alias the joined columns are read through; the csvJoin text has to give its joined table
        /// this alias.
        /// </summary>
        public const string csvAlias = "csv.";
        public const string csvFileExt = ".csv";
        protected TableMetaData metaData;
        public StringBuilder csvJoin;
        public List<TableMetaDataStruct> csvSelect;
        protected string databaseName;

        public CSVTableExport(PhdSqlConnStrCl connStr) : base(connStr) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CSVTableExport"/> class.
        /// </summary>
        /// <param name="srvName">Name of the SRV.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="sb">The csvJoin.</param>
        /// <param name="l">The csvSelect.</param>
        public CSVTableExport(string srvName, string databaseName, StringBuilder sb, List<TableMetaDataStruct> l) : this(srvName, databaseName) 
        {
            csvJoin = sb;
            csvSelect = l;
            // The chained constructor has already set databaseName, so this assignment repeats
            // that value.
            this.databaseName = databaseName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CSVTableExport"/> class.
        /// </summary>
        /// <param name="srvName">Name of the SRV.</param>
        /// <param name="databaseName">Name of the database.</param>
        public CSVTableExport(string srvName, string databaseName)
        {
            // Setup connection to the database for the database provided with integrated security.
            connStr = new PhdSqlConnStrCl(srvName, databaseName, true);
            // The connection string is built for integrated security; the user-id overload turns
            // it off afterwards.
            connStr.IntegratedSecurity = true;
            this.databaseName = databaseName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CSVTableExport"/> class.
        /// </summary>
        /// <param name="srvName">Name of the SRV.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="pw">The pw.</param>
        public CSVTableExport(string srvName, string databaseName, string userId, string pw) : this(srvName, databaseName)
        {
            // Setup connection to the database for the database provided with database security. USes the userId and password provided.
            // Otherwise this is the same as in the overloaded constructor.
            connStr.UserName = userId;
            connStr.PassW = pw;
            connStr.IntegratedSecurity = false;
        }

        /// <summary>
        /// Exports the data from the table provided in the params to a csv file that can be imported into 
        /// a spreadsheet for additional analysis, and starts the reader for the output file.
        /// Link to Excel may not work with dates on anything other than the default configuration.
        /// </summary>
        /// <param name="tableName">Name of the table to export.</param>
        /// <param name="outpath">Path where t write the results of the export out to.</param>
        /// <param name="filename">The filename for the export.</param>
        /// <returns></returns>
        public bool CVSExport(string schemaName, string tableName, string outpath, string filename, int reportId)
        {
            return CVSExport(schemaName, tableName, outpath, filename, true, reportId);
        }

        /// <summary>
        /// Exports the data from the table provided in the params to a csv file that can be imported into 
        /// a spreadsheet for additional analysis.
        /// Link to Excel may not work with dates on anything other than the default configuration.
        /// </summary>
        /// <param name="tableName">Name of the table to export.</param>
        /// <param name="outPath">Path where t write the results of the export out to.</param>
        /// <param name="fileName">The filename for the export.</param>
        /// <param name="startCvsReader">if set to <c>true</c> [start CVS reader].</param>
        /// <returns></returns>
        public bool CVSExport(string schemaName, string tableName, string outPath, string fileName,
            bool startCvsReader, int reportId)
        {
            // The path is "outPath\fileName" plus the extension set in DefaultExtesion.
            outputPath = outPath + @"\" + fileName + DefaultExtesion;
            // If we have any problem reading the table, we should abort.
            bool retCode = OpenOutputFile();
            if (retCode)
            {
                retCode = metaDataRead(schemaName, tableName, databaseName);
                if (retCode)
                {
                    processHeaderLine();
                    retCode = writeDataLines(schemaName, tableName, reportId);
                }
                // Runs whether or not the metadata read or the row writing succeeded.
                CloseOutputFile();
            }
            if (retCode)
                if (startCvsReader)
                    retCode = StartReader();

            return retCode;
        }

        /// <summary>
        /// Reads the meta data and fills out the attributes for the class.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        protected bool metaDataRead(string schemaName, string tableName, string dbName = "")
        {
            // The metadata connection uses only server and database labels, so it does not take
            // the user and password set on connStr.
            metaData = new TableMetaData(connStr.SrvLabel, connStr.DataBaseLabel);
            // Get the metadata for the base table.
            metaData.ReadColumns(schemaName, tableName, dbName);
            // A table with no columns counts as a failure, so the file is left empty and the
            // viewer is never started.
            if (metaData.TableColumns.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Processes the header line.
        /// </summary>
        /// <returns></returns>
        protected bool processHeaderLine()
        {
            bool retCode = true;
            string hdrLine = formatHeader();
            writeHeaderLine(hdrLine);
            return retCode;
        }

        protected bool writeDataLines(string schemaName, string tableName, int reportId)
        {
            int index;
            bool retCode = true;
            int numberColumns;

            StringBuilder orderByClause = new StringBuilder();
            dataLine = new StringBuilder();
            // Setup for input of all contents in the table. Now query it for all columns and all rows in the table;
            ado = phdSqlDalCl.CreatePhdSqlDal(CVSExportLabel, connStr);
            buildQuery(schemaName, tableName, reportId);

            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.CmdText = queryString.ToString();

            try
            {
                ado.openConnection();
                ado.ExecuteReader();
                numberColumns = ado.NumberColumns();

                // Start writing the rest of the file.
                while (ado.Read())
                {
                    for (index = 0; index < numberColumns; index++)
                        FormatDataColumn(ado, index);

                    writeOutput();
                }
            }
            catch (Exception excp)
            {
                errorMessage = "Unable to read the requested table. System Error -> " + excp.Message;
                retCode = false;
            }
            finally
            {
                // Closed unconditionally, unlike the query export, which first checks the
                // connection state.
                ado.closeConnection();
                phdSqlDalCl.DestroyPhdSqlDal(CVSExportLabel);
            }

            return retCode;
        }

        /// <summary>
        /// Builds the query that will be used to generate the output for this export.
        /// </summary>
        /// <param name="schemaName">Name of the schema.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="reportId">The report id.</param>
        protected void buildQuery(string schemaName, string tableName, int reportId)
        {
            queryString = new StringBuilder();
            StringBuilder orderByClause = new StringBuilder();
            // This is for the Rosetta Stone input, in which the 1st column is an alias for the unique ID for the 
            // Rosetta. This will need to be replaced with the [Unique ID] column
            if (metaData.TableColumns[0].ColumnName == "ReportRunCaseId")
                queryString.Append("isnull(" + caseEcoAlias + metaData.TableColumns[0].ColumnName + ", " + csvAlias + "[case id])");
            else
                queryString.Append(caseEcoAlias + metaData.TableColumns[0].ColumnName);
            // The addition of the addiditonal columns provided in the csvSelect structure
            if (csvSelect != null)
            {
                for (int index = 0; index < csvSelect.Count; index++)
                {
                    if (queryString.Length > 0)
                        queryString.Append(DefaultDelimiter);

                    // Only the first added column is wrapped in brackets here; the others must
                    // already be bracketed as names in csvSelect.
                    if (index == 0)
                        queryString.Append(csvAlias + "[" + csvSelect[index].ColumnName.Trim() + "]");
                    else if (csvSelect[index].ColumnName == "[Unique ID]")
                        queryString.Append("'''' +" + csvAlias + csvSelect[index].ColumnName.Trim() + " + ''''" );
                    else
                        queryString.Append(csvAlias + csvSelect[index].ColumnName.Trim());
                }
            }
            
            // And the rest of the columns required for the results.
            // This MUST account for data type translation, as it will not work with null values
            // or odd formats in the database.  For example, null values cannot work with a Rosetta Stone bit value, and must be
            // a esult of a character. For floats, it must be converted to a fixed character value.
            for (int index = 1; index < metaData.TableColumns.Count; index++)
            {
                if (queryString.Length > 0)
                    queryString.Append(DefaultDelimiter);

                switch (metaData.TableColumns[index].DataType)
                {
                    case "date":
                        // Dates and ints are cast to varchar and nulls turned into '', so a
                        // missing value comes out as an empty field and not a reader error.
                        queryString.Append("isnull(cast(" + caseEcoAlias + metaData.TableColumns[index].ColumnName + " as varchar(15)), '')");
                        break;
                    case "int":
                        queryString.Append("isnull(cast(" + caseEcoAlias + metaData.TableColumns[index].ColumnName + " as varchar(10)), '')");
                        break;
                    default:
                        queryString.Append(caseEcoAlias + metaData.TableColumns[index].ColumnName);
                        break;
                }
            }
            // The sort key uses the alias rcl, which has to be defined in the csvJoin text.
            if (csvJoin != null)
                orderByClause.Append(" order by rcl.sortId");

            // Schema and table names are quoted, while column names and csvJoin text go into the
            // query as they are.
            queryString.Append(" from " + QuoteIdentifier(schemaName) + "." + QuoteIdentifier(tableName) + " rce ");
            // Get the join and process it, replacing the #rptTableCol# and #rptId# fields on the way.
            if (csvJoin != null)
            {
                // #rptTableCol# becomes rce.ReportRunCaseId and #rptId# becomes the report id
                // number.
                queryString.Append(csvJoin.ToString().Replace("#rptTableCol#", caseEcoAlias + "ReportRunCaseId").Replace("#rptId#", reportId.ToString()));
            }

            // The select keyword is added last, once the column list has been built.
            queryString.Insert(0, "select ");
            queryString.Append(" " + orderByClause.ToString());

        }

        /// <summary>
        /// Wraps a schema or table name in brackets, accepting names that are already bracketed.
        /// </summary>
        /// <param name="name">The schema or table name.</param>
        /// <returns>The bracketed name.</returns>
        private static string QuoteIdentifier(string name)
        {
            string trimmed = (name ?? string.Empty).Trim();
            if (trimmed.Length >= 2 && trimmed.StartsWith("[") && trimmed.EndsWith("]"))
                trimmed = trimmed.Substring(1, trimmed.Length - 2).Replace("]]", "]");
            return "[" + trimmed.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Formats the header line.
        /// </summary>
        /// <returns></returns>
        protected string formatHeader()
        {
            StringBuilder header = new StringBuilder();
            // The header order has to match buildQuery: column 0, then the csvSelect columns, then
            // table columns 1 onward.
            FormatHeaderColumn(metaData.TableColumns[0], header);

            if (csvSelect != null)
            {
                for (int i = 0; i < csvSelect.Count; i++)
                {
                    FormatHeaderColumn(csvSelect[i], header);
                }
            }

            for (int i = 1; i < metaData.TableColumns.Count; i++)
                FormatHeaderColumn(metaData.TableColumns[i], header);

            return header.ToString();
        }
    }

}
