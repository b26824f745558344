/*
 * Converts between a unit id and its label. Convert loads units into a fresh collection through
 * CorpUnitCl.Load and returns the Label of the first one whose CorpUnitId matches, or an empty
 * string. ConvertBack compares trimmed, upper-cased text against the WorkList of a cached
 * CorpUnitViewModel and returns the first matching id, or 0.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Data;

using PRIVARA.ViewModels;

namespace PRIVARA.Converters
{
    public class IntToUnitLabelConverter : MarkupExtension, IValueConverter 
    {
        #region member variable
        static IntToUnitLabelConverter _converter;
        /// <summary>
        /// Created on the first ConvertBack that gets a string and kept for later calls; Convert
        /// does not use it.
        /// </summary>
        static CorpUnitViewModel _units = null;

        #endregion
  
        public override object ProvideValue( System.IServiceProvider serviceProvider )
        {
            return _converter ?? ( _converter = new IntToUnitLabelConverter() );
        }

        object IValueConverter.Convert(object value, Type targetType,
                                     object parameter, System.Globalization.CultureInfo culture)
        {
            // A new collection per call, so each Convert does its own Load and keeps nothing
            // between calls.
            SortableObservableCollection<CorpUnitCl> unitQueue = new SortableObservableCollection<CorpUnitCl>();
            CorpUnitCl workUnitCl = new CorpUnitCl();

            if (value is int)
            {
                workUnitCl.Load(unitQueue, (int)value);
                // Load is given the id, yet the result is still filtered by CorpUnitId, and the
                // first match returns its Label at once.
                foreach(CorpUnitCl itmUnit in unitQueue.Where(t => t.CorpUnitId == (int)value))
                {
                    return itmUnit.Label;
                }
            }
            // A non-int value, or no loaded unit with that id, gives an empty string.
            return "";
        }

        object IValueConverter.ConvertBack(object value, Type targetType,
                                     object parameter, System.Globalization.CultureInfo culture)
        {

            // Stays 0 for a null or non-string value and for a label with no match.
            int retValue = 0;
            string unitName = value as String;
            
            if (unitName != null)
            {
                if (_units == null)
                {
                    _units = new CorpUnitViewModel();

                }
                foreach (CorpUnitCl itmUnit in _units.WorkList)
                {
                    // Trimming and upper-casing both sides lets " kg " match a unit labelled "KG";
                    // the break keeps the first match in WorkList order.
                    if (itmUnit.Label.Trim().ToUpper() == unitName.Trim().ToUpper())
                    {
                        retValue = itmUnit.CorpUnitId;
                        break;
                    }
                }
            }
            return retValue;
        
        }
    }
}
