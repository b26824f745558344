using Infragistics.Windows.Editors;
using System.Windows;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors.IGEditors
{
    /// <summary>
    /// Behavior to handle the MinInclusive property of a value editor
    /// </summary>
    public class ValueConstraintBehavior : Behavior<ValueEditor>
    {
        /// <summary>
        /// Dependency property for the MinInclusive property
        /// </summary>
        public static readonly DependencyProperty MinInclusiveProperty = DependencyProperty.Register("MinInclusive", typeof(object), typeof(ValueConstraintBehavior), new PropertyMetadata(null, OnMinInclusiveChanged));

        private static void OnMinInclusiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Guards the cast; the property is registered only on this type.
            if (!(d is ValueConstraintBehavior panel))
            {
                return;
            }

            panel.UpdateValueConstraint();
        }

        /// <summary>
        /// The minimum value allowed in the value editor
        /// </summary>
        public object MinInclusive
        {
            get { return GetValue(MinInclusiveProperty); }
            set { SetValue(MinInclusiveProperty, value); }
        }

        private void UpdateValueConstraint()
        {
            // MinInclusive may be set by a binding before the behavior is attached, when there is
            // no editor yet.
            if (AssociatedObject == null)
            {
                return;
            }

            // A new constraint replaces any existing one, so other constraint settings on the
            // editor are discarded; a null minimum leaves no lower bound.
            AssociatedObject.ValueConstraint = new ValueConstraint { MinInclusive = MinInclusive };
        }

        /// <summary>
        /// Applies the constraint once the editor is available
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            UpdateValueConstraint();
        }
    }
}
