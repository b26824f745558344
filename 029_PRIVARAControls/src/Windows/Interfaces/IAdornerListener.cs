using System.Collections.ObjectModel;
using System.Windows;
using PRIVARA.Controls.Windows.Surface;

namespace PRIVARA.Controls.Windows.Interfaces
{
	/// <summary>
	/// Puts the design adorners (selection, lock and grid handles) on the elements of a design surface.
	/// </summary>
	public interface IAdornerListener
	{
		void SetLockUnlockIcon(UIElement element);
		void SetAdorners(UIElement surface, Collection<DependencyObject> selectedObjects);
		void SetAdorners(DesignSurfaceViewModel surface);
		void DefaultAdornObject(UIElement element);
	}
}
