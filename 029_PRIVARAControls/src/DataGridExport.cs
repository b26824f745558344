/*
 * Exports the records of an Infragistics XamDataGrid to a file the user picks in a save dialog,
 * and the file's extension chooses the writer. Excel formats go through DataPresenterExcelExporter
 * asynchronously, so the busy cursor set before that call is cleared in the ExportEnded handler,
 * which also reports a cancelled export. CSV and tab-delimited text are built synchronously from a
 * header of column labels followed by text from DataGridClipboardData, then written in one call.
 * Errors are shown through DialogService, and Dispose detaches the exporter handlers and drops
 * both references.
 */
using System;
using System.IO;
using System.Text;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.ExcelExporter;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using Microsoft.Win32;

namespace PRIVARA.Controls
{
    public class DataGridExport
    {
        /// <summary>
        /// The data presenter to export.
        /// </summary>
        private XamDataGrid _dataPresenter;

        /// <summary>
        /// The exporter used during the export process.
        /// </summary>
        private DataPresenterExcelExporter _excelExporter;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridExport"/> class.
        /// </summary>
        public DataGridExport(XamDataGrid dataPresenter)
        {
            _dataPresenter = dataPresenter;
            // The exporter is created once per instance and its handlers stay attached until
            // Dispose, which nulls both fields, so Export is only usable before Dispose.
            _excelExporter = new DataPresenterExcelExporter();
            _excelExporter.ExportEnded += OnExporterExportEnded;
            _excelExporter.ExportStarted += OnExporterExportStarted;
        }

        /// <summary>
        /// Releases the data presenter and detaches from the exporter.
        /// </summary>
        public void Dispose()
        {
            _dataPresenter = null;
            if (_excelExporter != null)
            {
                _excelExporter.ExportEnded -= OnExporterExportEnded;
                _excelExporter.ExportStarted -= OnExporterExportStarted;
                _excelExporter = null;
            }
        }

        /// <summary>
        /// The title, or "Data Export" when it is null or empty, becomes the suggested file name
        /// with .xlsx added, e.g. "Cases" suggests "Cases.xlsx". The dialog caption falls back to
        /// "Export".
        /// </summary>
        public void Export(string title)
        {
            // If no name is submited
            string dataFileName = title;
            if (string.IsNullOrEmpty(dataFileName))
            {
                dataFileName = "Data Export";
            }

            dataFileName += ".xlsx";

            // Show a save dialog to indicate where the workbook has to be saved
            string exportFileName = DialogService.Instance.SelectSaveFile(
                "Excel Workbook (*.xlsx)|*.xlsx|" +
                "Excel 97-2003 Workbook (*.xls)|*.xls|" +
                "CSV (Comma delimited) (*.csv)|*.csv|" + 
                "Text (Tab delimited) (*.txt)|*.txt", dataFileName, 
                string.IsNullOrEmpty(title) ? "Export" : title);

            // If no file is selected, abort export
            if (string.IsNullOrEmpty(exportFileName)) return;

            dataFileName = exportFileName;

            // If the file name is empty, abort export
            if (string.IsNullOrEmpty(dataFileName)) return;

            // Find the workbook format is based on the file extension
            string ext = System.IO.Path.GetExtension(dataFileName);
            // A chosen path with no extension ends the export without any message.
            if (string.IsNullOrEmpty(ext)) return;
            
            // The extension is lowercased, so "REPORT.XLSX" still matches ".xlsx". Any extension
            // other than the four in the filter ends the export without writing anything.
            switch(ext.ToLowerInvariant())
            {
                case ".xlsx":
                    ExportToExcel(dataFileName, false);
                    break;
                case ".xls":
                    ExportToExcel(dataFileName, true);
                    break;
                case ".csv":
                    ExportToTextFile(dataFileName, true);
                    break;
                case ".txt":
                    ExportToTextFile(dataFileName);
                    break;
                default: return;
            }
        }

        private void ExportToExcel(string exportFileName, bool useOlderFormat)
        {
            MouseManager.SetCursor(true);

            // ExportAsync returns before the file is written, so the cursor stays busy until
            // OnExporterExportEnded resets it. That handler shows a cancelled export as an error.
            _excelExporter.ExportAsync(_dataPresenter, exportFileName, useOlderFormat ? Infragistics.Documents.Excel.WorkbookFormat.Excel97To2003 : Infragistics.Documents.Excel.WorkbookFormat.Excel2007);
        }

        private void ExportToTextFile(string exportFileName, bool isCvs = false)
        {
            MouseManager.SetCursor(true);

            // Only the first DataRecord's cells make the header, because headerAppended is set
            // after that record and suppresses labels for every later one.
            bool headerAppended = false;
            StringBuilder clipboard = new StringBuilder();
            char delimiter = isCvs ? ',' : '\t';
            DataGridClipboardData allData = new DataGridClipboardData();
            foreach (Record dataRecord in _dataPresenter.Records)
            {
                DataRecord record = dataRecord as DataRecord;
                // Records that are not DataRecord instances are skipped and add neither header
                // labels nor a row.
                if (record != null)
                {
                    
                    // AddRow is called for every data record, so allData gathers all the rows that
                    // follow the header in the output.
                    DataGridClipboardRowData recordData = allData.AddRow(record);
                    foreach (DataGridClipboardCellData ccData in recordData.CellData)
                    {
                        if (!headerAppended)
                        {
                            // A delimiter goes before each label except the first, so labels A, B
                            // and C become "A,B,C" for CSV or tab-separated text otherwise.
                            if (clipboard.Length > 0)
                                clipboard.Append(delimiter);
                            clipboard.Append(ccData.ColumnLabel == null ? string.Empty : ccData.ColumnLabel.Trim());
                        }
                    }

                    headerAppended = true;
                }
            }
            // The line break is added only when header text was written. With no labels, the file
            // starts directly with the data.
            if (clipboard.Length>0)
                clipboard.Append("\r\n");
            try
            {
                clipboard.Append(isCvs ? allData.GetCommaSeparatedString(false, false) : allData.GetTabSeparatedString(false, false));
                // WriteAllText replaces an existing file. A failure while building or writing the
                // text is shown to the user, and finally resets the cursor either way.
                System.IO.File.WriteAllText(exportFileName, clipboard.ToString());
            }
            catch (Exception exc)
            {
               ShowExportError(exc);
            }
            finally
            {
                MouseManager.SetCursor(false);
            }
        }

        private static void ShowExportError(Exception exc)
        {
            // The cursor is reset here too, because this method is also reached from the
            // asynchronous Excel path through OnExporterExportEnded.
            MouseManager.SetCursor(false);
            string msg = "An error has caused the export to fail.";
            string ereMsg = GetExcecptionMessage(exc);
            // Details go on a new line only when GetExcecptionMessage returns text. A null
            // exception gives just the generic message.
            if (!string.IsNullOrEmpty(ereMsg)) msg += string.Format("\n{0}", ereMsg);
            DialogService.Instance.ShowMessage(msg, "Grid Editor Export Error");
        }

        private static string GetExcecptionMessage(Exception exc)
        {
            if (exc == null) return null;
            return exc.ExceptionInfo(true);
        }

        #region DataPresenterExcelExporter Event Handlers

        private void OnExporterExportStarted(object sender, ExportStartedEventArgs e)
        {
            
        }

        private void OnExporterExportEnded(object sender, ExportEndedEventArgs e)
        {
            try
            {
                // A cancelled export without CancelInfo passes null, which still shows the generic
                // error message.
                if (e.Canceled) ShowExportError(e.CancelInfo?.Exception);
            }
            catch (Exception exc)
            {
                // A failure while showing the error is logged instead of escaping the event
                // handler. The finally block then clears the busy cursor.
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "DataGridExport.OnExporterExportEnded",
                    new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(),
                    exc.ExceptionInfo(true));
            }
            finally
            {
                MouseManager.SetCursor(false);
            }
        }

        #endregion
    }
}
