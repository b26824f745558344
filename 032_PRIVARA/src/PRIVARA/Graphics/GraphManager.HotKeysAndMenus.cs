/*
 * Turns graph-window key presses and menu requests into edits on the active graph, and finds,
 * attaches and removes graph view models and their dock panes. An arrow key goes to
 * OnArrowKeyAction, which throttles repeats and calls OnArrowKeySegmentAction, either directly or
 * through _arrowKeyActionTimer. That method imitates a mouse-down and mouse-move on the selected
 * segment's hot point, and OnArrowKeyActionCompleted later sends the matching mouse-up and saves.
 * The methods share ActiveGraph, Editor, GraphMode, _arrowKeyActionCount, _arrowKeyActionTimer and
 * _delayCursorOnKeyDown. The dropdown openers show a KeyItemsSelector dialog, apply the choice to
 * Editor and then give focus back to the active graph's pane.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Printing;
using System.Windows.Media;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Menus;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.Graphics;
using PRIVARA.Graphics.Projections;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Resources;
using PRIVARA.UiCore.Interfaces;
using PRIVARA.Utilities;
using Infragistics.Drawing;
using System.Windows.Threading;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.GraphPrint;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.ViewModels.GroupEconomics;

namespace PRIVARA.Graphics
{
    public static partial class GraphManager
    {
        #region Private hot key methods (/Input tab only)

        /// <summary>
        /// Returns true for a null element and for any of the listed text, list, tree, grid, editor
        /// or scroll controls, which take their own key input. Each test uses "is", so subclasses
        /// of these controls match too.
        /// </summary>
        private static bool IgnoreKeyDownOnElement(object element)
        {
            return (element == null
                    || element is TextBox
                    || element is ComboBox
                    || element is Button
                    || element is ValueEditor
                    || element is SectionsList
                    || element is Infragistics.Windows.DataPresenter.XamDataGrid
                    || element is Infragistics.Windows.DataPresenter.DataRecordCellArea
                    || element is ScrollViewer
                    || element is TreeViewItem
                    || element is TreeView
                    || element is ListBox
                    || element is ListBoxItem);
        }

        private static void OnArrowKeyAction(Key key)
        {
            // Throttles held-down keys. Calls 1 to 11 act at once; from the 12th call on, an
            // action is only queued when the timer is idle, and presses that arrive while it runs
            // are dropped. The key travels to ArrowKeyActionTimerTick in the timer's Tag. The
            // count is only raised here.
            _arrowKeyActionCount++;
            if (_arrowKeyActionCount < 12)
            {
                OnArrowKeySegmentAction(key);
            }
            else
            {
                if (!_arrowKeyActionTimer.IsEnabled)
                {
                    _arrowKeyActionTimer.Tag = key;
                    _arrowKeyActionTimer.Start();
                }
            }
        }

        /// <summary>
        /// Result depends on mode. Walk moves the walk date by a month; in Forecast, beta bend mode
        /// nudges the b factor, reference-line mode scales a reference line by 5%, and otherwise
        /// the segment is dragged by hot point.
        /// </summary>
        private static void OnArrowKeySegmentAction(Key key)
        {
            // Every branch below needs both an active graph and a selected segment.
            if (ActiveGraph == null || ActiveGraph.SelectedSegment == null)
            {
                return;
            }

            if (GraphMode == GraphModeEnum.Walk)
            {
                switch (key)
                {
                    // Left and Down both step back one month, and Up and Right both step forward,
                    // so the two key pairs are interchangeable.
                    case Key.Left:
                    case Key.Down:
                        Editor.WalkDate = Editor.WalkDate.AddMonths(-1);
                        break;
                    case Key.Up:
                    case Key.Right:
                        Editor.WalkDate = Editor.WalkDate.AddMonths(1);
                        break;
                }
            }
            else
                if (GraphMode == GraphModeEnum.Forecast)
            {
                if (ActiveGraph.BetaBendMode)
                {
                    // These flags are raised before the edit; the editor flag is lowered again
                    // only when the selected editor is a SegmentEditorViewModel.
                    _delayCursorOnKeyDown = true;
                    Editor.SegmentEditOnActiveGraph = true;
                    // Any key other than the four arrows leaves the change at 0, so the b factor
                    // is rewritten unchanged.
                    var bChange = 0.0;
                    switch (key)
                    {
                        case Key.Up:
                        case Key.Right:
                            bChange = 0.1;
                            break;

                        case Key.Left:
                        case Key.Down:
                            bChange = -0.1;
                            break;
                    }
                    if (Editor.SelectedSegmentEditor is SegmentEditorViewModel svm)
                    {
                        // Solve-for handling is turned off only around this one assignment.
                        // Rounding to 9 places removes floating-point drift: 0.7 + 0.1 gives
                        // 0.7999999999999999 as a double, and rounding makes it 0.8.
                        svm.IgnoreSolveFors = true;
                        var newB = Math.Round(svm.BFactorValue + bChange, 9);
                        svm.BFactorValue = newB;
                        svm.IgnoreSolveFors = false;
                        Editor.SegmentEditOnActiveGraph = false;
                    }
                }
                else
                {
                    if (ActiveGraph.CanDrawReferenceLines)
                    {
                        // A ratio of 1 leaves that axis alone, and each arrow scales one axis by
                        // 5%: Right gives an x ratio of 1.05, Down a y ratio of 0.95.
                        double xRatio = 1;
                        double yRatio = 1;
                        var pos = HotPointPosition.Middle;
                        // With Shift held, Left and Right act on the left or right hot point of
                        // the reference line. Up and Down, and any key without Shift, keep the
                        // middle point.
                        if (PHDWinWPFHelper.ShiftKeyIsDown)
                        {
                            if (key == Key.Right)
                            {
                                pos = HotPointPosition.Right;
                            }
                            else if (key == Key.Left)
                            {
                                pos = HotPointPosition.Left;
                            }
                        }
                        switch (key)
                        {
                            case Key.Right:
                                xRatio = 1.05;
                                break;
                            case Key.Left:
                                xRatio = 0.95;
                                break;
                            case Key.Up:
                                yRatio = 1.05;
                                break;
                            case Key.Down:
                                yRatio = 0.95;
                                break;
                        }
                        // The point passed is the origin; the movement is carried by the ratios
                        // and the hot point position.
                        ActiveGraph.MoveProjections.MouseDownMoveReferenceLine(new Point(), pos, xRatio, yRatio);
                    }
                    else
                    {
                        // Each case below sets at most one of the two ratios; the other keeps -1.0
                        // and is passed on as it is.
                        var xRatio = -1.0;
                        var yRatio = -1.0;
                        var pos = HotPointPosition.Middle;
                        // Holding Control swaps the major unit for the minor unit, so the same key
                        // gives a finer step. The unit is divided by 100 and added to or taken
                        // from 1 to give the ratio.
                        var majorUnit = ForecastEditorViewModel.Instance.MajorUnit;
                        if (PHDWinWPFHelper.ControlKeyIsDown)
                        {
                            majorUnit = ForecastEditorViewModel.Instance.MinorUnit;
                        }

                        // Deck and scheduled projections are moved as a whole at the middle hot
                        // point: Left and Right scale x, Up and Down scale y.
                        if (ActiveGraph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection ||
                            ActiveGraph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ProjSched)
                        {
                            pos = HotPointPosition.Middle;
                            switch (key)
                            {
                                case Key.Right:
                                    xRatio = 1 + majorUnit / 100;
                                    break;

                                case Key.Left:
                                    xRatio = 1 - majorUnit / 100;
                                    break;

                                case Key.Up:
                                    yRatio = 1 + majorUnit / 100;
                                    break;

                                case Key.Down:
                                    yRatio = 1 - majorUnit / 100;
                                    break;
                            }
                        }
                        else
                        {
                            // Other segment types only move vertically. Left and Right change y at
                            // the right hot point, with Right lowering it and Left raising it,
                            // while Up and Down change y at the middle point.
                            switch (key)
                            {
                                case Key.Right:
                                    yRatio = 1 - majorUnit / 100;
                                    pos = HotPointPosition.Right;
                                    break;

                                case Key.Left:
                                    yRatio = 1 + majorUnit / 100;
                                    pos = HotPointPosition.Right;
                                    break;

                                case Key.Up:
                                    yRatio = 1 + majorUnit / 100;
                                    break;

                                case Key.Down:
                                    yRatio = 1 - majorUnit / 100;
                                    break;
                            }
                        }

                        // The keyboard move reuses the mouse-drag code: a mouse-down and then a
                        // mouse-move at the hot point's coordinates. If the coordinates can't be
                        // resolved, nothing moves. The matching mouse-up is sent by
                        // OnArrowKeyActionCompleted.
                        if (GetXandYCoord(pos, out var x, out var y))
                        {
                            _delayCursorOnKeyDown = true;
                            Editor.SegmentEditOnActiveGraph = true;
                            ActiveGraph.MoveProjections.MouseDownMoveProjection(x, y, pos, false, true);
                            ActiveGraph.MoveProjections.MouseMoveMoveProjection(x, y, pos, false, true, false, xRatio, yRatio);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finishes a keyboard move. It clears the dragging flag, then either reports a beta bend
        /// change, stores reference-line edits, or sends the mouse-up that closes the drag begun in
        /// OnArrowKeySegmentAction.
        /// </summary>
        private static void OnArrowKeyActionCompleted(Key key)
        {
            if (ActiveGraph == null)
            {
                return;
            }
            ActiveGraph.DraggingSegment = false;
            if (ActiveGraph.BetaBendMode)
            {
                // The change event fires only when the selected product's projection actually
                // changed; the dimming is removed either way.
                if (ProjectionChanged(ActiveGraph.SelectedProduct))
                {
                    EventManager.Fire("GraphProjectionChanged", ActiveGraph.SelectedProduct, new PhdEventArgs<string>("GraphProjectionChanged", ActiveGraph.SelectedProduct.ProductId));
                }
                ActiveGraph.MoveProjections.DimProjectionsAndHistory(false);
            }
            else
            {
                if (ActiveGraph.CanDrawReferenceLines)
                {
                    ActiveGraph.SaveRefLineChangesToDAL();
                }
                else
                {
                    // The hot point must match the one OnArrowKeySegmentAction used: the right
                    // point for Left or Right on segments that are neither deck nor scheduled
                    // projections, the middle point otherwise. Otherwise the mouse-up would not
                    // close the same drag.
                    var pos = HotPointPosition.Middle;
                    var performUpdate = false;
                    switch (key)
                    {
                        case Key.Right:
                        case Key.Left:
                            performUpdate = true;
                            if (ActiveGraph.SelectedSegment != null && (ActiveGraph.SelectedSegment.SegmentType != Projection_TypesEnum.Proj_DeckProjection &&
                                ActiveGraph.SelectedSegment.SegmentType != Projection_TypesEnum.Proj_ProjSched))
                            {
                                pos = HotPointPosition.Right;
                            }
                            break;
                        case Key.Up:
                        case Key.Down:
                            performUpdate = true;
                            break;
                    }
                    if (performUpdate)
                    {
                        // Stopping the timer keeps a queued action from running after the move has
                        // been completed and saved.
                        if (_arrowKeyActionTimer.IsEnabled)
                        {
                            _arrowKeyActionTimer.Stop();
                        }
                        // The flag takes three states: true while a key move is under way, false
                        // while it is being finished, and null once it is done.
                        _delayCursorOnKeyDown = false;
                        if (GetXandYCoord(pos, out var x, out var y))
                        {
                            ActiveGraph.MoveProjections.MouseUpMoveProjection(x, y, pos, false, true);
                            // A segment is saved to all graphs only when the mouse-up left it
                            // dirty.
                            if (ActiveGraph.SelectedSegment != null && ActiveGraph.SelectedSegment.IsDirty)
                            {
                                ActiveGraph.SelectedSegment.Save(SegmentViewModel.SaveOptions.AllGraphs, true);
                            }
                        }
                        // The manager is marked dirty and focus goes back to the pane even when
                        // the coordinates could not be found. InvalidateRequerySuggested makes WPF
                        // check CanExecute again on its commands.
                        IsDirty = true;
                        ActiveGraph.WindowContentPane.Focus();
                        CommandManager.InvalidateRequerySuggested();
                        _delayCursorOnKeyDown = null;
                    }
                }
            }
        }

        private static void ArrowKeyActionTimerTick(object sender, EventArgs e)
        {
            // Each tick runs exactly one queued action, because the timer is stopped first and
            // only OnArrowKeyAction starts it again. The Tag is type-checked before it is unboxed.
            _arrowKeyActionTimer.Stop();
            if (_arrowKeyActionTimer.Tag is Key)
            {
                OnArrowKeySegmentAction((Key)_arrowKeyActionTimer.Tag);
            }
        }
        
        private static void ToggleConstDeclineLockIsChecked()
        {
            // The toggle applies only to a selected segment shown in the default segment editor.
            if (Editor.SelectedSegment != null && Editor.SelectedSegmentEditorType == ProjectionSegmentEditorType.Default)
            {
                Editor.ToggleConstDeclineLockIsChecked();
            }
        }

        private static void LockEndDate()
        {
            // Flips the EUR flag, and only while that flag is both visible and enabled.
            if (Editor.EurFlagIsVisible && Editor.EurFlagIsEnabled)
            {
                Editor.EurFlagIsChecked = !Editor.EurFlagIsChecked;
            }
        }

        private static void LinkToMajorPhase()
        {
            // Links the first segment of the selected product to the major phase's earliest
            // projection date. Nothing happens when there are no segments or when that segment
            // belongs to the major phase product itself.
            if (Editor.SelectedProduct == null || Editor.SelectedProduct.Segments.Count() == 0)
                return;
            var sessionSegment = Editor.SelectedProduct.Segments.First();
            // Nothing happens either when the segment hides its link date, or when there is no
            // major phase data or its date is invalid.
            if (sessionSegment.ProductId == MajorPhaseProductId || sessionSegment.ShowLinkDate == false)
                return;
            var majorSegment = Editor.GetMajorPhaseForecastData();
            if (majorSegment == null || !majorSegment.MinProjectionDate.DateIsValid())
                return;
            var changed = sessionSegment.ForecastProduct.SetProjectionStartDate(majorSegment.MinProjectionDate, Link_DatesEnum.Link_Start, 0, 1);
            // Only when the start date actually changed is the first segment editor resynced from
            // the data layer and selected.
            if (changed)
            {
                var segmentEditor = Editor.Segments.FirstOrDefault();
                if (segmentEditor != null)
                {
                    segmentEditor.SyncLinkDateWithDal();
                    segmentEditor.UpdateLinkedDate();
                    Editor.SelectedSegmentIndex = 0;
                }
            }
        }

        private static void ForceExponentialProjection()
        {
            // Runs the autofit command with the "forceExp" parameter, but only while the autofit
            // group is visible and the command accepts that parameter.
            if (Editor.AutoFitGroupIsVisible && Editor.AutofitCommand.CanExecute("forceExp"))
            {
                Editor.AutofitCommand.Execute("forceExp");
            }
        }

        private static void DeleteCurrentSegment(UIElement originalSource)
        {
            // In Walk mode, Delete truncates rather than deletes. The selected default segment
            // ends at the walk date with the walk's projected rate, and the editor goes back to
            // Forecast if it is still in walk mode.
            if (GraphMode == GraphModeEnum.Walk)
            {
                if (ActiveGraph != null && Editor.SelectedSegment != null && Editor.SelectedSegmentEditorType == ProjectionSegmentEditorType.Default)
                {
                    if (Editor.SelectedSegmentEditor is SegmentEditorViewModel sevm)
                    {
                        sevm.EndDate = ActiveGraph.WalkData.WalkDate;
                        sevm.QfValue = ActiveGraph.WalkData.QProj;
                        if (Editor.InWalkMode)
                        {
                            Editor.SetGraphMode(GraphModeEnum.Forecast);
                        }
                    }
                }
            }
            else
                if (GraphMode == GraphModeEnum.Forecast && ActiveGraph != null)
            {
                // A reference line qualifies only if it has focus, is active on this graph and
                // matches the graph's x-axis style. It takes priority over spaghetti-plot cases
                // and over segments.
                var refLine = GraphReferenceLines.FirstOrDefault(r => r.HasFocus && ActiveGraph.IsRefLineActiveOnGraph(r.LineType) && r.XAxisType == ActiveGraph.GraphData.RtAxisStyle);
                if (ActiveGraph.CanDrawReferenceLines && refLine != null)
                {
                    ActiveGraph.DeleteReferenceLine(refLine.LineType);
                }
                else
                    if (ActiveGraph.GraphStyle == GraphStyleEnum.spaghettiPlot)
                {
                    // Group economics is told first, then a ToList copy of the selection is passed
                    // for deletion, so clearing the selection afterwards doesn't empty the list
                    // being deleted.
                    GroupEconomicsViewModel.Instance.OnDeleteSelectedCases();
                    DeleteSpaghettiPlotCases(SpaghettiPlotViewModel.Instance.SelectedCases.ToList());
                    SpaghettiPlotViewModel.Instance.SelectedCases.Clear();
                }
                else if (Editor.SelectedSegment != null)
                {
                    Editor.DeleteProductSegment();
                }
            }
        }

        private static void InsertSegment()
        {
            // Works only for time-based projections. The insert index is clamped to at least 0, so
            // a selection index of -1 inserts at 0.
            if (Editor.ProjectionBasis == ProjectionBasisEnum.TimeBased)
            {
                var index = Math.Max(0, Editor.SelectedSegmentIndex);
                if (GraphMode == GraphModeEnum.Walk)
                {
                    // In Walk mode the walk point may truncate the segment instead, and then
                    // nothing is added. Otherwise the editor switches to Forecast and the new ARPS
                    // segment is appended at the end.
                    var finished = Editor.TruncateWalkPointSegment();
                    if (finished)
                    {
                        return;
                    }
                    Editor.SetGraphMode(GraphModeEnum.Forecast);
                    index = Editor.SegmentCount;
                }
                Editor.AddSegment(Projection_TypesEnum.Proj_ARPS, index, null, -1);
                // Hot points are redrawn for whichever segment is selected once the add is done.
                if (Editor.SelectedGraph != null && Editor.SelectedSegment != null)
                {
                    Editor.SelectedGraph.DrawHotPoints(Editor.SelectedSegment);
                }
            }
        }

        private static void ToggleDimming()
        {
            DimmingAllowed = !DimmingAllowed;
        }

        private static void OnToggleBFactorMode()
        {
            // The b-factor mode can be toggled only in Forecast mode and only when
            // CanToggleBFactorMode allows it.
            if (GraphMode == GraphModeEnum.Forecast && CanToggleBFactorMode())
            {
                ToggleBFactorMode();
            }
        }

        private static void TruncateSegmentAtEop()
        {
            // Moves to the end of projection only when the graph has non-empty EOP text and that
            // text is visible.
            if (ActiveGraph != null)
            {
                if (!string.IsNullOrEmpty(ActiveGraph.ToEOPText))
                {
                    if (ActiveGraph.EOPTextVisibility == Visibility.Visible)
                    {
                        ActiveGraph.MoveToEOP();
                    }
                }
            }
        }

        private static void SetHistProjOpacity()
        {
            // Read-only cases are left alone. The history and projection opacity is set only when
            // the graph has active reference lines and can draw them.
            if (Editor.CurrentCaseIsReadOnly)
                return;

            if (ActiveGraph.AnyActiveRefLinesOnGraph() && ActiveGraph.CanDrawReferenceLines)
            {
                ActiveGraph.DisplayProjections.SetHistProjOpacity(true);
            }
        }

        private static void IncrementDecrementYLogCycles(bool increment)
        {
            if (ActiveGraph == null)
            {
                return;
            }
            // The log-cycle count stays within 1 to 10: with 10 selected, an increment would give
            // 11 and is ignored, while 3 becomes 4.
            var newValue = increment ? 1 : -1;
            if ((YAxisAttributesViewModel.Instance.YLogCycleListSelectedValue + newValue) < 1
               || YAxisAttributesViewModel.Instance.YLogCycleListSelectedValue + newValue > 10)
            {
                return;
            }
            YAxisAttributesViewModel.Instance.YLogCycleListSelectedValue += newValue;
            // The byte cast fits because the value is at most 10.
            if (ActiveGraph.GraphData.NumLogCycles != YAxisAttributesViewModel.Instance.YLogCycleListSelectedValue)
            {
                ActiveGraph.GraphData.NumLogCycles = (byte) YAxisAttributesViewModel.Instance.YLogCycleListSelectedValue;
                // Only graphs in the default output mode save the definition, clear the cached
                // segment and cumulative values, and rebuild. In other modes only the in-memory
                // count changes.
                if (ActiveGraph.Output == GraphOutputMode.Default)
                {
                    ActiveGraph.GraphData.SaveGraphDefinitionData();
                    CacheSegmentValues.ClearCachedSegmentValues(null);
                    CacheSegmentValues.ClearCachedCumSegmentValues(null);
                    IsDirty = true;
                    ActiveGraph.MakeDirty();
                    ActiveGraph.RebuildIfDirty(true);
                }
            }
        }

        public static void ZoomGraph(bool zoomIn, bool xAxisZoom = true, bool yAxisZoom = true, GraphViewModel graph = null)
        {
            // Falls back to the active graph, and does nothing when there is none.
            if (graph == null)
            {
                graph = ActiveGraph;
            }

            if (graph == null)
            {
                return;
            }

            // Passing false for both axes is taken to mean both axes.
            if (!xAxisZoom && !yAxisZoom)
            {
                xAxisZoom = yAxisZoom = true;
            }

            if (zoomIn)
            {
                // Zooming in passes no key; ScrollZoomedGraph calls the same ZoomIn with a key to
                // pan a zoomed graph.
                graph.FlexChartControl.ZoomIn(xAxisZoom, yAxisZoom, null);
            }
            else
            {
                graph.FlexChartControl.ZoomOut(xAxisZoom, yAxisZoom);
            }
        }

        public static void ScrollZoomedGraph(Key key, GraphViewModel graph = null)
        {
            if (graph == null)
            {
                graph = ActiveGraph;
            }

            if (graph == null)
            {
                return;
            }

            // Left and Right pan only the x axis and Up and Down only the y axis, with the key
            // giving the direction; any other key does nothing.
            switch (key)
            {
                case Key.Left:
                case Key.Right:
                    graph.FlexChartControl.ZoomIn(true, false, key);
                    break;
                case Key.Up:
                case Key.Down:
                    graph.FlexChartControl.ZoomIn(false, true, key);
                    break;
            }
            return;
        }

        #endregion

        #region Public menu methods

        public static void OpenGraphProductsDropDown()
        {
            // The chooser opens only when there are at least two entries in the product list,
            // separators included.
            var productsCount = Editor.Products == null ? 0 : Editor.Products.Count;
            if (productsCount <= 1)
            {
                return;
            }

            // The dialog title uses the graph label in single quotes, or "Forecast" when no graph
            // is active.
            var graphId = ActiveGraph == null ? "Forecast" : "'" + ActiveGraph.Label + "'";
            List<int> itemsToIgnore = null;
            for (var i = 0; i < productsCount; i++)
            {
                // Separator entries are collected by index so the dialog can skip them; the list
                // stays null when there are none.
                if (Editor.Products[i] is RibbonProductSeparator)
                {
                    if (itemsToIgnore == null)
                    {
                        itemsToIgnore = new List<int> { i };
                    }
                    else
                    {
                        itemsToIgnore.Add(i);
                    }
                }
            }
            var selectedItem = KeyItemsSelector.ShowDialog(graphId + " Products", Editor.Products, Editor.SelectedProduct, "Label", itemsToIgnore);
            // Only a ForecastProductViewModel result changes the selected product; a cancel or any
            // other result leaves it, and focus goes back to the pane in every case.
            if (selectedItem is ForecastProductViewModel viewModel)
            {
                Editor.SetSelectedProduct(viewModel);
            }
            if (ActiveGraph != null)
            {
                ActiveGraph.WindowContentPane.Focus();
            }
        }

        public static void OpenGraphSegmentsDropDown()
        {
            if (Editor.SelectedProduct == null || Editor.Segments.Count <= 1)
            {
                return;
            }
            // The selected index is checked because it is used below to index the label list.
            if (Editor.SelectedSegmentIndex < 0 || Editor.SelectedSegmentIndex >= Editor.Segments.Count)
            {
                return;
            }

            var items = new List<string>();
            foreach (var item in Editor.Segments)
            {
                // Each entry reads "index label - name"; the choice is mapped back with IndexOf,
                // so two identical labels both resolve to the first one.
                items.Add(item.Segment.SegmentIndexLabel + " - " + item.Segment.SegmentName);
            }
            var selectedItem = items[Editor.SelectedSegmentIndex];
            var selectedItemGenObj = KeyItemsSelector.ShowDialog("'" + Editor.SelectedProduct.Label + "' Segments", items, selectedItem);
            if (selectedItemGenObj is string)
            {
                var newSelectedItemIndex = items.IndexOf((string)selectedItemGenObj);
                if (newSelectedItemIndex >= 0)
                {
                    Editor.SelectedSegmentIndex = newSelectedItemIndex;
                }
            }
            if (ActiveGraph != null)
            {
                ActiveGraph.WindowContentPane.Focus();
            }
        }

        public static void OpenAddSegmentDropDown()
        {
            // Needs a selected product, at least one segment type and permission to add. The first
            // type is preselected.
            if (Editor.SelectedProduct == null || Editor.AddSegmentTypes.Count <= 0)
            {
                return;
            }
            if (!Editor.CanAddSegment)
            {
                return;
            }
            var selectedItem = KeyItemsSelector.ShowDialog("Add Segment", Editor.AddSegmentTypes, Editor.AddSegmentTypes[0], "Description") as MenuItemViewModel;
            if (selectedItem != null)
            {
                // The chosen menu item runs its own command with its own parameter.
                selectedItem.Command.Execute(selectedItem.CommandParameter);
            }
            if (ActiveGraph != null)
            {
                ActiveGraph.WindowContentPane.Focus();
            }
        }

        public static void OpenSegmentTypeDropDown()
        {
            // Opens only when there are at least two segment types. The three property names give
            // each entry's text, enabled state and tooltip.
            if (Editor.SelectedProduct == null || Editor.ChangeSegmentTypes.Count <= 1)
            {
                return;
            }

            var selectedItem = KeyItemsSelector.ShowDialog("Change Segment Type", Editor.ChangeSegmentTypes, Editor.SelectedSegmentTypeValue,
                                   "Description",
                                   "IsEnabled",
                                   "ToolTip") as MenuItemViewModel;
            if (selectedItem != null)
            {
                Editor.SelectedSegmentTypeValue = selectedItem;
            }
            if (ActiveGraph != null)
            {
                ActiveGraph.WindowContentPane.Focus();
            }
        }

        public static bool CanOpenGraphDefaultContextMenu(ContextMenu menu)
        {
            if (menu == null)
            {
                return false;
            }
            // Allowed only for a menu whose DataContext is the active graph. The graph's opening
            // hook runs before true is returned, so a true result already has that side effect.
            if (!(menu.DataContext is GraphViewModel))
            {
                return false;
            }
            var graph = menu.DataContext as GraphViewModel;
            if (graph == null || graph != ActiveGraph)
            {
                return false;
            }
            graph.OnDefaultContextMenuOpening();
            return true;
        }

        public static bool CanOpenHotPointContextMenu(ContextMenu menu, HotPointPosition hotPoint)
        {
            if (menu == null)
            {
                return false;
            }
            if (!(menu.DataContext is GraphViewModel))
            {
                return false;
            }
            var graph = menu.DataContext as GraphViewModel;
            if (graph == null || graph != ActiveGraph)
            {
                return false;
            }
            // Hot-point menus are also refused when the graph has no selected product or when that
            // product uses linear regression; otherwise the graph builds the menu for that hot
            // point and decides.
            if (graph.SelectedProduct == null || graph.SelectedProduct.LinearRegression)
            {
                return false;
            }
            return graph.UpdateHotPointContextMenu(menu, hotPoint);
        }

        private static void ToggleWalkMode()
        {
            // Focus goes back to the active graph's pane only when the walk-mode command could
            // run.
            if (Editor.ToggleWalkModeCommand.CanExecute(null))
            {
                Editor.ToggleWalkModeCommand.Execute(null);
                ActiveGraph.WindowContentPane.Focus();
            }
        }

        private static void PrintGraph()
        {
            // Both print methods run the editor's command only when its CanExecute allows it.
            if (Editor.PrintGraphCommand.CanExecute(null))
            {
                Editor.PrintGraphCommand.Execute(null);
            }
        }

        private static void PrintGraphToClipboard()
        {
            if (Editor.PrintGraphToClipboardCommand.CanExecute(null))
            {
                Editor.PrintGraphToClipboardCommand.Execute(null);
            }
        }

        #endregion

        #region Public notes methods

        public static void AddNote(Point? atRelativePoint = null)
        {
            // Opens graph properties at the Notes page and passes a handler that adds a note at
            // the given point, which may be null.
            OpenGraphPropertiesDialog(GraphPropertiesViewModelId.Notes, (sender, e) => AnnotationsViewModel.Instance.AddNewAnnotation(atRelativePoint));
        }

        public static void EditNote(int commentId)
        {
            // Same as AddNote, except the handler opens the note with this comment id for editing.
            OpenGraphPropertiesDialog(GraphPropertiesViewModelId.Notes, (sender, e) => AnnotationsViewModel.Instance.EditAnnotation(commentId));
        }

        public static void DeleteNote(int commentId)
        {
            if (ActiveGraph == null)
            {
                return;
            }
            // The chart note is removed and the graph rebuilt only when the data layer reports the
            // annotation deleted.
            var deleted = ActiveGraph.GraphData.DeleteGraphAnnotation(commentId);
            if (deleted)
            {
                ActiveGraph.FlexChartControl.RemoveAnnotationNote(commentId);
                IsDirty = true;
                ActiveGraph.MakeDirty();
                ActiveGraph.RebuildIfDirty(true);
            }
        }

        #endregion

        #region Static "get" methods

        #region Segment

        public static GraphViewModel GetGraph(this SegmentViewModel segment)
        {
            // Lookup order is the current batch graph, then the active print graph, then the first
            // loaded graph holding the segment's product. The result is null when the segment has
            // no graph product or no graph matches.
            if (segment.GraphProduct == null)
            {
                return null;
            }
            if (CurrentBatchGraph != null)
            {
                if (CurrentBatchGraph.HasProduct(segment.GraphProduct))
                {
                    return CurrentBatchGraph;
                }
            }
            if (_activePrintGraph != null)
            {
                if (_activePrintGraph.HasProduct(segment.GraphProduct))
                {
                    return _activePrintGraph;
                }
            }
            return Graphs.FirstOrDefault(g => g.HasProduct(segment.GraphProduct));
        }

        #endregion

        #region Graph

        public static GraphViewModel GetGraphFromTabItem(ContentPane tabItem)
        {
            // Each lookup returns the first match among the loaded graphs, or null when none
            // matches.
            if (tabItem == null)
            {
                return null;
            }
            return Graphs.FirstOrDefault(p => p.WindowContentPane == tabItem);
        }

        public static GraphViewModel GetGraphFromGraphOrder(int pOrder)
        {
            return Graphs.FirstOrDefault(p => p.GraphData.GraphOrder == pOrder);
        }

        public static GraphViewModel GetGraphFromGraphId(int pId)
        {
            return Graphs.FirstOrDefault(p => p.GraphData.GraphId == pId);
        }

        #endregion

        #endregion

        #region Static "utility" methods

        private static IDockParent GetDockParent()
        {
            // Null when the main window doesn't implement IDockParent.
            return MainWindow as IDockParent;
        }

        private static bool ValidateGraphMgr()
        {
            // Any zero id or a missing user model marks the current case read-only and returns
            // false.
            if (CurrentCaseId == 0 || ActiveScenario == 0 || CurrentUserModel == null || CurrentUserModel.CurrentCaseId == 0 || CurrentUserModel.CurrentUserId == 0 || ActiveScenario == 0)
            {
                Editor.CurrentCaseIsReadOnly = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Called in Loaded event of each new graph document pane.  Links created pane to an existing graph
        /// view model that we built previously.
        /// </summary>
        /// <param name="graphId">GraphId for the graph document pane.</param>
        /// <param name="pane">Created document pane.</param>
        public static bool InitializeGraphDocument(int graphId, ContentPane pane)
        {
            // Returns false, and leaves the pane untouched, when the pane is null or no loaded
            // graph has this id.
            if (pane == null)
            {
                return false;
            }

            //find the graph view model for this graph document
            var graph = Graphs.FirstOrDefault(g => g.GraphId == graphId);
            if (graph == null)
            {
                return false;
            }
            // The view model keeps a reference to the pane; removing the pane on close lets
            // OnGraphContentPaneClosed run when the user closes it.
            graph.WindowContentPane = pane;
            pane.FocusVisualStyle = null;
            pane.Style = GraphDocumentPaneStyle;

            pane.CloseAction = PaneCloseAction.RemovePane;
            pane.HorizontalAlignment = HorizontalAlignment.Stretch;
            pane.VerticalAlignment = VerticalAlignment.Stretch;
            pane.Visibility = Visibility.Visible;

            // Unsubscribing before subscribing keeps a handler from being attached twice when
            // Loaded fires again for the same pane.
            pane.IsVisibleChanged -= OnGraphTabVisibilityChanged;
            pane.IsVisibleChanged += OnGraphTabVisibilityChanged;

            pane.Closed -= OnGraphContentPaneClosed;
            pane.Closed += OnGraphContentPaneClosed;
            // ApplyTemplate builds the pane's visual tree now, not at the next layout pass.
            pane.ApplyTemplate();
            return true;
        }

        public static void SetActiveGraph(int graphId)
        {
            // When the graph is found, its Y-axis labels are flagged as initializing before
            // selection. OnGraphSelected is called even when no graph has this id.
            var graph = Graphs.FirstOrDefault(g => g.GraphId == graphId);
            if (graph != null)
            {
                graph.YAxisLabelsData.IsInitializing = true;
            }
            OnGraphSelected(graph, null, null, false, true);
        }

        /// <summary>
        /// Remove the graph view model from the loaded graphs and dispose it.
        /// </summary>
        private static void RemoveGraph(GraphViewModel graphToRemove)
        {
            // The graph leaves the collection first; ActiveGraph is cleared only when no graphs
            // are left.
            if (graphToRemove == null)
            {
                return;
            }
            Graphs.Remove(graphToRemove);
            if (Graphs.Count == 0)
            {
                ActiveGraph = null;
            }
            // Cull and multi-point modes are turned off before disposal, and the pane reference is
            // dropped after it.
            graphToRemove.CullOrMultiPointModeOff(true, true);
            graphToRemove.Dispose();

            graphToRemove.WindowContentPane = null;

            // RemoveAll deletes every copy of this graph id from the template list, not just the
            // first.
            if (GraphIdsToCreateTemplatesFrom.Exists(g => g == graphToRemove.GraphId))
            {
                GraphIdsToCreateTemplatesFrom.RemoveAll(g => g == graphToRemove.GraphId);
            }
        }

        public static void DetachGraphPane(ContentPane contentPane)
        {
            // Undoes the handlers InitializeGraphDocument attached and clears the header and
            // content. The graph view model stays loaded.
            contentPane.IsVisibleChanged -= OnGraphTabVisibilityChanged;
            contentPane.Closed -= OnGraphContentPaneClosed;
            contentPane.Header = null;
            contentPane.Content = null;
        }

        #endregion
    }
}
