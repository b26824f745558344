/*
 * Maps a corporate unit id to its position in a CorpUnitViewModel work list and back, for
 * index-based selection bindings. The first Convert or ConvertBack call creates the view model and
 * stores it in a static field. Every use of the converter then shares that one list for the rest
 * of the process.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;
using PRIVARA.ViewModels;
using PRIVARA.Core;

namespace PRIVARA.Converters
{
    public class UnitsIdToSelectedIndexConverter : MarkupExtension, IValueConverter
    {
        private static UnitsIdToSelectedIndexConverter _converter = null;
        private static CorpUnitViewModel Units = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new UnitsIdToSelectedIndexConverter();
            }

            return _converter;
        }

        #region IValueConverter Members
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (Units == null)
            {
                Units = new CorpUnitViewModel();
            }

            int selIndex = -1;
            // Non-int values and ids not in the list give -1; with duplicate ids the first
            // position is returned.
            if (value is int)
            {
                for (int i = 0; i < Units.WorkList.Count; i++)
                {
                    if (Units.WorkList[i].CorpUnitId == (int)value)
                    {
                        selIndex = i;
                        break;
                    }
                }
            }

            return selIndex;
        }
        #endregion

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Units == null)
            {
                Units = new CorpUnitViewModel();
            }

            int selIndex = -1;
            // Out-of-range positions such as -1 also give -1 here, so the bound id becomes -1
            // rather than null.
            if (value is int && (int)value >= 0 && (int)value < Units.WorkList.Count)
            {
                selIndex = Units.WorkList[(int)value].CorpUnitId;
            }

            return selIndex;
        }        
    }
}
