/*
 * XAxisLabelConverter supplies tick values and label text for the X axis, extending
 * AxisLabelConverter with the GraphViewModel and log flag passed to its base. GetValues produces
 * the tick values: successive powers of ten on a log axis, or stepped values closed by maxValue on
 * a linear one. GetLabel first divides each value by the factor from SetScaleFactor. It then picks
 * a format from the axis style, the label frequency and the graph style: start-year-based years,
 * plain offsets, month-and-year text, year differences or calendar years. The start date begins as
 * CurrentUser.DefaultDate and, if invalid, is replaced by January of the graph's start year, which
 * is then kept for later labels.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.ViewModels;
using PRIVARA.Constants;

namespace PRIVARA.Graphics
{
    public class XAxisLabelConverter : AxisLabelConverter
    {
        /// <summary>
        /// A value of 1 means no scaling, and GetLabel skips the division.
        /// </summary>
        private double _scaleFactor = 1;
        private DateTime _startDate { get; set; } 
        private int _labelFrequency;
        private double _lastValue;
        private int _digitsInYears;
        private RTXAxisStyleEnum _monthsOrDaysOfs;

        public XAxisLabelConverter(GraphViewModel graphViewModel, int labelFrequency, double lastValue, int digitsInYears, bool isLog, RTXAxisStyleEnum monthsOrDaysOfs) : base(graphViewModel, isLog) 
        {
            _labelFrequency = labelFrequency;
            _startDate = CurrentUser.DefaultDate;
            _lastValue = lastValue;
            _digitsInYears = digitsInYears;
            _monthsOrDaysOfs = monthsOrDaysOfs;
        }

        public override void SetScaleFactor(double scaleFactor)
        {
            _scaleFactor = scaleFactor;
        }

        protected override List<double> GetValues(double minValue, double maxValue, int numberCount, bool isCum)
        {
            var reslist = new List<double>();
            // On a log axis, numberCount counts decades above minValue. For example, minValue 1
            // and numberCount 3 give exponents 0 through 3, producing 1, 10, 100 and 1000.
            if (_isLog)
            {
                if (numberCount <= 0)
                    return reslist;
                double minValLog10 = Math.Log10(minValue);
                double maxValLog10 = (minValLog10 + numberCount);

                for (double dblVal = minValLog10; dblVal <= maxValLog10; dblVal++)
                    reslist.Add(Math.Pow(10, dblVal));
            }
            else
            {
                if (_labelFrequency <= 0 || maxValue <= minValue)
                    return reslist;

                // Here numberCount is the step between values, not their count. For example, min
                // 0, max 25 and step 10 give 0, 10 and 20, then 25 is appended because maxValue is
                // always added.
                for (var val = minValue; val < maxValue; val = val + numberCount)
                    reslist.Add(val);
                reslist.Add(maxValue);
            }
            return reslist;
        }

        protected override string GetLabel(double labelValue, bool forceToInt)
        {
            var addPlus = false;
            var year2Digit = false;
            string returnString;

            if (_scaleFactor != 1)
                labelValue = (labelValue / _scaleFactor);

            if (_isLog && _monthsOrDaysOfs == RTXAxisStyleEnum.MonthsOfs)
            {
                if (!_graph.GraphData.GetGraphStartDate(out DateTime startDate))
                    return string.Empty;
                //Math.Round needed to avoid missing label value due to small rounding of values
                var labelVal = (int)Math.Round(labelValue);
                // Only 1, 10, 100 and 1000 are labelled. Value 1 shows the start year and the
                // others show the start year minus 1 plus the value, so a start in 2000 with value
                // 100 gives 2099.
                switch (labelVal)
                {
                    case 1:
                        return startDate.Year.ToString();
                    case 10:
                    case 100:
                    case 1000:
                        return (startDate.Year - 1 + labelVal).ToString();
                    default:
                        return string.Empty;
                }
            }
            else if (_monthsOrDaysOfs == RTXAxisStyleEnum.DaysOfs || _monthsOrDaysOfs == RTXAxisStyleEnum.MonthsOfs || _monthsOrDaysOfs == RTXAxisStyleEnum.DaysSquared || _monthsOrDaysOfs == RTXAxisStyleEnum.SQRTDays)
            {
                    // Offset styles show the rounded number itself. On a log axis only exact
                    // powers of ten are labelled, with 10^6 and above written as "1E6" and so on.
                    // For example, 1000 gives "1000", 1000000 gives "1E6" and 500 gives "".
                    var labelVal = Convert.ToInt64(Math.Round(labelValue));
                    if (_isLog)
                    {
                        var valueLog10 = Math.Log10(labelVal);
                        return Math.Round(valueLog10, 0) == valueLog10 ? valueLog10 >= 6 ? ("1E" + valueLog10) : labelVal.ToString() : string.Empty;
                    }
                    return labelVal.ToString();
            }
            
            int months;
            // With frequency 1 or 2 every tick becomes a short month name plus a two-digit year,
            // counted in months from the start date. For example, value 14 from a January 2000
            // start gives March 2001, shown as the short name of March followed by "01".
            if (_labelFrequency == 1 || _labelFrequency == 2)
            {
                if (!GraphUtil.DateIsValid(_startDate))
                {
                    if (!_graph.GraphData.GetGraphStartDate(out var startDate))
                        return string.Empty;
                    _startDate = new DateTime(startDate.Year, 1, GlobalConst.MonthlySchedDay);
                }
                months = (int)(Math.Round(labelValue));
                var dt = _startDate.AddMonths(months);
                returnString = IntlMgr.ShortMonth(dt.Month) + " " + dt.Year.ToString().Substring(2);
                return returnString;
            }

            if (_labelFrequency > 0 && labelValue > 0 || labelValue == _lastValue) //see if we are actually labelling this one
            {
                // A tick that is not a multiple of the frequency, or that equals _lastValue,
                // returns an empty label below. For example, with frequency 12 the value 18 is
                // blank and 24 is labelled.
                if ((labelValue % _labelFrequency) != 0 || labelValue == _lastValue)      //if this date is "special"
                    addPlus = true;
            }

            if (labelValue < 0)
                return string.Empty;

            if (addPlus)
                return string.Empty;

            if (_graph.GraphStyle != GraphStyleEnum.rateTime && _graph.GraphStyle != GraphStyleEnum.rateTime)
                return labelValue.ToString();

            if (!GraphUtil.DateIsValid(_startDate))
            {
                if (!_graph.GraphData.GetGraphStartDate(out var startDate))
                    return string.Empty;
                _startDate = new DateTime(startDate.Year, 1, GlobalConst.MonthlySchedDay);
            }
            // For rateTime graphs, the label is the tick's year minus the year of
            // GraphConst.SpaghettiStartDate, and it can be negative.
            if (_graph.GraphStyle == GraphStyleEnum.rateTime)
            {
                var val = (int)(Math.Round(labelValue));
                var dt = _startDate.AddMonths(val);
                var diffYears = dt.Year - GraphConst.SpaghettiStartDate.Year;
                if (diffYears < 0)
                {
                    if (_startDate.Year < 1900)
                        return string.Empty;
                }
                return (diffYears).ToString();
            }

            months = labelValue == 0 ? 0 : (int)Math.Round(labelValue);
            // This check keeps the AddMonths call below from exceeding DateTime.MaxValue.
            if (_startDate.Year + months > DateTime.MaxValue.Year)
                return string.Empty;
            var dateTime = _startDate.AddMonths(months);

            if (_digitsInYears == 2)
                year2Digit = true;

            // Years are shown as "yy" when _digitsInYears is 2, and as "yyyy" otherwise.
            return year2Digit ? dateTime.ToString("yy") : dateTime.ToString("yyyy");
        }


    }
}
