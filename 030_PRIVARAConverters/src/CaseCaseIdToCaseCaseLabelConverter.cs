/*
 * Translates between a case-case id and its display label through CaseCasesViewModel: an id looks
 * up its label, and label text is matched back to an id. Both directions return null in the
 * designer, and ProvideValue serves one cached instance.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.ComponentModel;


using PRIVARA.ViewModels;

namespace PRIVARA.Converters
{
    public class CaseCaseIdToCaseCaseLabelConverter : MarkupExtension, IValueConverter
    {
        private static CaseCaseIdToCaseCaseLabelConverter _converter = null;

        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new CaseCaseIdToCaseCaseLabelConverter();
            }
            return _converter;
        }

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // In the designer the default of IsInDesignMode is true, so the view model is never
            // touched there.
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(System.Windows.DependencyObject)).DefaultValue) { return null; }

            // Only positive boxed int ids are looked up; zero, negatives, null or other types give
            // null.
            if ((value != null) && (value is int) && ((int)value > 0))
            {
                return CaseCasesViewModel.GetById((int)value).Label;
            }
            return null;
        }
        
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(System.Windows.DependencyObject)).DefaultValue) { return null; }

            if ((value != null) && (value is string))
            {
                // Linear scan of the view model's WorkList; the first matching entry wins, so
                // duplicate labels resolve to the earliest id in the list.
                for (int i = 0; i < CaseCasesViewModel.Instance.WorkList.Count; i++)
                {
                    // Both sides are trimmed and upper-cased in the current culture, so " abc "
                    // matches "ABC"; a null label in the list throws here.
                    if (CaseCasesViewModel.Instance.WorkList[i].Label.Trim().ToUpper() == ((string)value).Trim().ToUpper())
                    {
                        return CaseCasesViewModel.Instance.WorkList[i].CaseCaseId;
                    }
                }
            }
            // Text that matches no label, and any non-string value, writes back null.
            return null;
        }
    }
}
