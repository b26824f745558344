/*
 * Declares the LockType attached property, typed StaticIncrementalPropertyEnum, with the Get and
 * Set pair that lets XAML set it on any element.
 */
namespace PRIVARA.Behaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using PRIVARA.Common;

    public static class IncrementalLock
    {
        /// <summary>
        /// Defaults to None, so an element that never sets it reads None.
        /// </summary>
        public static readonly DependencyProperty LockTypeProperty =
            DependencyProperty.RegisterAttached("LockType", typeof(StaticIncrementalPropertyEnum), typeof(IncrementalLock), new PropertyMetadata(StaticIncrementalPropertyEnum.None));

        public static StaticIncrementalPropertyEnum GetLockType(DependencyObject obj)
        {
            return (StaticIncrementalPropertyEnum)obj.GetValue(LockTypeProperty);
        }

        public static void SetLockType(DependencyObject obj, StaticIncrementalPropertyEnum value)
        {
            obj.SetValue(LockTypeProperty, value);
        }
    }
}
