/*
 * Contract that turns a design surface element into a string.
 */
using System.Windows;

namespace PRIVARA.Controls.Windows.Interfaces
{
	public interface IDesignSurfaceSerializer
	{
		string Serialize(UIElement surface);
	}
}
