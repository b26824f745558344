/*
 * Shows a named template element on a data record cell area only when the row's case id equals
 * ActiveCaseId, and turns a double-click on the row into ActivateCaseCommand with the record's
 * data item as parameter. Subclasses supply GetCaseId for their row type T. The element is found
 * on Loaded, and its visibility is recomputed when ActiveCaseId or the cell area's DataContext
 * changes. Double-clicks on cells whose field name appears in the comma-separated ExcludedFields
 * are ignored.
 */
namespace PRIVARA.Behaviors
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using Infragistics.Windows.DataPresenter;
    using PRIVARA.Utilities;

    /// <summary>
    /// T must be a reference type because the data item is cast with as and then null-checked in
    /// UpdateActiveElement.
    /// </summary>
    public abstract class ActiveCaseBehavior<T> : Behavior<DataRecordCellArea>
        where T : class
    {
        public static readonly DependencyProperty CaseIdColumnNameProperty =
            DependencyProperty.Register(nameof(CaseIdColumnName), typeof(string), typeof(ActiveCaseBehavior<T>), new PropertyMetadata(null));

        public static readonly DependencyProperty ActiveElementNameProperty =
            DependencyProperty.Register(nameof(ActiveElementName), typeof(string), typeof(ActiveCaseBehavior<T>), new PropertyMetadata(null));

        /// <summary>
        /// No default value is given, so an unset ActiveCaseId is 0 and a row whose GetCaseId
        /// returns 0 shows as active, while the -1 the subclasses return for unusable rows does not
        /// match it.
        /// </summary>
        public static readonly DependencyProperty ActiveCaseIdProperty =
            DependencyProperty.Register(nameof(ActiveCaseId), typeof(int), typeof(ActiveCaseBehavior<T>), new PropertyMetadata(OnActiveCaseIdChanged));

        public static readonly DependencyProperty ActivateCaseCommandProperty =
            DependencyProperty.Register(nameof(ActivateCaseCommand), typeof(ICommand), typeof(ActiveCaseBehavior<T>), new PropertyMetadata(null));

        public static readonly DependencyProperty ExcludedFieldsProperty =
            DependencyProperty.Register(nameof(ExcludedFields), typeof(string), typeof(ActiveCaseBehavior<T>), new PropertyMetadata(null));

        /// <summary>
        /// Template part whose Visibility marks the active row; it stays null until Loaded finds
        /// it, and while it is null UpdateActiveElement does nothing.
        /// </summary>
        private UIElement _activeElement;

        public string CaseIdColumnName
        {
            get => (string)GetValue(CaseIdColumnNameProperty);
            set => SetValue(CaseIdColumnNameProperty, value);
        }

        public string ActiveElementName
        {
            get => (string)GetValue(ActiveElementNameProperty);
            set => SetValue(ActiveElementNameProperty, value);
        }

        private static void OnActiveCaseIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ActiveCaseBehavior<T> behavior)
            {
                return;
            }

            // The property can change before the behavior is attached or after it is detached,
            // when there is no cell area to read from.
            if (behavior.AssociatedObject != null)
            {
                behavior.UpdateActiveElement();
            }
        }

        public int ActiveCaseId
        {
            get => (int)GetValue(ActiveCaseIdProperty);
            set => SetValue(ActiveCaseIdProperty, value);
        }

        public ICommand ActivateCaseCommand
        {
            get => (ICommand)GetValue(ActivateCaseCommandProperty);
            set => SetValue(ActivateCaseCommandProperty, value);
        }

        public string ExcludedFields
        {
            get => (string)GetValue(ExcludedFieldsProperty);
            set => SetValue(ExcludedFieldsProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += AssociatedObjectLoaded;
            AssociatedObject.DataContextChanged += AssociatedObjectDataContextChanged;
            AssociatedObject.MouseDoubleClick += AssociatedObjectMouseDoubleClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Loaded -= AssociatedObjectLoaded;
            AssociatedObject.DataContextChanged -= AssociatedObjectDataContextChanged;
            AssociatedObject.MouseDoubleClick -= AssociatedObjectMouseDoubleClick;
        }

        private void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(ActiveElementName))
            {
                _activeElement = null;
                return;
            }

            // The template has been applied by Loaded, so FindName can resolve the part; a missing
            // name or an element that is not a UIElement leaves _activeElement null.
            _activeElement = AssociatedObject.Template.FindName(ActiveElementName, AssociatedObject) as UIElement;
            UpdateActiveElement();
        }

        private void AssociatedObjectDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateActiveElement();
        }

        private void AssociatedObjectMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (AssociatedObject == null)
            {
                return;
            }

            if (ActivateCaseCommand == null)
            {
                return;
            }

            if (AssociatedObject.Record == null)
            {
                return;
            }

            // a double-click on one of the excluded fields does not activate the case
            Field field = null;

            // OriginalSource is the innermost element hit, often a child inside the cell's
            // presenter, so the code walks up to the enclosing CellValuePresenter; a click outside
            // any cell leaves field null and skips the exclusion check.
            if (e.OriginalSource is CellValuePresenter presenterDirect)
            {
                field = presenterDirect.Field;
            }
            else
            {
                CellValuePresenter clickedFieldValuePresenter = ((DependencyObject)e.OriginalSource).GetAncestorByType<CellValuePresenter>();
                if (clickedFieldValuePresenter != null)
                {
                    field = clickedFieldValuePresenter.Field;
                }
            }



            // The list is parsed again on every double-click and matched exactly and
            // case-sensitively, so ExcludedFields "Notes, Status" excludes fields named Notes and
            // Status but not notes.
            if (field != null &&
                ParseExcludedFields().Contains(field.Name))
            {
                return;
            }

            var parameter = AssociatedObject.Record.DataItem;
            if (ActivateCaseCommand.CanExecute(parameter))
            {
                // Execution is queued on the dispatcher, so the command runs after this mouse
                // event finishes; the event is marked handled only when CanExecute allowed it.
                Dispatcher.BeginInvoke(() => ActivateCaseCommand.Execute(parameter));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Called only from UpdateActiveElement with a non-null item; the result is compared with
        /// ActiveCaseId by plain equality.
        /// </summary>
        protected abstract int GetCaseId(T dataItem);

        private void UpdateActiveElement()
        {
            if (_activeElement == null)
            {
                return;
            }

            // A missing data context, or one that is not a DataRecord, hides the element.
            if (AssociatedObject.DataContext == null)
            {
                _activeElement.Visibility = Visibility.Collapsed;
                return;
            }

            DataRecord record = AssociatedObject.DataContext as DataRecord;
            if (record == null)
            {
                _activeElement.Visibility = Visibility.Collapsed;
                return;
            }

            T dataItem = record.DataItem as T;
            // A data item of another type leaves the element's current visibility unchanged.
            if (dataItem == null)
            {
                return;
            }

            int caseId = GetCaseId(dataItem);

            // Example: with ActiveCaseId 42, a row whose case id is 42 shows the element and a row
            // with 17 collapses it.
            _activeElement.Visibility = caseId == this.ActiveCaseId ? Visibility.Visible : Visibility.Collapsed;
        }

        private IList<string> ParseExcludedFields()
        {
            List<string> parsedFields = new List<string>();

            if (string.IsNullOrWhiteSpace(this.ExcludedFields))
            {
                return parsedFields;
            }

            // Empty pieces from doubled or trailing commas are dropped before trimming, so "A,,B,"
            // gives A and B, but a piece of only spaces survives as an empty string.
            string[] values = this.ExcludedFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            parsedFields.AddRange(values.Select(field => field.Trim()));

            return parsedFields;
        }
    }
}
