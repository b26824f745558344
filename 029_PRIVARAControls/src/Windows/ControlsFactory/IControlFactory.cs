/*
 * Contract for creating a UI element, optionally from a string-keyed property map, and applying
 * such a map to an existing element.
 */
using System.Collections.Generic;
using System.Windows;

namespace PRIVARA.Controls.Windows.ControlsFactory
{
	public interface IControlFactory
	{
		UIElement NewControl(Dictionary<string, object> properties = null);

		void SetControlProperties(UIElement element, Dictionary<string, object> properties);
	}
}
