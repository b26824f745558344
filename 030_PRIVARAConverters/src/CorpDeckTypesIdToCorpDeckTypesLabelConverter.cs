/*
 * Translates between a CorpDeckTypesId and the Label of the matching entry in
 * CorpDeckTypesViewModel.Instance.WorkList. Convert looks up the id and returns its label, and
 * ConvertBack looks up the typed text and returns its id. ProvideValue shares one lazily created
 * instance across all XAML uses.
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
    public class CorpDeckTypesIdToCorpDeckTypesLabelConverter : MarkupExtension, IValueConverter
    {
        private static CorpDeckTypesIdToCorpDeckTypesLabelConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new CorpDeckTypesIdToCorpDeckTypesLabelConverter();
            }

            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns null in the designer, so the view model singleton is never read there.
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue) //Avoids design-time errors.
            {
                return null;
            }

            // Non-int values and ids with no entry fall through to null, and the first entry with
            // the id wins.
            if (value != null && value is int)
            {
                foreach (var type in CorpDeckTypesViewModel.Instance.WorkList)
                {
                    if (type.CorpDeckTypesId == (int)value)
                    {
                        return type.Label;
                    }
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue) //Avoids design-time errors.
            {
                return null;
            }

            // Both sides are trimmed and upper-cased, so " abc" matches a label "ABC "; unmatched
            // text or a non-string value writes null back to the source.
            if (value != null && value is string)
            {
                for (int row = 0; row < CorpDeckTypesViewModel.Instance.WorkList.Count; row++)
                {
                    if (CorpDeckTypesViewModel.Instance.WorkList[row].Label.Trim().ToUpper() == ((string)value).Trim().ToUpper())
                    {
                        return CorpDeckTypesViewModel.Instance.WorkList[row].CorpDeckTypesId;
                    }
                }
            }
            return null;
        }
    }
}
