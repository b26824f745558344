/*
 * Declares the CanDisable, MustDisable and HideOnDisable attached flags, with the static Get and
 * Set pair WPF needs for attached-property syntax in XAML, such as CaseLock.MustDisable="True" on
 * any element.
 */
namespace PRIVARA.Behaviors
{
    using System.Windows;
    using System.Windows.Controls;

    public static class CaseLock
    {
        /// <summary>
        /// Defaults to true, so an element that never sets it reads true.
        /// </summary>
        public static readonly DependencyProperty CanDisableProperty =
            DependencyProperty.RegisterAttached("CanDisable", typeof(bool), typeof(CaseLock), new PropertyMetadata(true));

        /// <summary>
        /// Defaults to false, like HideOnDisable below.
        /// </summary>
        public static readonly DependencyProperty MustDisableProperty =
            DependencyProperty.RegisterAttached("MustDisable", typeof(bool), typeof(CaseLock), new PropertyMetadata(false));

        public static readonly DependencyProperty HideOnDisableProperty =
            DependencyProperty.RegisterAttached("HideOnDisable", typeof(bool), typeof(CaseLock), new PropertyMetadata(false));

        /// <summary>
        /// Each getter casts straight to bool; the properties are registered as bool with bool
        /// defaults, so the value is never null.
        /// </summary>
        public static bool GetCanDisable(DependencyObject obj)
        {
            return (bool)obj.GetValue(CanDisableProperty);
        }

        public static void SetCanDisable(DependencyObject obj, bool value)
        {
            obj.SetValue(CanDisableProperty, value);
        }

        public static bool GetMustDisable(DependencyObject obj)
        {
            return (bool)obj.GetValue(MustDisableProperty);
        }

        public static void SetMustDisable(DependencyObject obj, bool value)
        {
            obj.SetValue(MustDisableProperty, value);
        }

        public static bool GetHideOnDisable(DependencyObject obj)
        {
            return (bool)obj.GetValue(HideOnDisableProperty);
        }

        public static void SetHideOnDisable(DependencyObject obj, bool value)
        {
            obj.SetValue(HideOnDisableProperty, value);
        }
    }
}
