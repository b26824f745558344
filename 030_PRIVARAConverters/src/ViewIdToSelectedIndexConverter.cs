/*
 * Maps a view id to the position of the matching row in UserViewsViewModel.Instance.WorkList, for
 * use as a selected index, and maps a selected row back to that row's ViewsXamlId. Both methods
 * are explicit IValueConverter implementations, so they are reachable only through the interface,
 * which is how bindings call them.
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
    public class ViewIdToSelectedIndexConverter : MarkupExtension, IValueConverter
    {
        private static ViewIdToSelectedIndexConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new ViewIdToSelectedIndexConverter();
            }

            return _converter;
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // -1 is the Selector value for no selection. It is returned in the designer, for a
            // non-int value, or when no row has the id; e.g. ids [4, 9] give 1 for 9 and -1 for 5.
            int selectedIndex = -1;

            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue) //Avoids design-time errors.
            {
                return selectedIndex;
            }

            if (value is int)
            {
                for (int row = 0; row < UserViewsViewModel.Instance.WorkList.Count; row++)
                {
                    if (UserViewsViewModel.Instance.WorkList[row].ViewsXamlId == (int)value)
                    {
                        selectedIndex = row;
                        break;
                    }
                }
            }

            return selectedIndex;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue) //Avoids design-time errors.
            {
                return null;
            }

            // Maps the selected row back to that row's view id; no valid row leaves the source as is.
            if (value is int && (int)value >= 0 && (int)value < UserViewsViewModel.Instance.WorkList.Count)
            {
                return UserViewsViewModel.Instance.WorkList[(int)value].ViewsXamlId;
            }

            // Unlike the CorpDeck index converter, which writes null, an out-of-range index such
            // as -1 here leaves the bound id untouched.
            return Binding.DoNothing;
        }
    }
}
