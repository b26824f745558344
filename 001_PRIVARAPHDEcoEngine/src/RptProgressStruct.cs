namespace PRIVARA.PHD.EcoEngine
{
    /// <summary>
    /// Report engine progress info
    /// </summary>
    public struct RptProgressStruct
    {
        /// <summary>
        /// Value type, so each update passed along is copied.
        /// </summary>
        public int reportId;
        public int progressPct; // number between 0 and 100
    }
}
