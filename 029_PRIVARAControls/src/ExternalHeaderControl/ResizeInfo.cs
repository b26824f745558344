/*
 * Holds one header drag's state: the resized field and presenter, the pointer X at press, and the
 * minimum and starting widths.
 */
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Controls.ExternalHeaderControl
{
    public class ResizeInfo
    {
        public Field Field { get; set; }
        public ContentPresenter Presenter { get; set; }
        public double StartPositionX { get; set; }
        public double MinimumFieldWidth { get; set; }
        public double OriginalFieldWidth { get; set; }
    }
}
