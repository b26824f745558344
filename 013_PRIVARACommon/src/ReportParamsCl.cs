namespace PRIVARA.Common
{
    /// <summary>
    /// Carries the connection string, the title and any extra objects handed to a report.
    /// </summary>
    public class ReportParamsCl
    {
        public string connStr;
        public string TitleStr;  // Will be the Report Title but can vary with the way it is used
        public object[] rptObjects;


    }
}
