namespace PRIVARA.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;

    /// <summary>
    /// Chooses toolbar visibility from three bool bindings and a parameter of "1", "2" or "3".
    /// </summary>
    public class GraphicsToolbarVisibilityMultiConverter : MarkupExtension, IMultiValueConverter
    {
        private static GraphicsToolbarVisibilityMultiConverter _converter = null;
        private static object StopLock = new object();

        /// <summary>
        /// Singleton Code
        /// </summary>
        /// <param name="serviceProvider">  The service provider. </param>
        /// <returns>   an object. </returns>

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                // Double-checked creation, so only one instance is made even if ProvideValue runs
                // on several threads.
                lock (StopLock)
                {
                    if (_converter == null)
                    {
                        _converter = new GraphicsToolbarVisibilityMultiConverter();
                    }
                }
            }

            return _converter;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="values">An array of values that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null valueObject . is used.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = Visibility.Collapsed;

            // All three values are checked for bool; anything else keeps the control Collapsed.
            // An array with fewer than three values throws
            // IndexOutOfRangeException.
            if (values != null && values.GetLength(0) > 0 && values[0] is bool && values[0] != null && values[1] is bool && values[2] is bool && parameter != null)
            {
                // The parameter must be a numeric string. A boxed int throws InvalidCastException,
                // and non-digits throw FormatException.
                switch (System.Convert.ToInt32((string)parameter))
                {
                    // Case 1 shows the control when the first value is true and the other two are
                    // false.
                    case 1:
                        {
                            // First Checkbox Condition Logic
                            if ((bool)values[0] && ((bool)values[1] == false && (bool)values[2] == false))
                            {
                                visibility = Visibility.Visible;
                            }
                        }

                        break;
                    // Case 2 shows the control when the first and second values are true and the
                    // third is false.
                    case 2:
                        {
                            // Second Checkbox Condition Logic
                            if ((bool)values[0] && ((bool)values[1] && (bool)values[2] == false))
                            {
                                visibility = Visibility.Visible;
                            }
                        }

                        break;
                    // Case 3 shows the control when the first and third values are true and the
                    // second is false.
                    case 3:
                        {
                            // Third Checkbox Condition Logic
                            if ((bool)values[0] && ((bool)values[1] == false && (bool)values[2]))
                            {
                                visibility = Visibility.Visible;
                            }
                        }

                        break;
                    // Any other number keeps the control Collapsed.
                    default:
                        {
                            visibility = Visibility.Collapsed;
                            break;
                        }
                } // end switch
            }

            return visibility;
        }

        /// <summary>
        /// converts back the values.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>value back.</returns>
        /// <exception cref="NotImplementedException">exception.</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only; a TwoWay MultiBinding throws here.
            throw new NotImplementedException();
        }
    }
}
