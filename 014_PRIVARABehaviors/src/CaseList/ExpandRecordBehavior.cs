/*
 * Flips a bound ToggleButton whenever the attached element gets a left mouse press, so a click
 * anywhere on the element expands or collapses a record; the press is not marked handled.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors.CaseList
{
    public class ExpandRecordBehavior : Behavior<UIElement>
    {
        public static DependencyProperty ExpansionElementProperty = DependencyProperty.Register("ExpansionElement", typeof (ToggleButton), typeof (ExpandRecordBehavior));

        public ToggleButton ExpansionElement
        {
            get { return (ToggleButton) GetValue(ExpansionElementProperty); }
            set { SetValue(ExpansionElementProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += AssociatedObjectMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeftButtonDown -= AssociatedObjectMouseLeftButtonDown;
        }

        private void AssociatedObjectMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ExpansionElement == null) return;
            // True becomes false and false becomes true, while an indeterminate (null) state stays
            // null, so a three-state button in that state is left unchanged by the click.
            ExpansionElement.IsChecked = ExpansionElement.IsChecked == null ? null : !ExpansionElement.IsChecked;
        }
    }
}
