using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIVARA.Converters
{
    /// <summary>
    /// The converter of a ComparisonBinding: true when the bound value stands to the binding's
    /// Comparand as its Operator says. The comparand is first brought to the value's type, so a
    /// "5" written in markup compares with an int 5. A null on either side is only EQ to a null.
    /// </summary>
    public class ComparisonConverter : IValueConverter
    {
        private readonly ComparisonBinding _binding;

        public ComparisonConverter(ComparisonBinding binding)
        {
            _binding = binding;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object comparand = _binding.Comparand;
            if (value == null || comparand == null)
                return _binding.Operator == ComparisonOperators.EQ && value == comparand;

            int result = ((IComparable)value).CompareTo(System.Convert.ChangeType(comparand, value.GetType(), culture));
            switch (_binding.Operator)
            {
                case ComparisonOperators.GT: return result > 0;
                case ComparisonOperators.GTE: return result >= 0;
                case ComparisonOperators.LT: return result < 0;
                case ComparisonOperators.LTE: return result <= 0;
                default: return result == 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
