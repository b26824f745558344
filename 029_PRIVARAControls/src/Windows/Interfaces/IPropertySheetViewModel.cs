/*
 * Contract for a property sheet's state: visibility of its data source, font and field sections,
 * the selected objects, available fonts, the owning designer, text alignment, and the selected
 * value field, display field and table names.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using PRIVARA.Controls.Windows.Surface;

namespace PRIVARA.Controls.Windows.Interfaces
{
	public interface IPropertySheetViewModel
	{
		Visibility DataSourceVisibility { get; set; }
		Visibility FontGroupVisibility { get; set; }
		Visibility FieldVisibility { get; set; }
		Collection<DependencyObject> SelectedObjects { get; set; }
		DependencyObject SelectedObject { get; set; }
		List<FontFamily> AvailableFonts { get; set; }
		DesignerViewModel Designer { get; set; }
		TextAlignment SelectedTextAlignment { get; set; }
		string SelectedValueFieldName { get; set; }
		string SelectedDisplayFieldName { get; set; }
		string SelectedTableName { get; set; }
	}
}
