/*
 * Shifts a nullable integer index by one between source and target: Convert adds one and
 * ConvertBack subtracts one. A view index of 0 reaches the control as 1, and 1 comes back as 0. A
 * null or non-integer value stays null in both directions, and the designer gets -1.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    public class InvestmentCatIdViewIndexToInvestmentCatIdVmIndex : MarkupExtension, IValueConverter
    {
        private static InvestmentCatIdViewIndexToInvestmentCatIdVmIndex _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new InvestmentCatIdViewIndexToInvestmentCatIdVmIndex();
            }
            return _converter;
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((Boolean)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return -1;
            }

            int? vmIndex = value as int?;
            // The as-cast yields null for any non-int input, so such a value passes through as
            // null instead of throwing.
            vmIndex = (vmIndex == null) ? null : vmIndex+1;
            return vmIndex;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? viewIndex = value as int?;
            viewIndex = (viewIndex == null) ? null : viewIndex - 1;
            return viewIndex;
        }
    }
}
