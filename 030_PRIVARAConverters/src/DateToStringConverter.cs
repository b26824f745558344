/*
 * Formats a date as month/day/year text in the current culture's arrangement and parses text back
 * into a DateTime. Dates not after the current user's DefaultDate count as empty: Convert then
 * returns null, or an empty string when the parameter is "string", and ConvertBack returns
 * DefaultDate itself. Any exception on either side is swallowed and leads to that same empty
 * result.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using PRIVARA.Utilities;

namespace PRIVARA.Converters
{
    public class DateToStringConverter : IValueConverter
    {
        private const string MonthDayYearFormat = "M/d/yyyy";

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the exact parameter "string" selects the empty string over null.
            bool returnStringEmptyOnNull = parameter is string statement && statement == "string";

            try
            {
                DateTime? date = null;                

                // A boxed nullable date arrives as a plain DateTime and is handled here; null and
                // other types leave date null.
                if (value is DateTime time)
                {
                    date = new DateTime?(time);
                }
                else if (value is DateTime?)
                {
                    date = (DateTime?)value;
                }

                // Dates equal to or before DefaultDate are treated as unset, so a value equal to
                // DefaultDate shows as blank.
                if (date != null && date > Common.CurrentUser.DefaultDate)
                {
                    // The "M/d/yyyy" pattern is turned into its culture-specific form by a helper,
                    // and the result is used as a custom format string.
                    var format = PHDWinWPFHelper.GetCurrentCultureFormat(MonthDayYearFormat);

                    var stringValue = date.Value.ToString(format);

                    if (!string.IsNullOrEmpty(stringValue))
                    {
                        return stringValue;
                    }
                }
            }
            catch { }

            if (!returnStringEmptyOnNull)
            {
                return null; //must be null for Infragistics.Windows.DataPresenter.Validation.Validator.Validate to recognize missing date
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value is string date)
                {
                    // Parsing uses the binding's culture, so the same text can read as different
                    // days under different cultures.
                    var parsedDate = DateTime.Parse((string)value, culture);
                    // Dates not after DefaultDate, unparseable text and non-string, non-date
                    // values all fall through to return DefaultDate.
                    if (parsedDate > Common.CurrentUser.DefaultDate)
                    {
                        return parsedDate;
                    }
                }
                else if (value is DateTime time)
                {
                    // DateTime values pass through unchanged, even ones not after DefaultDate.
                    return (DateTime)value;
                }
            }
            catch { }

            return Common.CurrentUser.DefaultDate;
        }
    }
}
