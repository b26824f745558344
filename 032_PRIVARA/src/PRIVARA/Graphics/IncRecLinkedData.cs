using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// An incremental or recompletion case linked to the graphed case, with how it is drawn. The
    /// draw flags are set per incremental by the graph, from the link flags of the case after it.
    /// </summary>
    public class IncRecLinkedData
    {
        public int CaseId { get; set; }
        public string CaseLabel { get; set; }
        public string CaseName { get; set; }
        public bool Display { get; set; }
        public Incr_RecomEnum IncrRecomp { get; set; }
        public int Tier { get; set; }
        public double SelectedOpacity { get; set; }
        public List<double> OpacityList { get; set; }
        public bool IsLinkedOnHistory { get; set; }
        public bool IsLinkedOnProjections { get; set; }
        public bool DrawHistory { get; set; }
        public bool DrawProjection { get; set; }
    }
}
