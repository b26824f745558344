using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;
using PRIVARA.ViewModels;

namespace PRIVARA.Converters
{
    /// <summary>
    /// Maps a reserve class id to its position in the shared class work list and back, for binding
    /// a selector's index to the id.
    /// </summary>
    public class RsvClassIDToIndexConverter : MarkupExtension, IValueConverter
    {
        private static RsvClassIDToIndexConverter _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new RsvClassIDToIndexConverter();
            }

            return _converter;
        }

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Boxed as a nullable int, so a found index or -1 reaches the binding as a plain int.
            int? Index = -1;

            // If the binding is in the designer, the constructor is most likely to fail since this
            //  designer couldn't load the MEF, so just return -1.
            if ((bool)DesignerProperties.IsInDesignModeProperty.
                                                GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return Index;
            }

            // The first item whose id matches wins; if ids repeat, later items can never be
            // selected through this converter.
            if ((value != null) && (value is int))
            {
                for(int i = 0; i < CorpRsvClassViewModel.Instance.WorkList.Count; i++)
                {
                    if (CorpRsvClassViewModel.Instance.WorkList[i].RsvClassId == (int)value)
                    {
                        Index = i;
                        break;
                    }
                }                
            }            

            return Index;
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
                // Rejects -1 (no selection) and any index past the end, so the indexer cannot
                // throw.
                if (((int)value >= 0) && ((int)value < CorpRsvClassViewModel.Instance.WorkList.Count))
                {
                    return CorpRsvClassViewModel.Instance.WorkList[(int)value].RsvClassId;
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
