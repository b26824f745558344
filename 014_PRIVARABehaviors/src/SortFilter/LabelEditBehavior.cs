/*
 * Puts a TextBox into label editing by focusing it and selecting all of its text. This happens
 * either when IsInEditMode turns true or when the box receives a DataContext that implements
 * ISortFilterEditor with EditLabel set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using PRIVARA.ViewModels.SortFilter.Contracts;

namespace PRIVARA.Behaviors.SortFilter
{
    public class LabelEditBehavior : Behavior<TextBox>
    {
        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register(
            nameof(IsInEditMode),
            typeof(bool),
            typeof(LabelEditBehavior),
            new PropertyMetadata(false, OnIsInEditModeChanged));

        private static void OnIsInEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as LabelEditBehavior;
            if (behavior == null)
            {
                return;
            }

            // Only a change to true acts, and setting false leaves focus and text selection as
            // they are. WPF calls this only when the value actually changes, so IsInEditMode must
            // go back to false before another true can refocus the box.
            var isInEditMode = (bool) e.NewValue;
            if (!isInEditMode)
            {
                return;
            }
            behavior.EnterEditMode();
        }

        public bool IsInEditMode
        {
            get => (bool) GetValue(IsInEditModeProperty);
            set => SetValue(IsInEditModeProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataContextChanged += OnDataContextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // An item that arrives with EditLabel already true starts in edit mode without
            // IsInEditMode being set.
            var item = AssociatedObject.DataContext as ISortFilterEditor;
            if (item == null)
            {
                return;
            }

            if (!item.EditLabel)
            {
                return;
            }

            EnterEditMode();
        }

        private void EnterEditMode()
        {
            Keyboard.Focus(AssociatedObject);
            // SelectAll is queued on the dispatcher rather than called directly, so it runs after
            // the focus change has been processed.
            AssociatedObject.Dispatcher.BeginInvoke(() =>
            {
                AssociatedObject.SelectAll();
            });        
        }
    }
}
