namespace PRIVARA.Graphics
{
    /// <summary>
    /// X-axis limits a graph build is asked to use: start year and span for rate-time graphs,
    /// cumulative minimum and maximum for rate-cum graphs. They are used only when ForceXAxisValues
    /// is set.
    /// </summary>
    public class BuildGraphOptions
    {
        public bool ForceXAxisValues { get; set; }
        public int RTStartYear { get; set; }
        public int RTNumberOfYears { get; set; }
        public double RCMinX { get; set; }
        public double RCMaxX { get; set; }
    }
}
