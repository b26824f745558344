/*
 * Snapshots a FrameworkElement into a bitmap at its current rendered size, and returns null for
 * any other value or for an element with no size. The element is re-laid out at that size, painted
 * through a VisualBrush onto a DrawingVisual, and rendered into a RenderTargetBitmap. ConvertBack
 * returns null, so it is one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PRIVARA.Converters
{
    /// <summary>
    /// Converts a visual frame or object to a bitmap source
    /// </summary>
    public class VisualFrameToImageConverter : MarkupExtension, IValueConverter
    {
        private static VisualFrameToImageConverter _converter;

        /// <summary>
        /// Returns the converter to XAML as a markup extension.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new VisualFrameToImageConverter();
            }

            return _converter;
        }

        /// <summary>
        /// Converts Visual object to Bitmap Source
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapSource result = null;
            if (value is FrameworkElement)
            {
                FrameworkElement visual = value as FrameworkElement;

                if (visual == null)
                {
                    return null;
                }

                // Sizes are rounded up, e.g. 100.2 by 40.0 becomes 101 by 40 pixels, so the int
                // casts below lose nothing and no partial pixel is cut off.
                double actualWidth = Math.Ceiling(visual.ActualWidth);
                double actualHeight = Math.Ceiling(visual.ActualHeight);

                // Measure and Arrange act on the bound element itself, updating its layout at the
                // rounded size before it is captured.
                visual.Measure(new Size(actualWidth, actualHeight));
                visual.Arrange(new Rect(new Size(actualWidth, actualHeight)));

                DrawingVisual drawingVisual = new DrawingVisual();

                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    VisualBrush visualBrush = new VisualBrush(visual);
                    drawingContext.DrawRectangle(visualBrush, null, new Rect(0, 0, actualWidth, actualHeight));
                    drawingContext.Close();
                }

                // An element that has not been laid out has a zero ActualWidth or ActualHeight,
                // and no bitmap is created for it.
                if (actualWidth <= 0 || actualHeight <= 0)
                {
                    return null;
                }

                // At 96 DPI, one pixel equals one device-independent unit, so the bitmap matches
                // the element's size in units.
                var bitmap = new RenderTargetBitmap((int)actualWidth, (int)actualHeight, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(drawingVisual);
                result = bitmap;
            }
            return result;
        }

        /// <summary>
        /// Converts Bitmap Source back to Visual Object
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
