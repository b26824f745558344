/*
 * Reports whether a case id is present in the current case list by asking the shared
 * CaseListDataUtilities for its index. It converts one way only, and ProvideValue caches a single
 * instance.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using PRIVARA.ViewModels.CaseList;

namespace PRIVARA.Converters
{
    public class CaseIdInFilterBoolConverter : MarkupExtension, IValueConverter
    {
        private static CaseIdInFilterBoolConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Creates the instance on the first call and returns the same one on every later call.
            return _converter ?? (_converter = new CaseIdInFilterBoolConverter());
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Convert.ToInt32 turns null into 0 and parses numeric strings; non-numeric text
            // throws.
            var caseId = System.Convert.ToInt32(value);
            // Negative ids are false without a lookup; otherwise a negative index means not found.
            // Example: id 12 found at index 3 gives true.
            return (caseId >= 0 && !(CaseListDataUtilities.Instance.GetCaseIndexById(caseId) < 0));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("The converter is just meant to be used one way");
        }
    }
}
