using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace PRIVARA.Converters
{
    /// <summary>
    /// True when the bound id code type equals the converter parameter (a radio button per type);
    /// checking a button writes its type back.
    /// </summary>
    public class IntToProdTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && parameter != null && System.Convert.ToInt32(value, culture) == System.Convert.ToInt32(parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isChecked && isChecked && parameter != null ? System.Convert.ToInt32(parameter, culture) : Binding.DoNothing;
        }
    }

    /// <summary>
    /// An enum value shown as its number, e.g. for a combo box whose items carry the number as
    /// Id; the number chosen is written back as the bound enum.
    /// </summary>
    public class EnumToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Enum ? System.Convert.ToInt32(value, culture) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && targetType.IsEnum ? Enum.ToObject(targetType, value) : Binding.DoNothing;
        }
    }

    /// <summary>
    /// The validate button's text color: green once the formula is validated, otherwise the
    /// normal text color.
    /// </summary>
    public class ValidationBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool validated && validated ? Brushes.Green : SystemColors.ControlTextBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// A number shown as text; blank (null) text is stored as 0.
    /// </summary>
    public class NullToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToString(value, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            if (string.IsNullOrWhiteSpace(text))
            {
                return 0;
            }

            return int.TryParse(text, NumberStyles.Integer, culture, out int number) ? number : DependencyProperty.UnsetValue;
        }
    }
}
