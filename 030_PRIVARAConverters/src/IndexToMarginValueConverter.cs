/*
 * Gives each ListBox item container a margin from its position, so the first item gets a larger
 * top gap than the rest. Markup use returns one cached instance, and ConvertBack only returns
 * null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    public class IndexToMarginValueConverter : MarkupExtension, IValueConverter
    {
        static IndexToMarginValueConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new IndexToMarginValueConverter();
            }
            return _converter;
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be the ListBoxItem container itself, not its data item, or this
            // cast fails.
            var listItem = (ListBoxItem)value;
            var listView = (ListBox)ItemsControl.ItemsControlFromItemContainer(listItem);
            var index = listView.ItemContainerGenerator.IndexFromContainer(listItem);

            // Index 0 gives Thickness(25, 30, 25, 0) and index 4 gives (25, 3, 25, 0); an index of
            // -1 also gets the smaller top.
            return index == 0 ? new Thickness(25, 30, 25, 00) : new Thickness(25, 3, 25, 00);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
