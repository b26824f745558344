/*
 * Builds the tilt for list box items through a binding on the item container. ProvideValue creates
 * one converter on first use and returns it afterwards. Convert draws a random size from a shared
 * generator and makes it negative for items at even positions in their list box, so neighbouring
 * items lean opposite ways.
 */
using System;
using System.Text;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows.Media.Effects;
using System.Windows.Controls;


namespace PRIVARA.Converters
{
    public class IndexToAngleConverter : MarkupExtension, IValueConverter
    {
        #region member variable
        static IndexToAngleConverter _converter = null;
        /// <summary>
        /// Shared by all conversions, so each call draws a fresh angle and a re-evaluated binding
        /// can give a different tilt.
        /// </summary>
        static Random randomAngle = new Random();
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new IndexToAngleConverter();
            }
            return _converter;
        }

        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Random.Next excludes its upper bound, so the size is 5 to 19.
            double angle = randomAngle.Next(5, 20);

            // The bound value must be the ListBoxItem container itself; any other type makes this
            // cast throw.
            var item = (ListBoxItem)value;

            // check the alignment of the item
            ListBox listbox = (ListBox)ItemsControl.ItemsControlFromItemContainer(item);
            int itemIndex = listbox.ItemContainerGenerator.IndexFromContainer(item);
            // Even indexes 0, 2, 4 are negated: a draw of 12 gives -12 at index 2 and stays 12 at
            // index 3.
            if (itemIndex % 2 == 0)
            {
                angle *= -1;
            }

            return angle;
         }

         object IValueConverter.ConvertBack(object value, Type targetType,
             object parameter, System.Globalization.CultureInfo culture)
         {
             return null;
         }

        #endregion
    }
}
