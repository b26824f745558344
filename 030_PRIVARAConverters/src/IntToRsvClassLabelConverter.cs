/*
 * Shows the label of an RsvClass for its integer id by asking CorpRsvClassViewModel.Instance, for
 * one-way bindings. Design-time rendering, a non-int value and a negative id all give "Unknown"
 * without a lookup. ProvideValue creates one instance on first use and reuses it.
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
    public class IntToRsvClassLabelConverter : MarkupExtension, IValueConverter
    {
         #region member variable
        static IntToRsvClassLabelConverter _converter;
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new IntToRsvClassLabelConverter();
            }
            return _converter;
        }

        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType,
                                     object parameter, System.Globalization.CultureInfo culture)
        {
            string retLabel = "Unknown";
            // Checks the designer flag first so that design-time rendering never reaches the view
            // model.
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
                return retLabel;

            if (value is int)
            {
                // Negative ids, -1 for example, keep "Unknown".
                if ((int)value >= 0)
                {
                    // The indexer receives a CorpRsvClassCl carrying only RsvClassId plus a second
                    // new CorpRsvClassCl, and its result's Label becomes the text.
                    retLabel = CorpRsvClassViewModel.Instance[new CorpRsvClassCl() { RsvClassId = (int)value }, new CorpRsvClassCl()].Label;
                }
            }
            return retLabel;
        }

        /// <summary>
        /// There is no reverse lookup, so null comes back for any input.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType,
                                           object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
