namespace PRIVARA.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using PRIVARA.Common;

    /// <summary>
    /// Converts a Link_DatesEnum value to Collapsed Visibility; the ReverseLogic parameter inverts the result
    /// </summary>
    public class LinkDateSegmentToCollapsedVisibilityConverter : MarkupExtension, IValueConverter
    {
        #region Instance creation

        /// <summary>
        /// Parameter value that inverts the visibility result.
        /// </summary>
        public static readonly string ReverseLogic = "ReverseLogic";

        /// <summary>
        /// Shared instance handed out by ProvideValue, so every XAML use of this extension gets the
        /// same converter.
        /// </summary>
        private static LinkDateSegmentToCollapsedVisibilityConverter _converter = null;

        /// <summary>
        /// Static method to implement the singleton pattern.
        /// </summary>
        /// <param name="serviceProvider">service provider used to instantiate the converter</param>
        /// <returns>a singleton instance of the converter</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Not locked; it assumes ProvideValue is only called on the UI thread while XAML is
            // being parsed.
            if (_converter == null)
            {
                _converter = new LinkDateSegmentToCollapsedVisibilityConverter();
            }

            return _converter;
        }

        #endregion

        /// <summary>
        /// Converts a link date type to Visibility
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility output = Visibility.Collapsed;

            // Only Segment and Interpolation show the control. Any other enum value, null, or a
            // value of another type stays Collapsed.
            if (value is Link_DatesEnum && ((Link_DatesEnum)value == Link_DatesEnum.Link_Seg || (Link_DatesEnum)value == Link_DatesEnum.Link_Declseg))
            {
                output = Visibility.Visible;
            }

            // The parameter is compared by string value against the ReverseLogic constant held on
            // LinkDateTypeToCollapsedVisibilityConverter. Any other parameter, or a non-string
            // one, leaves the result as it is.
            if (parameter as string == LinkDateTypeToCollapsedVisibilityConverter.ReverseLogic)
            {
                // Inversion turns Visible into Collapsed and Collapsed into Visible, so
                // ReverseLogic shows the control for every other link date type.
                if (output == Visibility.Visible) // convert back to collapsed
                {
                    output = Visibility.Collapsed;
                }
                else
                {
                    output = Visibility.Visible;
                }
            }

            return output;
        }

        /// <summary>
        /// ConvertBack not implemented for converter
        /// </summary>
        /// <param name="value">he value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter</param>
        /// <returns>not implemented</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a TwoWay binding through this converter throws here.
            throw new NotImplementedException("The Hidden Visibility converter is just meant to be used one way");
        }
    }
}
