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
    /// Shows a well type's label for its id, and maps an edited label back to an id.
    /// </summary>
    public class WellTypeIDToWellTypeLabelConverter : MarkupExtension, IValueConverter
    {
        private static WellTypeIDToWellTypeLabelConverter _converter = null;
        
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new WellTypeIDToWellTypeLabelConverter();
            }

            return _converter;
        }

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The empty string is returned only in the designer; at run time an unmatched id
            // returns null.
            string Label = String.Empty;

            // If the binding is in the designer, the constructor is most likely to fail since this
            //  designer couldn't load the MEF, so just return an empty string.
            if ((bool)DesignerProperties.IsInDesignModeProperty.
                                                GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return Label;
            }

            if ((value != null) && (value is int))
            {                
                foreach (CorpWellTypeCl item in CorpWellTypeViewModel.Instance.WorkList)
                {
                    if (item.CorpWellTypeId == (int)value)
                    {
                        return item.Label;
                    }
                }                
            }

            return null;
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

            // The match ignores case and surrounding spaces, so " oil " matches "OIL"; the first
            // matching item wins.
            if ((value != null) && (value is string))
            {
                for (int i = 0; i < CorpWellTypeViewModel.Instance.WorkList.Count; i++)
                {
                    // A null label on any item throws before later items are checked.
                    if (CorpWellTypeViewModel.Instance.WorkList[i].Label.Trim().ToUpper() ==
                        ((string)value).Trim().ToUpper())
                    {
                        return CorpWellTypeViewModel.Instance.WorkList[i].CorpWellTypeId;
                    }
                }                
            }
            
            return null;
        }
        #endregion
    }
}
