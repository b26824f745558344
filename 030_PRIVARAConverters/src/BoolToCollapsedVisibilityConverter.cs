/*
 * Turns a boolean-like value into Visible or Collapsed, inverted when the parameter is
 * "ReverseLogic", and always gives Collapsed when the default of the design-mode flag is true.
 * ProvideValue returns one cached instance, and ConvertBack throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.ComponentModel;

namespace PRIVARA.Converters
{
    public class BoolToCollapsedVisibilityConverter : MarkupExtension, IValueConverter
    {
        private static BoolToCollapsedVisibilityConverter _converter = null;

        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new BoolToCollapsedVisibilityConverter();
            }
            return _converter;
        }

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Collapsed is the result in design mode and for a false flag.
            Visibility retVal = Visibility.Collapsed;
            // Reads the registered default of IsInDesignMode on DependencyObject, which the
            // designer sets true; at run time it is false and conversion proceeds.
            if (!(bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {

                // Convert.ToBoolean takes bools, numbers (non-zero is true) and the strings "True"
                // or "False"; null gives false and other strings throw.
                bool flag = System.Convert.ToBoolean(value);
                // Only the exact string "ReverseLogic" inverts; e.g. value true with it gives
                // Collapsed.
                if ((string)parameter == "ReverseLogic")
                {
                    flag = !flag;
                }

                if (flag)
                {
                    retVal = Visibility.Visible;
                }
            }
            return retVal;
        }


        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("The Collapsed Visibility converter is just meant to be used one way");

        }
    }
}
