using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using PRIVARA.Common;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Converters
{
    /// <summary>
    /// Turns a protection level into its localized caption from UIResources, for labels and
    /// radio-style choices.
    /// </summary>
    public class ProtectionLevelToTextConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// One shared instance is handed out by ProvideValue, so the converter must keep no
        /// per-binding state.
        /// </summary>
        private static ProtectionLevelToTextConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // If it does not already exist
            if (_converter == null)
            {
                // Create a new instance
                _converter = new ProtectionLevelToTextConverter();
            }

            // Return the instance we want the provider to build
            return _converter;

        }

        /// <summary>
        /// Convert the Value
        /// </summary>
        /// <param name="value">The protection level to convert</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>Text</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any other type yields an empty string rather than an exception, so an
            // unbound item shows a blank label.
            if (value is ProtectionLevels)
            {
                ProtectionLevels protLevel = (ProtectionLevels) value;
                // Each known level maps to its own resource string. A level added to the enum
                // without a case here shows as blank.
                switch (protLevel)
                {
                    case ProtectionLevels.PRIVARA:
                        return UIResources.PRIVARAProtectionLevelText;
                    case ProtectionLevels.All:
                        return UIResources.AllRadioText;
                    case ProtectionLevels.Public:
                        return UIResources.SortDialogPublicLabel;
                    case ProtectionLevels.Private:
                        return UIResources.PrivateRadioText;
                    default:
                        return string.Empty;
                }
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Non-Converted
        /// </summary>
        /// <param name="value">Not used</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>Not used</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a TwoWay binding that writes back would throw here.
            throw new NotImplementedException("This converter is just meant to be used one way");
        }
    }
}
