/*
 * Turns a DrawingBrush into a new Image control whose Source is a DrawingImage of the brush's
 * drawing. Any other input gives an empty Image. The conversion is one-way, because ConvertBack
 * only yields null.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace PRIVARA.Converters {
    public class DrawingBrushToImageBrushConverter : MarkupExtension, IValueConverter
    {
        private static DrawingBrushToImageBrushConverter _converter;
        public override object
            ProvideValue(IServiceProvider serviceProvider) {
            // Creates the shared instance on the first call and returns that same instance on
            // every later call.
            return _converter ?? (_converter = new DrawingBrushToImageBrushConverter());
        }
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is the result for null or non-brush input: an Image with no Source, so nothing
            // is drawn.
            var resultImage = new Image();
            if (value is DrawingBrush brush)
            {
                resultImage = new Image {
                    Source = new DrawingImage(brush.Drawing)
                };
            }

            return resultImage;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
