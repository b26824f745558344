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
    /// Converts a Corporate Product ID Code to its label in the Corporate Product View Model Collection.
    /// </summary>
    public class CorpProductIdToCorpProductLabelConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared instance returned from ProvideValue.
        /// </summary>
        private static CorpProductIdToCorpProductLabelConverter _converter;

        /// <summary>
        /// Static method to implement the singleton pattern.
        /// </summary>
        /// <param name="serviceProvider">
        /// The service provider.
        /// </param>
        /// <returns>
        /// Value of IValueConverter.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new CorpProductIdToCorpProductLabelConverter();
            }

            return _converter;
        }

        /// <summary>
        /// Converts a Corporate Product ID Code to its label in the Corporate Product View Model Collection.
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
        /// value of type object.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The designer gets null, so the CorpProductViewModel singleton is not touched there.
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return null;
            }

            // Null, a non-int value or an unknown id gives null.
            if (value != null && value is int)
            {
                foreach (var product in CorpProductViewModel.Instance.WorkList)
                {
                    if (product.CorpProductId == (int)value)
                    {
                        // The label is returned untrimmed. ConvertBack trims both sides, so padded
                        // labels still round-trip.
                        return product.Label;
                    }
                }
            }

            return null;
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
        /// converted value as an object.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return null;
            }

            if (value != null && value is string)
            {
                for (var i = 0; i < CorpProductViewModel.Instance.WorkList.Count; i++)
                {
                    // Matches ignoring case and surrounding whitespace. The first matching product
                    // wins, so products with duplicate labels map back to the lowest position.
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
