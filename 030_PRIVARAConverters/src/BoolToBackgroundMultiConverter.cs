/*
 * Picks a background brush for a control from two bound values. A true flag together with an
 * integer of exactly zero gives a system-caption-colored brush at 70% opacity, and every other
 * combination gives a transparent brush. One shared instance serves all XAML uses through
 * ProvideValue.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Automation;
using System.Globalization;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    //This is for determining background color of a control based on boolean and integer value.
    public class BoolToBackgroundMultiConverter : MarkupExtension, IMultiValueConverter
    {
        private static BoolToBackgroundMultiConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
                _converter = new BoolToBackgroundMultiConverter();
            return _converter;
        }

        public object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            SolidColorBrush noBrush = new SolidColorBrush(Colors.Transparent);

            // Both tests must pass: (true, 0) highlights, while (true, 3) and (false, 0) stay
            // transparent. A new brush is built on each call.
            if (values != null && values[0] is Boolean && ((Boolean)values[0])==true && values[1] != null && values[1] is Int32 && ((Int32)values[1])==0)
            {
                noBrush = new SolidColorBrush(SystemColors.GradientActiveCaptionColor);
                noBrush.Opacity = 0.7;
            }

            return noBrush; //Returns color
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
