/*
 * Maps a Link_DatesEnum value to Visible for Link_Seg, Link_Declseg and Link_Hard, and to
 * Collapsed for every other value or a non-enum value. The public ReverseLogic string, passed as
 * the parameter, swaps the two outcomes. ProvideValue shares one lazily created instance, and
 * ConvertBack throws NotSupportedException, so it is one-way.
 */
using PRIVARA.Common;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    /// <summary>
    /// Shows an element only for renewal, pricing and effective link dates.
    /// </summary>
    public class LinkDateTypeToCollapsedVisibilityConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// It is public and static, so XAML can reference the parameter text via x:Static instead
        /// of repeating it.
        /// </summary>
        public static readonly string ReverseLogic = "ReverseLogic";
        private static LinkDateTypeToCollapsedVisibilityConverter _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new LinkDateTypeToCollapsedVisibilityConverter();
            }

            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility_ = Visibility.Collapsed;

            if (value is Link_DatesEnum)
            {
                if ((Link_DatesEnum)value == Link_DatesEnum.Link_Seg || (Link_DatesEnum)value == Link_DatesEnum.Link_Declseg || (Link_DatesEnum)value == Link_DatesEnum.Link_Hard)
                {
                    visibility_ = Visibility.Visible;
                }
            }

            // A non-string parameter throws on this cast, while a null parameter casts to null and
            // leaves the result unswapped.
            if ((string)parameter == ReverseLogic)
            {
                if (Equals(visibility_, Visibility.Visible))
                    visibility_ = Visibility.Collapsed;
                else
                    visibility_ = Visibility.Visible;
            }

            return visibility_;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("The Hidden Visibility converter is just meant to be used one way");
        }
    }
}
