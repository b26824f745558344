/*
 * Shows the LinkText of a bound CorpLinkDateCl, and falls back to "None" in the designer or for
 * any other value, including null. It is one-way, since ConvertBack returns null.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using PRIVARA.ViewModels;

namespace PRIVARA.Converters
{
    public class CorpLinkDateClToInvestmentDateConverter : MarkupExtension, IValueConverter
    {
        private static CorpLinkDateClToInvestmentDateConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Creates the shared instance on first use and returns that same instance to every
            // later XAML use.
            return _converter ?? (_converter = new CorpLinkDateClToInvestmentDateConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = "None";
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue) //Avoids design-time errors.
            {
                return result;
            }

            if (value != null && value is CorpLinkDateCl)
            {
                var link = (CorpLinkDateCl)value;
                // UpdateText is called on the bound object before LinkText is read, so each
                // binding evaluation calls into the object rather than only reading it.
                link.UpdateText();
                result = link.LinkText;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
