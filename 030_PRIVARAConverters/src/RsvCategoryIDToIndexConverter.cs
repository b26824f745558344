/*
 * Translates between a reservation category id and that category's position in
 * CorpRsvCategoryViewModel.Instance.WorkList, so a bound id can drive a selected index and back.
 * XAML gets one shared instance through ProvideValue. Convert searches the list for the id, and
 * ConvertBack reads the id at the given position. Both directions read the list at call time, so
 * they follow its current order and contents.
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
    public class RsvCategoryIDToIndexConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared instance handed out by ProvideValue; the first markup use creates it and every
        /// later use reuses it.
        /// </summary>
        private static RsvCategoryIDToIndexConverter _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new RsvCategoryIDToIndexConverter();
            }

            return _converter;
        }

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int index = -1;

            // If the binding is in the designer, the constructor is most likely to fail since this
            //  designer couldn't load the MEF, so just return -1.
            if ((bool)DesignerProperties.IsInDesignModeProperty.
                                                GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return -1;
            }

            // Only a boxed int is matched; any other type, including long or string ids, leaves
            // index at -1.
            if ((value != null) && (value is int))
            {
                // Linear scan where the first match wins. Example: ids [7, 3, 3] with value 3 give
                // index 1.
                for (int i = 0; i < CorpRsvCategoryViewModel.Instance.WorkList.Count; i++ )
                {
                    if (CorpRsvCategoryViewModel.Instance.WorkList[i].RsvCategoryId == (int)value)
                    {                            
                        index = i;
                        break;
                    }
                }
            }                
            return index;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // If the binding is in the designer, the constructor is most likely to fail since this
            //  designer couldn't load the MEF, so just return null.
            if ((bool)DesignerProperties.IsInDesignModeProperty.
                                                GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return null;
            }

            if ((value != null) && (value is int))
            {
                // Out-of-range positions, such as -1 when nothing is selected, give null instead
                // of an id. Example: with three items, value 3 gives null.
                if (((int)value >= 0) && ((int)value < CorpRsvCategoryViewModel.Instance.WorkList.Count))
                {
                    return CorpRsvCategoryViewModel.Instance.WorkList[(int)value].RsvCategoryId;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }        
        #endregion
    }
}
