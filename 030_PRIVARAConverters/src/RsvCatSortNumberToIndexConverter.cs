/*
 * Maps a reservation category sort number to the position of its record in the category view
 * model's WorkList, and maps a position back, so a selector's index can follow a stored sort
 * number. Both directions read the shared CorpRsvCategoryViewModel instance directly. In a visual
 * designer, both return defaults without touching it.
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
    public class RsvCatSortNumberToIndexConverter : MarkupExtension, IValueConverter {
        private static RsvCatSortNumberToIndexConverter _converter;
        public override object
            ProvideValue(IServiceProvider serviceProvider) {
            return _converter ?? (_converter = new RsvCatSortNumberToIndexConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            int? result = -1;

            // The default of the IsInDesignMode metadata is true only inside a visual designer,
            // where the view model singleton may not be usable.
            bool isInDesignMode = (bool) DesignerProperties.IsInDesignModeProperty
                .GetMetadata(typeof(DependencyObject))
                .DefaultValue;

            if (isInDesignMode) {
                return result;
            }

            if (value != null && value is int) {
                var recordQuery = CorpRsvCategoryViewModel.Instance.WorkList
                    .Where(x => x.RsvCatSortNumber == (int) value);

                // Returns on the first match in list order, so the loop body never runs twice. For
                // example, sort numbers 10, 20, 30 with value 20 give index 1, and value 40 gives
                // -1.
                foreach (var record in recordQuery)
                {
                    return CorpRsvCategoryViewModel.Instance.WorkList.IndexOf(record);
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            bool isInDesignMode = (bool) DesignerProperties.IsInDesignModeProperty
                .GetMetadata(typeof(DependencyObject))
                .DefaultValue;

            if (isInDesignMode) {
                return null;
            }

            // The range check keeps an index outside the list, such as -1, from indexing it and
            // gives null instead. For example, index 2 with the list above gives 30.
            if (value != null && value is int && ((int) value >= 0 && (int) value < CorpRsvCategoryViewModel.Instance.WorkList.Count)) {
                return CorpRsvCategoryViewModel.Instance.WorkList[(int) value].RsvCatSortNumber;
            }
            
            return null;
        }
    }
}
