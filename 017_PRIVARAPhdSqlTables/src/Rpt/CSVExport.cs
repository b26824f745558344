using System;
using System.IO;
using System.Security;
using System.Data;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Rpt
{
    /// <summary>
    /// This class is to be used as a base class for the CSV export.  It contains the 
    /// functionality common for all CSV exporting.
    /// </summary>
    public class CSVExport
    {
        /// <summary>
        /// Relative folder under which exported CSV files are grouped; it carries a leading
        /// backslash and no drive, so callers prefix it with a root.
        /// </summary>
        public const string CvsDirectory = @"\reports\CSV";
        /// <summary>
        /// This is the default delimiter for the CSV output, but it is overridable.
        /// </summary>
        private string defaultDelimiter { get; set; }
        /// <summary>
        /// Appended to the file name to build the output path, e.g. folder "C:\out" and name "Q1"
        /// give "C:\out\Q1.csv".
        /// </summary>
        private string defaultExtension = ".csv";
        private const string IOErrorMsg = "Unable to create the directory for the CVS file. System Error -> ";
        private const string IODeleteErrorMsg = "Unable to delete the current CVS file. System Error -> ";

        /// <summary>
        /// Holds the text of the most recent failure; it is never reset here, so a later success
        /// can leave an older message in place.
        /// </summary>
        protected string errorMessage;
        protected const string CVSExportLabel = "CVSExport";
        protected IPhdAdo ado;
        private CultureInfo culture;
        private StreamWriter sw;

        protected string outputPath;
        protected StringBuilder dataLine;
        protected PhdSqlConnStrCl connStr;

        /// <summary>
        /// Initializes a new instance of the <see cref="CSVExport" /> class.
        /// </summary>
        public CSVExport()
        {
            // The header line uses this full value, comma plus space, while data lines use it
            // trimmed to a bare comma.
            defaultDelimiter = ", ";
            culture = System.Globalization.CultureInfo.CurrentCulture;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CSVExport" /> class.
        /// </summary>
        /// <param name="connStr">The connection string for this report data.</param>
        public CSVExport(PhdSqlConnStrCl connStr) : this()
        {
            this.connStr = connStr;
        }

        /// <summary>
        /// Gets the error message.  This will only be populated on the event of an error.
        /// Otherwise, it will be empty.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage
        {
            get { return errorMessage; }
        }

        /// <summary>
        /// Gets or sets the default CSV.
        /// </summary>
        /// <value>The default extesion.</value>
        protected string DefaultExtesion
        {
            get { return defaultExtension; }
            set { defaultExtension = value; }
        }

        /// <summary>
        /// Gets or sets the default delimiter.
        /// </summary>
        /// <value>The default delimiter.</value>
        protected string DefaultDelimiter
        {
            get { return defaultDelimiter; }
            set { defaultDelimiter = value; }
        }

        /// <summary>
        /// Determines whether [the output path] [can be found].
        /// </summary>
        /// <returns>
        ///   <c>true</c> the path can be found; otherwise, <c>false</c>.
        /// </returns>
        private bool doesPathExist()
        {
            // Checks only the folder part of outputPath, not the file itself.
            return Directory.Exists(Path.GetDirectoryName(outputPath));
        }

        /// <summary>
        /// Creates the path.
        /// </summary>
        /// <returns></returns>
        private bool createPath()
        {
            bool retCode;
            // For "C:\out\Q1.csv" this is "C:\out".
            string dirPart = Path.GetDirectoryName(outputPath);
            
            // In the case the path indicated in the output path is not found, it needs to be crated prior to 
            // open tfor writing.
            try
            {
                Directory.CreateDirectory(dirPart);
                // Success is confirmed by checking the folder again rather than trusting
                // CreateDirectory alone.
                retCode = doesPathExist();
            }
            catch (IOException ioExcp)
            {
                retCode = false;
                errorMessage = IOErrorMsg + " " + ioExcp.Message;
            }
            catch (UnauthorizedAccessException uaExcp)
            {
                retCode = false;
                errorMessage = IOErrorMsg + " " + uaExcp.Message;
            }
            catch (Exception excp)
            {
                retCode = false;
                errorMessage = IOErrorMsg + " " + excp.Message;
            }

            return retCode;
        }

        /// <summary>
        /// Deletes the output file.
        /// </summary>
        /// <returns></returns>
        protected virtual bool deleteOutputFile()
        {
            bool retCode = true;
            
            // If the file already exists, it will be deleted and re-populated
            if (File.Exists(outputPath))
            {
                try
                {
                    // In the case the file exists prior to opening for writing, it should be deleted prior to creating 
                    // a new file.
                    File.Delete(outputPath);
                }
                catch (IOException ioExcp)
                {
                    retCode = false;
                    errorMessage = IODeleteErrorMsg + " " + ioExcp.Message;
                }
                catch (Exception excp)
                {
                    retCode = false;
                    errorMessage = IODeleteErrorMsg + " " + excp.Message;
                }
            }

            return retCode;
        }

        /// <summary>
        /// Opens the output file.
        /// </summary>
        /// <returns></returns>
        protected virtual bool OpenOutputFile()
        {
            bool retCode = true;
            // First, make sure the path exists, then delete the output file prior to creating a new one.
            if (outputPath == null || outputPath == string.Empty)
            {
                errorMessage = "The output path for the file must be set before Open File is called.";
                return false;
            }
            // The existing file is deleted only when the folder already exists, since a newly
            // created folder cannot hold an old file.
            if (!doesPathExist())
                retCode = createPath();
            else
                retCode = deleteOutputFile();

            if (retCode)
            {
                // Now try to open a new file.
                try
                {
                    // This StreamWriter overwrites any file at outputPath, so a failed delete has
                    // already stopped the open before this point.
                    sw = new StreamWriter(outputPath);
                }
                catch (UnauthorizedAccessException Exp)
                {
                    retCode = false;
                    // Appends to any earlier message rather than replacing it, so text left from a
                    // previous failure can show up ahead of this one.
                    errorMessage += " " + Exp.Message;
                }
                catch (SecurityException Exp)
                {
                    retCode = false;
                    errorMessage += " " + Exp.Message;
                }
                catch (Exception Exp)
                {
                    retCode = false;
                    errorMessage += " " + Exp.Message;
                }
            }

            return retCode;
        }

        /// <summary>
        /// Closes the output file.
        /// </summary>
        protected virtual void CloseOutputFile()
        {
            // sw stays null when the open failed, so calling this after a failed open does
            // nothing.
            if (sw != null)
                sw.Close();
        }

        /// <summary>
        /// Writes a standard output line. Only override if a a deviation is required.
        /// It clears the dataLine field of the class after it has written the line out.
        /// </summary>
        protected virtual void writeOutput()
        {
            sw.WriteLine(dataLine.ToString());
            // Flushing after every line means rows already written stay on disk if a later row
            // throws.
            sw.Flush();

            // Clear the current line as we have written it out and we want to start a new line.
            dataLine.Remove(0, dataLine.Length);
        }

        /// <summary>
        /// Writes the header line.  This is a convenient way of observing
        /// the beginning of a new section in the output.
        /// </summary>
        /// <param name="line">The line.</param>
        protected virtual void writeHeaderLine(string line)
        {
            sw.WriteLine(line);
            sw.Flush();
        }

        /// <summary>
        /// Formats the header. You should override this based on the implementation of the inheriting class.
        /// </summary>
        /// <param name="columns">The columns.</param>
        /// <returns></returns>
        protected virtual string formatHeader(List<TableMetaDataStruct> columns)
        {
            return string.Empty;
        }

        /// <summary>
        /// Formats the header column.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="sb">The sb.</param>
        protected virtual void FormatHeaderColumn(TableMetaDataStruct column, StringBuilder sb)
        {
            // Brackets are removed so "[Unique ID]" shows in the header as "Unique ID".
            FormatHeaderColumn(column.ColumnName.Replace("[", "").Replace("]", ""), column.DataType,
                column.ColumnSize, sb);
        }

        /// <summary>
        /// Formats the header column.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="columnType">The type for the column in the database.</param>
        /// <param name="ColumnSize">The size of the column.</param>
        /// <param name="sb">The string buffer to add the column to.</param>
        protected virtual void FormatHeaderColumn(string column, string columnType, int ColumnSize, StringBuilder sb)
        {
            // A delimiter goes in before every column except the first one in the buffer.
            if (sb.Length > 0)
                sb.Append(DefaultDelimiter);

            switch (columnType)
            {
                case "varchar":
                case "char":
                    // Padding to the name's own length leaves it unchanged; ColumnSize is not used
                    // in this step.
                    sb.Append(column.PadRight(column.Length));
                    break;
                case "nvarchar":
                case "nchar":
                    sb.Append(column.PadRight(column.Length));
                    break;
                case "int":
                    sb.Append(column.PadRight(column.Length));
                    break;
                case "float":
                    sb.Append(column.PadRight(column.Length));
                    break;
                case "date":
                case "datetime":
                    sb.Append(column.PadRight(column.Length));
                    break;
                case "bit":
                    sb.Append(column.PadRight(column.Length));
                    break;
                // Column types outside this list add no name but still add a delimiter, matching
                // the empty field FormatDataColumn writes for them.
                default:
                    break;
            }
        }

        /// <summary>
        /// Format the output based on the column being read. Deviations form this are permitted
        /// by overriding this method in the inheriting class.
        /// </summary>
        /// <param name="ado">The ado.</param>
        /// <param name="index">The index.</param>
        protected virtual void FormatDataColumn(IPhdAdo ado, int index)
        {
            if (dataLine.Length > 0)
                dataLine.Append(defaultDelimiter.Trim());

            switch (ado.GetDataTypeName(index))
            {
                case "varchar":
                case "char":
                case "nchar":
                case "nvarchar":
                    // Text containing a comma is wrapped in double quotes so it stays one field;
                    // quote marks inside the text are not escaped.
                    string tempStr = ado.GetString(index).Trim();
                    if (tempStr.Contains(","))
                        dataLine.Append("\"" + tempStr.Trim() + "\"");
                    else
                        dataLine.Append(tempStr);
                    break;

                case "int":
                    // An int value of -1 is written as two spaces instead of the number.
                    if (ado.GetInt32(index) == -1)
                        dataLine.Append("  ");
                    else
                        dataLine.Append(ado.GetInt32(index).ToString());
                    break;

                case "float":
                    // Uses the current thread culture, so in a culture with a decimal comma the
                    // value adds an extra field.
                    dataLine.Append(ado.GetDouble(index).ToString());
                    break;

                case "date":
                case "datetime":
                    // The "d" format gives the short date of the current culture, for example
                    // 3/4/2024 under en-US.
                    dataLine.Append(ado.GetDateTime(index).ToString("d", culture));
                    break;

                case "bit":
                    dataLine.Append(ado.GetBoolean(index).ToString());
                    break;

                // Types not listed here add a delimiter and then an empty field.
                default:
                    break;

            }

        }

        /// <summary>
        /// Starts the currently registered reader for the .csv output file
        /// </summary>
        /// <returns></returns>
        protected bool StartReader()
        {
            bool retCode = true;

            try
            {
                // Opens the file in whatever application the shell has set for its extension.
                Process.Start(outputPath);
            }
            catch (FileNotFoundException ex)
            {
                errorMessage = "Unable to locate the requested file. System Error -> " + ex.Message;
                retCode = false;
            }
            catch (Exception ex)
            {
                errorMessage = "Unable to start the default application. System Error -> " + ex.Message;
                retCode = false;
            }

            return retCode;
        }
    }
}
