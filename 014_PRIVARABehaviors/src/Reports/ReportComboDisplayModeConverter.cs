/*
 * Picks the drop-down button display mode from two bound values: a cell value and a command. When
 * the value is neither null nor DBNull and the command accepts it, the button shows only in edit
 * mode. Every other case, including a value array of the wrong length, shows it always.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;
using Infragistics.Windows.Editors;

namespace PRIVARA.Behaviors.Reports
{
    public class ReportComboDisplayModeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null && values.Length == 2)
            {
                object v = values[0];
                ICommand command = values[1] as ICommand;

                if (v != null && v != System.DBNull.Value && command != null)
                {
                    return command.CanExecute(v) ? DropDownButtonDisplayMode.OnlyInEditMode : DropDownButtonDisplayMode.Always;
                }
            }
            return DropDownButtonDisplayMode.Always;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Conversion is one-way only.
            throw new NotSupportedException();
        }
    }
}
