/*
 * Contract for a surface that controls are dropped onto. It holds the selected object and tab
 * index, adds controls, optionally into a child container, manages selection, and reports its
 * position and a loading flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls.Windows.Interfaces
{
	public interface IDragAndDropSurface
	{
		DependencyObject SelectedObject { get; set; }

		void AddControlToSurface(UIElement control, ItemsContainer childItemsContainer = null);
		void UnselectAllObjects();
		int SelectedTabIndex { get; set; }
		void CheckObjectState(DependencyObject objectToSelect, bool addToExistingSelection = false, bool isSelectAll = false);
		Point GetSurfacePosition();

		ItemsControl Surface { get; }
		bool Loading { get; set; }
	}
}
