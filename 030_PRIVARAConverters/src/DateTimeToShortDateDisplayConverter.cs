/*
 * Formats a bound DateTime for display, and returns an empty string in the designer or for
 * anything that is not a DateTime. DateTime.MinValue shows as "Units". Otherwise a converter
 * parameter, when given, is used as the format string; without one, the month abbreviation and the
 * four-digit year are shown.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using PRIVARA.ViewModels;

namespace PRIVARA.Converters
{
    /// <summary>
    /// Formats the given date to a string representation for visual display.
    /// </summary>
    public class DateTimeToShortDateDisplayConverter : MarkupExtension, IValueConverter
    {
        private static DateTimeToShortDateDisplayConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new DateTimeToShortDateDisplayConverter();
            }

            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = string.Empty;
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue) //Avoids design-time errors.
            {
                return result;
            }

            // The as-cast yields null for null or non-DateTime values, which leaves the result
            // empty.
            var dt = value as DateTime?;

            if (dt != null)
            {
                if (dt == DateTime.MinValue)
                {
                    //The date value is set to 1/1/0001 for a null & nullable date. 
                    result = "Units";
                }
                else if (parameter == null || parameter == DependencyProperty.UnsetValue) //If the conversion parameter isn't provided, the property's value will be bound to DependencyProperty.UnsetValue
                {
                    // The month comes from the {0:MMM} placeholder, and the year is appended to
                    // the format text as literal digits, giving e.g. "Mar" then a space then the
                    // year. Both parts follow the current culture, not the culture argument.
                    result = string.Format("{0:MMM} " + ((DateTime)value).ToString("yyyy"), (DateTime)value);
                }
                else
                {
                    // A non-string parameter becomes a null format, which DateTime.ToString treats
                    // as the general format.
                    result = ((DateTime)value).ToString(parameter as string);
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue) //Avoids design-time errors.
            {
                return null;
            }

            if (value != null  &&  value is int  &&  (int)value >= 0  &&  (int)value < CorpDeckTypesViewModel.Instance.WorkList.Count)
            {
                return CorpDeckTypesViewModel.Instance.WorkList[(int)value].CorpDeckTypesId;
            }
            else
            {
                return null;
            }
        }
    }
}
