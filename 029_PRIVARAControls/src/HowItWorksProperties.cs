using System.Windows;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Where and how one how-it-works note is drawn: its group, its text, and the stem that points
    /// from the text to the element (or to an item of the grid or tree the element sits in).
    /// </summary>
    public class HowItWorksProperties
    {
        public string GroupName { get; set; } = "default";
        public string Text { get; set; } = string.Empty;

        public HowItWorksItemSelectors ItemSelector { get; set; } = HowItWorksItemSelectors.NotAnItem;
        public HowItWorksItemsHostTypes ItemItemsHostType { get; set; } = HowItWorksItemsHostTypes.NotAnItem;

        /// <summary>The edge of the element the stem starts from.</summary>
        public HowItWorksPositions StemPosition { get; set; } = HowItWorksPositions.Bottom;
        public HowItWorksDirections StemDirection { get; set; } = HowItWorksDirections.Down;
        /// <summary>Where along the edge the stem starts, from 0 (left or top) to 1.</summary>
        public double StemRatioRightOrDown { get; set; } = .5;
        /// <summary>Offset of the stem from the element's edge, as a share of the element's size.</summary>
        public double StemPositionOffsetRatio { get; set; }
        public double StemLength { get; set; } = 20;

        public TextAlignment TextAlignment { get; set; } = TextAlignment.Left;
        /// <summary>Where the text sits against the stem, from 0 (text left of it) to 1.</summary>
        public double TextRatioRightOrDown { get; set; } = .5;
        /// <summary>Widest the text may be; 0 leaves it on one line.</summary>
        public double TextMaxWidth { get; set; }
        public double TextSize { get; set; } = 12;
    }

    /// <summary>
    /// The grid record or tree item that a how-it-works note on an item points at, and its host.
    /// </summary>
    public class HowItWorksItemInfo
    {
        public DependencyObject Element { get; set; }
        public object ItemContainer { get; set; }
        public object ItemItemsHost { get; set; }
    }
}
