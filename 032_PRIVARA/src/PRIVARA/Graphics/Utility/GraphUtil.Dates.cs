using System;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Date and number helpers of the graphs. A date is valid after CurrentUser.DefaultDate
    /// (1 Jan 1800), the value that stands for "no date".
    /// </summary>
    public static partial class GraphUtil
    {
        /// <summary>Tolerance of the graphs' number comparisons (the one the code uses elsewhere, 1e-12).</summary>
        public const double Epsilon = 1e-12;

        public static bool DateIsValid(this DateTime date) => date > PRIVARA.Common.CurrentUser.DefaultDate;

        public static bool DateEquals(DateTime date1, DateTime date2) => date1 == date2;

        public static bool DateNotEquals(DateTime date1, DateTime date2) => !DateEquals(date1, date2);

        public static DateTime FirstDayOfMonth(DateTime date) => new DateTime(date.Year, date.Month, 1);

        /// <summary>The date moved to the given day of its month (the month's last day at most), keeping its time.</summary>
        public static DateTime ForceDayOfMonth(DateTime date, int day)
        {
            day = Math.Max(1, Math.Min(day, DateTime.DaysInMonth(date.Year, date.Month)));
            return new DateTime(date.Year, date.Month, day) + date.TimeOfDay;
        }

        public static DateTime ForceDayOfMonthZeroTime(DateTime date, int day) => ForceDayOfMonth(date, day).Date;

        public static DateTime ForceToStartOfNextMonth(DateTime date) => FirstDayOfMonth(date).AddMonths(1);

        /// <summary>Moves a valid date to the first day of its month; false, with the date unchanged, when it is not valid.</summary>
        public static bool ForceToStart(ref DateTime date)
        {
            if (!date.DateIsValid())
                return false;

            date = FirstDayOfMonth(date);
            return true;
        }

        /// <summary>Whole calendar months from the first date to the second, negative when the second is earlier.</summary>
        public static int monthDifference(DateTime fromDate, DateTime toDate) => (toDate.Year - fromDate.Year) * 12 + toDate.Month - fromDate.Month;

        /// <summary>The date halfway between two valid dates; false when either date is not valid.</summary>
        public static bool GetMidDate(this DateTime startDate, DateTime endDate, out DateTime midDate)
        {
            midDate = startDate;
            if (!startDate.DateIsValid() || !endDate.DateIsValid())
                return false;

            midDate = startDate.AddTicks((endDate - startDate).Ticks / 2);
            return true;
        }

        /// <summary>The date plus the days, or no value when the result falls outside the calendar.</summary>
        public static DateTime? TryAddDays(DateTime date, double days)
        {
            try
            {
                return date.AddDays(days);
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }
        }

        /// <summary>Adds the months to the date; false, with the date unchanged, when the result falls outside the calendar.</summary>
        public static bool TryAddMonths(ref DateTime date, int months)
        {
            try
            {
                date = date.AddMonths(months);
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
        }

        /// <summary>A b-factor of 0 makes an Arps decline exponential.</summary>
        public static bool IsExponential(double bFactor) => bFactor == 0.0;

        /// <summary>NaN and infinite values become double.MaxValue.</summary>
        public static void BadRealToMaxValue(ref double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                value = double.MaxValue;
        }

        /// <summary>Points (1/72 inch) to WPF device-independent units (1/96 inch).</summary>
        public static double PointSizeToWPF(double pointSize) => pointSize * 96.0 / 72.0;
    }
}
