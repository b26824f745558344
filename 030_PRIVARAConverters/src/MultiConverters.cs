/*
 * Combines several bound Booleans into one result: a Visibility, an inverted Visibility or a bool.
 * Each converter reads its ConverterMode property, so instances are declared as resources with the
 * mode set. Every converter returns its default result early when any value is unset, and
 * otherwise casts each value to bool. Mode One means at least one value is true. FirstThenOne, in
 * the two converters that check it, means the first value is true plus at least one other. Any
 * other mode means all values are true.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace PRIVARA.Converters
{
    public class MultiBoolToVisibilityConverter : IMultiValueConverter
    {
        public MultiMode ConverterMode { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the string "Hidden" selects Hidden as the not-visible state; any other
            // parameter, or none, gives Collapsed.
            var defaultVisibility = parameter is string && (string)parameter == "Hidden" ? Visibility.Hidden : Visibility.Collapsed;

            if (values.Any(x => x == DependencyProperty.UnsetValue))
                return defaultVisibility;

            // Cast is lazy, so a non-bool value throws only when the mode tests enumerate it.
            var bools = values.Cast<bool>();

            if (ConverterMode == MultiMode.FirstThenOne)
            {
                // With FirstThenOne, (true, false, true) is Visible, while (false, true) and
                // (true, false) are not. An empty list makes First throw.
                if (!bools.First())
                    return defaultVisibility;

                return bools.Skip(1).Any(x => x) ? Visibility.Visible : defaultVisibility;
            }

            // All over an empty list is true, so an empty list under a mode other than One and
            // FirstThenOne yields Visible.
            return (ConverterMode == MultiMode.One ? bools.Any(x => x) : bools.All(x => x))
                ? Visibility.Visible
                : defaultVisibility;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }

    public class MultiBoolToCollapsedConverter: IMultiValueConverter
    {
        public MultiMode ConverterMode { get; set; }

        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            var defaultVisibility = parameter is string && (string)parameter == "Hidden" ? Visibility.Hidden : Visibility.Collapsed;

            if (values.Any(x => x == DependencyProperty.UnsetValue))
                return defaultVisibility;

            var bools = values.Cast<bool>();

            // This is the inverse of the converter above: meeting the condition hides the control.
            // For example, all-true values under the default mode give the not-visible state.
            return (ConverterMode == MultiMode.One ? bools.Any(x => x) : bools.All(x => x))
                ? defaultVisibility
                : Visibility.Visible;

        }

        public Object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }

    public class MultiBoolToBoolConverter : IMultiValueConverter
    {
        #region Fields (1)

        public MultiMode ConverterMode { get; set; } 

        #endregion Fields 

        #region Methods (2) 

        // Public Methods (2) 

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Boolean val = false;

            if (values.Any(x => x == DependencyProperty.UnsetValue))
            {
                // An unset value yields false, or true under ReverseLogic.
                if ((String)parameter == CommonParameter.ReverseLogic)
                {
                    val = !val;
                }
                return val;
            }

            var bools = values.Cast<Boolean>();

            if (this.ConverterMode == MultiMode.FirstThenOne)
            {
                if (bools==null || !bools.First())
                {
                    if ((String)parameter == CommonParameter.ReverseLogic) val = !val;
                    return val;
                }

                val = bools.Skip(1).Any(x => x);
                if ((String)parameter == CommonParameter.ReverseLogic) val = !val;

                return val;
            }
            
            if (this.ConverterMode == MultiMode.One)
            {
                val = bools.Any(x => x);
            }
            else
            {
                val = bools.All(x => x);
            }

            if ((String)parameter == CommonParameter.ReverseLogic) val = !val;
            return val;

        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        } 

        #endregion Methods 
    }
    public static class CommonParameter {
        public static readonly string ReverseLogic = "ReverseLogic";
    }
}
