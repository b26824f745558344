/*
 * Ignores the bound value and instead finds the grid row containing the element passed as the
 * parameter, returning the DisplayLabel of the ScenarioViewModel behind that row. Only one-way
 * conversion is supported.
 */
using System;
using System.Windows.Data;
using PRIVARA.ViewModels.ScenarioManager;
using Infragistics.Windows.DataPresenter;
using PRIVARA.ViewModels;

namespace PRIVARA.Converters
{
    public class ScenarioDisplayLabelConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter must be an element inside the row; the search walks up from it to the
            // enclosing DataRecordPresenter.
            DataRecordPresenter presenter = Infragistics.Windows.Utilities.GetAncestorFromType(parameter as System.Windows.DependencyObject, typeof(DataRecordPresenter), true) as DataRecordPresenter;

            // A missing presenter, a missing record or a negative data item index all yield
            // DoNothing.
            if (presenter?.Record != null && ((DataRecord)presenter.Record).DataItemIndex >= 0) {
                // Rows bound to anything other than a ScenarioViewModel give null.
                return (((presenter.Record as DataRecord)?.DataItem as ScenarioViewModel)?.DisplayLabel);
            }

            // DoNothing leaves the target's current value unchanged instead of clearing it.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
