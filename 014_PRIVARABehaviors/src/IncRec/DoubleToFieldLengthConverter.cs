/*
 * One-way binding converter that turns a double into a grid FieldLength of that width. Any other
 * value, including null, yields null, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Behaviors.IncRec
{
    public class DoubleToFieldLengthConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is double))
            {
                return null;
            }

            return new FieldLength((double)value);
        }

        public object ConvertBack(object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
