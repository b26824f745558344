/*
 * Describes one date-range option that is a day count, a year count or free text, with a display
 * label and a conversion to a number of days. Every property setter raises a change notification.
 * Value gives the display text, and GetNumberOfDays turns the option into days according to its
 * type.
 */
#region

using System;

#endregion

namespace PRIVARA.ViewModels.ViewModels
{
    public class DailyDateRangeViewModel : Core.NotifyPropertyChangedBase
    {
        /// <summary>
        /// Shared placeholder option with zero days, an empty label and the NumberOfDays type.
        /// </summary>
        private static readonly DailyDateRangeViewModel _emptyValue = new DailyDateRangeViewModel(0, "");

        public enum DateRangeType
        {
            NumberOfDays,
            NumberOfYears,
            FreeText
        }

        private int _increment;
        private string _value;
        private string _label;
        private DateRangeType _dailyDateRangeType;

        public DailyDateRangeViewModel(int numberOfDays, string label) :
            this (numberOfDays, label, DateRangeType.NumberOfDays)
        {

        }

        /// <summary>
        /// Label and type go through their setters and notify, while the increment is written to
        /// the field directly.
        /// </summary>
        public DailyDateRangeViewModel(int increment, string label, DateRangeType dailyDateRangeType)
        {
            _increment = increment;
            Label = label;
            DailyDateRangeType = dailyDateRangeType;
        }

        public static DailyDateRangeViewModel EmptyValue
        {
            get
            {
                return _emptyValue;
            }
        }

        public int Increment
        {
            get { return _increment; }
            set
            {
                _increment = value;
                NotifyOfPropertyChange("Increment");
            }
        }

        public string Value
        {
            get
            {
                string val = null;

                if (DailyDateRangeType == DateRangeType.FreeText)
                {
                    // For free text the label serves as a format string. For example, label "{0}
                    // days" with value "45" gives "45 days", and an empty value gives an empty
                    // string.
                    if (!string.IsNullOrEmpty(_value))
                        val = string.Format(_label, _value);
                    else
                        val = string.Empty;
                }
                else
                {
                    val = Label;
                }

                return val;
            }
            set
            {
                _value = value;
                NotifyOfPropertyChange("Value");
            }
        }

        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                _label = value;
                NotifyOfPropertyChange("Label");
            }
        }

        public DateRangeType DailyDateRangeType
        {
            get { return _dailyDateRangeType; }
            set
            {
                _dailyDateRangeType = value;
                NotifyOfPropertyChange("DailyDateRangeType");
            }
        }

        public int GetNumberOfDays()
        {
            int numberOfDays = 0;

            switch (_dailyDateRangeType)
            {
                case DateRangeType.NumberOfYears:
                    // Counts calendar days back from today in UTC, so leap days are included. An
                    // increment of 1 gives 365, or 366 when a 29 February falls in that year.
                    var today = DateTime.UtcNow;
                    var earlierDate = today.AddYears(_increment * -1);
                    var diff = today - earlierDate;
                    numberOfDays = (int)diff.TotalDays;
                    break;
                case DateRangeType.FreeText:
                    // Parses the typed text. Text that does not parse, or null, yields 0 because
                    // TryParse sets the out value to 0 on failure, while "30" yields 30.
                    int.TryParse(_value, out numberOfDays);
                    break;
                case DateRangeType.NumberOfDays:
                    // fall through to default
                default:
                    // NumberOfDays and any other value return the increment unchanged.
                    numberOfDays = _increment;
                    break;
            }

            return numberOfDays;
        }

    }
}
