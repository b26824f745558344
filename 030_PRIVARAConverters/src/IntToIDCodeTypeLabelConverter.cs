using System;
using System.Windows.Markup;
using System.Windows.Data;

namespace PRIVARA.Converters
{
    /// <summary>
    /// Maps DBIDFieldType codes to their names and back; the two switches must list the same names.
    /// </summary>
    public class IntToIDCodeTypeLabelConverter : MarkupExtension, IValueConverter
    {
        #region member variable
        static IntToIDCodeTypeLabelConverter _converter;
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new IntToIDCodeTypeLabelConverter();
            }
            return _converter;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, 
                                object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-int input, including null, gives null rather than a name.
            if (value != null && value is int)
            {
                switch ((int)value)
                {
                    case (int)PRIVARA.DataAccess.DBIDFieldType.Alphanumeric:
                        return "Alphanumeric";
                    case (int)PRIVARA.DataAccess.DBIDFieldType.Numeric:
                        return "Numeric";

                    case (int)PRIVARA.DataAccess.DBIDFieldType.StatVar:
                        return "StatVar";

                    case (int)PRIVARA.DataAccess.DBIDFieldType.GlobStatVar:
                        return "GlobStatVar";
                    case (int)PRIVARA.DataAccess.DBIDFieldType.Date:
                        return "Date";

                    case (int)PRIVARA.DataAccess.DBIDFieldType.StatVarDate:
                        return "StatVarDate";

                    case (int)PRIVARA.DataAccess.DBIDFieldType.GlobStatVarDate:
                        return "GlobStatVarDate";

                    // An unlisted code shows as "Alphanumeric", so it reads the same as a real
                    // Alphanumeric code.
                    default:
                        return "Alphanumeric";

                }
            }
            else
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType,
                                   object parameter, System.Globalization.CultureInfo culture)
        {
            // Matching is exact and case-sensitive, so "numeric" falls to the default.
            if (value != null && value is string)
            {
                switch ((string)value)
                {
                    case "Alphanumeric":
                        return (int)PRIVARA.DataAccess.DBIDFieldType.Alphanumeric;
                    case "Numeric":
                        return (int)PRIVARA.DataAccess.DBIDFieldType.Numeric;

                    case "StatVar":
                        return (int)PRIVARA.DataAccess.DBIDFieldType.StatVar;

                    case "GlobStatVar":
                        return (int)PRIVARA.DataAccess.DBIDFieldType.GlobStatVar;
                    case "Date":
                        return (int)PRIVARA.DataAccess.DBIDFieldType.Date;

                    case "StatVarDate":
                        return (int)PRIVARA.DataAccess.DBIDFieldType.StatVarDate;

                    case "GlobStatVarDate":
                        return (int)PRIVARA.DataAccess.DBIDFieldType.GlobStatVarDate;

                    // An unknown name writes back Numeric, not Alphanumeric as Convert's default
                    // would suggest, so a round trip can change the stored code.
                    default:
                        return (int)PRIVARA.DataAccess.DBIDFieldType.Numeric;

                }
            }
            else
            {
                return null;
            }
        }
        #endregion
    }
}
