/*
 * Starts editing a chosen field when F2 is released in the grid that owns the attached
 * FieldLayout. On attach, the behavior takes the layout's DataPresenter, listens to its KeyUp
 * event and resolves FieldName to a Field, and any later change to FieldName resolves it again. On
 * F2, each selected data record of this layout gets the field's cell activated, followed by
 * StartEditMode.
 */
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using System.Windows.Interactivity;
using Infragistics.Windows.Controls;
using PRIVARA.ViewModels;

namespace PRIVARA.Behaviors.IGGrid
{
    /// <summary>
    /// Custom behavior to auto-place field in edit mode when F2 is pressed
    /// </summary>
    public class F2EditingBehavior : Behavior<FieldLayout>
    {
        public static readonly DependencyProperty FieldNameProperty =
            DependencyProperty.Register("FieldName", typeof (string), typeof (F2EditingBehavior),
                new PropertyMetadata(string.Empty, OnFieldNameChanged));

        /// <summary>
        /// Stays null until a field with a matching name is found, and F2 does nothing while it is
        /// null; FindField never clears it, so a FieldName that matches nothing keeps the
        /// previously found field.
        /// </summary>
        private Field _field;
        private DataPresenterBase _grid;


        private static void OnFieldNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // get the F2 editing behavior
            var behavior = d as F2EditingBehavior;
            if (behavior == null)
                return;

            // Before attach there is no layout to search, so OnAttached resolves the field
            // instead.
            if (behavior.AssociatedObject == null)
                return;

            behavior.FindField();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the name of the field to goto when the F2 key is pressed
        /// </summary>
        /// <value>The name of the field.</value>
        public string FieldName
        {
            get { return (string) GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();
            // If the layout does not yet belong to a DataPresenter, nothing is hooked up and F2
            // stays inactive for this behavior.
            if (AssociatedObject.DataPresenter == null)
                return;
            _grid = AssociatedObject.DataPresenter;
            _grid.KeyUp += AssociatedObjectKeyUp;

            FindField();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (_grid != null)
                _grid.KeyUp -= AssociatedObjectKeyUp;
        }

        private void AssociatedObjectKeyUp(object sender, KeyEventArgs e)
        {
            if (_field == null || e.Key != Key.F2)
                return;
            // Records of other layouts are skipped by comparing their FieldLayout with the
            // attached one; with several matching records selected, the command runs once per
            // record, each time after activating that record's cell.
            foreach (Record selected in _grid.SelectedItems.Records)
            {
                var record = selected as DataRecord;
                if (record != null && record.FieldLayout == AssociatedObject)
                {
                    record.Cells[_field.Name].IsActive = true;
                    _grid.ExecuteCommand(DataPresenterCommands.StartEditMode);
                }
            }
        }

        private void FindField()
        {
            // The loop does not break on a match, so with duplicate names the last match wins.
            foreach (var f in AssociatedObject.Fields)
            {
                if (f.Name == FieldName)
                    _field = f;
            }
        }
    }
}
