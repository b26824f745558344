namespace PRIVARA.Converters
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using PRIVARA.ViewModels;

    /// <summary>
    /// Converts a Corporate Investment Category ID Type to an index in the Corporate Investment Category View Model Collection
    /// </summary>
    public class InvestmentCatIdToIndexConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared instance returned from ProvideValue for every XAML use.
        /// </summary>
        static InvestmentCatIdToIndexConverter _converter;

        /// <summary>
        /// Static method to implement the singleton pattern.
        /// </summary>
        /// <param name="serviceProvider">
        /// The service Provider.
        /// </param>
        /// <returns>IValue Convertor </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new InvestmentCatIdToIndexConverter();
            }

            return _converter;
        }

        /// <summary>
        /// Converts a converter to an index based on value.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="targetType">
        /// Type of the target.
        /// </param>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="culture">
        /// The culture.
        /// </param>
        /// <returns>
        /// object value.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Reading the default of IsInDesignModeProperty tells whether the designer is running,
            // so the view model singleton is never touched there.
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                // -1 means no item is selected in a Selector.
                return -1;
            }

            int result = -1;

            // The value must be a boxed int. Null or any other type gives -1.
            if (value != null && value is int)
            {
                // A linear search that stops at the first matching id, so with duplicate ids the
                // lowest index wins. An id that is not found gives -1.
                for (int i = 0; i < CorpInvestmentCatViewModel.Instance.WorkList.Count; i++)
                {
                    if (CorpInvestmentCatViewModel.Instance.WorkList[i].InvestmentCatId == (int)value)
                    {
                        result = i;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Convert back not used in this converter.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>back value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return null;
            }

            // Only indices within the current WorkList are mapped back. -1 (no selection) or a
            // stale index gives null.
            if (value != null && value is int && (int)value >= 0 && ((int)value) < CorpInvestmentCatViewModel.Instance.WorkList.Count)
            {
                return CorpInvestmentCatViewModel.Instance.WorkList[(int)value].InvestmentCatId;
            }

            return null;
        }
    }
}
