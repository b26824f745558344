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
    /// Converts a Corporate Product ID Code to a label for the ARPS Checkbox.
    /// </summary>
    public class CorpProductIdToArpsCheckboxtLabelConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared instance returned from ProvideValue.
        /// </summary>
        private static CorpProductIdToArpsCheckboxtLabelConverter _converter;

        /// <summary>
        /// Static method to implement the singleton pattern.
        /// </summary>
        /// <param name="serviceProvider">
        /// The service provider.
        /// </param>
        /// <returns>
        /// IValueConverter interface.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new CorpProductIdToArpsCheckboxtLabelConverter();
            }

            return _converter;
        }

        /// <summary>
        /// Converts Corporate Product ID Code to ARPS Checkbox string label.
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
        /// <returns>as an object.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                // This design-time text is capitalised differently from the runtime text below,
                // which reads "Fix End Point to".
                return "Fix End Point To ";
            }

            // Null, a non-int value, or an unknown product id gives null, which shows as an empty
            // checkbox label.
            if (value != null && value is int)
            {
                foreach (var product in CorpProductViewModel.Instance.WorkList)
                {
                    if (product.CorpProductId == (int)value)
                    {
                        // For a product labelled " Oil " the result is "Fix End Point to Oil".
                        return "Fix End Point to " + product.Label.Trim();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>converted value as an object.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return 0;
            }

            // Matches the whole string against the bare product label. Text carrying the "Fix End
            // Point to " prefix produced by Convert therefore finds nothing and gives null.
            if (value != null && value is string)
            {
                for (var i = 0; i < CorpProductViewModel.Instance.WorkList.Count; i++)
                {
                    // The comparison ignores case and surrounding whitespace, and the first match
                    // wins.
                    if (CorpProductViewModel.Instance.WorkList[i].Label.Trim().ToUpper().Equals(((string)value).Trim().ToUpper()))
                    {
                        return CorpProductViewModel.Instance.WorkList[i].CorpProductId;
                    }
                }
            }

            return null;
        }
    }
}
