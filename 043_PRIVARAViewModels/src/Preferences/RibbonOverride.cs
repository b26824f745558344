/*
 * Declares six WPF attached properties that let XAML store key tip strings, screen tooltip strings
 * and a boolean opt-out flag on elements. Each is registered with RegisterAttached under
 * RibbonOverride and paired with static Get and Set accessors, the naming pattern XAML needs to
 * set an attached property. The two screen tooltip properties report value changes to
 * OnScreenToolTipPropertyChanged.
 */
using System.Windows;

namespace PRIVARA.ViewModels.Preferences
{
    public partial class RibbonOverride
    {
        /// <summary>
        /// The registered name "KeyTipLabel" must match the GetKeyTipLabel and SetKeyTipLabel
        /// accessor names for XAML to resolve the attached property; its default is null.
        /// </summary>
        public static readonly DependencyProperty KeyTipLabelProperty =
            DependencyProperty.RegisterAttached("KeyTipLabel", typeof(string), typeof(RibbonOverride),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The first four properties take UIElement in their accessors, so XAML can attach them
        /// only to UI elements, while the screen tooltip accessors accept any DependencyObject.
        /// </summary>
        public static void SetKeyTipLabel(UIElement element, string value)
        {
            element.SetValue(KeyTipLabelProperty, value);
        }

        public static string GetKeyTipLabel(UIElement element)
        {
            // Returns null when the property was never set, since null is the registered default.
            return (string)element.GetValue(KeyTipLabelProperty);
        }

        //-----------------------------------------------------
        public static readonly DependencyProperty SharedKeyTipProperty =
            DependencyProperty.RegisterAttached("SharedKeyTip", typeof(string), typeof(RibbonOverride),
                new FrameworkPropertyMetadata(null));

        public static void SetSharedKeyTip(UIElement element, string value)
        {
            element.SetValue(SharedKeyTipProperty, value);
        }

        public static string GetSharedKeyTip(UIElement element)
        {
            return (string)element.GetValue(SharedKeyTipProperty);
        }

        //-----------------------------------------------------
        public static readonly DependencyProperty SharedKeyTipElementIdProperty =
            DependencyProperty.RegisterAttached("SharedKeyTipElementId", typeof(string), typeof(RibbonOverride),
                new FrameworkPropertyMetadata(null));

        public static void SetSharedKeyTipElementId(UIElement element, string value)
        {
            element.SetValue(SharedKeyTipElementIdProperty, value);
        }

        public static string GetSharedKeyTipElementId(UIElement element)
        {
            return (string)element.GetValue(SharedKeyTipElementIdProperty);
        }

        //-----------------------------------------------------
        public static readonly DependencyProperty IgnoreKeyTipsProperty =
            DependencyProperty.RegisterAttached("IgnoreKeyTips", typeof(bool), typeof(RibbonOverride),
                new FrameworkPropertyMetadata(false));

        public static void SetIgnoreKeyTips(UIElement element, bool value)
        {
            element.SetValue(IgnoreKeyTipsProperty, value);
        }

        public static bool GetIgnoreKeyTips(UIElement element)
        {
            // The cast to bool relies on the registered default of false, so an element that never
            // set the flag reads as false.
            return (bool)element.GetValue(IgnoreKeyTipsProperty);
        }

        //-----------------------------------------------------
        public static readonly DependencyProperty ScreenToolTipHeaderProperty =
      DependencyProperty.RegisterAttached("ScreenToolTipHeader", typeof(string), typeof(RibbonOverride), new PropertyMetadata(string.Empty, OnScreenToolTipPropertyChanged));
        /// <summary>
        /// Unlike the key tip properties, an unset tooltip header reads as an empty string, the
        /// default given in its PropertyMetadata.
        /// </summary>
        public static string GetScreenToolTipHeader(DependencyObject obj)
        {
            return (string)obj.GetValue(ScreenToolTipHeaderProperty);
        }

        public static void SetScreenToolTipHeader(DependencyObject obj, string value)
        {
            // Changing the value triggers OnScreenToolTipPropertyChanged, the callback the header
            // and tooltip text properties share.
            obj.SetValue(ScreenToolTipHeaderProperty, value);
        }

        //-----------------------------------------------------
        public static readonly DependencyProperty ScreenToolTipProperty =
            DependencyProperty.RegisterAttached("ScreenToolTip", typeof(string), typeof(RibbonOverride), new PropertyMetadata(string.Empty, OnScreenToolTipPropertyChanged));

        public static string GetScreenToolTip(DependencyObject obj)
        {
            return (string)obj.GetValue(ScreenToolTipProperty);
        }

        public static void SetScreenToolTip(DependencyObject obj, string value)
        {
            // Goes through the same shared change callback as the header, so either value changing
            // triggers it.
            obj.SetValue(ScreenToolTipProperty, value);
        }
    }


}
