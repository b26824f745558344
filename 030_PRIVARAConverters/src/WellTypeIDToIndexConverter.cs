using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using PRIVARA.ViewModels;

namespace PRIVARA.Converters
{
    /// <summary>
    /// Maps a well type id to its position in the shared well type work list and back.
    /// </summary>
    public class WellTypeIDToIndexConverter : MarkupExtension, IValueConverter
    {
        private static WellTypeIDToIndexConverter _converter = null;
        
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new WellTypeIDToIndexConverter();
            }

            return _converter;
        }

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? Index = -1;

            // If the binding is in the designer, the constructor is most likely to fail since this
            //  designer couldn't load the MEF, so just return -1.
            if ((bool)DesignerProperties.IsInDesignModeProperty.
                                                GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return Index;
            }

            if ((value != null) && (value is int))
            {
                // The indexer is given a probe holding only the id plus a fresh default item;
                // IndexOf then finds whichever item it returns, giving -1 if that item is not in
                // the list.
                Index = CorpWellTypeViewModel.Instance.WorkList.IndexOf(CorpWellTypeViewModel.Instance[new CorpWellTypeCl() { CorpWellTypeId = (int)value }, new CorpWellTypeCl()]);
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
                // -1 and indexes past the end give null, so a cleared selection does not write an
                // id.
                if (((int)value >= 0) && ((int)value < CorpWellTypeViewModel.Instance.WorkList.Count))
                {
                    return CorpWellTypeViewModel.Instance.WorkList[(int)value].CorpWellTypeId;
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
