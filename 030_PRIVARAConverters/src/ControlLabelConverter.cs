// PRIVARA.Converters.ControlLabelConverter.cs
#region Imports

using System;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

#endregion

namespace PRIVARA.Converters
{

    /// <summary>
    /// Converter that builds a control label from the parameter and the bound values
    /// </summary>
    public class ControlLabelConverter : MarkupExtension, IMultiValueConverter
    {
        #region Fields

        // Holds the instance of our converter
        private static ControlLabelConverter _converter = null;

        #endregion

        
        #region Methods

        // Public Methods (3) 

        /// <summary>
        /// Provide the instance of the converter
        /// </summary>
        /// <param name="serviceProvider">The Service Provider required by the base class</param>
        /// <returns>The instance of the converter</returns>
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            // If it does not already exist
            if (_converter == null)
            {
                // Create a new instance
                _converter = new ControlLabelConverter();
            }

            // Return the instance we want the provider to build
            return _converter;
        }



        /// <summary>
        /// Convert the Value
        /// </summary>
        /// <param name="values">The values to append to the label</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">The start of the label</param>
        /// <param name="culture">Not used</param>
        /// <returns>Label</returns>
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            //
            // Get the parameter
            //
            String pName = parameter.ToString();
            //
            // Loop through the array
            //
            foreach (Object o in values)
            {
                //
                // Check if its a string
                //
                if (o is String)
                {
                    //
                    // Add it to the name
                    //
                    pName = pName.ToString().Trim() + " " + ((String)o).Trim();
                }
                    // Else, its maybe a number field
                else if (o != null)
                {
                    //
                    // Add it to the name
                    //
                    pName = pName.ToString().Trim() + " " + o.ToString().Trim();
                }
            }

            //
            // Return this as the name
            //
            return pName;

        }



        /// <summary>
        /// Not Converted
        /// </summary>
        /// <param name="value">Not used</param>
        /// <param name="targetTypes">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>Not used</returns>
        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            // One-way only; the label is built for display and is never parsed back.
            throw new NotImplementedException();
        }

        #endregion
        
    }
}
