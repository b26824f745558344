using System;

namespace PRIVARA.Graphics.Projections
{
    /// <summary>
    /// The span of a forecast segment; its property names are the binding paths of the ribbon's
    /// segment date editors.
    /// </summary>
    public class ProjectionSegment
    {
        public DateTime BegDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
