namespace PRIVARA.Converters
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;

    /// <summary>
    /// Converts an ID Code to Collapsed IDCode if there IDCode is different than the parameter passed in.
    /// </summary>
    public class IdCodeTypeToCollapsedVisibilityConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared instance returned from ProvideValue.
        /// </summary>
        private static IdCodeTypeToCollapsedVisibilityConverter _converter;

        /// <summary>
        /// Static method to implement the singleton pattern.
        /// </summary>
        /// <param name="serviceProvider">
        /// The service provider.
        /// </param>
        /// <returns>an IValueConverter.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new IdCodeTypeToCollapsedVisibilityConverter();
            }

            return _converter;
        }

        /// <summary>
        /// Converter for the ID Code to Collapsed visibility.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>
        /// the visibility type as an object.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Collapsed is the default, and it is also what the designer always gets.
            var visibility = Visibility.Collapsed;
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue == false)
            {
                // Compares the string forms, so an enum value matches a parameter naming it, and 3
                // matches "3". A null value stays Collapsed; a null parameter throws NullReferenceException here.
                if (value != null && value.ToString() == parameter.ToString())
                {
                    visibility = Visibility.Visible;
                }
            }
            
            return visibility;
        }

        /// <summary>
        /// Conversion back is not implemented by this converter.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>backed value.</returns>
        /// <exception cref="NotImplementedException">The NotImplementedException.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a TwoWay binding through this converter throws.
            throw new NotImplementedException("The Collapsed Visibility converter is just meant to be used one way");
        }
    }
}
