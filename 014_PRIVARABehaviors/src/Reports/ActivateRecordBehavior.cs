/*
 * Links one grid row to its view model in two ways. Double-clicking the row runs
 * ActivateRecordCommand with the row's data item. A named element in the row template is shown
 * only when EqualityComparer matches the row's item with ActiveRecord. The element is looked up on
 * Loaded. Visibility is worked out again on Loaded, on DataContext changes and on ActiveRecord
 * changes, and until Loaded finds the element those updates do nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;


namespace PRIVARA.Behaviors.Reports
{
    public class ActivateRecordBehavior : Behavior<DataRecordPresenter>
    {
        /// <summary>
        /// Runs with the double-clicked row's DataItem as its parameter; when null, double-clicks
        /// are ignored.
        /// </summary>
        public static readonly DependencyProperty ActivateRecordCommandProperty =
            DependencyProperty.Register(
                "ActivateRecordCommand",
                typeof(ICommand),
                typeof(ActivateRecordBehavior),
            new PropertyMetadata(null));

        /// <summary>
        /// Name of an element in the presenter's template, resolved once in Loaded; a blank name
        /// means no element is managed.
        /// </summary>
        public static readonly DependencyProperty ActiveElementNameProperty =
            DependencyProperty.Register(
                "ActiveElementName",
                typeof(String),
                typeof(ActivateRecordBehavior),
            new PropertyMetadata(null));

        /// <summary>
        /// The only property with a change callback, so setting it from the view model re-evaluates
        /// the highlighted element right away.
        /// </summary>
        public static readonly DependencyProperty ActiveRecordProperty =
            DependencyProperty.Register(
                "ActiveRecord",
                typeof(Object),
                typeof(ActivateRecordBehavior),
            new PropertyMetadata(OnActiveRecordChanged));

        /// <summary>
        /// Decides whether a row's data item counts as ActiveRecord; when null, UpdateActiveElement
        /// leaves the element's visibility as it is for DataRecord rows.
        /// </summary>
        public static readonly DependencyProperty EqualityComparerProperty =
            DependencyProperty.Register(
                "EqualityComparer",
                typeof(Func<object, object, bool>),
                typeof(ActivateRecordBehavior),
            new PropertyMetadata(null));



        public ICommand ActivateRecordCommand
        {
            get { return (ICommand)GetValue(ActivateRecordCommandProperty); }
            set { SetValue(ActivateRecordCommandProperty, value); }
        }

        public String ActiveElementName
        {
            get { return (string)GetValue(ActiveElementNameProperty); }
            set { SetValue(ActiveElementNameProperty, value); }
        }

        private static void OnActiveRecordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ActivateRecordBehavior behavior)
            {
                return;
            }

            behavior.UpdateActiveElement();
        }

        /// <summary>
        /// Null until Loaded finds the template part, and stays null for a blank or unmatched name.
        /// </summary>
        private UIElement _activeElement;
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseDoubleClick += AssociatedObjectMouseDoubleClick;
            AssociatedObject.Loaded += AssociatedObjectLoaded;
            AssociatedObject.DataContextChanged += AssociatedObjectDataContextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseDoubleClick -= AssociatedObjectMouseDoubleClick;
            AssociatedObject.Loaded -= AssociatedObjectLoaded;
            AssociatedObject.DataContextChanged -= AssociatedObjectDataContextChanged;
        }

        private void AssociatedObjectDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateActiveElement();
        }

        private void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(ActiveElementName))
            {
                _activeElement = null;
                return;
            }
            // The 'as' cast yields null when no element of that name exists or it is not a
            // UIElement, which turns later updates into no-ops.
            _activeElement =
                AssociatedObject.Template.FindName(ActiveElementName, AssociatedObject) as UIElement;

            UpdateActiveElement();
        }

        public object ActiveRecord
        {
            get { return GetValue(ActiveRecordProperty); }
            set { SetValue(ActiveRecordProperty, value); }
        }

        public Func<object, object, bool> EqualityComparer
        {
            get { return (Func<object, object, bool>)GetValue(EqualityComparerProperty); }
            set { SetValue(EqualityComparerProperty, value); }
        }

        private void AssociatedObjectMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ActivateRecordCommand == null)
            {
                return;
            }
            // A presenter's DataContext is expected to be its DataRecord; the command gets the
            // record's DataItem rather than the record itself.
            if (AssociatedObject.DataContext is not DataRecord record)
            {
                return;
            }

            if (ActivateRecordCommand.CanExecute(record.DataItem))
            {
                ActivateRecordCommand.Execute(record.DataItem);
            }
        }

        /// <summary>
        /// Checks run in order: no element does nothing; a null or non-DataRecord context collapses
        /// the element; no comparer leaves it alone; otherwise the comparer decides. Example: a
        /// comparer matching ids, row item id 5 and ActiveRecord id 5, gives Visible, and
        /// ActiveRecord id 7 gives Collapsed.
        /// </summary>
        private void UpdateActiveElement()
        {
            if (_activeElement == null)
            {
                return;
            }

            if (AssociatedObject.DataContext == null)
            {
                _activeElement.Visibility = Visibility.Collapsed;
                return;
            }

            if (AssociatedObject.DataContext is not DataRecord record)
            {
                _activeElement.Visibility = Visibility.Collapsed;
                return;
            }

            if (EqualityComparer == null)
            {
                return;
            }
            _activeElement.Visibility = EqualityComparer(record.DataItem, ActiveRecord) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
