using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    /// <summary>
    /// Hands the case list view model's selected cases (rows keyed by case id) to
    /// CaseListGridControl.SelectedItems as the list of rows it takes; each change gives a new list.
    /// </summary>
    public class SelectedCasesToRowsConverter : MarkupExtension, IValueConverter
    {
        static SelectedCasesToRowsConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new SelectedCasesToRowsConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => (value as Dictionary<int, DataRow>)?.Values.ToList();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("The selected cases converter is just meant to be used one way");
        }
    }
}
