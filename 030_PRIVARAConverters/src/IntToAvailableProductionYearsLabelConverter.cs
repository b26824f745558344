/*
 * Builds an "available" caption from a multi-binding of ints and dates. Convert takes a year from
 * each int directly and from each DateTime through its Year. The first value seeds one year and a
 * later value with a different year sets the second. It then formats "( first - second)
 * Available", "( first) Available", or keeps the plain "Years Available" or "Months Available"
 * text when no positive year turns up. ProvideValue hands out one shared instance.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows.Media.Effects;

namespace PRIVARA.Converters
{
    public class IntToAvailableProductionYearsLabelConverter : MarkupExtension, IMultiValueConverter
    {
         #region member variable
        static IntToAvailableProductionYearsLabelConverter _converter;
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new IntToAvailableProductionYearsLabelConverter();
            }
            return _converter;
        }

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Position in values: only position 0 seeds minYear outright, and later positions go
            // through the comparison below.
            int ndxIndex = 0;
            int minYear =0;
            int maxYear = 0;
            string retLabel = "Years Available";

            // The comparison is exact and case-sensitive, and the parameter only changes the
            // fallback text; once a year is found, both modes read "... Available".
            if (parameter != null && parameter.ToString() == "Daily")
            {
                retLabel = "Months Available";
            }

            foreach (object ndxValue in values)
            {

                // Values of any other type, including null, are skipped but still advance
                // ndxIndex.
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
                            // maxYear, so the last different one wins: 2015, 2018, 2020 give 2015
                            // and 2020.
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
                                // If the first value gave zero or a negative year, this later int
                                // takes its place as minYear.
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
                            // Dates follow the same rule on their year alone, and a date in
                            // minYear's own year changes nothing.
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

            // A minYear of 0 means no usable year, so the default text stays. With 2015 and 2020
            // the result is "( 2015 - 2020) Available", and 2015 alone or twice gives "( 2015)
            // Available".
            if (minYear > 0 )
            {
                if ( maxYear > 0)
                {
                    retLabel = "( " + minYear.ToString() + " - " + maxYear.ToString() + ") Available";
                }
                else
                {
                    retLabel = "( " + minYear.ToString() + ") Available";
                }
 
            }
            
            return retLabel;

        }

        /// <summary>
        /// Works one way only, so a two-way binding through this converter throws here.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
