namespace PRIVARA.Graphics.ViewModels
{
    /// <summary>
    /// Batch printing of graphs for reports.
    /// </summary>
    public partial class BatchPrintGraphViewModel
    {
        /// <summary>
        /// Serialises the reads of production history and cached segment values between the
        /// interactive graphs and a batch print running on another thread.
        /// </summary>
        public static readonly object ThreadLock = new object();
    }
}
