namespace PRIVARA.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;

    /// <summary>
    /// Converts Int to Collapsed Based on parameter 
    /// </summary>
    public class IntToCollapsedVisibilityWithParameterConverter : MarkupExtension, IValueConverter
    {
            #region Instance creation

            /// <summary>
            /// Shared instance returned from ProvideValue.
            /// </summary>
            private static IntToCollapsedVisibilityWithParameterConverter _converter;

            /// <summary>
            /// Static method to implement the singleton pattern.
            /// </summary>
            /// <param name="serviceProvider">
            /// The service provider.
            /// </param>
            /// <returns>
            /// Value of type IValueConverter.
            /// </returns>
            public override object ProvideValue(IServiceProvider serviceProvider)
            {
                if (_converter == null)
                {
                    _converter = new IntToCollapsedVisibilityWithParameterConverter();
                }

                return _converter;
            }

            #endregion

            /// <summary>
            /// Converts Int to Collapsed Visibility Based on parameter passed in.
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
            /// The visibility type.
            /// </returns>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Collapsed is kept for a null value, a null parameter, or a parameter that does
                // not parse as an int.
                var output = Visibility.Collapsed;

                try
                {
                    int parameterInt;
                    // int.TryParse uses the current culture, so the parameter can be the string
                    // "2" or a boxed int 2.
                    if (value != null && parameter != null && int.TryParse(parameter.ToString(), out parameterInt))
                    {
                        // The unboxing cast needs a boxed int. A long, an enum or a string throws
                        // InvalidCastException, and the catch below turns that into Collapsed.
                        output = (int)value == parameterInt
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                    }
                }
                catch
                {
                    output = Visibility.Collapsed;
                }

                return output;
            }

            /// <summary>
            /// ConvertBack not implemented for converter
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
            /// Always 0.
            /// </returns>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Always gives 0 regardless of input, so a TwoWay binding writes 0 back to the
                // source.
                return 0;
            }
        }
}
