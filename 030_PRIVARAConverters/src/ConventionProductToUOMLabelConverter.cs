// PRIVARA.Converters.ConventionProductToUOMLabelConverter.cs
#region Imports

using System;
using System.Diagnostics;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.ComponentModel;
using PRIVARA.ViewModels;
using PRIVARA.Constants;

#endregion

namespace PRIVARA.Converters
{

 

    /// <summary>
    /// Converter that converts a convention and a product into the unit of measure label
    /// </summary>
 public class ConventionProductToUOMLabelConverter : MarkupExtension, IMultiValueConverter
    {
        #region Fields

        // Last used convention and product, and the instance of the converter
        private int _convId;
        /// <summary>
        /// These fields hold the convention and product ids of the current call on the one shared
        /// instance. They are cleared at the start of each call, so no id carries over between bindings.
        /// </summary>
        private int _prodId;
        private static ConventionProductToUOMLabelConverter _converter = null;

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
            // ProvideValue always returns this same instance to every binding that uses it.
            return _converter ?? (_converter = new ConventionProductToUOMLabelConverter());
        }



        /// <summary>
        /// Convert the Value
        /// </summary>
        /// <param name="values">Convention Id and Product Id, or Product Id only</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Optional Product Id</param>
        /// <param name="culture">Not used</param>
        /// <returns>UOM Label</returns>
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            //
            // Nothing to show in design mode
            //
            if ((Boolean)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                // In the designer an empty label is returned, so no current case or product lookup
                // runs.
                return string.Empty;
            }
            String uomLabel = "";
            try
            {

                if (values != null)
                {
                    int tLen = values.GetLength(0);
                    _convId = 0;
                    _prodId = 0;

                    // A single value with no parameter is a product id, paired with the corporate
                    // convention of the current case.
                    if (tLen == 1 && parameter == null)
                    {
                        //In this block, only Product Id is being passed to the converter. In this case take the corp 
                        //convention Id
                        //
                        if (values[0] is int)
                        {
                            _prodId = (int)values[0];
                            _convId = CurrentCaseCl.Instance.CorpConventionId;
                        }
                    }
                    else
                    {
                        //if there is a ConventionId
                        //
                        if (tLen >= 1 && values[0] is int)
                        {
                            // With two values, the first is the convention and the second the
                            // product. The parameter supplies the product only when a second int
                            // is absent.
                            _convId = (int)values[0];
                        }

                        //if Converter parameter contains productId
                        //
                        if (tLen > 1 && values[1] is int)
                        {
                            _prodId = (int)values[1];
                        }
                        else if (parameter != null && parameter is int)
                        {
                            _prodId = (int)parameter;
                        }
                    }
                    // Any exception is logged and leaves the label empty instead of failing the
                    // binding.
                    uomLabel = ProductsFunc.UnitLabel(_convId, _prodId).Trim();
                    
                }// null check
            }// Try
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ConventionProductToUOMLabelConverter.Convert",
                                  new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
            }
            //
            // Return trimmed UOM Label
            //
            return (uomLabel != "Unknown" ? uomLabel.Trim():"");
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
            throw new NotImplementedException();
        }


        #endregion

    }
}
