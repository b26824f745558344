/*
 * Hosts a grouped XamDataGrid of product streams, their decks and deck segments, bound to a
 * DeckEditorViewModel that Config builds for one stream type. Config also sets the incremental
 * lock type, registers two local event handlers, points the context menu items at their data
 * sources, and attaches clipboard converters to the start and end date columns. On copy and paste,
 * those date cells go through ValidateDateOnCopy and ValidateDateOnPaste, which keep link-date
 * text intact. Dispose undoes the same wiring and releases the view model. OnDisableContent locks
 * or unlocks editing across the three field layouts and the group rows, and the width-sync
 * handlers resize each layout's flex column so all layouts line up with the widest one.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using PRIVARA.Behaviors;
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.ScenarioManager;
using PRIVARA.Utilities;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic contains the the logic for an extended usercontrol that represents a complete product with its streams and deck segments
    /// </summary>
    public partial class ucDeckEditorView : UserControl, IFormBuilderComponent
    {

        #region Const
        /// <summary>
        /// Field names of the segment date columns in the "Standard" layout, shared by the
        /// clipboard converters, OnDisableContent and SyncColumnWidths.
        /// </summary>
        public const string StartDateKey = "StartDate";
        public const string EndDateKey = "EndDate";
        #endregion Key

        #region Class Members
        /// <summary>
        /// Set once in Config; picks the incremental lock type in its switch.
        /// </summary>
        private StreamTypeEnum _streamType;
        /// <summary>
        /// Looked up from the current user for the stream type and pushed into
        /// FiscalFormEx.QualifierTypeIdProperty.
        /// </summary>
        private CorpQualifierTypeEnum _qualifierType;
        /// <summary>
        /// Created in Config, which also makes it the DataContext; disposed and set to null in
        /// Dispose.
        /// </summary>
        private DeckEditorViewModel _viewModel;
        /// <summary>
        /// Holds this view's local event registrations and is disposed in Dispose.
        /// </summary>
        private localEventCl _lclEvent;

        /// <summary>
        /// The handler delegates are kept in fields, so the view holds a reference to the exact
        /// instances passed to addEventItem.
        /// </summary>
        private Action<object, PhdEventArgs<string>> _onDisplayQualifierChanged;
        private Action<object, PhdEventArgs<string>> _onReloadQualifier;

        #endregion Class Members

        #region Constructors

        /// <summary>
        /// Passes StreamTypeEnum.None, which matches neither case of the switch in Config, so no
        /// lock type is set.
        /// </summary>
        public ucDeckEditorView()
            : this(StreamTypeEnum.None) { }

        /// <summary>
        /// Initializes a new instance of the ucDeckEditorView class.
        /// </summary>
        public ucDeckEditorView(StreamTypeEnum corpStream)
        {
            InitializeComponent();

            // Inside the designer, Config is skipped, so no user, case or view model singletons
            // are touched and the control renders from XAML alone.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            Config(corpStream);
            SetValue(FiscalFormEx.QualifierTypeIdProperty, (int)_qualifierType);
        }
        /// <summary>
        /// Runs the same setup as the single-argument constructor.
        /// </summary>
        public ucDeckEditorView(StreamTypeEnum corpStream, int productId)
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            Config(corpStream);
            SetValue(FiscalFormEx.QualifierTypeIdProperty, (int)_qualifierType);
        }
        #endregion

        #region Help Methods
        /// <summary>
        /// Method that configures the view and its property and events.
        /// </summary>
        /// <param name="corpStream">The corp stream type that the deck editor view is targeting</param>
        private void Config(StreamTypeEnum corpStream)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            _streamType = corpStream;
            // The qualifier type depends on both the current user and the stream type.
            _qualifierType = CurrentUserClass.Instance.GetQualifierType(corpStream);


            // Only Exp (Expenses) and Rev (Prices) set a lock type; any other stream value leaves
            // IncrementalLock unset on this control.
            switch (_streamType)
            {
                case StreamTypeEnum.Exp:
                    IncrementalLock.SetLockType(this, StaticIncrementalPropertyEnum.Expenses);
                    break;
                case StreamTypeEnum.Rev:
                    IncrementalLock.SetLockType(this, StaticIncrementalPropertyEnum.Prices);
                    break;
            }

            SetValue(FiscalFormEx.QualifierTypeIdProperty, (int)_qualifierType);
            _lclEvent = new localEventCl();
            // The view model receives the current case's ListChanged and the same stream type.
            _viewModel = new DeckEditorViewModel(CurrentCaseCl.Instance.ListChanged, corpStream);
            _onDisplayQualifierChanged = OnDisplayQualifierChanged;
            // Handlers are registered under the enum names as strings, so the event keys must
            // match LocalEventTypes names.
            _lclEvent.addEventItem(LocalEventTypes.DisplayQualifierChanged.ToString(), _onDisplayQualifierChanged);
            _onReloadQualifier = OnReloadQualifier;
            _lclEvent.addEventItem(LocalEventTypes.ReloadQualifier.ToString(), _onReloadQualifier);
            // DataContext is assigned only after the view model exists, so grid bindings resolve
            // against a live object.
            DataContext = _viewModel;

            //copy paste
            CopyMenuItem.DataContext = EditingBehavior;
            // Copy and paste bind to EditingBehavior, while the insert-segment items below bind to
            // the view model.
            PasteMenuItem.DataContext = EditingBehavior;

            InsertSegmentMenuItem.DataContext = _viewModel;
            InsertCopiedSegmentMenuItem.DataContext = _viewModel;
            // Registers the converters for each date column by field name; Dispose removes all of
            // them with RemoveCustomCellTypeConverters.
            DataGridClipboardHelper.AddCustomCellTypeConverter(StreamGrid, ucDeckEditorView.StartDateKey, ValidateDateOnCopy, ValidateDateOnPaste);
            DataGridClipboardHelper.AddCustomCellTypeConverter(StreamGrid, ucDeckEditorView.EndDateKey, ValidateDateOnCopy, ValidateDateOnPaste);
        }

        private void OnDisplayQualifierChanged(object sender, PhdEventArgs<string> ea)
        {
            // Both qualifier handlers return on null data and read QualifierType only when the
            // payload is a QualifierStatusBarCl.
            if (ea.Data == null)
                return;

            var sb = ea.Data as QualifierStatusBarCl;
            if (sb != null)
            {
                var qt = sb.QualifierType;
            }
        }

        private void OnReloadQualifier(object sender, PhdEventArgs<string> ea)
        {
            if (ea.Data == null)
                return;

            var sb = ea.Data as QualifierStatusBarCl;
            if (sb != null)
            {
                var qt = sb.QualifierType;
            }
        }

        /// <summary>
        /// Disposes all objects in this view.
        /// If not done GC does not call the viewmodel destructor and memoery leaks will occure.
        /// </summary>
        public void Dispose()
        {
            // The interaction behavior is removed by the view model's key before the model is
            // disposed. The null check makes a second Dispose call skip this block.
            if (_viewModel != null)
            {
                InteractionService.RemoveBehavior(_viewModel.InteractionKey);
                _viewModel.Dispose();
                _viewModel = null;
            }

            // Clearing every DataContext drops the bindings to the disposed view model and to
            // EditingBehavior.
            DataContext = null;
            CopyMenuItem.DataContext = null;
            PasteMenuItem.DataContext = null;
            InsertSegmentMenuItem.DataContext = null;
            InsertCopiedSegmentMenuItem.DataContext = null;
            DataGridClipboardHelper.RemoveCustomCellTypeConverters(StreamGrid);

            DialogWindow.DetachBehaviors(this);
            DialogWindow.DetachBehaviors(StreamGrid);
            //detach styles from IG controls
            DialogWindow.RemoveCustomCellValuePresenterStyles(StreamGrid);
            // The null-conditional call lets Dispose run twice, because _lclEvent is null after
            // the first run.
            _lclEvent?.Dispose();
            _lclEvent = null;
        }

        /// <summary>
        /// Called when the Grid view in this ucDeckEditorView is deactivated ( i.e user navigates to our basic analysis page )
        /// </summary>
        public void OnFormDeactivated()
        {
            // Ends any open cell edit and commits the record, so a value being typed is written
            // before the form is left.
            StreamGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
        }


        private void OnDeckEditorViewLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void StreamDataGridLoaded(object sender, RoutedEventArgs e)
        {
        }

        //Disable Content Depending on CFI Flag.
        private void OnDisableContent(bool disableFlag)
        {
            try
            {

                // A true flag hides the buttons and makes the fields read-only; false restores
                // them. Any exception from these name lookups or setters goes to the log, and the
                // steps after the failing one are not applied.
                ProductsSideList.IsHitTestVisible = !disableFlag;
                DeleteAllProductsButton.Visibility = disableFlag ? Visibility.Collapsed : Visibility.Visible;
                var productFieldLayout = StreamGrid.FieldLayouts["CaseProductStreamList"];
                productFieldLayout.Fields["CapValue"].AllowEdit = !disableFlag;
                productFieldLayout.Fields["AddDeckButton"].Visibility = disableFlag ? Visibility.Collapsed : Visibility.Visible;
                productFieldLayout.Fields["DeleteStreamButton"].Visibility = disableFlag ? Visibility.Collapsed : Visibility.Visible;

                var deckFieldLayout = StreamGrid.FieldLayouts["ProdStreamDeckList"];
                deckFieldLayout.Fields["PublishedIcon"].AllowEdit = !disableFlag;
                deckFieldLayout.Fields["PublishedIcon"].IsReadOnly = disableFlag;
                deckFieldLayout.Fields["ChangeUnitButton"].Visibility = disableFlag ? Visibility.Collapsed : Visibility.Visible;
                deckFieldLayout.Fields["AddSegmentButton"].Visibility = disableFlag ? Visibility.Collapsed : Visibility.Visible;
                deckFieldLayout.Fields["DeleteModelButton"].Visibility = disableFlag ? Visibility.Collapsed : Visibility.Visible;
                deckFieldLayout.Fields["DifferentialControl"].IsReadOnly = disableFlag;

                var segmentFieldLayout = StreamGrid.FieldLayouts["Standard"];
                segmentFieldLayout.Fields["AdjustedValue"].AllowEdit = !disableFlag;
                segmentFieldLayout.Fields[StartDateKey].AllowEdit = !disableFlag;
                segmentFieldLayout.Fields[StartDateKey].IsReadOnly = disableFlag;
                segmentFieldLayout.Fields[EndDateKey].AllowEdit = !disableFlag;
                segmentFieldLayout.Fields["LengthString"].AllowEdit = !disableFlag;
                segmentFieldLayout.Fields["DeleteSegmentButton"].Visibility = disableFlag ? Visibility.Collapsed : Visibility.Visible;
                // Group-by rows are templated apart from the field layouts, so their buttons are
                // handled separately.
                ShowHideGroupButtons(disableFlag);
                return;
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0,
                    "UcDeckEditorView.ApplyIncrementalDisabled", new StackFrame(0, true).GetFileLineNumber(), ex);

            }
        }

        //Hide Or Show Add Product And Delete Product Buttons On Incremental Disable.
        private void ShowHideGroupButtons(bool disableFlag)
        {

            // Walks only the top-level Records collection and passes each row of type GroupByField
            // on.
            foreach (var record in StreamGrid.Records)
            {
                if (record.RecordType == RecordType.GroupByField)
                {
                    ShowHideGroupButtons(disableFlag, record as GroupByRecord);
                }
            }
        }
        private static void ShowHideGroupButtons(bool disableFlag, GroupByRecord groupByRecord)
        {
            if (groupByRecord == null)
                return;

            // Returns with no change when no presenter or named template part is found for the
            // group record.
            var rp = RecordPresenter.FromRecord(groupByRecord);
            if (rp == null)
                return;

            var contentSite = PHDWinWPFHelper.GetDescendantByName(rp, "PART_RecordContentSite");
            if (contentSite == null)
                return;

            var element = PHDWinWPFHelper.GetDescendantByName(contentSite, "PART_AddMenuLayout");
            if (element != null)
            {
                // Hiding uses zero opacity plus no hit testing rather than Visibility, so the
                // element stays in the row's layout.
                element.Opacity = disableFlag ? 0 : 1;
                element.IsHitTestVisible = !disableFlag;
            }

            element = PHDWinWPFHelper.GetDescendantByName(contentSite, "PART_DeleteProductLayout");
            if (element != null)
            {
                element.Opacity = disableFlag ? 0 : 1;
                element.IsHitTestVisible = !disableFlag;
            }
        }
        #endregion Help Methods

        #region Interaction mehods

        /// <summary>
        /// Validates the date on copy.
        /// </summary>
        /// <param name="cell">The cell.</param>
        /// <returns>Returns the cell's value or its string representation</returns>
        private static object ValidateDateOnCopy(Cell cell)
        {
            if (cell == null)
                return null;

            // Only StartDate cells on segment rows that show a link date are replaced. Because the
            // link and hard date pairs are identical, doing this on StartDate alone is enough.
            if (cell.Field.Name == StartDateKey &&
                cell.Record != null &&
                cell.Record.DataItem is ModelDeckSegmentCl)
            {
                //if the date is a placeholder date for years only, we do not want the hard date to be persisted in the copy paste buffer
                //for the purposes of easily copying and pasting linkdate data, we want to persist the linkdate placeholder string
                //note that we only do this for the StartDate since the linkdate/date pairs in our modedl/deck segments are identical 
                var segment = (ModelDeckSegmentCl)cell.Record.DataItem;
                if (segment.DisplayLinkDate)
                {
                    var linkYear = CorpLinkDateCl.GetLinkDateString(segment.LinkDate);
                    // An empty link string falls back to the cell's own value.
                    if (!String.IsNullOrEmpty(linkYear))
                        return linkYear;
                }
            }
            return cell.Value;
        }

        private static object ValidateDateOnPaste(Cell cell, object newValue)
        {
            if (cell == null)
                return null;

            // Only segment rows are converted; any other row keeps its current value.
            if (cell.Record != null && cell.Record.DataItem is ModelDeckSegmentCl)
            {
                var segment = (ModelDeckSegmentCl)cell.Record.DataItem;
                if (cell.Field.Name == StartDateKey && segment.DisplayLinkDate)
                {
                    //the segment is currently displaying link data. 
                    //it may be either a link date, or not.
                    //we need to determine if the pasted data is a link date string or a date
                    if (newValue is DateTime)
                    {
                        CorpLinkDateCl.CopyLinkDateData((DateTime)newValue, segment.LinkDate);
                        return segment.LinkDate.HardDate;
                    }
                    else if (newValue is string)
                    {
                        CorpLinkDateCl.CopyLinkDateData((string)newValue, segment.LinkDate);
                        return segment.LinkDate.HardDate;
                    }
                }
                else
                {
                    // Outside link-date mode (including every EndDate cell), a DateTime passes
                    // through unchanged. A string is kept only if DateTime.TryParse accepts it
                    // under the current culture; otherwise the cell keeps its value.
                    if (newValue is DateTime)
                    {
                        return newValue;
                    }
                    else if (newValue is string && DateTime.TryParse((string)newValue, out var newStrDate))
                    {
                        return newStrDate;
                    }
                }
            }
            return cell.Value;
        }

        /// <summary>
        /// Handle selection when the mouse is clicked on empty datagrid space
        /// </summary>
        private void StreamGridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Makes a click that lands on a row's empty area add that row to the selection.
            var grid = (sender as XamDataGrid);
            if (grid == null)
                return;

            var obj = e.OriginalSource as DependencyObject;
            if (obj == null)
                return;

            // Finds the RecordPresenter above the clicked element, with RecordListControl given as
            // the second type argument.
            var rp = VisualTreeHelperExtensions.GetAncestorByType<RecordPresenter, RecordListControl>(obj);
            if (rp == null || rp.Record == null)
                return;
            // A row that is already selected is left alone; otherwise it is added, not swapped for
            // the current selection.
            if (grid.SelectedItems.Records.Contains(rp.Record))
                return;
            grid.SelectedItems.Records.Add(rp.Record);
        }


        #endregion Interaction mehods

        #region Column Width Sync (Overflow Fix)

        /// <summary>
        /// Describes one field layout for width sync: its fixed columns, its flex column and a left
        /// indent. TotalWidth is recomputed on each SyncColumnWidths run.
        /// </summary>
        public class ColumnWidthInfo
        {
            public ColumnWidthInfo(
                string layoutName,
                string flexColumn,
                string[] columns,
                double leftMargin = 0
            )
            {
                FieldLayoutName = layoutName;
                FlexColumnName = flexColumn;
                FieldColumns = columns;
                LeftMargin = leftMargin;
                TotalWidth = 0;
            }

            public string FieldLayoutName { get; }
            public string FlexColumnName { get; }
            public string[] FieldColumns { get; }
            public double LeftMargin { get; }
            public double TotalWidth { get; set; }

        }

        private void OnAutoSizedCellLoaded(object sender, RoutedEventArgs e)
        {
            // Width sync runs for every CellValuePresenter that loads; other senders are ignored.
            if (!(sender is CellValuePresenter))
                return;

            SyncColumnWidths();
        }

        private void OnAutoSizedCellSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Height-only size changes are ignored, so only width changes trigger a resync.
            if (e.WidthChanged == false)
                return;

            if (!(sender is CellValuePresenter))
                return;

            SyncColumnWidths();
        }

        ///
        /// The actual hieght of CapValue cells depends on text width,
        /// influenced by the flex-fit column width.
        /// circular dependency so give priority to default column width.
        /// This causes cap value rows to overflow in the XamDataGrid
        /// 
        private void SyncColumnWidths()
        {
            // Fixed pixel offsets: RightMargin pads the widest layout, and RowLeftMargin is
            // subtracted to get the group-row width.
            double RightMargin = 6f;
            double RowLeftMargin = 47f;

            // Lists only the fixed columns of each layout; the flex column is left out so it can
            // absorb the difference. Left indents are 10, 24 and 0.
            var columnInfos = new List<ColumnWidthInfo>
            {
                new ColumnWidthInfo("CaseProductStreamList", "StreamFlexColumn", new[]
                {
                    "StreamLabel",
                    "ResolvedPriceLabel",
                    "CapValue",
                    "AddDeckButton",
                    "DeleteStreamButton",
                }, 10),

                new ColumnWidthInfo("ProdStreamDeckList", "ProductFlexColumn", new[]
                {
                    "DeckTypeLabel",
                    "PublishedIcon",
                    "Label",
                    "DifferentialControl",
                    "ChangeUnitButton",
                    "AddSegmentButton",
                    "DeleteModelButton",
                }, 24),

                new ColumnWidthInfo("Standard", "StandardFlexColumn", new[]
                {
                    "AdjustedValue",
                    ucDeckEditorView.StartDateKey,
                    ucDeckEditorView.EndDateKey,
                    "LengthString",
                    "DeleteSegmentButton",
                })
            };

            foreach (var info in columnInfos)
            {
                // TotalWidth = left margin and widths of all fields excluding flexfit column
                info.TotalWidth = info.LeftMargin;
                foreach (var fieldName in info.FieldColumns)
                {
                    // Missing layouts or fields add nothing, so a layout with none of its fields
                    // resolved totals just its LeftMargin.
                    var field = GetField(info.FieldLayoutName, fieldName);
                    if (field != null)
                        info.TotalWidth += field.CellWidthResolved;
                }
            }

            // Widest field layout determines the width of the other column
            var maxTotalWidth = columnInfos.Max(f => f.TotalWidth) + RightMargin;
            var rowWidth = maxTotalWidth - RowLeftMargin;
            foreach (var info in columnInfos)
            {
                var field = GetField(info.FieldLayoutName, info.FlexColumnName);
                if (field != null)
                {
                    // The Math.Max clamp keeps the width at zero or above.
                    double flexFitWidth = Math.Max(0, maxTotalWidth - info.TotalWidth);
                    field.Width = new FieldLength(flexFitWidth);
                    // Min and max are both set to the computed width, so the grid cannot stretch
                    // or shrink the flex column on its own.
                    field.Settings.CellMinWidth = flexFitWidth;
                    field.Settings.CellMaxWidth = flexFitWidth;
                }
            }
            // Group rows then get the same total width less the row indent.
            SyncGroupPresenterRowColumns(rowWidth);
        }

        /// GroupByRecords have RecordContentSites as children.
        /// they are in the XamDataGrid hierarchy, but their width is not influenced by column width
        /// so here we set it.
        /// this is just a geometric outcome based on their field columns' related width properties.
        private void SyncGroupPresenterRowColumns(double rowWidth)
        {
            // Only top-level GroupByRecords that have a GroupByRecordPresenter and a
            // PART_RecordContentSite grid are sized.
            foreach (var recordBase in StreamGrid.Records)
            {
                if (recordBase is GroupByRecord)
                {
                    var rp = RecordPresenter.FromRecord(recordBase) as GroupByRecordPresenter;
                    if (rp != null)
                    {
                        var contentSite = rp.FindVisualChildByName<Grid>("PART_RecordContentSite");
                        if (contentSite != null)
                        {
                            // Widths are written only when NumberNotEquals reports a difference,
                            // with 1e-12 given as the tolerance. MinWidth and MaxWidth are both
                            // set, which pins the content site to rowWidth.
                            if (Utils.NumberNotEquals(contentSite.MinWidth, rowWidth, 1e-12))
                            {
                                contentSite.MinWidth = rowWidth;
                                contentSite.MaxWidth = rowWidth;
                            }
                        }
                    }
                }
            }
        }
        private Field GetField(string layoutName, string fieldName)
        {
            // Returns null when the layout or the field is absent; every caller skips a null
            // field.
            if (!StreamGrid.FieldLayouts.Exists(layoutName))
                return null;

            return StreamGrid.FieldLayouts[layoutName].Fields.FirstOrDefault(f => f.Name == fieldName);
        }

        #endregion
    }
}
