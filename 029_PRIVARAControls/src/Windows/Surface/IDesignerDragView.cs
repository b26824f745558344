using System.Windows;

namespace PRIVARA.Controls.Windows.Surface
{
	/// <summary>
	/// Contract for a view told the old and new elements when the design surface changes.
	/// </summary>
	public interface IDesignerDragView
	{
		void OnSurfaceChanged(UIElement oldSurface, UIElement newSurface);
	}
}
