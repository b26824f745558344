/*
 * Contract for a design surface's state: the current surface, its selected objects, loading or
 * creating a surface, selecting, clearing selection and finding named objects.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace PRIVARA.Controls.Windows.Interfaces
{
	public interface IDesignSurfaceViewModel
	{
		Collection<DependencyObject> SelectedObjects { get; }
		UIElement Surface { get; set; }

		bool LoadDesignSurface(string uri);
		void SetNewDesignSurface();
		void Select(DependencyObject objectToSelect, bool addToExistingSelection);
		void ClearSelection();
		object FindName(string name);
	}
}
