/*
 * Builds a production-history caption from a multi-binding of years or dates. The "Daily"
 * parameter switches the wording from monthly production to daily data. The year scan matches
 * IntToAvailableProductionYearsLabelConverter: the first value seeds one year and a later
 * different year sets the second. Two years are always shown, a single year only in daily mode,
 * and in daily mode with no positive year the first bound value's own text is used. Otherwise the
 * base caption is returned.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows.Media.Effects;

namespace PRIVARA.Converters
{
    public class IntToProductionHistoryLabelConverter : MarkupExtension, IMultiValueConverter
    {
        #region member variable
        static IntToProductionHistoryLabelConverter _converter;
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new IntToProductionHistoryLabelConverter();
            }
            return _converter;
        }

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Position of the current value; position 0 always seeds minYear.
            int ndxIndex = 0;
            int minYear = 0;
            int maxYear = 0;
            string retLabel = "Monthly Production";

            if (parameter != null && parameter.ToString() == "Daily")
            {
                retLabel = "Daily Data";
            }

            foreach (object ndxValue in values)
            {

                // Values that are neither int nor DateTime, including null, are ignored but still
                // count toward the position.
                if (ndxValue is int || ndxValue is DateTime)
                {
                    if (ndxValue is int)
                    {
                        if (ndxIndex == 0)
                        {
                            minYear = (int)ndxValue;
                        }
                        else
                        {
                            // Once minYear is positive, each later different int overwrites
                            // maxYear, so the last different one is kept; an equal value rewrites
                            // minYear with the same number.
                            if (minYear > 0)
                            {
                                if (((int)ndxValue) != minYear)
                                {
                                    maxYear = (int)ndxValue;
                                }
                                else
                                {
                                    minYear = (int)ndxValue;
                                }
 
                            }
                            else
                            {
                                // A non-positive seed lets this later int become minYear instead.
                                minYear = (int)ndxValue;
                            }
                        }
                    }
                    else
                    {
                        if (ndxIndex == 0)
                        {
                            minYear = ((DateTime)ndxValue).Year;
                        }
                        else
                        {
                            // Dates use only their year, e.g. 1 March 2010 and 15 July 2014 give
                            // 2010 and 2014.
                            if (minYear > 0)
                            {
                                if (((DateTime)ndxValue).Year != minYear)
                                {
                                    maxYear = ((DateTime)ndxValue).Year;
                                }
                            }
                            else
                            {
                                minYear = ((DateTime)ndxValue).Year;
                            }
                        }
                    }
                }
                ndxIndex++;
            }

            // With 2010 and 2014 and no parameter the caption is "2010 - 2014 Monthly Production";
            // with "Daily" it is "2010 - 2014 Daily Data".
            if (minYear > 0)
            {
                if ( maxYear > 0 )
                {
                    if (parameter != null && parameter.ToString() == "Daily")
                    {
                        retLabel = minYear.ToString() + " - " + maxYear.ToString() + " Daily Data";
                    }
                    else
                    {
                        retLabel = minYear.ToString() + " - " + maxYear.ToString() + " Monthly Production";
                    }
                }
                else
                {
                    // A single year appears only for daily data, as in "2012 Daily Data"; in
                    // monthly mode the caption stays "Monthly Production" with no year.
                    if (parameter != null && parameter.ToString() == "Daily")
                    {
                        retLabel = minYear.ToString() + " Daily Data";
                    }

                }
            }
            // For daily data with no usable year, the first bound value's text is used instead,
            // e.g. "2019" gives "2019 - Daily Data".
            else if (parameter != null && parameter.ToString() == "Daily")
            {
                // Guards against an empty values array and a null first value before calling
                // ToString.
                if (values.Any() && values[0] != null)
                {
                    retLabel = values[0].ToString() + " - Daily Data";
                }
            }
            return retLabel;
        }

        /// <summary>
        /// Works one way only, so ConvertBack throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
