/*
 * Contract for loading a design surface from a URI, or creating new or child surfaces.
 */
namespace PRIVARA.Controls.Windows.Interfaces
{
	public interface IDesignSurfaceService
	{
		System.Windows.UIElement LoadDesignSurface(string uri);
		System.Windows.UIElement NewDesignSurface();
		System.Windows.UIElement NewChildDesignSurface();
	}
}
