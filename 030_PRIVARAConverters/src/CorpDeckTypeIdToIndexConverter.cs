/*
 * Maps a CorpDeckTypesId to the position of the matching row in
 * CorpDeckTypesViewModel.Instance.WorkList, and maps a position back to that row's id.
 * ProvideValue hands every XAML use one lazily created shared instance. Both directions read the
 * same shared work list, so an index only means something against a list kept in that same order.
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
    public class CorpDeckTypeIdToIndexConverter : MarkupExtension, IValueConverter
    {
        private static CorpDeckTypeIdToIndexConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new CorpDeckTypeIdToIndexConverter();
            }

            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Under the designer the default of IsInDesignModeProperty reads true, so both
            // directions return early without touching the view model singleton.
            if((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue) //Avoids design-time errors.
            {
                return -1;
            }

            // -1 stays when value is not an int or no row matches; e.g. with ids [7, 12, 15], 12
            // gives 1 and 20 gives -1, and a duplicate id resolves to its first row.
            int? slotIndex = -1;
            if(value != null  &&  value is int)
            {
                for (int row = 0; row < CorpDeckTypesViewModel.Instance.WorkList.Count; row++)
                {
                    if (CorpDeckTypesViewModel.Instance.WorkList[row].CorpDeckTypesId == (int)value)
                    {
                        slotIndex = row;
                        break;
                    }
                }
            }

            return (int)slotIndex;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue) //Avoids design-time errors.
            {
                return null;
            }

            // Only an index from 0 to Count-1 maps back, e.g. 2 gives 15 in the list above; -1 or
            // an index past the end writes null to the source.
            if (value != null && value is int  &&  ((int)value >= 0)  &&  ((int)value < CorpDeckTypesViewModel.Instance.WorkList.Count))
            {
                return CorpDeckTypesViewModel.Instance.WorkList[(int)value].CorpDeckTypesId;
            }
            else
            {
                return null;
            }
        }
    }
}
