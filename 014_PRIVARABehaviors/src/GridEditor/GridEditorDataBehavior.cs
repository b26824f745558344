/*
 * Builds the columns of a dynamic data grid from a view model's column configuration and data
 * table, and wires each column's edit-time behavior. The view model first supplies ColumnData and
 * TableData. InitializeFieldData then walks each configuration group's display elements in
 * sequence order and adds one Field for each visible element that the table has. Each Field gets
 * an editor style (combo, numeric, date, check or text), read-only and enabled bindings,
 * converters and clipboard paste validators, chosen by edit flags and the active editor type.
 * Handlers attached through those styles refill hierarchical combo lists, fill in reversion cells,
 * swap case name text during edits and check ownership interest columns against each other. The
 * field chooser window's position and size are kept in a static tuple between openings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Infragistics.Windows.Helpers;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.DataPresenter.Calculations;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Editors.Events;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.GridEditor;
using PRIVARA.Resources.Properties;
using PRIVARA.GlobalEditor;
using PRIVARA.GridEditor;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using EditModeStartingEventArgs = Infragistics.Windows.Editors.Events.EditModeStartingEventArgs;
using EditModeStartedEventArgs = Infragistics.Windows.Editors.Events.EditModeStartedEventArgs;
using EditModeEndingEventArgs = Infragistics.Windows.Editors.Events.EditModeEndingEventArgs;
using EditModeEndedEventArgs = Infragistics.Windows.Editors.Events.EditModeEndedEventArgs;

namespace PRIVARA.Behaviors.GridEditor {
    /// <summary>
    /// Fills in the base dynamic-columns behavior through its overridable hooks. DataGrid,
    /// TableData and DateMask are not declared here, so they come from the base class. State shared
    /// between calls lives in instance fields: lazily built bindings, the case name captured at
    /// edit start, and the field chooser flag. Only the field chooser geometry is static.
    /// </summary>
    public class GridEditorDataBehavior : IGGrid.DataGridDynamicColumnsBehavior {
        /// <summary>
        /// Column configuration groups, each holding display elements with edit flags. It is
        /// assigned in OnViewModelChanged; while it is null, InitializeFieldData adds no fields.
        /// </summary>
        public List<GridUserDisplay> ColumnData { get; private set; }
        private SolidColorBrush _keyFieldBrush;
        /// <summary>
        /// Created on first read and reused for every later read of the property.
        /// </summary>
        public SolidColorBrush KeyFieldBrush {
            get {
                return _keyFieldBrush ?? (_keyFieldBrush = new SolidColorBrush(Colors.Blue));
            }
        }
        private SolidColorBrush _referenceFieldBrush;
        /// <summary>
        /// Brown foreground that InitializeFieldData gives to every column flagged ReadOnly, even
        /// when the Edit flag keeps that column editable.
        /// </summary>
        public SolidColorBrush ReferenceFieldBrush {
            get {
                return _referenceFieldBrush ?? (_referenceFieldBrush = new SolidColorBrush(Colors.Brown));
            }
        }

        /// <summary>
        /// Backing field that stays null until DataGrid exists and the converter resource is found,
        /// so a failed lookup is retried on the next read.
        /// </summary>
        private Binding _isLinkedSetterBinding;
        /// <summary>
        /// Binds a cell's IsEnabled to its record's DataItem through the
        /// "GridEditorLinkedRowConverter" resource. Every column that gets this setter shares the
        /// one Binding instance. Returns null when there is no grid or no such resource.
        /// </summary>
        public Binding IsLinkedSetterBinding {
            get {
                if (_isLinkedSetterBinding == null && DataGrid != null) {
                    // TryFindResource searches upward from the grid, so the converter must be
                    // declared in the grid's resources or in an ancestor's.
                    var converter = DataGrid.TryFindResource("GridEditorLinkedRowConverter") as IValueConverter;
                    if (converter == null) { return null; }
                    _isLinkedSetterBinding = new Binding("DataItem") {
                        Converter = converter
                    };
                }
                return _isLinkedSetterBinding;
            }
        }

        private Binding _isLinkedToProjectSetterBinding;
        /// <summary>
        /// Same lazy pattern as IsLinkedSetterBinding, but with
        /// "GridEditorLinkedToProjectConverter". InitializeFieldData uses it only for the Ownership
        /// "Start Date" column's IsReadOnly.
        /// </summary>
        public Binding IsLinkedToProjectSetterBinding {
            get {
                if (_isLinkedToProjectSetterBinding == null && DataGrid != null) {
                    var converter = DataGrid.TryFindResource("GridEditorLinkedToProjectConverter") as IValueConverter;
                    if (converter == null) { return null; }
                    _isLinkedToProjectSetterBinding = new Binding("DataItem") {
                        Converter = converter
                    };
                }
                return _isLinkedToProjectSetterBinding;
            }
        }

        private Binding _modelColumnRowBinding;
        /// <summary>
        /// Lazily built binding of the record's DataItem through "GridEditorModelRowConverter". In
        /// grids that have a Model column, it drives IsReadOnly on every column except Model.
        /// </summary>
        public Binding ModelColumnRowBinding {
            get {
                if (_modelColumnRowBinding == null && DataGrid != null) {
                    var converter = DataGrid.TryFindResource("GridEditorModelRowConverter") as IValueConverter;
                    if (converter == null) { return null; }
                    _modelColumnRowBinding = new Binding("DataItem") {
                        Converter = converter
                    };
                }
                return _modelColumnRowBinding;
            }
        }

        private Binding _revProductColumnBinding;
        /// <summary>
        /// Drives IsEnabled of the "Product" reversion column. Its converter parameter "Cum"
        /// matches ValidateNewValueToEnabledCell, which accepts pastes into Product only when
        /// Reversion Type is "Cum".
        /// </summary>
        public Binding RevProductColumnBinding {
            get {
                if (_revProductColumnBinding == null && DataGrid != null) {
                    var converter = DataGrid.TryFindResource("GridEditorReversionConverter") as IValueConverter;
                    if (converter == null) { return null; }
                    _revProductColumnBinding = new Binding("DataItem") {
                        Converter = converter,
                        ConverterParameter = "Cum"
                    };
                }
                return _revProductColumnBinding;
            }
        }

        private Binding _revDateColumnBinding;
        /// <summary>
        /// Drives IsEnabled of the "Rev. Date" column with parameter "Date". This matches the paste
        /// rule that accepts Rev. Date values only when Reversion Type is "Date".
        /// </summary>
        public Binding RevDateColumnBinding {
            get {
                if (_revDateColumnBinding == null && DataGrid != null) {
                    var converter = DataGrid.TryFindResource("GridEditorReversionConverter") as IValueConverter;
                    if (converter == null) { return null; }
                    _revDateColumnBinding = new Binding("DataItem") {
                        Converter = converter,
                        ConverterParameter = "Date"
                    };
                }
                return _revDateColumnBinding;
            }
        }

        private Binding _revInterestTypeColumnBinding;
        /// <summary>
        /// Drives IsEnabled of "Interest Type". Its parameter is a two-item list, matching the
        /// paste rule that accepts Interest Type values when Reversion Type is either "Cum" or
        /// "Payout".
        /// </summary>
        public Binding RevInterestTypeColumnBinding {
            get {
                if (_revInterestTypeColumnBinding == null && DataGrid != null) {
                    var converter = DataGrid.TryFindResource("GridEditorReversionConverter") as IValueConverter;
                    if (converter == null) { return null; }
                    _revInterestTypeColumnBinding = new Binding("DataItem") {
                        Converter = converter,
                        ConverterParameter = new List<string> { "Cum", "Payout" }
                    };
                }
                return _revInterestTypeColumnBinding;
            }
        }

        /// <summary>
        /// Cache of Monthly History enabled bindings keyed by column label, so the same label
        /// always gets the same Binding. It is created on first use in GetStaticVariableBinding.
        /// </summary>
        private Dictionary<string, Binding> _staticVariableBindings;
        private ValueConstraint _monthlyHistoryValueConstraint;
        /// <summary>
        /// A minimum of 0 inclusive, shared as one instance by every Monthly History numeric column
        /// except "Days On". Negative entries are therefore rejected.
        /// </summary>
        public ValueConstraint MonthlyHistoryValueConstraint {
            get {
                if (_monthlyHistoryValueConstraint == null) {
                    _monthlyHistoryValueConstraint = new ValueConstraint {
                        MinInclusive = 0d,
                    };
                }
                return _monthlyHistoryValueConstraint;
            }
        }

        /// <summary>
        /// Items source for the True/False combo used by IsBooleanData columns. All such columns
        /// share this one list instance.
        /// </summary>
        private List<string> _booleanList = new List<string>{
            "True",
            "False"
        };

        private IValueConverter _timeSpanConverter;
        /// <summary>
        /// Converter created on first use. It is used only by the TestData editor's "Time" column.
        /// </summary>
        public IValueConverter TimeSpanConverter {
            get {
                return _timeSpanConverter ?? (_timeSpanConverter = new ProductionEditor.ProductionTimeSpanConverter());
            }
        }

        /// <summary>
        /// Case name display text captured in OnCaseNameEditModeStarting and consumed in
        /// OnCaseNameEditModeEnded. A single field serves the whole grid, so it relies on one case
        /// name edit being in progress at a time.
        /// </summary>
        private string _origCaseDisplay;

        /// <summary>
        /// Copies column configuration, table and date mask from the view model. If the DataContext
        /// is not a GridEditorDialogViewModel, the previous values are kept unchanged.
        /// </summary>
        protected override void OnViewModelChanged() {
            var vm = DataGrid.DataContext as GridEditorDialogViewModel;
            if (vm != null) {
                ColumnData = vm.GridColumnsList;
                TableData = vm.TableData;
                DateMask = vm.DateMask;
            }
        }

        /// <summary>
        /// The base load runs first. The field chooser subscription added here is removed in
        /// ClearDataGrid.
        /// </summary>
        protected override void OnDataGridLoaded() {
            base.OnDataGridLoaded();

            if (DataGrid != null) {
                DataGrid.FieldChooserOpening += OnDataGridFieldChooserOpening;
            }
        }

        /// <summary>
        /// Undoes what loading and InitializeFieldData registered on the grid: the field chooser
        /// handler and every custom clipboard converter added per column. Both are removed before
        /// the base clear runs.
        /// </summary>
        protected override void ClearDataGrid() {
            if (DataGrid != null) {
                DataGrid.FieldChooserOpening -= OnDataGridFieldChooserOpening;
                DataGridClipboardHelper.RemoveCustomCellTypeConverters(DataGrid);
            }
            base.ClearDataGrid();
        }

        /// <summary>
        /// Removes the visibility handler that InitializeFieldData attaches to hideable fields. For
        /// fields that never had it attached, removing it does nothing.
        /// </summary>
        protected override void ClearField(Field field) {
            base.ClearField(field);
            field.PropertyChanged -= OnFieldPropertyChanged;
        }

        /// <summary>
        /// Rebuilds the grid's fields from ColumnData. Feature flags for the whole configuration
        /// are computed once. Then, for each element, one style branch is picked first-match, with
        /// the text editor as fallback. Additive setters for read-only, linked, model, reversion
        /// and monthly history rules are layered on top. Finally name, label, tooltip, group tag
        /// and visibility are set and the field is added to the first layout. Elements that are
        /// hidden, or that have no matching table column, produce no field.
        /// </summary>
        protected override void InitializeFieldData() {
            if (DataGrid == null || ColumnData == null) { return; }
            // Every field built below goes into this first layout, which gets key 1.
            DataGrid.FieldLayouts[0].Key = 1;
            // Each flag looks at all groups: it is true if any display element anywhere carries
            // that label.
            var hasModelColumn = ColumnData.Any(c => c.gridDisplayElement.Any(g => g.DisplayLabel == "Model"));
            var hasIsLinkedDisplayColumn = ColumnData.Any(c => c.gridDisplayElement.Any(g => g.DisplayLabel == "IsLinked"));
            // Checks the data table itself rather than the configuration. A table IsLinked column
            // later gives every otherwise unlinked field the linked-row enabled binding.
            var hasTableIsLinkedColumn = TableData.Table.Columns.Contains("IsLinked");
            // Reversion handling needs the Ownership editor and both a "Rev. Date" and a
            // "Reversion Type" element somewhere in the configuration.
            var hasReversionColumns = GridEditorDataHelper.Instance.EditorType == GridOptions.Ownership && ColumnData.Any(c => c.gridDisplayElement.Any(g => g.DisplayLabel == "Rev. Date"))
                && ColumnData.Any(c => c.gridDisplayElement.Any(g => g.DisplayLabel == "Reversion Type"));
            foreach (var grid in ColumnData) {
                // The comparison ignores case. Fields in such groups get the localized ID codes
                // text as their Tag instead of the group label.
                bool isIDCodeGrid = grid.GroupLabel.ToLower().Contains("id codes");
                //for Reservoir splitters each element except "Deep Water" is linked by default, this can be change by a "IsLinked" for individual rows
                bool? isLinked = null;
                // ToList takes a snapshot of the elements sorted by Sequence, so elements are
                // handled in ascending Sequence order.
                foreach (var gridParams in grid.gridDisplayElement.OrderBy(col => col.Sequence).ToList()) {
                    //for Reservoir splitters each element except "Deep Water" is linked by default, this can be changed by a "IsLinked" for individual rows
                    if (hasIsLinkedDisplayColumn && GridEditorDataHelper.Instance.EditorType == GridOptions.GeneralInfo) {
                        // Trace per group: before "Deep Water" the flag stays null, on "Deep
                        // Water" it becomes false, and on the next element it turns true and stays
                        // true for the rest of the group.
                        if (gridParams.DisplayLabel == "Deep Water") {
                            isLinked = false;
                        } else if (isLinked == false) { //keep everything after Deep Water linked
                            isLinked = true;
                        }
                    }
                    // Hidden elements are skipped before any Field is created, so they never reach
                    // the grid.
                    bool hideGridColumn = gridParams.EditStatus.HasFlag(GridEditStatusEnum.Hidden);
                    if (!hideGridColumn) {
                        // columnName may be changed by TableHasColumn to the table's underscore
                        // spelling. columnLabel keeps the trimmed display text. So checks on
                        // columnName and on columnLabel can differ: with a table column
                        // "Rev._Date", columnName becomes "Rev._Date" while columnLabel stays
                        // "Rev. Date".
                        string columnName = gridParams.DisplayLabel;
                        string columnLabel = gridParams.DisplayLabel.Trim();
                        if (TableHasColumn(ref columnName)) { //column names might vary between the database table and grid configuration
                            // Set by a branch once it has applied a specific editor style. When it
                            // is still false after the branches, the default text editor style is
                            // used.
                            bool dictinctStyleFound = false;
                            var f = new Field();
                            var editorStyle = new Style();
                            // A column counts as read-only only when ReadOnly is set and Edit is
                            // not. A column flagged ReadOnly plus Edit is editable but is still
                            // drawn in the reference brush.
                            bool isReadOnly = gridParams.EditStatus.HasFlag(GridEditStatusEnum.ReadOnly);
                            bool isUdfOrLookup = gridParams.EditStatus.HasFlag(GridEditStatusEnum.Key) || gridParams.EditStatus.HasFlag(GridEditStatusEnum.Drop);
                            bool colcondReadOnly = gridParams.EditStatus.HasFlag(GridEditStatusEnum.Edit);
                            bool isReadOnlyColumn = isReadOnly && !colcondReadOnly;
                            // Calculated columns are excluded from the Model combo branch. When no
                            // cached visibility exists, they start collapsed.
                            bool isColumnCalculated = gridParams.EditStatus.HasFlag(GridEditStatusEnum.NotForDisplay) || gridParams.EditControl == GridEditControlEnum.NumericDouble;
                            bool isCaseId = columnLabel.ToUpper() == "CASE ID";
                            // Copies the configured increment permission onto the field as an
                            // attached property.
                            f.SetValue(DragIncrement.AllowIncrementProperty, gridParams.AllowIncrement);
                            // The branches form one first-match chain. In a grid with a Model
                            // column, any editable, non-calculated column takes this branch, so
                            // the later branches such as Case ID or numeric do not apply to it.
                            if (hasModelColumn && !isReadOnlyColumn && !isColumnCalculated) {
                                bool isComboLookupColumn = gridParams.EditStatus.HasFlag(GridEditStatusEnum.Drop);
                                bool lookupColumnEdit = gridParams.EditStatus.HasFlag(GridEditStatusEnum.EditDrop);
                                bool deepWaterStyle = GridEditorDataHelper.Instance.EditorType == GridOptions.GeneralInfo && (columnName == "Classification" || columnName == "Category" || columnName == "Field");
                                // Pushes each cell change into the data item immediately instead
                                // of when the cell is left.
                                f.Settings.DataItemUpdateTrigger = DataItemUpdateTrigger.OnCellValueChange;
                                f.Settings.CellMinWidth = 100.0;
                                // Lookup combos are used for Drop or EditDrop flags, and also for
                                // the General Info hierarchy columns Classification, Category and
                                // Field. If no combo style resource is found, the column falls
                                // through to the default text style.
                                if (isComboLookupColumn || lookupColumnEdit  || deepWaterStyle) {
                                    // xamCombos use the same style for cells and editors
                                    var comboStyle = FindEditorStyle("GridEditorComboStyle", editorStyle.TargetType);
                                    if (comboStyle != null) {
                                        editorStyle.BasedOn = comboStyle;
                                        if (isComboLookupColumn) {
                                            // Fixed items for Drop columns come from the helper
                                            // for the whole column. An empty result adds no
                                            // ItemsSource setter.
                                            var combosItemSource = GridEditorDataHelper.Instance.GetColumnValues(columnName);
                                            if (combosItemSource.Any()) {
                                                editorStyle.Setters.Add(new Setter(XamComboEditor.ItemsSourceProperty, combosItemSource));
                                            }
                                        }
                                        if (lookupColumnEdit) {
                                            // EditDrop columns get a per-row item list each time
                                            // editing starts; see OnComboEditModeStarting.
                                            editorStyle.Setters.Add(new EventSetter(XamComboEditor.EditModeStartingEvent, new EventHandler<EditModeStartingEventArgs>(OnComboEditModeStarting)));
                                        }
                                        if (isComboLookupColumn || lookupColumnEdit) {
                                            // Both kinds of lookup combo open their drop-down and
                                            // check the current value as soon as editing begins.
                                            editorStyle.Setters.Add(new EventSetter(XamComboEditor.EditModeStartedEvent, new EventHandler<EditModeStartedEventArgs>(OnComboEditModeStarted)));
                                        }
                                        if (deepWaterStyle) {
                                            // Removes, at edit end, the ValueChanged subscription
                                            // that OnComboEditModeStarted adds for these same
                                            // three hierarchy columns.
                                            editorStyle.Setters.Add(new EventSetter(XamComboEditor.EditModeEndedEvent, new EventHandler<EditModeEndedEventArgs>(OnComboEditModeEnded)));
                                        }
                                        editorStyle.TargetType = typeof(XamComboEditor);
                                        dictinctStyleFound = true;
                                    }
                                }
                            } else if (columnName.ToUpper() == "CASE ID") {
                                // Case ID gets a narrow width range of 40 to 92 and an optional
                                // display converter. It is then forced read-only whatever its
                                // flags say.
                                f.Settings.CellMinWidth = 40;
                                f.Settings.CellMaxWidth = 92;
                                var caseIdConverter = DataGrid.TryFindResource("GridEditorCaseIdConverter") as IValueConverter;
                                if (caseIdConverter != null) {
                                    f.Converter = caseIdConverter;
                                }
                                isReadOnlyColumn = true; //Case ID must be read-only
                            } else if (columnName.ToUpper() == "CASE NAME" && GridEditorDataHelper.Instance.EditorType == GridOptions.GeneralInfo) {
                                // The General Info case name editor swaps the cell between its
                                // display text and OrigCaseName while editing; see the two
                                // handlers added below.
                                editorStyle.TargetType = typeof(XamTextEditor);
                                var textboxStyle = FindEditorStyle("GridEditorGenInfoCaseNameEditorStyle", editorStyle.TargetType);
                                if (textboxStyle != null) {
                                    editorStyle.BasedOn = textboxStyle;
                                }
                                editorStyle.Setters.Add(new EventSetter(XamTextEditor.EditModeStartingEvent, new EventHandler<EditModeStartingEventArgs>(OnCaseNameEditModeStarting)));
                                editorStyle.Setters.Add(new EventSetter(XamTextEditor.EditModeEndedEvent, new EventHandler<EditModeEndedEventArgs>(OnCaseNameEditModeEnded)));
                                dictinctStyleFound = true;
                            } else if (isUdfOrLookup) {
                                // Key or Drop columns that reach this branch are edited as masked
                                // date text. GetCurrentCultureMask also reports, through mmOption,
                                // whether the mask is month-year only. In Ownership the format is
                                // bound per row through a converter that receives the culture
                                // mask; other editors use the mask directly.
                                f.Settings.CellMinWidth = 92;
                                bool mmOption = false;
                                var currentCultureMask = PHDWinWPFHelper.GetCurrentCultureMask(DateMask, out mmOption);
                                editorStyle.TargetType = typeof(XamTextEditor);
                                var linkedUdfTextboxStyle = FindEditorStyle("GridEditorLinkedDateEditorStyle", editorStyle.TargetType);
                                if (linkedUdfTextboxStyle != null) {
                                    editorStyle.BasedOn = linkedUdfTextboxStyle;
                                    if (GridEditorDataHelper.Instance.EditorType == GridOptions.Ownership) {
                                        var maskBinding = new Binding("DataItem") {
                                            Converter = DataGrid.TryFindResource("GridEditorLinkedDateMaskConverter") as IValueConverter,
                                            ConverterParameter = currentCultureMask
                                        };
                                        editorStyle.Setters.Add(new Setter(XamTextEditor.FormatProperty, maskBinding));
                                    } else {
                                        editorStyle.Setters.Add(new Setter(XamTextEditor.FormatProperty, currentCultureMask));
                                    }
                                    dictinctStyleFound = true;
                                }
                                // The linked-date converter is set even when the text style lookup
                                // fails. Its parameter is set only for month-year masks.
                                var converter = DataGrid.TryFindResource("GridEditorLinkedDateConverter") as IValueConverter;
                                if (converter != null) {
                                    f.Converter = converter; //apply specific converter
                                    if (mmOption) {
                                        var param = GridEditorDataHelper.Instance.EditorType == GridOptions.Ownership ? f.DataContext : "Month"; //We already have month-year, we just need it converted if applicable
                                        f.ConverterParameter = param;
                                    }
                                }
                            } else if(gridParams.EditControl == GridEditControlEnum.String && GridEditorDataHelper.Instance.EditorType == GridOptions.Ownership && IsOwnershipNumberValues(columnLabel)){
                                f.Settings.CellMinWidth = 80;
                                f.Settings.EditAsType = typeof(double);
                                // Allow up to 12 pre decimal places since some values may be about a 1000
                                string masking = "{double:-" + (gridParams.DecimalPlaces + 12).ToString() + "." + gridParams.DecimalPlaces.ToString() + "}";
                                editorStyle.TargetType = typeof(XamNumericEditor);
                                var numberStyle = FindEditorStyle("GridEditorNumericEditorStyle", editorStyle.TargetType);
                                if (numberStyle != null) {
                                    editorStyle.BasedOn = numberStyle;
                                    editorStyle.Setters.Add(new Setter(XamNumericEditor.MaskProperty, masking));
                                    dictinctStyleFound = true; //we found a numeric editor style
                                    // Contains("RI") matches "RI", "NRI" and names ending in RI or
                                    // NRI. It does not match "Royalty", "WI" or names ending in
                                    // Roy or WI, so only the former get the load-time check.
                                    if(columnLabel.Contains("RI")){ //RI or Royalty column
                                        editorStyle.Setters.Add(new EventSetter(FrameworkElement.LoadedEvent, new RoutedEventHandler(OnOwnershipRoyaltyInterestFieldLoaded)));
                                    }
                                    editorStyle.Setters.Add(new EventSetter(ValueEditor.EditModeEndingEvent, new EventHandler<EditModeEndingEventArgs>(OnOwnershipValueEditEnding)));
                                    DataGridClipboardHelper.AddCustomCellTypeConverter(DataGrid, columnLabel, GridEditorDataHelper.CopyCellDataForClipboard, ValidateOwnershipValueColumnPaste);
                                }
                            } else {
                                // String-configured columns outside Ownership are edited as
                                // doubles. The one exception is the Monthly History "Sequence"
                                // column, which gets no style here and so falls back to the text
                                // editor.
                                if (gridParams.EditControl == GridEditControlEnum.String) {
                                    var shortFormat = false;
                                    if(GridEditorDataHelper.Instance.EditorType == GridOptions.MonthlyHist && columnLabel == "Sequence") {
                                        shortFormat = true; //use short format for "Sequence" in the Monthly History editor
                                    }
                                    if (!shortFormat) {
                                        f.Settings.CellMinWidth = 80;
                                        f.Settings.EditAsType = typeof(double);
                                        editorStyle.TargetType = typeof(XamNumericEditor);
                                        var numberBoxStyle = FindEditorStyle("GridEditorNumericEditorStyle", editorStyle.TargetType);
                                        // This setter is added even when no numeric style is
                                        // found. The mask setter below, however, depends on the
                                        // style.
                                        editorStyle.Setters.Add(new Setter(XamMaskedEditor.TrimFractionalZerosProperty, true));
                                        string masking;
                                        // "Days On" has its own value-changed handler and its own
                                        // paste validator from the helper. The handler is added
                                        // only when the numeric style exists.
                                        if(GridEditorDataHelper.Instance.EditorType == GridOptions.MonthlyHist && columnLabel == "Days On") {
                                            // special case where days on are only a max of 2 decimal places
                                            masking = "{double:2.1}";
                                            if (numberBoxStyle != null) {
                                                editorStyle.Setters.Add(new EventSetter(XamNumericEditor.ValueChangedEvent, new RoutedPropertyChangedEventHandler<object>(GridEditorDataHelper.OnDaysOnValueChanged)));
                                            }
                                            DataGridClipboardHelper.AddCustomCellTypeConverter(DataGrid, columnLabel, GridEditorDataHelper.CopyCellDataForClipboard, GridEditorDataHelper.ValidateDaysOnColumnPaste);
                                        } else {
                                            // Applies the shared minimum of 0 to every other
                                            // Monthly History numeric column.
                                            if(GridEditorDataHelper.Instance.EditorType == GridOptions.MonthlyHist) {
                                                f.ValueConstraint = MonthlyHistoryValueConstraint;
                                            }
                                            if (GridEditorDataHelper.Instance.EditorType == GridOptions.GeneralInfo) {
                                                // The comparison ignores case, so "LATITUDE" and
                                                // "latitude" get the same fixed coordinate mask.
                                                if (columnLabel.Equals("Longitude", StringComparison.OrdinalIgnoreCase) || 
                                                    columnLabel.Equals("Latitude", StringComparison.OrdinalIgnoreCase)) {
                                                    //  when formatted with 12 prefix number places, this limit is -999.99999999.
                                                    //  this is too precise for coordinates
                                                    //  this forces 8 decimal places only (accurate to about a millimeter)
                                                    masking = "{double:-8.7}";
                                                } else {
                                                    // Allow up to 12 pre decimal places since some values may be about a 1000
                                                    masking = "{double:-" + (gridParams.DecimalPlaces + 12).ToString() + "." + gridParams.DecimalPlaces.ToString() + "}";
                                                }
                                            } else {
                                                // Allow up to 12 pre decimal places since some values may be about a 1000
                                                masking = "{double:-" + (gridParams.DecimalPlaces + 12).ToString() + "." + gridParams.DecimalPlaces.ToString() + "}";
                                            }
                                        }
                                        // The mask and BasedOn are applied only when the numeric
                                        // style resource exists. Without it the field falls back
                                        // to the text editor, but keeps double as its edit type.
                                        if (numberBoxStyle != null) {
                                            editorStyle.BasedOn = numberBoxStyle;
                                            editorStyle.Setters.Add(new Setter(XamNumericEditor.MaskProperty, masking));
                                            dictinctStyleFound = true;
                                        }
                                    }
                                } else if (gridParams.EditControl == GridEditControlEnum.NumericInteger) {
                                    // Integer columns use the numeric editor with an int value
                                    // type. In the Revenue and EcoOptions editors, the "Sequence"
                                    // column also gets its own converter.
                                    f.Settings.CellMinWidth = 60;
                                    f.Settings.EditAsType = typeof(int);
                                    editorStyle.TargetType = typeof(XamNumericEditor);
                                    var intBoxStyle = FindEditorStyle("GridEditorNumericEditorStyle", editorStyle.TargetType);
                                    if (intBoxStyle != null) {
                                        editorStyle.BasedOn = intBoxStyle;
                                        editorStyle.Setters.Add(new Setter(XamNumericEditor.ValueTypeProperty, typeof(int)));
                                        dictinctStyleFound = true;
                                    }
                                    if (columnLabel == "Sequence" && IsDeckEditor) {
                                        var seqeunceConverter = DataGrid.TryFindResource("GridEditorSequenceConverter") as IValueConverter;
                                        if (seqeunceConverter != null) {
                                            f.Converter = seqeunceConverter; //apply specific converter
                                        }
                                    }
                                } else if (gridParams.EditControl == GridEditControlEnum.Date || gridParams.IsDateTimeData) {
                                    // Dates are shown through DateToStringConverter and edited
                                    // with the culture date mask. An empty NullText makes empty
                                    // cells display nothing.
                                    var currentCultureMask = PHDWinWPFHelper.GetCurrentCultureMask(DateMask);
                                    f.Settings.CellMinWidth = 82;
                                    var dateConverter = DataGrid.TryFindResource("DateToStringConverter") as IValueConverter;
                                    if (dateConverter != null) {
                                        f.Converter = dateConverter; // apply specific converter
                                    }
                                    editorStyle.TargetType = typeof(XamDateTimeEditor);
                                    var dateTimeStyle = FindEditorStyle("DataGridEditorDateTimeStyle", editorStyle.TargetType);
                                    if (dateTimeStyle != null) {
                                        editorStyle.BasedOn = dateTimeStyle;
                                        editorStyle.Setters.Add(new Setter(XamDateTimeEditor.MaskProperty, currentCultureMask));
                                        editorStyle.Setters.Add(new Setter(TextEditorBase.NullTextProperty, ""));
                                        dictinctStyleFound = true;
                                    }
                                } else if (gridParams.EditControl == GridEditControlEnum.Bool) {
                                    // The Bool edit control uses the check editor, based on the
                                    // style keyed by the XamCheckEditor type. The column counts as
                                    // styled even if that resource lookup returns null.
                                    f.Settings.CellMinWidth = 60;
                                    f.Settings.CellMaxWidth = 112;
                                    editorStyle.TargetType = typeof(XamCheckEditor);
                                    editorStyle.BasedOn = (Style)DataGrid.TryFindResource(typeof(XamCheckEditor));
                                    dictinctStyleFound = true;
                                } else if (gridParams.IsBooleanData) {
                                    // Boolean data that is not edited as a check box is shown
                                    // through a converter and edited with a True/False combo. The
                                    // combo's Started handler opens it and resets any value that
                                    // is not in the list.
                                    f.Settings.CellMinWidth = 60;
                                    f.Settings.CellMaxWidth = 112;
                                    var boolConverter = DataGrid.TryFindResource("GridEditorBoolConverter") as IValueConverter;
                                    if (boolConverter != null) {
                                        f.Converter = boolConverter; //apply specific converter
                                    }
                                    if (!isUdfOrLookup){
                                        // xamCombos use the same style for cells and editors
                                        var comboStyle = FindEditorStyle("GridEditorComboStyle", editorStyle.TargetType);
                                        if (comboStyle != null) {
                                            editorStyle.BasedOn = comboStyle;
                                            editorStyle.Setters.Add(new Setter(XamComboEditor.ItemsSourceProperty, _booleanList));
                                            editorStyle.Setters.Add(new EventSetter(XamComboEditor.EditModeStartedEvent, new EventHandler<EditModeStartedEventArgs>(OnComboEditModeStarted)));
                                            editorStyle.TargetType = typeof(XamComboEditor);
                                            dictinctStyleFound = true;
                                        }
                                    }
                                } else if(GridEditorDataHelper.Instance.EditorType == GridOptions.TestData && columnLabel == "Time") {
                                    // The TestData "Time" column is edited as text with a fixed
                                    // width of 72, because minimum, maximum and width are all set
                                    // to the same value. It is converted through
                                    // TimeSpanConverter.
                                    f.EditAsType = typeof(string);
                                    f.Settings.CellMinWidth = f.Settings.CellMaxWidth = f.Settings.CellWidth = 72;
                                    f.Converter = TimeSpanConverter;
                                } else {
                                    // Any other control type gets no style here and falls back to
                                    // the text editor.
                                    f.Settings.CellMinWidth = 72; //text box style, 
                                }
                            }

                            // no distinct style found yet, use default text editor style
                            if (!dictinctStyleFound) {
                                editorStyle.TargetType = typeof(XamTextEditor);
                                var textboxStyle = FindEditorStyle("GridEditorTextEditorStyle", editorStyle.TargetType);
                                if (textboxStyle != null) {
                                    editorStyle.BasedOn = textboxStyle;
                                }
                            }

                            // The setter is added only when the column is read-only. Editable
                            // columns keep the editor default instead of getting an explicit
                            // false.
                            if (isReadOnlyColumn) {
                                editorStyle.Setters.Add(new Setter(XamTextEditor.IsReadOnlyProperty, isReadOnlyColumn));
                            }
                            if (isReadOnly) {
                                editorStyle.Setters.Add(new Setter(XamTextEditor.ForegroundProperty, ReferenceFieldBrush));
                            }
                            // Tracks whether the linked-row binding was already added, so the
                            // table IsLinked rule below does not add it a second time.
                            bool linkableField = false;
                            if (hasModelColumn) {
                                // combo filters for Heirarchies
                                if (!(GridEditorDataHelper.Instance.EditorType == GridOptions.GeneralInfo 
                                    && (dictinctStyleFound || columnName == "Classification" || columnName == "Category" || columnName == "Subcategory"))) { //depending on column
                                    // Skipped in General Info for styled or hierarchy columns. All
                                    // other columns of a Model grid get IsEnabled bound through
                                    // the linked-row converter.
                                    if (IsLinkedSetterBinding != null) {
                                        // all non-reference columns will be enabled or not based on "Is Linked" field - changes made to linked set status of fields that are not model (ie: rev. or X-over) are overwritten
                                        // dont do this for heirarchy columns that have distinct styles - danger: don't put certain labels in since we might use the localized version of the column names
                                        editorStyle.Setters.Add(new Setter(XamTextEditor.IsEnabledProperty, IsLinkedSetterBinding));
                                        linkableField = true;
                                    }
                                }
                            }
                            // Compares columnName, so it matches only when the table column is
                            // spelled "Start Date" exactly and was not swapped to an underscore
                            // form.
                            if(GridEditorDataHelper.Instance.EditorType == GridOptions.Ownership && columnName == "Start Date" && IsLinkedToProjectSetterBinding != null) {
                                editorStyle.Setters.Add(new Setter(XamTextEditor.IsReadOnlyProperty, IsLinkedToProjectSetterBinding));
                            }
                            // make sure the "Is Linked" gets set to "false" whenever someone modifies a cell which is enabled/disabled based on linked column
                            if (hasTableIsLinkedColumn && !linkableField && IsLinkedSetterBinding != null) {
                                editorStyle.Setters.Add(new Setter(XamTextEditor.IsEnabledProperty, IsLinkedSetterBinding));
                            }
                            // get notified when certain columns change so row can be modified based on column changes
                            if (GridEditorDataHelper.Instance.EditorType == GridOptions.Investments) {
                                // Edits to either of these two columns run
                                // OnInvestmentsValueChanged, which marks the filler row as filled
                                // once both columns hold text.
                                if (columnLabel == "Investment Category" || columnLabel == "Investment Name") {
                                    editorStyle.Setters.Add(new EventSetter(XamTextEditor.ValueChangedEvent, new RoutedPropertyChangedEventHandler<object>(OnInvestmentsValueChanged)));
                                }
                            }
                            // The Model column's own changes re-evaluate the other cells of the
                            // row. Every other column becomes read-only through
                            // ModelColumnRowBinding, and its pastes are filtered by
                            // ValidateModelColumnPaste.
                            if (hasModelColumn) {
                                if (columnLabel == "Model") {
                                    editorStyle.Setters.Add(new EventSetter(XamTextEditor.ValueChangedEvent, new RoutedPropertyChangedEventHandler<object>(OnModelValueChanged)));
                                } else if (ModelColumnRowBinding != null) {
                                    // make other columns read-only depending on "Model" column value
                                    editorStyle.Setters.Add(new Setter(XamTextEditor.IsReadOnlyProperty, ModelColumnRowBinding));
                                    DataGridClipboardHelper.AddCustomCellTypeConverter(DataGrid, columnLabel, GridEditorDataHelper.CopyCellDataForClipboard, ValidateModelColumnPaste);
                                }
                            }
                            // The three reversion target columns get IsEnabled bound to the
                            // matching converter parameter, plus a paste validator that turns
                            // pastes into disabled cells into "N/A". Reversion Type itself fills
                            // these cells when it changes.
                            if (hasReversionColumns){
                                if (columnLabel == "Product") {
                                    if (RevProductColumnBinding != null) {
                                        editorStyle.Setters.Add(new Setter(XamTextEditor.IsEnabledProperty, RevProductColumnBinding));
                                        DataGridClipboardHelper.AddCustomCellTypeConverter(DataGrid, "Product", GridEditorDataHelper.CopyCellDataForClipboard, ValidateNewValueToEnabledCell);
                                    }
                                } else if (columnLabel == "Rev. Date") {
                                    if (RevDateColumnBinding != null) {
                                        editorStyle.Setters.Add(new Setter(XamTextEditor.IsEnabledProperty, RevDateColumnBinding));
                                        DataGridClipboardHelper.AddCustomCellTypeConverter(DataGrid, "Rev. Date", GridEditorDataHelper.CopyCellDataForClipboard, ValidateNewValueToEnabledCell);
                                    }
                                } else if (columnLabel == "Interest Type") {
                                    if (RevInterestTypeColumnBinding != null) {
                                        editorStyle.Setters.Add(new Setter(XamTextEditor.IsEnabledProperty, RevInterestTypeColumnBinding));
                                        DataGridClipboardHelper.AddCustomCellTypeConverter(DataGrid, "Interest Type", GridEditorDataHelper.CopyCellDataForClipboard, ValidateNewValueToEnabledCell);
                                    }
                                } else if(columnLabel == "Reversion Type") {
                                    // Writes the new reversion type to the row immediately, so the
                                    // converters read the new value when
                                    // OnReversionTypeValueChanged refreshes their bindings.
                                    f.Settings.DataItemUpdateTrigger = DataItemUpdateTrigger.OnCellValueChange;
                                    editorStyle.Setters.Add(new EventSetter(XamTextEditor.ValueChangedEvent, new RoutedPropertyChangedEventHandler<object>(OnReversionTypeValueChanged)));
                                }
                            }
                            // Monthly History static variable columns: Value, Date, Sequence and
                            // Months are enabled through one converter that receives the column
                            // label. Sequence is also made read-only and gets its own converter
                            // and paste rule.
                            if(GridEditorDataHelper.Instance.EditorType == GridOptions.MonthlyHist) {
                                Binding binding = null;
                                if (columnLabel == "Value") {
                                    binding = GetStaticVariableBinding(columnLabel);
                                    DataGridClipboardHelper.AddCustomCellTypeConverter(DataGrid, "Value", GridEditorDataHelper.CopyCellDataForClipboard, ValidateStaticVariableValueChanges);
                                } else if (columnLabel == "Date") {
                                    binding = GetStaticVariableBinding(columnLabel);
                                    DataGridClipboardHelper.AddCustomCellTypeConverter(DataGrid, "Date", GridEditorDataHelper.CopyCellDataForClipboard, ValidateStaticVariableValueChanges);
                                } else if (columnLabel == "Sequence") {
                                    isReadOnlyColumn = true;
                                    binding = GetStaticVariableBinding(columnLabel);
                                    DataGridClipboardHelper.AddCustomCellTypeConverter(DataGrid, "Sequence", GridEditorDataHelper.CopyCellDataForClipboard, ValidateStaticVariableSequenceChanges);
                                    var seqeunceConverter = DataGrid.TryFindResource("GridEditorStaticVariableSequenceConverter") as IValueConverter;
                                    if (seqeunceConverter != null) {
                                        f.Converter = seqeunceConverter; //apply specific converter
                                    }
                                } else if (columnLabel == "Months") {
                                    binding = GetStaticVariableBinding(columnLabel);
                                }
                                // Labels other than the four above get no binding. A missing grid
                                // or converter also gives no binding.
                                if (binding != null) {
                                    editorStyle.Setters.Add(new Setter(XamTextEditor.IsEnabledProperty, binding));
                                }
                            }


                            // set the style for the column
                            f.Settings.EditorStyle = editorStyle;
                            // Label keeps the display text and Name uses the table column
                            // spelling, so Name is what cell lookups by Field.Name must use.
                            f.Name = columnName.Trim(); //extra spaces in the field name break the binding
                            f.Label = columnLabel;
                            // Gives the field a calculation reference id equal to its display
                            // label.
                            f.CalculationSettings = new FieldCalculationSettings {
                                ReferenceId = columnLabel,
                            };
                            f.Settings.LabelTextAlignment = TextAlignment.Center;
                            f.Width = FieldLength.Auto;
                            // A null tooltip, returned for placeholder or blank text, leaves the
                            // field without one.
                            f.ToolTip = GetFieldToolTip(columnName, GridEditorDataHelper.Instance.EditorType);
                            // Group tag: ID code groups use the localized tab text, and a trailing
                            // period is dropped, so "Ownership." becomes "Ownership".
                            if (isIDCodeGrid) {
                                f.Tag = UIResources.IDCodesTabText;
                            } else if (grid.GroupLabel.EndsWith(".")) {
                                f.Tag = grid.GroupLabel.Remove(grid.GroupLabel.Length - 1); // remove extra period at the end
                            } else {
                                f.Tag = grid.GroupLabel;
                            }
                            // Uses the final read-only flag, which Case ID and Monthly History
                            // Sequence may have forced to true after the flags were first read.
                            f.AllowEdit = !isReadOnlyColumn;
                            // Fixed-flag columns are pinned to the near edge when the grid
                            // scrolls.
                            if (gridParams.EditStatus.HasFlag(GridEditStatusEnum.Fixed)) {
                                f.FixedLocation = FixedFieldLocation.FixedToNearEdge;
                            }
                            // Case ID always shows and cannot be hidden by the user.
                            if (hideGridColumn || isCaseId) {
                                f.Settings.AllowHiding = AllowFieldHiding.Never;
                                f.Visibility = hideGridColumn ? Visibility.Collapsed : Visibility.Visible;
                            } else {
                                // Other fields can be hidden only from the field chooser. Their
                                // starting visibility comes from the cache when an entry exists;
                                // otherwise calculated columns start collapsed.
                                f.Settings.AllowHiding = AllowFieldHiding.ViaFieldChooserOnly;
                                var visibility = GridEditorDataHelper.CachedFieldVisibility(f.Name);
                                if (visibility.HasValue) {
                                    f.Visibility = visibility.Value ? Visibility.Visible : Visibility.Collapsed;
                                } else {
                                    f.Visibility = isColumnCalculated ? Visibility.Collapsed : Visibility.Visible;
                                }
                                // Keeps the visibility cache current. ClearField removes this
                                // subscription.
                                f.PropertyChanged += OnFieldPropertyChanged;
                            }
                            // Fields are added in the order of the groups, and within each group
                            // in ascending Sequence order.
                            DataGrid.FieldLayouts[0].Fields.Add(f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores each change to a field's Visibility under the field's Name, so the next rebuild
        /// reads it back in InitializeFieldData.
        /// </summary>
        private void OnFieldPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "Visibility") {
                var field = sender as Field;
                if (field != null) {
                    GridEditorDataHelper.CacheFieldVisibility(field.Name, field.Visibility == Visibility.Visible);
                }
            }
        }

        /// <summary>
        /// Returns whether the table has the named column, checking each column against both the
        /// exact name and the name with spaces replaced by underscores. The first column matching
        /// either form wins. On an underscore match the caller's name is rewritten: "Rev. Date"
        /// becomes "Rev._Date". Returns false when there is no table.
        /// </summary>
        private bool TableHasColumn(ref string columnName) {
            bool hasColumn = false;
            if (TableData != null) {
                var alternateField = columnName.Replace(" ", "_");
                for (int i = 0; i < TableData.Table.Columns.Count; ++i) {
                    var column = TableData.Table.Columns[i];
                    if (column.ColumnName == columnName) {
                        hasColumn = true;
                        break;
                    } else if (column.ColumnName == alternateField) {
                        columnName = alternateField;
                        hasColumn = true;
                        break;
                    }
                }
            }
            return hasColumn;
        }

        /// <summary>
        /// The helper marks the row first. Then Investments rows may get a default multiplier, and
        /// Ownership rows may get their production status column set.
        /// </summary>
        protected override void MarkRowAsEdited(DataRecord record, Cell cell, object newValue) {
            GridEditorDataHelper.Instance.MarkRowAsEdited(record);
            if(GridEditorDataHelper.Instance.EditorType == GridOptions.Investments) {
                UpdateInvestmentMultiplier(record, cell.Field.Name);
            } else if(GridEditorDataHelper.Instance.EditorType == GridOptions.Ownership) {
                UpdateAdjRecordStatus(record, cell.Field.Name);
            }
        }

        /// <summary>
        /// Gives a new filler row an Investment Multiplier of 1 the first time another column is
        /// edited. Rows that are not filler rows, or whose multiplier already reads non-zero, are
        /// left alone. Errors are swallowed.
        /// </summary>
        private void UpdateInvestmentMultiplier(DataRecord record, string columnName) {
            if(GridEditorDataHelper.Instance.EditorType != GridOptions.Investments) {
                return;
            }
            if (record == null || string.IsNullOrEmpty(columnName)) { return; }
            try {
                // if no Investment Multiplier entered yet and "Investment Category" or "Investment Name" is changed, add investment mullpier = 1
                if (columnName == "RecordStatus" ||
                    columnName == "Investment Multiplier") { return; }
                var rowData = record.DataItem as DataRowView;
                if (rowData == null || rowData.Row == null) { return; }
                if (!rowData.Row.IsFillerRow()) { return; }
                // if the "Investment Multiplier" data is empty and no prior record exists, add a 1
                var multValue = rowData.Row.GetRowValue<double>("Investment Multiplier");
                if (multValue != 0) { return; }
                var multCell = record.Cells.FirstOrDefault(c => c.Field.Name == "Investment Multiplier");
                if (multCell != null) {
                    // set multiplier value to 1 and then update the data grid - this markes the row as edited as well
                    multCell.Value = 1.0;
                }
            } catch {
            }
        }

        /// <summary>
        /// Sets the Ownership row's adjusted status column to 1 when the edited column lies in the
        /// production column range. Example: with FirstProdIndex 5 and LastProdIndex 9, editing
        /// column 7 sets it, while editing column 10 or an unknown column (-1) does not. It needs
        /// the Ownership editor with adjusted production columns and a status index of 0 or more.
        /// Errors are swallowed.
        /// </summary>
        private void UpdateAdjRecordStatus(DataRecord record, string columnName) {
            if (GridEditorDataHelper.Instance.EditorType != GridOptions.Ownership) {
                return;
            }
            if (record == null || string.IsNullOrEmpty(columnName)) { return; }
            if (!GridEditorDataHelper.Instance.HasAdjProdOwnershipColumns) { return; }
            try {
                if (columnName == "RecordStatus") { return; }
                var rowData = record.DataItem as DataRowView;
                if (rowData == null || rowData.Row == null) { return; }
                var columnIndex = GridEditorDataHelper.Instance.DataToEdit.Columns.IndexOf(columnName);
                if (columnIndex != -1 && columnIndex >= GridEditorDataHelper.Instance.FirstProdIndex && columnIndex <= GridEditorDataHelper.Instance.LastProdIndex
                    && GridEditorDataHelper.Instance.AdjRecordStatusIndex >= 0) {
                    rowData.Row[GridEditorDataHelper.Instance.AdjRecordStatusIndex] = 1;
                }
            } catch {
            }
        }

        /// <summary>
        /// Rejects a Monthly History date that another row already uses, after telling the user.
        /// Other editors, and rows or view models that cannot be resolved, accept the date.
        /// </summary>
        protected override bool ValidateDate(DataRecord record, DateTime date, string displayString) {
            if (GridEditorDataHelper.Instance.EditorType == GridOptions.MonthlyHist) {
                var rowData = record?.DataItem as DataRowView;
                if (rowData == null || rowData.Row == null) { return true; }
                var parent = DataGrid?.DataContext as GridEditorDialogViewModel;
                if (parent == null) { return true; }
                // monthly table can't have duplicate months
                if (parent.TableHasDate(rowData.Row, date, false)) {
                    DialogService.Instance.ShowMessage(string.Format("The Date {0} is already in use. Please select another date.", displayString), "Duplicate Date Found");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Looks up the column's tooltip text for this editor type. Placeholder "no tooltip"
        /// messages and blank text become null, and lookup errors are logged and also give null.
        /// </summary>
        private string GetFieldToolTip(string columnName, GridOptions gridType) {
            try {
                // get the tooltip helper
                var displayText = gridToolTipText.GeToolTip(gridType, columnName);
                if (displayText == "No Tool Tips Available." || displayText == "No Tool Tip Available." || string.IsNullOrWhiteSpace(displayText)) {
                    return null;
                }
                return displayText.Trim();
            } catch(Exception ex) {
                LogCl.Instance.GuiLogError(ex);
            }
            return null;
        }

        /// <summary>
        /// Marks the row's filler state as filled once both "Investment Category" and "Investment
        /// Name" hold non-blank text. Trace: the first matching cell sets foundRow to false and the
        /// second sets it to true. A blank or non-string cell stops the scan. So Category
        /// "Drilling" with an empty Name ends with false, and nothing is marked.
        /// </summary>
        private void OnInvestmentsValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            var editor = sender as ValueEditor;
            if (editor == null) return;
            if (e.NewValue == null || e.NewValue == e.OldValue) return;
            var rc = editor.Host as CellValuePresenter;
            if (rc == null) {
                return;
            }
            bool? foundRow = null;
            foreach (Cell c in rc.Record.Cells) {
                if (c.Field.Name == "Investment Category" ||
                    c.Field.Name == "Investment Name") {
                    // name or type not specified yet
                    if (!(c.Value is string) || string.IsNullOrWhiteSpace((string)c.Value)) {
                        break;
                    }
                    if (foundRow == null) {
                        foundRow = false;
                    } else if (foundRow == false) {
                        foundRow = true;
                        break;
                    }
                }
            }
            if (foundRow??false) {
                MarkFillerRow(rc.Record);
            }
        }

        /// <summary>
        /// When the Model cell changes, marks the filler row as filled and forces every other
        /// realized cell's IsReadOnly binding to re-read, so ModelColumnRowBinding picks up the new
        /// Model value. Cells without a presenter are skipped.
        /// </summary>
        private void OnModelValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            var editor = sender as ValueEditor;
            if (editor == null) return;
            if (e.NewValue == null || e.NewValue == e.OldValue) return;
            var rc = editor.Host as CellValuePresenter;
            if (rc == null) {
                return;
            }

            // mark the filter row as filled for rev, baseline and hindcast trigger rows if any columns other than "Model" has been changed
            foreach (Cell c in rc.Record.Cells) {
                if (c.Field.Name == "Model") {
                    MarkFillerRow(c.Record);
                } else {
                    var valueP = CellValuePresenter.FromCell(c);
                    if (valueP != null && valueP.Editor != null) {
                        // other columns might become read-only based on "Model" column vale - we need to determine this if a drop-down has been selected
                        var be = valueP.Editor.GetBindingExpression(ValueEditor.IsReadOnlyProperty);
                        if (be != null) {
                            be.UpdateTarget();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the view model reports the row as a filler row. Otherwise the view
        /// model records that the row is now filled.
        /// </summary>
        private void MarkFillerRow(DataRecord record) {
            if (record == null || DataGrid == null) {
                return;
            }
            var rowData = record.DataItem as DataRowView;
            var gridVM = DataGrid.DataContext as GridEditorDialogViewModel;
            if (rowData != null && gridVM != null && gridVM.IsFillerRow(rowData.Row)) {
                gridVM.FillerRowIsFilled(rowData.Row);
            }
        }

        /// <summary>
        /// Fills the dependent reversion cells when Reversion Type changes, then refreshes their
        /// enabled state. Cells are found by label, and all three targets must exist. Example:
        /// "Payout" writes "N/A" to Rev. Date and Product and "Gross" to Interest Type. "Initial"
        /// writes "Eco Start" to Rev. Date and "N/A" to the other two.
        /// </summary>
        private void OnReversionTypeValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            var editor = sender as ValueEditor;
            if (editor == null) return;
            if (e.NewValue == null || e.NewValue == e.OldValue) return;
            var rc = editor.Host as CellValuePresenter;
            if (rc == null) {
                return;
            }

            // auto-populate reversion values to be non-editable - but still primary keys
            Cell revDateCell = null;
            Cell interestTypeCell = null;
            Cell productCell = null;
            Cell caseIdCell = null;
            foreach (Cell c in rc.Record.Cells) {
                // Case ID is matched under any of four label spellings. Without it, Cum falls back
                // to "Oil".
                if (c.Field.Label is string) {
                    switch((string)c.Field.Label) {
                        case "Rev. Date": revDateCell = c; break;
                        case "Interest Type": interestTypeCell = c; break;
                        case "Product": productCell = c; break;
                        case "Case ID":
                        case "Case Id":
                        case "CaseId":
                        case "CaseCaseId": caseIdCell = c; break;
                    }
                }
            }
            if(revDateCell == null || interestTypeCell == null || productCell == null) {
                return;
            }
            string revDateStr = null;
            string productStr = null;
            string interestTypeStr = null;
            // Non-string values are treated as an empty string, which matches no case, so no cell
            // values are written, although enabled bindings are still refreshed.
            var revDateOp = e.NewValue as string;
            if (revDateOp == null) { revDateOp = string.Empty; }
            switch (revDateOp) {
                case "Initial": // Eco Start
                    revDateStr = "Eco Start";
                    productStr = "N/A";
                    interestTypeStr = "N/A";
                    break;
                case "Date":
                    // "Date" keeps a date the user already entered. Otherwise it writes January 1
                    // of the current year, such as "01/01/" followed by the year.
                    if(!string.IsNullOrEmpty(revDateCell.Value.ToString())) {
                        revDateStr = revDateCell.Value.ToString(); // keep the date the user entered
                    } else {
                        revDateStr = string.Format("01/01/{0}", DateTime.Today.Year);
                    }
                    productStr = "N/A";
                    interestTypeStr = "N/A";
                    break;
                case "Payout":
                    revDateStr = "N/A";
                    productStr = "N/A";
                    interestTypeStr = "Gross";
                    break;
                // "Cum" leaves Interest Type unset, so that cell keeps its current value. Product
                // becomes the case's major phase label, found from the numeric Case ID.
                case "Cum": // Cum by Product
                    revDateStr = "N/A";
                    if(caseIdCell == null) {
                        productStr = "Oil";
                    } else {
                        productStr = PRIVARA.GridEditor.GridEditor.MajorPhaseLabel(Convert.ToInt32(caseIdCell.Value)); // oil gas or water
                    }
                    break;
            }
            // update the values and refresh the enabled state of the reversion cells
            var updates = new List<Tuple<Cell, string>> {
                new Tuple<Cell, string>(revDateCell, revDateStr), 
                new Tuple<Cell, string>(productCell, productStr),
                new Tuple<Cell, string>(interestTypeCell, interestTypeStr),
            };
            // Null or empty targets are not written, but every target's IsEnabled binding is still
            // re-read, so the cells enable or disable to match the new type.
            foreach(var item in updates) {
                if (!string.IsNullOrEmpty(item.Item2)) {
                    revDateCell.Record.SetCellValue(item.Item1.Field, item.Item2, true);
                }
                var valueP = CellValuePresenter.FromCell(item.Item1);
                if(valueP != null && valueP.Editor != null) {
                    var be = valueP.Editor.GetBindingExpression(ValueEditor.IsEnabledProperty);
                    if(be != null) {
                        be.UpdateTarget();
                    }
                }
            }
        }

        /// <summary>
        /// Before a case name edit, cancels if the editor is read-only. It then saves the display
        /// text and puts the OrigCaseName text into the cell, so the user edits that text.
        /// AcceptChanges keeps the swap from showing as a pending row change.
        /// </summary>
        private void OnCaseNameEditModeStarting(object sender, EditModeStartingEventArgs e) {
            var textEditor = sender as XamTextEditor;
            if (textEditor == null) return;
            if (textEditor.IsReadOnly) {
                e.Cancel = true;
                return;
            }
            var dataRecord = textEditor.DataContext as DataRecord;
            if (dataRecord == null) return;
            var valueP = textEditor.GetVisualParent<CellValuePresenter>();
            if (valueP == null) return;
            // Skips editors whose presenter has no field name.
            if (string.IsNullOrEmpty(valueP.Field.Name)) return; // editor gets the visibility switch, not the valuepresenter
            var rowData = dataRecord.DataItem as DataRowView;
            if (rowData == null) return;
            _origCaseDisplay = rowData["Case Name"].ToString().Trim();
            var origCaseId = rowData["OrigCaseName"].ToString().Trim();
            rowData["Case Name"] = origCaseId;
            rowData.Row.AcceptChanges();
        }

        /// <summary>
        /// After a case name edit, rebuilds the display text by replacing the old OrigCaseName text
        /// inside the saved display with what the user typed. Example: display "Well 12 - North",
        /// OrigCaseName "Well 12", typed "Well 14" gives "Well 14 - North". When OrigCaseName is
        /// empty, the typed text becomes the display as is.
        /// </summary>
        private void OnCaseNameEditModeEnded(object sender, EditModeEndedEventArgs e) {
            var textEditor = sender as XamTextEditor;
            if (textEditor == null) return;
            if (textEditor.IsReadOnly) { return; }
            var dataRecord = textEditor.DataContext as DataRecord;
            if (dataRecord == null) return;
            var valueP = textEditor.GetVisualParent<CellValuePresenter>();
            if (valueP == null) return;
            if (string.IsNullOrEmpty(valueP.Field.Name)) return; // editor gets the visibility switch, not the valuepresenter
            var rowData = dataRecord.DataItem as DataRowView;
            if (rowData == null) return;
            var newCaseId = rowData["Case Name"].ToString().Trim();
            var oldCaseId = rowData["OrigCaseName"].ToString().Trim();
            var newCaseName = string.IsNullOrEmpty(oldCaseId) ? newCaseId : _origCaseDisplay.Replace(oldCaseId, newCaseId);
            // update new values
            rowData["Case Name"] = newCaseName;
            // The typed text becomes the new OrigCaseName, so the next edit replaces it.
            // AcceptChanges again keeps these writes from showing as row changes.
            rowData["OrigCaseName"] = newCaseId;
            rowData.Row.AcceptChanges();
        }

        /// <summary>
        /// For EditDrop combos, cancels editing on read-only editors. Otherwise it reloads the item
        /// list filtered for this record's data row index before editing begins.
        /// </summary>
        private void OnComboEditModeStarting(object sender, EditModeStartingEventArgs e) {
            var combo = sender as XamComboEditor;
            if (combo == null) return;
            if (combo.IsReadOnly) {
                e.Cancel = true;
                return;
            }
            var dataRecord = combo.DataContext as DataRecord;
            if (dataRecord == null) return;
            var valueP = combo.GetVisualParent<CellValuePresenter>();
            if (valueP == null) return;
            var rowIndex = GridEditorDataHelper.GetDataIndex(dataRecord);
            if (string.IsNullOrEmpty(valueP.Field.Name)) return; // editor gets the visibility switch, not the valuepresenter
            UpdateDynamicComboValues(combo, valueP.Field.Name, rowIndex);
        }

        // on a value change, validate there's an actual item in the list and then open the drop-down
        private void OnComboEditModeStarted(object sender, EditModeStartedEventArgs e) {
            // Disabled combos are marked handled and not opened. Enabled ones have their value
            // checked against the list, then their drop-down opened.
            var combo = sender as XamComboEditor;
            if (combo == null) return;
            if (!combo.IsEnabled) {
                e.Handled = true;
                return;
            }
            ValidateSelectedComboItemString(combo); // important to put this before we open the drop down cause the indexer doesn't trigger change notification for comboGrids - this way we get notified if there's no valid data in the editor when it's started
            combo.IsDropDownOpen = true;
            var valueP = combo.GetVisualParent<CellValuePresenter>();
            // In General Info, the three hierarchy parent columns listen for value changes while
            // editing, so their child combos can be refiltered. OnComboEditModeEnded removes the
            // listener.
            if(valueP != null && GridEditorDataHelper.Instance.EditorType == GridOptions.GeneralInfo) {
                if(valueP.Field.Name == "Classification" ||
                    valueP.Field.Name == "Category" ||
                    valueP.Field.Name == "Field") {
                    combo.ValueChanged += OnComboEditorValueChanged;
                }
            }
        }
        /// <summary>
        /// Runs at edit end on the same three hierarchy columns and detaches the listener added
        /// when editing started.
        /// </summary>
        private void OnComboEditModeEnded(object sender, EditModeEndedEventArgs e) {
            var combo = sender as XamComboEditor;
            if (combo == null) return;
            combo.ValueChanged -= OnComboEditorValueChanged;
        }
        /// <summary>
        /// Refilters child hierarchy combos in the same row after a parent value changes.
        /// Classification refreshes Category and Subcategory, Category refreshes Subcategory, and
        /// Field refreshes Reservoir.
        /// </summary>
        private void OnComboEditorValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            var combo = sender as XamComboEditor;
            if (combo == null) return;
            var dataRecord = combo.DataContext as DataRecord;
            if (dataRecord == null) return;
            var presenter = combo.Host as CellValuePresenter;
            if (presenter == null) return;
            var rowIndex = GridEditorDataHelper.GetDataIndex(dataRecord);
            string columnName = presenter.Field.Name;
            if(string.IsNullOrEmpty(columnName)) return;
            // update the drop-down hierarchy lists so they only contain objects under the selected upper hierarhcy drop-down menu item
            if(columnName == "Classification") {
                UpdateDynamicCombo(dataRecord, rowIndex, "Category");
                UpdateDynamicCombo(dataRecord, rowIndex, "Subcategory");
            } else if(columnName == "Category") {
                UpdateDynamicCombo(dataRecord, rowIndex, "Subcategory");
            } else if(columnName == "Field") {
                UpdateDynamicCombo(dataRecord, rowIndex, "Reservoir");
            }
        }
        /// <summary>
        /// Only acts when the target cell is currently realized with a combo editor; otherwise
        /// nothing changes. After refiltering, a value no longer in the list is replaced with the
        /// first item.
        /// </summary>
        private void UpdateDynamicCombo(DataRecord record, int rowIndex, string columnName) {
            var cell = record.Cells.FirstOrDefault(f => f.Field.Name == columnName);
            if (cell == null) return;
            var valueP = CellValuePresenter.FromCell(cell);
            if (valueP == null || !(valueP.Editor is XamComboEditor)) return;
            var combo = (XamComboEditor)valueP.Editor;
            UpdateDynamicComboValues(combo, columnName, rowIndex);
            ValidateSelectedComboItemString(combo);
        }

        /// make sure there's a valid item selected in the editor - if the value isn't in the list, the Value or SelectedItem will have been set to null and the editor text will be empty but will still not put a red box around the option - we need to change the editor value
        /// - see remarks in the following link https://help.infragistics.com/Doc/NetAdvantage/WPF/2017.2/CLR4.0/html/Editors_XamEditors_ValueEditor.html apply to all value edtors including XamComboEditors
        private void ValidateSelectedComboItemString(XamComboEditor editor) {
            try {
                var editorItemSource = editor.ItemsSource as List<string>;
                if (editorItemSource == null || !editorItemSource.Any()) { return; }
                //  doing this will keep the blinking cursor in the right place
                if(editor.Value == null || editor.Value == DBNull.Value 
                    || editorItemSource.All(item => item != editor.Value.ToString())) {
                    Dispatcher.BeginInvoke(new Action(() => {
                        try {
                            var cp = editor.Host as CellValuePresenter;
                            if(cp != null) {
                                cp.Value = editorItemSource.First();
                            } else {
                                editor.Value = editorItemSource.First();
                            }
                        } catch(Exception ex) {
                            LogCl.Instance.GuiLogError(ex);
                        }
                    }), DispatcherPriority.ContextIdle);
                }
            } catch(Exception ex) {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>
        /// Replaces the combo's items with the values allowed for this row. An empty result keeps
        /// the current list. Errors are logged.
        /// </summary>
        private void UpdateDynamicComboValues(XamComboEditor editor, string columnName, int rowIndex) {
            if (editor == null || string.IsNullOrEmpty(columnName)) return;
            try {
                var rowFilterSource = GridEditorDataHelper.Instance.GetColumnValues(columnName, rowIndex);
                if (rowFilterSource.Any()) { // doesn't need to be different for the new value to be set (apparently)
                    editor.ItemsSource = rowFilterSource; //  set this first for now (since it has to be bound at some point anyway) - it triggers a value change
                }
            } catch (Exception e) {
                LogCl.Instance.GuiLogError(e);
            }
        }

        #region ownership number fields

        /// <summary>
        /// Filters a value pasted into an Ownership interest column. Doubles and ints are checked;
        /// anything else is checked using the editor's current value. On an error the clamped value
        /// is returned if one was computed, otherwise the current cell value. Example: Royalty 0.25
        /// and a pasted RI of 0.9 give 1.15, so 0.75 is returned. NRI and WI pastes always pass
        /// through.
        /// </summary>
        object ValidateOwnershipValueColumnPaste(Cell cell, object newValue) {
            if (cell == null) { return null; }
            var valueP = CellValuePresenter.FromCell(cell);
            if (valueP!=null){
                double? newCellValue = null;
                if (newValue is double){
                    newCellValue = (double)newValue;
                } else if (newValue is int){
                    newCellValue = (int)newValue;
                }
                // The editor is null when the presenter hosts a different editor type, and then no
                // error is reported.
                if (OwnershipFieldHasError((valueP.Editor as XamNumericEditor), ref newCellValue)){
                    if (newCellValue.HasValue){
                        return newCellValue.Value;
                    } else {
                        return cell.Value;
                    }
                }
            }
            return newValue;
        }

        /// <summary>
        /// Runs the check when an RI-type editor loads. The result is ignored; the visible effect
        /// is the NRI/WI recolouring done inside the check for RI-named columns.
        /// </summary>
        void OnOwnershipRoyaltyInterestFieldLoaded(object sender, RoutedEventArgs args){
            //if the line contains an error, highlight the cell
            OwnershipFieldHasError(sender as XamNumericEditor);
        }

        void OnOwnershipValueEditEnding(object sender, EditModeEndingEventArgs e){
            //when the user is editing and tries to leave, validate the new value
            double? cellValue = null;
            // Checks the value being committed. The check fills cellValue only in the case where
            // the stored value is above 1 and the editor value is below 1.
            if (OwnershipFieldHasError(sender as XamNumericEditor, ref cellValue)){
                DialogService.Instance.ShowMessage(UIResources.OwnershipInterestError, UIResources.OwnershipErrorTitle);
                // After the message, a value below 1 from that case is still accepted. Every other
                // error rejects the edit, so the cell keeps its old value.
                if(cellValue.HasValue && cellValue < 1D)
                    return;
                e.AcceptChanges = false;
            }
        }

        /// <summary>
        /// Runs the check without a proposed value and discards any adjusted value it computes.
        /// </summary>
        bool OwnershipFieldHasError(XamNumericEditor editor){
            double? cellValue = null;
            return OwnershipFieldHasError(editor, ref cellValue);
        }

        /// <summary>
        /// Returns true only for RI or Royalty type columns whose value plus the paired column's
        /// value exceeds 1. On those errors it may write a corrected value to cellValue. NRI and WI
        /// columns never return true, but they refresh the out-of-balance colouring. Columns
        /// without a pairing, unresolved editors or rows, and any exception all give false.
        /// </summary>
        bool OwnershipFieldHasError(XamNumericEditor editor, ref double? cellValue){
            try {
                if (editor == null) { return false; }
                var dataRecord = editor.DataContext as DataRecord;
                if (dataRecord == null) { return false; }
                var cellPresenter = editor.Host as CellValuePresenter;
                if (cellPresenter == null){ return false; }
                string ownershipTypeColumn = cellPresenter.Field.Name;
                //used to determine if we use royalty or roy and for the UDF's NRI's and RI. Output are all capitalized
                var associativeOwnershipType = GetAssociativeOwnershipColumn(ownershipTypeColumn);

                // A null isRI or a missing paired name means the column has no pairing, for
                // example a label such as "Gross".
                if (!associativeOwnershipType.Item1.HasValue || string.IsNullOrEmpty(associativeOwnershipType.Item3)){//this column is not associative with another ownership column
                    return false;
                }
                var rowData = cellPresenter.Record.DataItem as System.Data.DataRowView;
                if (rowData == null || rowData.Row == null) { return false; }
                double? value = null; 
                // Value source order: the proposed cellValue, for RI types only; then the editor's
                // double or int value; then the value stored in the row.
                if (cellValue.HasValue && associativeOwnershipType.Item1.Value){ // Item1 = isRI
                    value = cellValue.Value; //new value, calculated after the cell changed but before the cell value is set 

                } else if (editor.Value is double){
                    value = (double)editor.Value;
                } else if (editor.Value is int){
                    value = (int)editor.Value;
                } else {
                    //   ownershipTypeColumn = RI; associativeOwnershipType.Item2 = NRI
                    value = rowData.Row.GetRowValue<double>(ownershipTypeColumn);
                }
                double? associatedColumnValue = rowData.Row.GetRowValue<double>(associativeOwnershipType.Item3);
                // Both values must be present before any check runs. An empty paired cell means no
                // error.
                if (!value.HasValue || !associatedColumnValue.HasValue){ // only enable the greyed out value if both values have been entered
                    return false;
                }
                if (associativeOwnershipType.Item1.Value){//associativeOwnershipType = isRI True
                    // Example: RI 0.8 with Royalty 0.3 sums to 1.1, which is an error. A sum of
                    // exactly 1 is allowed.
                    var lineHasError = value.Value + associatedColumnValue.Value > 1D;
                    if (lineHasError) {
                        //force the value to be acceptable -> a net revenue cannot be greater than 1
                        //can't allow the user to input value > 1
                        if (cellValue.HasValue){
                            // The proposed value is clamped to what is left of 1: with a paired
                            // 0.3 it becomes 0.7, and with a paired value above 1 it becomes 0.
                            cellValue = Math.Max(0D,(1D - associatedColumnValue.Value));//new RI, WI or Royslty value
                        } else {
                            var checkValue = rowData.Row.GetRowValue<double>(ownershipTypeColumn);
                            // When the stored value was above 1 but the editor now holds less than
                            // 1, the editor value is handed back as the one to keep.
                            if (checkValue.HasValue && checkValue>1D && value<1D){ //in this case, we want to restore the original valid value of z to the editor
                                cellValue = value; //i.e. when x,y are edited to force z>1 so that now z<1 the whole line is fixed so restore z to its valid value
                            }
                        }
                    }

                    string nri = associativeOwnershipType.Item5; //NRI
                    string wi = associativeOwnershipType.Item6;//WI
                    string revInt = associativeOwnershipType.Item4; //RI
                    // Only RI-named columns, which have isRoy set, re-check balance against NRI ×
                    // WI. Royalty columns skip it.
                    if (associativeOwnershipType.Item2){ // Item2 = isRoy: check the RI against NRI and WI
                        SetOutOfBalanceState(dataRecord, rowData, nri, wi, revInt, null, null, value);
                    }
                    return lineHasError; //lineHasError (condition that RI+NRI<1) True
                } else {//NRI or WI have been changed, update RI and check it
                    // For NRI or WI, the edited value and its partner's row value become the two
                    // factors, and RI is read from the row. The edited editor and its partner's
                    // editor are the pair that gets coloured.
                    SetOutOfBalanceState(dataRecord, rowData, associativeOwnershipType.Item5, associativeOwnershipType.Item6, associativeOwnershipType.Item4, value, associatedColumnValue, null, editor, associativeOwnershipType.Item3);
                }
            } catch { }
            return false;
        }

        /// <summary>
        /// Colours an NRI/WI editor pair red with an out-of-balance tooltip when RI differs from
        /// NRI × WI, and black with no tooltip otherwise. Example: NRI 0.8 and WI 0.5 give 0.4, so
        /// RI 0.4 is balanced and RI 0.35 is not. For both callers in this class, the two coloured
        /// editors are the NRI and WI editors.
        /// </summary>
        void SetOutOfBalanceState(DataRecord dataRecord, DataRowView rowView, string nri, string wi, string revInt, double? val1 = null, double? val2 = null, double? val3 = null, XamNumericEditor editor = null, string associativeColumnName = null)
        {
            // All three column names must be given; otherwise nothing is changed.
            if (string.IsNullOrEmpty(nri) || string.IsNullOrEmpty(wi) || string.IsNullOrEmpty(revInt))
                return;
            //use specified values if available or try retrieving them from the cell;
            if(!val1.HasValue || !val2.HasValue)
            {
                // If either factor is missing, both are read again from the row, so a single
                // supplied factor is not used.
                val1 = rowView.Row.GetRowValue<double>(nri);
                val2 = rowView.Row.GetRowValue<double>(wi);
            }
            if(!val3.HasValue)
                val3 = rowView.Row.GetRowValue<double>(revInt);

            if (!val1.HasValue || !val2.HasValue || !val3.HasValue)
                return; //not all values are initialized correctly

            // Each factor is rounded to 8 places before multiplying and the product is rounded
            // again, so tiny floating-point differences do not flag a row. Utils.NumberNotEquals
            // then compares the result with RI rounded the same way.
            var tst = Math.Round(Math.Round(val1.Value, 8) * Math.Round(val2.Value, 8), 8);
            bool condition = Utils.NumberNotEquals(Math.Round(val3.Value, 8), tst);
            
            //retrieve the float boxes for RI and WI
            XamNumericEditor wiEditor = null;
            // Without a passed editor, the NRI and WI editors are looked up by name. With one,
            // only its partner is looked up.
            if (editor == null) {
                editor = GetNumericEditor(dataRecord, nri);
                wiEditor = GetNumericEditor(dataRecord, wi);
            } else {
                wiEditor = GetNumericEditor(dataRecord, associativeColumnName);
            }
            // If either cell is not currently realized with a numeric editor, no colouring
            // happens.
            if (editor == null || wiEditor == null)
                return;
            //highlight the two cells if the condition is met
            if (condition){
                var toolTip = UIResources.OwnershipOutOfBalance + Environment.NewLine + UIResources.OwnershipOutOfBalanceError;
                editor.Foreground = Brushes.Red;
                wiEditor.Foreground = Brushes.Red;
                editor.ToolTip = toolTip;
                wiEditor.ToolTip = toolTip;
            } else {
                editor.Foreground = Brushes.Black;
                wiEditor.Foreground = Brushes.Black;
                editor.ToolTip = null;
                wiEditor.ToolTip = null;
            }
        }

        /// <summary>
        /// Returns null when there is no cell with that field name, when the cell has no presenter
        /// (not realized), or when its editor is not numeric.
        /// </summary>
        XamNumericEditor GetNumericEditor(DataRecord dataRecord, string columnName) {
            XamNumericEditor riEditor = null;
            var riCell = dataRecord.Cells.FirstOrDefault(c => c.Field.Name == columnName);
            if (riCell != null){
                var cValP = CellValuePresenter.FromCell(riCell);
                if (cValP != null){
                    riEditor = cValP.Editor as XamNumericEditor;
                }
            }
            return riEditor;
        }
        #endregion

        /// <summary>
        /// True for the Revenue and EcoOptions editor types. There it lets the integer "Sequence"
        /// column use its converter.
        /// </summary>
        private bool IsDeckEditor {
            get{
                return GridEditorDataHelper.Instance.EditorType == GridOptions.Revenue ||
                GridEditorDataHelper.Instance.EditorType == GridOptions.EcoOptions ||
                GridEditorDataHelper.Instance.EditorType == GridOptions.EcoOptions;
            }
        }

        /// <summary>
        /// Keeps a Model grid cell's current value on paste when the row's Model is non-blank and
        /// not "Case Specific" in any letter case. Pastes that are part of an insert-paste action
        /// pass through unchanged. Example: Model "Default" keeps the old value, while Model "case
        /// specific" accepts the paste.
        /// </summary>
        private object ValidateModelColumnPaste(Cell cell, object newValue) {
            if (cell == null || cell.Record == null) { return null; }
            var parent = DataGrid?.DataContext as GridEditorDialogViewModel;
            if (parent != null && parent.ExecutingInsertPasteAction) { return newValue; }
            var rowData = cell.Record.DataItem as DataRowView;
            if (rowData == null) { return cell.Value; }
            
            try {
                // Errors while reading Model are swallowed, and the paste is then accepted.
                var modelSource = GridEditorDataHelper.Instance.GetCellData(rowData, "Model");
                if (modelSource != null && modelSource != DBNull.Value && modelSource is string) {
                    var value = modelSource as string;
                    if (!string.IsNullOrWhiteSpace(value) && !value.Equals("Case Specific", StringComparison.InvariantCultureIgnoreCase)) {
                    // readonly columns can't be pasted (if it's not "Case Specific")
                        return cell.Value;
                    }
                }
            } catch (Exception) { }
            
            return newValue;
        }

        /// <summary>
        /// Maps a paste into a reversion column to what that cell can hold under the row's
        /// Reversion Type. Enabled cells take the pasted value, and disabled ones get "N/A".
        /// Example: pasting into Product when the type is "Payout" stores "N/A". A missing or
        /// non-string type, or another label, accepts the paste.
        /// </summary>
        private static object ValidateNewValueToEnabledCell(Cell cell, object newValue) {
            if (cell == null || cell.Record == null) { return null; }
            var rowData = cell.Record.DataItem as DataRowView;
            if (rowData == null) { return cell.Value; }
            try {
                var revTypeValue = GridEditorDataHelper.Instance.GetCellData(rowData, "Reversion Type");
                if (revTypeValue != null && revTypeValue != DBNull.Value && revTypeValue is string && cell.Field.Label is string) {
                    var label = (string)cell.Field.Label;
                    var revType = (string)revTypeValue;
                    switch(label) {
                        case "Product": // enabled only for Cum
                            if (revType == "Cum") {
                                return newValue; // cell will be enabled, so allow paste
                            } else {
                                return "N/A"; // cell will be disabled, so change paste value
                            }
                        case "Rev. Date": // enabled only for Date
                            if (revType == "Date") {
                                return newValue; // cell will be enabled, so allow paste
                            } else {
                                return "N/A"; // cell will be disabled, so change paste value
                            }
                        case "Interest Type": // enabled for Cum and Payout
                            if (revType == "Cum" || revType == "Payout") {
                                return newValue; // cell will be enabled, so allow paste
                            } else {
                                return "N/A"; // cell will be disabled, so change paste value
                            }
                    }
                }
            } catch (Exception) { }
            return newValue;
        }

        /// <summary>
        /// A Monthly History Value or Date paste has no effect when either the current cell or the
        /// pasted value is the string "N/A". Otherwise the pasted value is used.
        /// </summary>
        private static object ValidateStaticVariableValueChanges(Cell cell, object newValue) {
            if (cell == null || cell.Record == null) { return null; }
            if (cell.Record.DataItem is DataRowView) {
                if ((cell.Value is string && cell.Value.ToString() == "N/A") ||
                   (newValue is string && newValue.ToString() == "N/A")) {
                    return cell.Value; // paste has no effect
                }
            }
            return newValue;
        }

        /// <summary>
        /// For a string Sequence cell, a current value of "0" makes the paste store null, and "N/A"
        /// keeps the current value. Non-string cells accept the paste.
        /// </summary>
        private static object ValidateStaticVariableSequenceChanges(Cell cell, object newValue) {
            if (cell == null || cell.Record == null) { return null; }
            if (cell.Record.DataItem is DataRowView && cell.Value is string) { //data row
                if(cell.Value.ToString() == "0") {
                    return null; // paste error: set it to null
                } else if(cell.Value.ToString() == "N/A"){
                    return cell.Value; // paste has no effect
                }
            }
            return newValue;
        }

        /// <summary>
        /// Returns one shared binding per column label, with the label as converter parameter. A
        /// missing grid or converter returns null without caching, so a later call can still build
        /// it.
        /// </summary>
        private Binding GetStaticVariableBinding(string columnName) {
            if (_staticVariableBindings == null) {
                _staticVariableBindings = new Dictionary<string, Binding>();
            }
            Binding binding;
            if(_staticVariableBindings.ContainsKey(columnName)) {
                binding = _staticVariableBindings[columnName];
            } else {
                if (DataGrid == null) { return null; }
                var converter = DataGrid.TryFindResource("GridEditorStaticVariableConverter") as IValueConverter;
                if (converter == null) { return null; }
                binding = new Binding("DataItem") {
                    Converter = converter,
                    ConverterParameter = columnName
                };
                _staticVariableBindings.Add(columnName, binding);
            }
            return binding;
        }

        /// <summary>
        /// Sets the minimum size and title on every opening. The window is the same instance each
        /// time, so once it has loaded, later openings only re-attach the Closed handler. The
        /// remove-then-add keeps exactly one subscription, since that handler detaches itself on
        /// close. On the first opening the chooser is styled and its list box grouping is set up.
        /// </summary>
        private void OnDataGridFieldChooserOpening(object sender, FieldChooserOpeningEventArgs e) {
            e.ToolWindow.MinWidth = 211;
            e.ToolWindow.MinHeight = 204;
            e.ToolWindow.Title = UIResources.GridEditorFieldChooserHeader;
            // these will be the same instance of the field chooser window, so we need to reset the visibility bindings
            if (_fieldChooserInitialized) {
                e.ToolWindow.Closed -= OnFieldChooserWindowClosed;
                e.ToolWindow.Closed += OnFieldChooserWindowClosed;
                return;
            }
            e.ToolWindow.Loaded += OnFieldChooserWindowLoaded;
            e.ToolWindow.Closed += OnFieldChooserWindowClosed;

            var fieldStyle = DataGrid.TryFindResource("GridEditorFieldChooserStyle") as Style;
            if (fieldStyle != null) {
                e.FieldChooser.Style = fieldStyle;
            }
            e.FieldChooser.ToolTip = UIResources.GridEditorFieldChooserButtonToolTip;
            // The template must be applied before FindName can locate the named list box inside
            // it.
            e.FieldChooser.ApplyTemplate();
            GroupStyle groupStyle = new GroupStyle();
            var template = e.FieldChooser.Template;
            var listBox = template.FindName("fieldsListBox", e.FieldChooser) as ListBox;
            // General Info groups get expander containers and the group list box style. Other
            // editors get plain containers and the grid list box style. Missing template resources
            // leave the list box style unchanged.
            if (GridEditorDataHelper.Instance.EditorType == GridOptions.GeneralInfo) {
                //since there's no Expander styles on other grids - having this as a global style results in an empty grouping
                groupStyle.ContainerStyle = template.Resources["FCGroupItemStyleWithExpander"] as Style;
                if (listBox != null) {
                    fieldStyle = template.Resources["FCGroupListBoxStyle"] as Style;
                    if (fieldStyle != null) {
                        listBox.Style = fieldStyle;
                    }
                }
            } else {
                groupStyle.ContainerStyle = template.Resources["FCGroupItemStyleWithoutExpander"] as Style;
                if (listBox != null) {
                    fieldStyle = template.Resources["FCGridListBoxStyle"] as Style;
                    if (fieldStyle != null) {
                        listBox.Style = fieldStyle;
                    }
                }
            }
            if(listBox != null) {
                // Clearing first leaves exactly one group style on the list box.
                listBox.GroupStyle.Clear();
                listBox.GroupStyle.Add(groupStyle);
            }
        }

        /// <summary>
        /// First load only: marks the chooser as initialized and detaches this handler. It then
        /// binds the tool window's size one-way to its host window's actual size, unless bindings
        /// already exist, and places the host window either from cached geometry or at the grid's
        /// top-left.
        /// </summary>
        private void OnFieldChooserWindowLoaded(object sender, RoutedEventArgs args) {
            _fieldChooserInitialized = true;
            var window = sender as Infragistics.Windows.Controls.ToolWindow;
            if (window == null) { return; }
            window.Loaded -= OnFieldChooserWindowLoaded; // not the first time loading - we only need to do this the first time
            var parent = window.Parent as System.Windows.Window;
            if (parent == null) return;
            if (window.GetBindingExpression(FrameworkElement.WidthProperty) == null) {
                window.SetBinding(FrameworkElement.WidthProperty, new Binding("ActualWidth") { Source = parent, Mode = BindingMode.OneWay });
            }
            if (window.GetBindingExpression(FrameworkElement.HeightProperty) == null) {
                window.SetBinding(FrameworkElement.HeightProperty, new Binding("ActualHeight") { Source = parent, Mode = BindingMode.OneWay });
            }

            if (_cachedFieldChooserSettings == null) { // no cached settings - default to the upper left of the datagrid
                // PointToScreen returns device pixels. TransformFromDevice converts them to
                // device-independent units, which Window.Left and Top expect.
                var pnt = DataGrid.PointToScreen(new System.Windows.Point(0.0, 0.0));
                var source = PresentationSource.FromVisual(DataGrid);
                if(source != null && source.CompositionTarget != null) {
                    pnt = source.CompositionTarget.TransformFromDevice.Transform(pnt);
                }
                parent.Left = pnt.X;
                // Offset downward by 22 units so the chooser sits below the grid header.
                parent.Top = pnt.Y + 22; // datagrid header height
            } else { // we have cached settings
                // Each cached value is applied only if it is not NaN, so unset parts keep the
                // window's defaults.
                if(!double.IsNaN(_cachedFieldChooserSettings.Item1))
                    parent.Left = _cachedFieldChooserSettings.Item1;
                if(!double.IsNaN(_cachedFieldChooserSettings.Item2))
                    parent.Top = _cachedFieldChooserSettings.Item2;
                if(!double.IsNaN(_cachedFieldChooserSettings.Item3)) {
                    parent.Width = _cachedFieldChooserSettings.Item3;
                    window.Width = _cachedFieldChooserSettings.Item3;
                }
                if(!double.IsNaN(_cachedFieldChooserSettings.Item4)) {
                    parent.Height = _cachedFieldChooserSettings.Item4;
                    window.Height = _cachedFieldChooserSettings.Item4;
                }
            }
        }
        /// <summary>
        /// Detaches itself and stores the window's Left, Top, ActualWidth and ActualHeight for the
        /// next first-time load.
        /// </summary>
        private void OnFieldChooserWindowClosed(object sender, EventArgs e) {
            var window = sender as Infragistics.Windows.Controls.ToolWindow;
            if (window == null) { return; }
            window.Closed -= OnFieldChooserWindowClosed;
            _cachedFieldChooserSettings = new Tuple<double, double, double, double>(window.Left, window.Top,
                window.ActualWidth, window.ActualHeight);
        }
        /// <summary>
        /// Static, so the saved geometry is shared by every instance of this behavior in the
        /// process, not only the instance that closed the chooser.
        /// </summary>
        private static Tuple<double, double, double, double> _cachedFieldChooserSettings;
        /// <summary>
        /// Set by the first chooser load. Later openings skip styling and the Loaded handler.
        /// </summary>
        private bool _fieldChooserInitialized;

        /// <summary>
        /// Returns (isRI, isRoy, associatedColumnName, revInt, nri, wi)
        /// </summary>
        (bool?, bool, string, string, string, string) GetAssociativeOwnershipColumn(string columnName) {
            // Base pairs: "RI" pairs with "Royalty" (isRI and isRoy true), "Royalty" with "RI"
            // (isRI true), and "NRI" with "WI" both ways (isRI false). UDF names pair by suffix
            // with a shared prefix: "X_RI" gives "X_Roy", with NRI "X_NRI" and WI "X_WI". Any
            // other name leaves isRI null. Unprefixed defaults "RI", "NRI" and "WI" remain unless
            // a branch replaces them.
            string basePrefix;
            bool? isRI = null;
            bool isRoy = false;
            string associatedColumnName = null;
            string revInt = "RI";
            string nri = "NRI";
            string wi = "WI";
            // Order matters: names ending "NRI" also end in "RI", so the RI branch excludes them
            // before the NRI branch is reached.
            if (!string.IsNullOrEmpty(columnName)) {
                //Base columns, associate with RI or Roy
                if (columnName == "RI") {
                    associatedColumnName = "Royalty";
                    isRI = true;
                    isRoy = true;
                } else if (columnName == "Royalty") {
                    associatedColumnName = "RI";
                    isRI = true;
                } else if (columnName == "NRI") {
                    associatedColumnName = "WI";
                    isRI = false;
                } else if (columnName == "WI") {
                    associatedColumnName = "NRI";
                    isRI = false;
                }
                //UDF columns with the RI, Royalty types
                else if (columnName.EndsWith("RI") && !columnName.EndsWith("NRI")){
                    // isRoy is set even when no prefix is found, but isRI then stays null, so
                    // callers still treat the column as unpaired.
                    isRoy = true;
                    basePrefix = GetColumnNamePrefix(columnName, "RI");
                    if (!string.IsNullOrEmpty(basePrefix)){
                        associatedColumnName = basePrefix + "Roy";
                        nri = basePrefix + "NRI";
                        wi = basePrefix + "WI";
                        isRI = true;
                    }
                } else if (columnName.EndsWith("Roy")){
                    // "...Roy" columns pair back to the same prefix's RI column and keep isRoy
                    // false, so they skip the balance colouring.
                    basePrefix = GetColumnNamePrefix(columnName, "Roy");
                    if (!string.IsNullOrEmpty(basePrefix)){
                        associatedColumnName = basePrefix + "RI";
                        nri = basePrefix + "NRI";
                        wi = basePrefix + "WI";
                        isRI = true;
                    }
                //UDF columns with the NRI, WI types
                } else if (columnName.EndsWith("NRI")){
                    // NRI and WI UDF columns take their RI column name from the same prefix. The
                    // NRI and WI names returned are the unprefixed defaults.
                    basePrefix = GetColumnNamePrefix(columnName, "NRI");
                    if (!string.IsNullOrEmpty(basePrefix)){
                        associatedColumnName = basePrefix + "WI";
                        revInt = basePrefix + "RI";
                        isRI = false;
                    }
                } else if (columnName.EndsWith("WI")){
                    basePrefix = GetColumnNamePrefix(columnName, "WI");
                    if (!string.IsNullOrEmpty(basePrefix)){
                        associatedColumnName = basePrefix + "NRI";
                        revInt = basePrefix + "RI";
                        isRI = false;
                    }
                }
            }
            // Returned in the order isRI, isRoy, paired column, RI name, NRI name, WI name.
            // OwnershipFieldHasError reads them as Item1 to Item6.
            return (isRI, isRoy, associatedColumnName, revInt, nri, wi);
        }

        /// <summary>
        /// Returns the text before the first occurrence of endText. The result is null when endText
        /// is absent or at the very start, so "RI" itself has no prefix. IndexOf finds the first
        /// match, so "BRIGHT_RI" gives "B".
        /// </summary>
        string GetColumnNamePrefix(string columnName, string endText){
            var endIndx = columnName.IndexOf(endText);
            if (endIndx > 0) {
                return columnName.Substring(0, endIndx);
            }
            return null;
        }
        

        /// <summary>
        /// True for the four base labels and for any label ending in RI, Roy, NRI or WI. Empty or
        /// null labels give false.
        /// </summary>
        bool IsOwnershipNumberValues(string label){
            //Determines if a cell will be a double / float box
            if (string.IsNullOrEmpty(label)){
                return false;
            }
            if (label == "RI" || label == "Royalty" || label == "NRI" || label == "WI"){
                return true;
            } else if (label.EndsWith("RI") || label.EndsWith("Roy") || label.EndsWith("NRI") || label.EndsWith("WI")){
                //UDF's
                return true;
            }
            return false;
        }
    }
}
