/*
 * Picks a grid row or column length from a boolean: 690 pixels for true and 290 for false, swapped
 * when the parameter is "ReverseLogic". ProvideValue returns one cached instance, and ConvertBack
 * returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    public class BoolToWidthConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Both widths are in device-independent pixels, since GridLength built from a number is a
        /// Pixel length.
        /// </summary>
        int _singleWidth = 290;
        int _doubleWidth = 690;
        private static BoolToWidthConverter _converter = null;

        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new BoolToWidthConverter();
            }
            return _converter;
        }

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-bool values, including null, fall back to the single width of 290.
            GridLength retVal = new GridLength(_singleWidth);

            if (value != null && value is bool)
            {
                // Example: value true with "ReverseLogic" gives 290; without the parameter it
                // gives 690.
                if ((string)parameter == "ReverseLogic")
                {
                    retVal = new GridLength((bool)value ? _singleWidth : _doubleWidth);
                }
                else
                {
                    retVal = new GridLength((bool)value ? _doubleWidth : _singleWidth);
                }
            }
            return retVal;
        }
        
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
