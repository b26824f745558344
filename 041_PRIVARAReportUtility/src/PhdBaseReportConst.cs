/*
 * String constants for the report utility: the XML element names looked up in the parsed command
 * line, destination names and their file extensions, the stored procedure and parameter used to
 * delete report data, the output subdirectory and the registry key read for connection defaults.
 */
using System;

namespace PRIVARA.ReportUtility
{
  public static class PhdBaseReportConst
  {
    public const    string reportMutex = "reportMutex";
    public const    string cmdStartPath = @"/PhdReports/Start/DatabaseServer";
    public const    string destinationPreview = "Preview";
    /// <summary>
    /// Appended directly to the current directory path, so it keeps its leading backslash.
    /// </summary>
    public const    string reportSubDirectory = @"\Reports";
    public const    string srvNameNode = "DatabaseServer";
    public const    string dbNameNode = "DatabaseName";
    public const    string userNameNode = "DatabaseUser";
    public const    string pwNameNode = "DatabasePassword";
    public const    string caseIdNameNode = "CaseId";
    public const    string guidNameNode = "Guid";
    public const    string destinationNameNode = "Destination";
    public const    string reportDatabaseName = "PhdReports";
    public const    string reportIdNameNode = "ReportId";
    public const    string reportNamesIdNode = "ReportNamesId";
    public const    string reportThemeNameNode = "Theme";
    /// <summary>
    /// Run as a stored procedure, with reportDeleteParamName carrying the ReportId value as an
    /// Int32.
    /// </summary>
    public const    string reportDeleteSp = "PhdReports.PhdRpt.DeleteReportContorl";
    public const    string reportDeleteParamName = "@inReportControlId";
    public const    string pdfDestination = "PDF";
    public const    string xlsDestination = "ExcelXls";
    public const    string XlsxDestination = "ExcelXlsx";
    public const    string printerDestination = "Printer";
    public const    string previewDestination = "Preview";
    public const    string pdfExt = ".pdf";
    public const    string xlsExt = ".Xls";
    public const    string XlsxExt = ".Xlsx";
    public const    string registryKey = @"HKEY_CURRENT_USER\SOFTWARE\PRIVARA Consultants\SqlUnitTest\Sql_Values";
  }
}
