/*
 * Builds a qualifier caption from the string values of a multi-binding. Two strings give "short
 * (long)", both trimmed. A single string is shown as it is, untrimmed. With no strings the result
 * falls back to the converter parameter's text, or null when there is no parameter.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows.Media.Effects;

namespace PRIVARA.Converters
{
    public class QualifierLabelConverter : MarkupExtension, IMultiValueConverter
    {
        #region member variable
        static QualifierLabelConverter _converter;
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new QualifierLabelConverter();
            }
            return _converter;
        }

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is the fallback, used only when no bound value is a string.
            string retLabel = null;

            if (parameter != null)
            {
                retLabel = parameter.ToString();

            }

            string typeShort = null;
            string typeLong = null;

            foreach (object itmValue in values)
            {
                // Non-string values, including null, are skipped, so the two strings need not sit
                // next to each other.
                if (itmValue is string)
                {
                    if (typeShort == null)
                    {
                        typeShort = itmValue.ToString();
                        // A lone string is returned as given, without trimming.
                        retLabel = itmValue.ToString();
                    }
                    else
                    {
                        typeLong = itmValue.ToString();
                        // " AB " and " Long form " give "AB (Long form)", and the break ignores
                        // any third string.
                        retLabel = typeShort.ToString().Trim() + " (" + typeLong.ToString().Trim() + ")";
                        break ;
                    }
                }


            }
            return retLabel;
        }

        /// <summary>
        /// Works one way only.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
