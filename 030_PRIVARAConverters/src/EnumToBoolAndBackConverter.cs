/*
 * Binds an enum property to a bool, for instance one radio button per enum member. The converter
 * parameter names the member. Convert reports whether the property holds that member, and
 * ConvertBack writes the member when the bool becomes true. A missing or non-string parameter
 * gives UnsetValue in both directions.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    /// <summary>
    /// Converts Enum to bool and back
    /// </summary>
    public class EnumToBoolAndBackConverter : MarkupExtension, IValueConverter {
        private static EnumToBoolAndBackConverter _converter;
        public override object
            ProvideValue(IServiceProvider serviceProvider) {
            if (_converter == null) {
                _converter = new EnumToBoolAndBackConverter();
            }

            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parameterString = parameter as string;
            if (parameterString == null) {
                return DependencyProperty.UnsetValue;
            }
                
            // A null value throws here from GetType. A value that matches no declared member, such
            // as a combination of flag values, gives UnsetValue instead of a bool.
            if(!Enum.IsDefined(value.GetType(), value)) {
                return DependencyProperty.UnsetValue;
            }
                
            // For example, value Mode.Edit with parameter "Edit" gives true, and with "View" gives
            // false. A parameter that names no member makes Enum.Parse throw.
            return Enum.Parse(value.GetType(), parameterString).Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parameterString = parameter as string;
            if (parameterString == null) {
                return DependencyProperty.UnsetValue;
            }
                
            // An unchecked button leaves the property alone. A checked button sets the property to
            // the member named by the parameter.
            if (false.Equals(value)) {
                return Binding.DoNothing;
            }

            // The target property's enum type drives the parse, so the parameter must name one of
            // that type's members.
            return Enum.Parse(targetType, parameterString);
        }
    }

    
}
