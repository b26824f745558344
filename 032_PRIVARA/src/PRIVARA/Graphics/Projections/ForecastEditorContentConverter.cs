/*
 * Passes an ISegmentEditor view model through a binding only when the string converter parameter
 * names the same ProjectionSegmentEditorType as the model's EditorType, and yields null otherwise.
 * Used as a markup extension, it hands every XAML usage one lazily created shared instance.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Markup;
using System.Globalization;

namespace PRIVARA.Graphics.Projections
{
    public class ForecastEditorContentConverter : MarkupExtension, IValueConverter
    {
        private static ForecastEditorContentConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
                _converter = new ForecastEditorContentConverter();

            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ISegmentEditor editorViewModel = value as ISegmentEditor;

            // A null value, a non-string parameter, or a name that Enum.TryParse rejects all end
            // in null, since the generic overload used here matches names case-sensitively.
            if (editorViewModel != null 
                && parameter is string p
                && Enum.TryParse(p, out ProjectionSegmentEditorType selectedEditorType)
                && selectedEditorType == editorViewModel.EditorType)
            {
                return editorViewModel;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ProjectionSegmentEditorType.Default;
        }
    }
}
