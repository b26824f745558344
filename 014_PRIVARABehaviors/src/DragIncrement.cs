/*
 * Defines an attached boolean on Infragistics DataPresenter Field objects, read and written
 * through two interchangeable static getter/setter pairs that share one registered property. The
 * flag defaults to false and carries the AffectsRender option.
 */
using Infragistics.Windows.DataPresenter;
using System.Windows;

namespace PRIVARA.Behaviors
{
    public class DragIncrement : Field
    {
        /// <summary>
        /// The attached property is registered as "AllowIncrement", with accessors GetAllowIncrement and
        /// SetAllowIncrement; GetDragIncrement and SetDragIncrement access the same property.
        /// </summary>
        public static readonly DependencyProperty AllowIncrementProperty = DependencyProperty.RegisterAttached("AllowIncrement", typeof(bool), typeof(DragIncrement), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public static bool GetDragIncrement(Field target)
        {
            // The unboxing cast cannot fail, because the property is registered as bool; a Field
            // that was never set returns the metadata default, false.
            return (bool)target.GetValue(AllowIncrementProperty);
        }

        public static void SetDragIncrement(Field target, bool value)
        {
            target.SetValue(AllowIncrementProperty, value);
        }

        public static bool GetAllowIncrement(Field target)
        {
            return (bool)target.GetValue(AllowIncrementProperty);
        }

        public static void SetAllowIncrement(Field target, bool value)
        {
            target.SetValue(AllowIncrementProperty, value);
        }
    }
}
