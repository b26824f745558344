namespace PRIVARA.Converters
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;

    using PRIVARA.ViewModels;

    /// <summary>
    /// Converts a Corporate Product ID Code to an index in the Corporate Product View Model Collection
    /// </summary>
    public class CorpProductIdToCorpProductIndexConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared instance returned from ProvideValue.
        /// </summary>
        private static CorpProductIdToCorpProductIndexConverter _converter;

        /// <summary>
        /// Static method to implement the singleton pattern.
        /// </summary>
        /// <param name="serviceProvider">
        /// The service Provider.
        /// </param>
        /// <returns>
        /// IValueConverter convention.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new CorpProductIdToCorpProductIndexConverter();
            }

            return _converter;
        }

        /// <summary>
        /// Converts a Corporate Product ID Code to an index in the Corporate Product View Model Collection.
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
        /// The object.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                // The designer gets -1, which means no selection.
                return -1;
            }

            // Outside the designer, a null value, a non-int value or an unknown id gives 0, which
            // selects the first product rather than nothing.
            if (value != null && value is int)
            {
                for (var i = 0; i < CorpProductViewModel.Instance.WorkList.Count; i++)
                {
                    if (CorpProductViewModel.Instance.WorkList[i].CorpProductId == (int)value)
                    {
                        // With duplicate ids, the first match wins.
                        return i;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Converts the back.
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
        /// The object.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return null;
            }

            // Only negatives such as -1 (no selection) are filtered. An index at or past
            // WorkList.Count throws in the indexer.
            if (value != null && value is int && ((int)value) >= 0)
            {
                return CorpProductViewModel.Instance.WorkList[(int)value].CorpProductId;
            }

            return null;
        }
    }
}
