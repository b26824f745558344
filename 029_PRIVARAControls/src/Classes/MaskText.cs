/*
 * Declares two attached properties, a mask string and an IsNumeric flag, that can be set on any
 * dependency object. The class only stores the values; any behaviour comes from code that reads
 * them through GetMask and GetIsNumeric.
 */
using System.Windows;

namespace PRIVARA.Controls.Classes
{
    public class MaskText
    {
        /// <summary>
        /// Defaults to null, so an element with no mask set returns null from GetMask.
        /// </summary>
        public static readonly DependencyProperty MaskProperty = DependencyProperty.RegisterAttached(
            "Mask", typeof(string), typeof(MaskText), new FrameworkPropertyMetadata(null, OnMaskChanged));

        public static readonly DependencyProperty IsNumericProperty = DependencyProperty.RegisterAttached(
            "IsNumeric", typeof(bool), typeof(MaskText), new UIPropertyMetadata(false));

        static void OnMaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public static string GetMask(DependencyObject d)
        {
            return (string)d.GetValue(MaskProperty);
        }

        public static void SetMask(DependencyObject d, string value)
        {
            d.SetValue(MaskProperty, value);
        }

        public static void SetIsNumeric(DependencyObject obj, bool value)
        {
            obj.SetValue(IsNumericProperty, value);
        }

        public static bool GetIsNumeric(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsNumericProperty);
        }
    }
}
