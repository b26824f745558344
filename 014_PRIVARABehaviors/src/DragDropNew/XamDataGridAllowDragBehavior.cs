/*
 * A behavior lets a press on an already selected row of an Infragistics XamDataGrid keep the
 * current selection, so the press does not reselect. Class-level mouse handlers are registered
 * once for every XamDataGrid and forward only to grids found in a static map that OnAttached and
 * OnDetaching maintain. A left press on a selected record or cell is marked handled, and the
 * record and point are remembered. A release at exactly that point then falls back to selecting
 * only that record. Field layouts listed in ExcludedFieldLayouts are left to the grid's normal
 * handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Ribbon;
using System.Windows.Interactivity;
using InfragisticsUtilities = Infragistics.Windows.Utilities;
using PRIVARA.Common;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.DragDropNew
{
    public class XamDataGridAllowDragBehavior : Behavior<XamDataGrid>
    {
        static XamDataGridAllowDragBehavior()
        {
            ExcludedFieldLayoutsProperty = DependencyProperty.Register("ExcludedFieldLayouts", typeof(string),
                typeof(XamDataGridAllowDragBehavior), new PropertyMetadata(null,OnExcludedFieldLayoutsChanged));

            _associativeObjects = new Dictionary<XamDataGrid, XamDataGridAllowDragBehavior>();
            // The last argument is false, so these handlers skip presses and releases that earlier
            // handlers already marked handled.
            System.Windows.EventManager.RegisterClassHandler(typeof(XamDataGrid), UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnXamDataGridMouseLeftButtonDown), false);
            System.Windows.EventManager.RegisterClassHandler(typeof(XamDataGrid), UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnXamDataGridMouseLeftButtonUp), false);
        }

        public XamDataGridAllowDragBehavior()
        {
            _excludedFieldLayouts = new List<string>();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // The key check keeps a second behavior on the same grid from throwing; the first one
            // attached stays mapped.
            if (!_associativeObjects.ContainsKey(AssociatedObject))
            {
                _associativeObjects.Add(AssociatedObject, this);
            }
        }
        protected override void OnDetaching()
        {
            if (_associativeObjects.ContainsKey(AssociatedObject))
            {
                _associativeObjects.Remove(AssociatedObject);
            }
            base.OnDetaching();
        }

        public static readonly DependencyProperty ExcludedFieldLayoutsProperty;

        /// <summary>
        /// Splits the comma list, trims each name and drops blank entries, so "A, B,,C " yields A,
        /// B and C. A null value clears the list.
        /// </summary>
        private static void OnExcludedFieldLayoutsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as XamDataGridAllowDragBehavior;
            if (behavior == null) return;
            if (behavior._excludedFieldLayouts == null) return;
            behavior._excludedFieldLayouts.Clear();
            var strs = (e.NewValue?.ToString() ?? string.Empty).Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var str in strs)
                if (!string.IsNullOrWhiteSpace(str))
                    behavior._excludedFieldLayouts.Add(str.Trim());
        }

        private DataRecordPresenter _mouseDownDataRecordPresenter;
        private Point _mouseDownPoint;
        private readonly IList<string> _excludedFieldLayouts;

        public string ExcludedFieldLayouts
        {
            get { return (string)GetValue(ExcludedFieldLayoutsProperty); }
            set { SetValue(ExcludedFieldLayoutsProperty, value); }
        }

        /// <summary>
        /// Maps each grid to the one behavior that receives its mouse events. The static class
        /// handlers use it because they cannot reach a behavior instance directly.
        /// </summary>
        private static readonly Dictionary<XamDataGrid, XamDataGridAllowDragBehavior> _associativeObjects;

        #region Drag and Drop
        private static void OnXamDataGridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            XamDataGrid xamDataGrid = sender as XamDataGrid;
            if (xamDataGrid != null && _associativeObjects.ContainsKey(xamDataGrid))
            {
                XamDataGridAllowDragBehavior xamDataGridAllowDragBehavior = _associativeObjects[xamDataGrid];
                if (xamDataGridAllowDragBehavior != null)
                {
                    // While the grid's case lock applies and the user is not in single-user mode,
                    // presses go to the grid's normal handling. Releases have no such check.
                    if (CaseLock.GetMustDisable(xamDataGrid) && !CurrentUserClass.Instance.InSingleUser) return;
                    xamDataGridAllowDragBehavior.OnAssociatedObjectMouseLeftButtonDown(sender, e);
                }
            }
        }
        private void OnAssociatedObjectMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!Equals(AssociatedObject, sender))
            {
                return;
            }

            // Control or Shift presses are left to the grid so multi-selection keeps working.
            if (PHDWinWPFHelper.ControlKeyIsDown || PHDWinWPFHelper.ShiftKeyIsDown) return;

            var dependencyObject = e.OriginalSource as DependencyObject;
            if (dependencyObject == null) return;

            DataRecordPresenter dataRecordPresenter = InfragisticsUtilities.GetAncestorFromType(dependencyObject, typeof(DataRecordPresenter), true) as DataRecordPresenter;
            // The layout key is compared as a string against the trimmed names from
            // ExcludedFieldLayouts.
            if (dataRecordPresenter == null ||
                _excludedFieldLayouts.Contains(dataRecordPresenter.FieldLayout.Key.ToString())
                ) return;

            var cellValuePresenter = InfragisticsUtilities.GetAncestorFromType(dependencyObject, typeof(CellValuePresenter), true) as CellValuePresenter;
            // A cell qualifies when it is read-only, or editable with a click action other than
            // SelectRecord or EnterEditModeIfAllowed. In those two cases the grid's own click
            // behavior is kept.
            bool cellIsSelectable =
                cellValuePresenter != null &&
                (!cellValuePresenter.IsEditingAllowed ||
                 (cellValuePresenter.IsEditingAllowed && cellValuePresenter.Field.Settings.CellClickAction != CellClickAction.SelectRecord &&
                  !(cellValuePresenter.Field.Settings.CellClickAction == CellClickAction.EnterEditModeIfAllowed)));

            // A press counts only when the record itself or one of its cells is already selected.
            // Marking it handled stops later handlers that skip handled events from acting on it.
            e.Handled = (dataRecordPresenter.DataRecord.Cells != null && (dataRecordPresenter.DataRecord.IsSelected || dataRecordPresenter.DataRecord.Cells.Any(x => x.IsSelected))) && cellIsSelectable;
            if (!e.Handled) return;
            
            _mouseDownPoint = e.GetPosition(AssociatedObject);
            _mouseDownDataRecordPresenter = dataRecordPresenter;
        }
   
        private static void OnXamDataGridMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            XamDataGrid xamDataGrid = sender as XamDataGrid;
            if (xamDataGrid != null && _associativeObjects.ContainsKey(xamDataGrid))
            {
                XamDataGridAllowDragBehavior xamDataGridAllowDragBehavior = _associativeObjects[xamDataGrid];
                if (xamDataGridAllowDragBehavior != null)
                {
                    xamDataGridAllowDragBehavior.OnAssociatedObjectMouseLeftButtonUp(sender, e);
                }
            }
        }
        private void OnAssociatedObjectMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!Equals(AssociatedObject, sender))
            {
                return;
            }

            if (PHDWinWPFHelper.ControlKeyIsDown || PHDWinWPFHelper.ShiftKeyIsDown) return;

            if (_mouseDownDataRecordPresenter != null)
            {
                // Only a release at exactly the press point counts as a click. A press at (40,12)
                // released at (40,12) matches, but any movement keeps the current selection. In
                // that case the stored record is not cleared here.
                if (e.GetPosition(AssociatedObject).Equals(_mouseDownPoint))
                {
                    // Records and cells are both cleared so that afterwards only this record
                    // remains selected.
                    AssociatedObject.SelectedItems.Records.Clear();
                    AssociatedObject.SelectedItems.Cells.Clear();
                    _mouseDownDataRecordPresenter.IsSelected = true;
                    _mouseDownDataRecordPresenter = null;
                }
            }
        }
        #endregion
    }
}
