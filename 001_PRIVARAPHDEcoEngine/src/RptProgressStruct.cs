namespace PRIVARA.PHD.EcoEngine
{
    /// <summary>
    /// Report engine progress info
    /// </summary>
    public struct ReportProgressStruct
    {
        public ReportProgressStruct(int reportId, string label)
        {
            this.reportId = reportId;
            this.label = label;
            progressCount = 0;
            progressTotalCount = 0;
        }

        /// <summary>
        /// Value type, so each update passed along is copied.
        /// </summary>
        public int reportId;
        public string label;
        public int progressCount; // done so far, out of progressTotalCount
        public int progressTotalCount;
    }
}
