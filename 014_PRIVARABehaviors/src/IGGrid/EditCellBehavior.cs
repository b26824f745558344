/*
 * Puts a XamDataGrid cell into edit mode whenever the bound CellMapping changes to a pair of data
 * item and field name. The property-changed callback calls GoToEditMode, which finds the record
 * for the item, unlocks the field when ToggleEditing is set, then activates and selects the cell,
 * scrolls it into view and issues StartEditMode. When ToggleEditing is true at attach time, the
 * EditModeEnded handler locks the same field again, so the field is editable only while this
 * behavior has opened it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors.IGGrid
{
    public class EditCellBehavior : Behavior<XamDataGrid>
    {
        public static readonly DependencyProperty CellMappingProperty =
            DependencyProperty.Register("CellMapping", typeof(KeyValuePair<object, string>), typeof(EditCellBehavior),
                new PropertyMetadata(OnCellMappingChanged));

        /// <summary>
        /// A pair whose key is null starts no edit, so only a pair that names a data item triggers
        /// GoToEditMode.
        /// </summary>
        private static void OnCellMappingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // get the edit cell behavior
            var editCell = d as EditCellBehavior;
            if (editCell == null)
                return;

            if (!(e.NewValue is KeyValuePair<object, string>))
                return;

            if (((KeyValuePair<object, string>)e.NewValue).Key == null)
                return;

            editCell.GoToEditMode();
        }
        #region Properties

        /// <summary>
        /// Gets or sets the data item and the field name of the cell to edit.
        /// </summary>
        /// <value>The data item and field name.</value>
        public KeyValuePair<object, string> CellMapping
        {
            get { return (KeyValuePair<object, string>)GetValue(CellMappingProperty); }
            set { SetValue(CellMappingProperty, value); }
        }


        public bool ToggleEditing
        {
            get { return (bool)GetValue(ToggleEditingProperty); }
            set { SetValue(ToggleEditingProperty, value); }
        }

        public static readonly DependencyProperty ToggleEditingProperty =
            DependencyProperty.Register("ToggleEditing", typeof(bool), typeof(EditCellBehavior), new PropertyMetadata(default(bool)));
        #endregion

        /// <summary>
        /// The subscription depends on ToggleEditing as it stands at attach time; changing
        /// ToggleEditing later neither adds nor removes the handler, although the handler checks
        /// the flag again.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            if (ToggleEditing)
                AssociatedObject.EditModeEnded += AssociatedObjectEditModeEnded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (ToggleEditing)
                AssociatedObject.EditModeEnded -= AssociatedObjectEditModeEnded;
        }

        /// <summary>
        /// Locks the field named in CellMapping again once any edit in the grid ends, undoing the
        /// AllowEdit = true set in GoToEditMode; an unknown field name throws inside the try and
        /// leaves the settings unchanged.
        /// </summary>
        private void AssociatedObjectEditModeEnded(object sender, EditModeEndedEventArgs e)
        {
            if (!ToggleEditing)
                return;

            var key = CellMapping.Key;
            var fieldName = CellMapping.Value;

            if (key == null || string.IsNullOrEmpty(fieldName))
                return;

            // The true argument makes the grid search child records as well as top-level ones.
            var record = AssociatedObject.GetRecordFromDataItem(key, true);
            if (record == null)
                return;

            // disable editing
            try
            {
                record.FieldLayout.Fields[fieldName].Settings.AllowEdit = false;
            }
            catch
            {
            }
        }
        private void GoToEditMode()
        {
            var key = CellMapping.Key;
            var fieldName = CellMapping.Value;

            if (key == null || string.IsNullOrEmpty(fieldName))
                return;
            // AssociatedObject is null when CellMapping is set before the behavior is attached,
            // and no edit is started then.
            if (AssociatedObject == null)
                return;

            var record = AssociatedObject.GetRecordFromDataItem(key, true);
            // A record with no fields or no cells has nothing to edit.
            if (record == null || !record.FieldLayout.Fields.Any() || !record.Cells.Any())
                return;

            Cell cell;
            // Looking up a field or cell by an unknown name throws, and the catch turns that into
            // no action.
            try
            {
                if (ToggleEditing)
                    record.FieldLayout.Fields[fieldName].Settings.AllowEdit = true;

                cell = record.Cells[fieldName];
            }
            catch
            {
                return;
            }
            if (cell == null)
                return;

            // The cell must be active before StartEditMode runs, because the command works on the
            // active cell; the selection is first replaced with just this record.
            cell.IsActive = true;

            AssociatedObject.SelectedItems.Records.Clear();
            AssociatedObject.SelectedItems.Records.Add(record);

            AssociatedObject.BringCellIntoView(cell);
            AssociatedObject.ExecuteCommand(DataPresenterCommands.StartEditMode);
        }
    }
}
