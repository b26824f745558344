/*
 * Looks up the label of an RsvCategory by its integer id through
 * CorpRsvCategoryViewModel.Instance, for one-way bindings. Inside the designer it returns
 * "Unknown" without querying the view model. A non-int or negative value also gives "Unknown".
 * ProvideValue hands out one shared instance.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows.Media.Effects;

using PRIVARA.ViewModels;

namespace PRIVARA.Converters
{
    public class IntToRsvCategoryLabelConverter : MarkupExtension, IValueConverter
    {
         #region member variable
        static IntToRsvCategoryLabelConverter _converter;
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new IntToRsvCategoryLabelConverter();
            }
            return _converter;
        }

        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType,
                                     object parameter, System.Globalization.CultureInfo culture)
        {

            string retLabel = "Unknown";
            // The default value of IsInDesignModeProperty is the standard WPF test for a
            // design-time host, so the view model is not queried while the designer renders.
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
                return retLabel;
            

            if (value is int)
            {
                // Negative ids skip the lookup, so -1 gives "Unknown".
                if ((int)value >= 0)
                {
                   // The view model's indexer is given a CorpRsvCategoryCl holding just the id and
                   // a second new CorpRsvCategoryCl, and the Label of the item it returns is
                   // shown.
                   retLabel = CorpRsvCategoryViewModel.Instance[new CorpRsvCategoryCl() { RsvCategoryId = (int)value }, new CorpRsvCategoryCl()].Label;
                }
            }
            
            return retLabel;
        }

        /// <summary>
        /// No reverse lookup is offered; null comes back for any input.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
