/*
 * Turns a condition category key into the list of condition labels offered for that category, such
 * as comparison operators for numbers or before/after tests for dates. ConditionStruc wraps one
 * label and renders it through ToString, so a list bound to these items shows the label text.
 * Convert passes the bound value's text to FillConditionSet, which builds a fresh list on every
 * call. FillConditionSet is public and static, so code can build the same lists without a binding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    public class ConditionStruc
    { 
        public string Label { get; set; }       

        public override string ToString()
        {
            // A null Label renders as an empty string, which is how the EMPTY entry built in
            // FillConditionSet shows as a blank choice.
            return (Label ?? String.Empty).ToString();
        }
    }

    public class StringToConditionSetConverter : MarkupExtension, IValueConverter
    {
        private static StringToConditionSetConverter _converter = null;

        /// <summary>
        /// Returns the shared instance of this converter
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns>this.instance</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new StringToConditionSetConverter();
            }

            return _converter;
        }

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Any failure, including a null bound value whose ToString throws, yields null
                // rather than a list.
                return FillConditionSet(value.ToString());
            }
            catch (Exception)
            {
                return null;
            }            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is one-way; a binding that writes back through it throws.
            throw new NotImplementedException();
        }
        #endregion

        public static List<ConditionStruc> FillConditionSet(string pCondition)
        {
            List<ConditionStruc> CONDITION_SET = new List<ConditionStruc>();

            ConditionStruc EMPTY;  // used in designer for various searches to enable empty entry
            EMPTY = new ConditionStruc();

            // Keys are matched exactly and case-sensitively, and any unknown key, including a null
            // key, falls to the default is/is not set. Example: "numerical" gives is, is not and a
            // blank entry, not the six operators.
            switch (pCondition)
            {
                // "Contains_Is" and "Contains" give the same two labels.
                case "Contains_Is":
                    {
                        CONDITION_SET.Add(new ConditionStruc() { Label = "contains" });
                        CONDITION_SET.Add(new ConditionStruc() { Label = "does not contain" });

                        break;
                    }

                case "Is":
                    {
                        CONDITION_SET.Add(new ConditionStruc() { Label = "is" });
                        CONDITION_SET.Add(new ConditionStruc() { Label = "is not" });

                        break;
                    }

                case "Contains":
                    {
                        CONDITION_SET.Add(new ConditionStruc() { Label = "contains" });
                        CONDITION_SET.Add(new ConditionStruc() { Label = "does not contain" });

                        break;
                    }

                case "Numerical":
                    {
                        CONDITION_SET.Add(new ConditionStruc() { Label = "=" });
                        // Only the label text is produced here; nothing in this method computes
                        // the tolerance.
                        CONDITION_SET.Add(new ConditionStruc() { Label = "appr= (diff<1%)" });
                        CONDITION_SET.Add(new ConditionStruc() { Label = ">" });
                        CONDITION_SET.Add(new ConditionStruc() { Label = "<" });
                        CONDITION_SET.Add(new ConditionStruc() { Label = ">=" });
                        CONDITION_SET.Add(new ConditionStruc() { Label = "<=" });

                        break;
                    }

                case "Date":
                    {
                        CONDITION_SET.Add(new ConditionStruc() { Label = "is after" });
                        CONDITION_SET.Add(new ConditionStruc() { Label = "is before" });
                        CONDITION_SET.Add(new ConditionStruc() { Label = "is on" });
                        CONDITION_SET.Add(new ConditionStruc() { Label = "is on or after" });
                        CONDITION_SET.Add(new ConditionStruc() { Label = "is on or before" });
                        CONDITION_SET.Add(new ConditionStruc() { Label = "is empty" });
                        CONDITION_SET.Add(new ConditionStruc() { Label = "is not empty" });

                        break;
                    }

                case "Includes":
                    {
                        CONDITION_SET.Add(new ConditionStruc() { Label = "includes" });
                        CONDITION_SET.Add(new ConditionStruc() { Label = "does not include" });
                        break;
                    }

                case "In":
                    {
                        CONDITION_SET.Add(new ConditionStruc() { Label = "contained in" });
                        CONDITION_SET.Add(new ConditionStruc() { Label = "not contained in" });
                        // EMPTY has no Label, so it appears as a blank third choice after the two
                        // membership tests.
                        CONDITION_SET.Add(EMPTY);
                        break;
                    }

                default:
                    {
                        CONDITION_SET.Add(new ConditionStruc() { Label = "is" });
                        CONDITION_SET.Add(new ConditionStruc() { Label = "is not" });
                        // Only this default set and the "In" set end with the blank entry.
                        CONDITION_SET.Add(EMPTY);
                        break;
                    }
            }

            // Callers receive a new list each time, so changing it does not affect later calls.
            return CONDITION_SET;
        }
    }
}
