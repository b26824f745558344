/*
 * Maps the int values of the e_IdType members to display names and back, so a two-way binding can
 * show a name while storing an int. Convert and ConvertBack are mirror tables over the same seven
 * members, but their fallbacks differ: an unlisted int shows as "Alphanumeric", the Str text,
 * while an unlisted name is stored as Num. Input of the wrong type, or null, gives null in both
 * directions. ProvideValue hands out one shared instance.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;

namespace PRIVARA.Converters
{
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
            // A null or non-int value returns null instead of a label.
            if (value != null && value is int)
            {
                // The cases use the enum's own int values, so the table follows the enum's
                // numbering; two members sharing one value would not compile here.
                switch ((int)value)
                {
                    case (int)PRIVARA.ViewModels.e_IdType.Str:
                        return "Alphanumeric";
                    case (int)PRIVARA.ViewModels.e_IdType.Num:
                        return "Numeric";

                    case (int)PRIVARA.ViewModels.e_IdType.StatVar:
                        return "StatVar";

                    case (int)PRIVARA.ViewModels.e_IdType.GlobStatVar:
                        return "GlobStatVar";
                    case (int)PRIVARA.ViewModels.e_IdType.Date:
                        return "Date";

                    case (int)PRIVARA.ViewModels.e_IdType.StatVarDate:
                        return "StatVarDate";

                    case (int)PRIVARA.ViewModels.e_IdType.GlobStatVarDate:
                        return "GlobStatVarDate";

                    // An int outside the listed members shows as "Alphanumeric", the same text as
                    // Str, so writing that label back stores Str rather than the original int.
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
            if (value != null && value is string)
            {
                // Matching is exact and case-sensitive, so "numeric" misses and falls through to
                // the default.
                switch ((string)value)
                {
                    case "Alphanumeric":
                        return (int)PRIVARA.ViewModels.e_IdType.Str;
                    case "Numeric":
                        return (int)PRIVARA.ViewModels.e_IdType.Num;

                    case "StatVar":
                        return (int)PRIVARA.ViewModels.e_IdType.StatVar;

                    case "GlobStatVar":
                        return (int)PRIVARA.ViewModels.e_IdType.GlobStatVar;
                    case "Date":
                        return (int)PRIVARA.ViewModels.e_IdType.Date;

                    case "StatVarDate":
                        return (int)PRIVARA.ViewModels.e_IdType.StatVarDate;

                    case "GlobStatVarDate":
                        return (int)PRIVARA.ViewModels.e_IdType.GlobStatVarDate;

                    // An unrecognised name is stored as Num, unlike Convert's fallback to the Str
                    // text.
                    default:
                        return (int)PRIVARA.ViewModels.e_IdType.Num;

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
