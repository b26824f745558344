/*
 * Maps a ProjectionSegmentEditorType binding value to Visible when it equals the type named by the
 * string converter parameter, and to Collapsed otherwise, so each editor panel shows only for its
 * own type. One lazily created instance serves every XAML usage.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;

namespace PRIVARA.Graphics.Projections
{
    public class ForecastEditorVisibilityConverter : MarkupExtension, IValueConverter
    {
        private static ForecastEditorVisibilityConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
                _converter = new ForecastEditorVisibilityConverter();

            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Collapsed is the result for a non-enum value, a non-string parameter or a name that
            // does not parse.
            Visibility visibility = Visibility.Collapsed;
            
            if (value is ProjectionSegmentEditorType editorType 
                && parameter is string p
                && Enum.TryParse(p, out ProjectionSegmentEditorType selectedEditorType)
                && editorType == selectedEditorType)
            {
                visibility = Visibility.Visible;
            }
            
            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value written back is ignored and Default is returned.
            return ProjectionSegmentEditorType.Default;
        }

    }
}
