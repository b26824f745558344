/*
 * Supplies the drop-position indicators for control drag-and-drop by finding the Rectangle
 * elements, named by the base class's indicator names, in the target control's visual tree.
 */
using System.Windows;
using System.Windows.Shapes;
using PRIVARA.Behaviors.DragDropNew;
using PRIVARA.Utilities;

namespace PRIVARA.Controls.ReportDataManager
{
	public class BatchReportDropBehavior:ControlDropBehavior
	{
        protected override FrameworkElement GetAboveIndicator()
		{
			return TargetControl.FindVisualChildByName<Rectangle>(AboveDropIndicatorName);
		}

		protected override FrameworkElement GetBelowIndicator()
		{
			return TargetControl.FindVisualChildByName<Rectangle>(BelowDropIndicatorName);
		}
    }
}
