using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
  
//Controls the visibility of control based on a boolean
    public class BoolToHiddenVisibilityConverter : MarkupExtension, IValueConverter
    {
        #region Fields (2) 

        /// <summary>
        /// Parameter text that makes false show the control and true hide it.
        /// </summary>
        public static readonly String ReverseLogic = "ReverseLogic";
        private static BoolToHiddenVisibilityConverter _converter = null;
        #endregion Fields 

        #region Methods (3) 

        // Public Methods (3) 

        /// <summary>
        /// Convert the Value
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">ReverseLogic to invert the value</param>
        /// <param name="culture">Not used</param>
        /// <returns>Visibility</returns>
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {

            // Convert.ToBoolean turns null into false. A string other than "True" or "False"
            // throws.
            Boolean valueToConvert = System.Convert.ToBoolean(value);

            // The parameter must be a string or null; the cast throws for any other type.
            if ((String)parameter == BoolToHiddenVisibilityConverter.ReverseLogic)
            {
                valueToConvert = !valueToConvert;
            }

            // Uses Hidden rather than Collapsed, so the control keeps its layout space while
            // invisible.
            Visibility val = Visibility.Hidden;

            if (valueToConvert == true)
            {
                val = Visibility.Visible;
            }
            return val;
        }


  



        /// <summary>
        /// Provide the instance of the converter
        /// </summary>
        /// <param name="serviceProvider">The service Provider required by the base class</param>
        /// <returns>The instance of the converter</returns>
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            // If it does not already exist
            if (_converter == null)
            {
                // Create a new instance
                _converter = new BoolToHiddenVisibilityConverter();
            }

            // Return the instance we want the provider to build
            return _converter;
        }


        /// <summary>
        /// Not implemented
        /// </summary>
        /// <param name="value">Not implemented</param>
        /// <param name="targetType">Not implemented</param>
        /// <param name="parameter">Not implemented</param>
        /// <param name="culture">Not implemented</param>
        /// <returns>Not implemented</returns>
        public Object ConvertBack(Object value, Type targetType, Object parameter,
            CultureInfo culture)
        {
            // We dont need to convert back in this instance since its just a style setter
            throw new NotImplementedException("The Hidden Visibility converter is just meant to be used one way");
        }


        #endregion Methods 
 
    }
}
