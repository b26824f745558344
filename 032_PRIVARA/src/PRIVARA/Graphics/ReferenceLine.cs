using System.Collections.Generic;
using System.Windows.Media;
using PRIVARA.Common;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// A slope reference line of one x-axis style: its end points in graph data units and the
    /// record state of its stored copy.
    /// </summary>
    public class ReferenceLine
    {
        public ReferenceLine(string name, ReferenceLineType lineType)
            : this(name, lineType, new List<double>(), new List<double>())
        {
        }

        public ReferenceLine(string name, ReferenceLineType lineType, List<double> xValues, List<double> yValues)
        {
            Name = name;
            LineType = lineType;
            XValues = xValues;
            YValues = yValues;
        }

        public string Name { get; }
        public ReferenceLineType LineType { get; }
        public RTXAxisStyleEnum XAxisType { get; set; }
        public List<double> XValues { get; }
        public List<double> YValues { get; }

        /// <summary>A line has data once both of its value lists hold points.</summary>
        public bool HasData => XValues.Count > 0 && YValues.Count > 0;

        /// <summary>The line selected for editing.</summary>
        public bool HasFocus { get; set; }

        /// <summary>Fill of the line's shaded indicator region (purple, mostly transparent).</summary>
        public Brush IndicatorFill { get; set; } = new SolidColorBrush(Color.FromArgb(24, 128, 0, 128));

        public RecordStatus Status { get; set; }
    }
}
