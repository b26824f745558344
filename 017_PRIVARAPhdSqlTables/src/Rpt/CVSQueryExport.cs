using System;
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
    /// Exports the result set pulled from an open query.
    /// First you create the object via individual cells, then you pass that object to 
    /// a query to be executed.  Hte data from the query is then saved to the CSV file.
    /// It has no actual knowledge what is in the query. It simply extracts one column
    /// from every line.
    /// </summary>
    public class CVSQueryExport : CSVExport
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CVSQueryExport"/> class.
        /// </summary>
        /// <param name="connStr"></param>
        public CVSQueryExport(PhdSqlConnStrCl connStr) : base(connStr) { }

        /// <summary>
        /// Exports the specified query to the report folder, and can start the export output file.
        /// </summary>
        /// <param name="queryName">Name of the query.</param>
        /// <param name="query">The query.</param>
        /// <param name="outFilePath">The file path where the CVS file goes.</param>
        /// <returns></returns>
        public bool CVSExport(string queryName, string query, string outFilePath)
        {
            // Opens the finished file in the default viewer by default.
            return CVSExport(queryName, query, outFilePath, true);
        }

        /// <summary>
        /// Exports the specified query to the report folder, and can start the export output file.
        /// </summary>
        /// <param name="queryName">Name of the query.</param>
        /// <param name="query">The query.</param>
        /// <param name="outFilePath">The file path where the CVS file goes.</param>
        /// <param name="startCvsReader">if set to <c>true</c> [start CVS reader].</param>
        /// <returns></returns>
        public bool CVSExport(string queryName, string query, string outFilePath, bool startCvsReader)
        {
            bool retSt = true;

            TableMetaData metaData = new TableMetaData(connStr);

            // The DAL is registered under the shared CVSExportLabel and released further down
            // under that same label.
            ado = phdSqlDalCl.CreatePhdSqlDal(CVSExportLabel, connStr);
            // For the folder "C:\out" and the query name "Q1", this gives the path
            // "C:\out\Q1.csv".
            outputPath = outFilePath + @"\" + queryName + DefaultExtesion;
            retSt = OpenOutputFile();
            if (retSt)
            {
                // A failed query returns false, so the viewer is not opened on the file.
                retSt = ReadQuery(query);
                CloseOutputFile();
            }

            phdSqlDalCl.DestroyPhdSqlDal(CVSExportLabel);

            if (retSt && startCvsReader)
                retSt = StartReader();
            
            return retSt;
        }

        /// <summary>
        /// Reads the query and prepares it for export.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        protected bool ReadQuery(string query)
        {
            bool retSt = true;

            setupRead(query);

            try
            {
                ado.openConnection();
                ado.ExecuteReader();
                // The first row is read before processRead, so when the query returns no rows the
                // file gets no header either.
                if (ado.Read())
                    processRead();
            }
            catch (Exception excp)
            {
                errorMessage = "Unable to execute the query input. System Error -> " + excp.Message;
                retSt = false;
            }
            finally
            {
                // The connection is closed only if it is still open, so a connection that never
                // opened is left as it is.
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }

            return retSt;
        }

        /// <summary>
        /// This could potentially have very weird returns if the record lengths are different.
        /// This can only be used with output of a simple query of the query result.
        /// If the query should have an alias so teh sytem recognized the column name,
        /// </summary>
        private void processRead()
        {
            int numberCols = ado.NumberColumns();
            if (numberCols > 0)
            {
                // Column names and types come from the reader, so they stay correct whatever the
                // query selects.
                writeHeaderLine(CreateHeader(numberCols));
                // writeDataLines starts on the row the reader is already positioned on, so it must
                // be called after a successful Read.
                writeDataLines(numberCols);
            }
        }

        /// <summary>
        /// Setups the read.
        /// </summary>
        /// <param name="query">The query.</param>
        private void setupRead(string query)
        {
            ado.clearParameters();
            // A parameter named dummy is added to every query, whether or not the query text
            // refers to it.
            ado.AddInputParameter<Int32>("dummy", 0);
            ado.CmdType = CommandType.Text;
            ado.CmdText = query;
        }

        /// <summary>
        /// Writes the data lines.
        /// </summary>
        /// <param name="numberCols">The number cols.</param>
        protected void writeDataLines(int numberCols)
        {
            bool reading = true;

            dataLine = new StringBuilder();
            // Start writing the rest of the file.
            while (reading)
            {
                for (int index = 0; index < numberCols; index++)
                    FormatDataColumn(ado, index);

                writeOutput();
                // The loop is shaped as do-while because the current row was read earlier, in
                // ReadQuery.
                reading = ado.Read();
            }
        }

        /// <summary>
        /// Creates the header from the returned record names.
        /// </summary>
        /// <param name="numberColumns">The number columns.</param>
        /// <returns></returns>
        protected string CreateHeader(int numberColumns)
        {
            StringBuilder sb = new StringBuilder();
            for (int index = 0; index < numberColumns; index++)
            {
                // The size passed as 60 is ignored by the base formatter.
                FormatHeaderColumn(ado.GetName(index), ado.GetDataTypeName(index), 60, sb);
            }
            return sb.ToString();
        }

    }
}
