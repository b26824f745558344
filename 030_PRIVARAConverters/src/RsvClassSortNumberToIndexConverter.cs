/*
 * Converts in both directions between a reservation class sort number and the index of the
 * matching record in CorpRsvClassViewModel's WorkList, so a list position can be bound to a stored
 * sort number. In a visual designer, both methods stop early and return -1 or null.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using PRIVARA.ViewModels;

namespace PRIVARA.Converters {
    public class RsvClassSortNumberToIndexConverter : MarkupExtension, IValueConverter {
        private static RsvClassSortNumberToIndexConverter _converter;
        public override object
            ProvideValue(IServiceProvider serviceProvider) {
            return _converter ?? (_converter = new RsvClassSortNumberToIndexConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            int? result = -1;

            // Reads the designer flag from dependency property metadata. Outside a designer the
            // flag is false, and the singleton is consulted.
            bool isInDesignMode = (bool) DesignerProperties.IsInDesignModeProperty
                .GetMetadata(typeof(DependencyObject))
                .DefaultValue;

            if (isInDesignMode) {
                return result;
            }

            if (value != null && value is int) {
                // Where is lazy, so the list is scanned only as far as the first record with an
                // equal sort number, and IndexOf then finds that record's position.
                var recordQuery = CorpRsvClassViewModel.Instance.WorkList
                    .Where(x => x.RsvClassSortNumber == (int) value);

                foreach (var record in recordQuery)
                {
                    return CorpRsvClassViewModel.Instance.WorkList.IndexOf(record);
                }
            }

            // The result is -1 when the value is not an int or when no record carries that sort
            // number; the int? boxes as a plain int.
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            bool isInDesignMode = (bool) DesignerProperties.IsInDesignModeProperty
                .GetMetadata(typeof(DependencyObject))
                .DefaultValue;

            if (isInDesignMode) {
                return null;
            }

            // Indices outside 0 to Count minus one, including -1, give null rather than an
            // exception. For example, a list of three records accepts 0, 1 and 2.
            if (value != null && value is int && ((int) value >= 0 && (int) value < CorpRsvClassViewModel.Instance.WorkList.Count)) {
                return CorpRsvClassViewModel.Instance.WorkList[(int) value].RsvClassSortNumber;
            }
            
            return null;
        }
    }
}
