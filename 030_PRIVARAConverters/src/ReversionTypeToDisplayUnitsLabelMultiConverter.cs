/*
 * Builds a units label from a ReversionTypeEnum in the first bound value and, for Cum, a product
 * id in the second. Date gives "Date", Payout gives "m" followed by the currency symbol of
 * CurrentCaseCl.Instance, Cum gives the product's trimmed UnitLabel, and anything else gives an
 * empty string. The case and its products are read from the shared CurrentCaseCl singleton rather
 * than bound, so the label refreshes only when one of the bound values changes.
 */
using PRIVARA.Common;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using PRIVARA.ViewModels;

namespace PRIVARA.Converters
{
    public class ReversionTypeToDisplayUnitsLabelMultiConverter : MarkupExtension, IMultiValueConverter
    {
        private static ReversionTypeToDisplayUnitsLabelMultiConverter _converter;

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new ReversionTypeToDisplayUnitsLabelMultiConverter();
            }

            return _converter;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string convertedValue = string.Empty;
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue) //Avoids design-time errors.
            {
                return convertedValue;
            }

            if (values != null  &&  values[0] is ReversionTypeEnum)
            {
                var caseRevType = (ReversionTypeEnum)values[0];
                switch (caseRevType)
                {
                    case ReversionTypeEnum.Date:  convertedValue = "Date";  break;
                    case ReversionTypeEnum.Cum:
                        // A non-int second value leaves the empty string, and so does an id that
                        // matches no product.
                        if (values[1] is int)
                        {
                            // Takes the first entry of QualProducts whose CaseProductId equals the
                            // id, e.g. id 42 matches the entry with CaseProductId 42, and null
                            // when none does.
                            QualifiedProductCl prod = CurrentCaseCl.Instance.QualProducts.Find(_af  => (_af.CaseProductId == (int)values[1]));
                            if (prod != null)
                            {
                                convertedValue = prod.UnitLabel.Trim();
                            }
                            else
                            {
                                convertedValue = string.Empty;
                            }
                        }
                        break;
                    case ReversionTypeEnum.Payout:  convertedValue = "m" + CurrencyFunc.GetSymbol(CurrentCaseCl.Instance.CurrencyId);  break;
                    default:
                        convertedValue = string.Empty;
                        break;
                }
            }

            return convertedValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
