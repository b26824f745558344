/*
 * Contract for the form designer's view model. It owns a design surface, tracks tab-order mode and
 * the count of tabbed controls, and reacts to selection changes. It updates field status per
 * container, adds controls to the surface, and loads a layout, optionally from an XML element or
 * as an undo step.
 */
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;
using PRIVARA.Controls.Windows.Surface;

namespace PRIVARA.Controls.Windows.Interfaces
{
	public interface IDesignerViewModel
	{
		DesignSurfaceViewModel DesignSurface { get; }
		bool InSetTabOrderMode { get; }
		int NumberOfTabbedControls { get; }
		ChildItemsContainer CurrentChildItemsContainer { get; }

		void DisableTabbedObjects();
		void RemoveTabbedObjects(ItemsContainer itemsContainer);
		void SelectionChanged(IEnumerable<DependencyObject> selectedObjects);
		void UpdateFieldsStatus(ItemsContainer itemsContainer);

		/// <summary>
		/// The control type here resolves to the Surface enum, not the same-named Special one;
		/// every other argument is optional, with position defaulting to (0,0).
		/// </summary>
		void AddControlToSurface(DesignSurfaceControlType controlType,
								 object content = null,
								 Dictionary<string, object> properties = null,
								 string label = "",
								 Point position = new Point(),
								 ChildItemsContainer childContainer = null,
								 bool isFieldFromTable = false);

		void Load(bool isUndoAction = false, XElement element = null);
	}
}
