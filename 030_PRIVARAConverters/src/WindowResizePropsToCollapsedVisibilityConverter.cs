/*
 * Decides whether a window's resize grip area is shown: Visible only when the window can resize
 * with a grip and is in its normal state, Collapsed otherwise. As a multi-value converter it
 * expects the window's ResizeMode and WindowState among its values. ConvertBack throws, so the
 * binding must be one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    public class WindowResizePropsToCollapsedVisibilityConverter : MarkupExtension, IMultiValueConverter
    {
        private static WindowResizePropsToCollapsedVisibilityConverter _converter = null;
        
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new WindowResizePropsToCollapsedVisibilityConverter();
            }

            return _converter;
        }

        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType,
                                                    object parameter, CultureInfo culture)
        {
            System.Windows.Visibility Visible = Visibility.Collapsed;

            bool ResizeModeSet = false;
            bool WindowStateSet = false;

            // Each value is tested by type, so the order of the bound values does not matter and
            // values of other types, such as unset ones, are ignored.
            foreach (object resizeMode in values)
            {
                if ((resizeMode is ResizeMode) && ((ResizeMode)resizeMode == ResizeMode.CanResizeWithGrip))
                {
                    ResizeModeSet = true;
                }
            }

            foreach (object state in values)
            {
                if ((state is WindowState) && ((WindowState)state == WindowState.Normal))
                {
                    WindowStateSet = true;
                }
            }

            // Both conditions must hold. Example: CanResizeWithGrip with Maximized gives
            // Collapsed, and CanResize with Normal also gives Collapsed.
            if (ResizeModeSet && WindowStateSet)
            {
                Visible = Visibility.Visible;
            }
            else
            {
                Visible = Visibility.Collapsed;
            }

            return Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
                                                    object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
