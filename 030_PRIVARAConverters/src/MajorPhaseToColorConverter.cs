/*
 * Picks a brush for a product by its major phase. An int value is matched against CorpProductId,
 * and a string value against the trimmed Label, of the items in
 * CorpProductViewModel.Instance.WorkList. The first match alone decides. A label of GAS in any
 * case gives the shared red brush and OIL gives the shared green one. Anything else gives black,
 * including a null value, another type, no match, or a different product.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Data;

using PRIVARA.ViewModels;
using PRIVARA.Utilities;

namespace PRIVARA.Converters
{
    public class MajorPhaseToColorConverter : MarkupExtension, IValueConverter
    {
        #region member variable
        static MajorPhaseToColorConverter _converter;
        /// <summary>
        /// Opaque pure red, built once and returned for each gas result.
        /// </summary>
        static SolidColorBrush RedBrush = new SolidColorBrush(new Color
        {
            A = 255,
            R = 255,
            G = 0,
            B = 0,
        });

        /// <summary>
        /// Opaque green with the green channel at 128, also built once and shared.
        /// </summary>
        static SolidColorBrush GreenBrush = new SolidColorBrush(new Color
        {
            A = 255,
            R = 0,
            G = 128,
            B = 0,
        });
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
   
            return _converter ?? (_converter = new MajorPhaseToColorConverter());
 
        }

        #region IValueConverter Members
        object IValueConverter.Convert(object value, Type targetType,
                                     object parameter, 
                                     System.Globalization.CultureInfo culture)
        {
            SolidColorBrush retValue = null;
            if (value != null)
            {
               
                if (value is int)
                {
                    // The break after the switch stops at the first product with that id, so a
                    // duplicate id cannot change the result.
                    foreach (CorpProductCl itmProduct in
                          CorpProductViewModel.Instance.WorkList.Where(ndx => ndx.CorpProductId == (int)value))
                    {
                        // The comparison ignores surrounding spaces and case, so " gas " counts as
                        // GAS.
                        switch (itmProduct.Label.Trim().ToUpper())
                        {
                            case "GAS":

                                retValue = RedBrush;
                                break;
                            case "OIL":
                                retValue = GreenBrush;
                                break;
                        }
                        break;
                    }
                                      
                }
                else if ( value is string) 
                {
                    // Only the stored label is trimmed here, and the match is case-sensitive:
                    // "Gas" finds a product labelled " Gas " but "gas" does not.
                    foreach (CorpProductCl itmProduct in
                          CorpProductViewModel.Instance.WorkList.Where(ndx => ndx.Label.Trim() == (string)value))
                    {
                        switch (itmProduct.Label.Trim().ToUpper())
                        {
                            case "GAS":

                                retValue = RedBrush; 
                                break;
                            case "OIL":
                                retValue = GreenBrush; 
                                break;
                        }
                        break;
                    }
                }
            }
            // Black covers every path that set no brush above.
            if (retValue == null)
            {
                retValue = Brushes.Black;
                 
            }

            return retValue;
        }

        /// <summary>
        /// Null comes back for any input.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType,
                                       object parameter, System.Globalization.CultureInfo culture)
            {
 
            return null;
 
        }

        #endregion
    }
}
