/*
 * Two converters for CaseType values: one compares two bound CaseType values and yields a bool,
 * and the other turns one CaseType into a "Case Type (description)" label using
 * CaseTypeDictionary. Both are markup extensions that give every XAML use the same lazily created
 * instance, and neither converts back.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using PRIVARA.Common;
using static PRIVARA.Common.Dictionaries;

namespace PRIVARA.Converters
{
    public class CaseTypeComparisonToBool : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Created on the first ProvideValue call and reused afterwards; the class keeps no
        /// per-binding fields, so sharing it needs no reset between calls.
        /// </summary>
        private static CaseTypeComparisonToBool _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
                _converter = new CaseTypeComparisonToBool();
            return _converter;
        }

        public object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            var val = false;

            // True only when exactly two values arrive, both are CaseType and they are equal. A
            // third value, a null or an unset binding value makes the result false.
            if (values.Length == 2 && values[0] != null && values[0] is CaseType && values[1] != null &&
                values[1] is CaseType)
            {
                var type1 = (CaseType) values[0];
                var type2 = (CaseType) values[1];

                if (type1 == type2)
                {
                    val = true;
                }
            }

            return val;
        }

        public object[] ConvertBack(Object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Builds the label text for a single CaseType value from the description found in
    /// CaseTypeDictionary.
    /// </summary>
    public class CaseTypeToCaseTypeDescriptionConverter : MarkupExtension, IValueConverter
    {
        private static CaseTypeToCaseTypeDescriptionConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
                _converter = new CaseTypeToCaseTypeDescriptionConverter();
            return _converter;
        }

        #region Methods (2) 

        // Public Methods (2) 

        /// <summary>
        /// Convert the CaseType enum to a description based on the Case Type dictionary
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>Description</returns>
        /// <example>
        /// Production History Possible, Internal, External, Effective
        /// </example>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Fallback text used when the value is null or is not a CaseType.
            String ct = "Case Type";
            if (value != null && value is CaseType)
            {
                String ct2;

                CaseTypeDictionary.TryGetValue((CaseType)value, out ct2);
                // Only a description equal to the empty string keeps the plain label; a
                // description of "Internal" yields "Case Type (Internal)".
                if (ct2 != "") ct = string.Format("Case Type ({0})", ct2);
            }

            return ct;

        }

        /// <summary>
        /// Not Converted
        /// </summary>
        /// <param name="value">Not used</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>Not used</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("Reverse conversion of Case Types is not allowed"); ;
        }

        #endregion Methods 
    }
}
