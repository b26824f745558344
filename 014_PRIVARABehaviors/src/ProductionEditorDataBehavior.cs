/*
 * Builds the single field layout of an Infragistics data grid from column descriptions returned by
 * a delegate, choosing editor styles, masks, widths and fixed positions for each kind of column.
 * The layout is rebuilt when the grid's data source changes or the base class asks for field data,
 * and the rebuild is skipped when the existing fields already match the column labels. Product
 * columns carry their product id in Field.Tag. That tag later drives their visibility from
 * SelectedProducts and the saving and restoring of edit permission when EditorIsReadOnly toggles.
 * Styles, converters and a binding are looked up or created lazily and cached. After each layout
 * build or time-column toggle, any drag-fill behavior attached to the same object is reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Editors.Events;
using PRIVARA.Behaviors.ProductionEditor;
using PRIVARA.Common;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.GridEditor;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Utilities;
using static PRIVARA.Utilities.Extensions.LogClExtension;
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.Constants;

namespace PRIVARA.Behaviors
{
    /// <summary>
    /// Provides behavior for ProductionEditor.
    /// </summary>
    public class ProductionEditorDataBehavior : DataGridDynamicColumnsBehavior
    {
        /// <summary>
        /// Created on first read of TimeSpanConverter, and then the same instance is set on every
        /// Time field.
        /// </summary>
        private IValueConverter _timeSpanConverter;
        private Brush _forecastFieldBrush;
        private Binding _isReadOnlyBinding;
        private ProductionForecastTextConverter _forecastFieldConverter;
        private Style _dateEditorStyle;
        private Style _monthlyNumericEditorStyle;
        private Style _numericEditorStyle;
        private Style _textEditorStyle;
        private Style _noteEditorStyle;
        /// <summary>
        /// Set for the duration of SetFieldData so that a nested call made while the layout is
        /// being built returns at once; it is cleared in the finally block.
        /// </summary>
        private bool _loadingFieldLayout;
        /// <summary>
        /// Holds AllowEditResolved for product fields while read-only mode is on, because their Tag
        /// already holds the int product id and cannot also store the saved bool.
        /// </summary>
        private readonly Dictionary<Field, bool> _productFieldAllowEdit = new Dictionary<Field, bool>();

        /// <summary>
        /// Pairs of product id and field name; a field tagged with a product id is visible only
        /// when its (Tag, Name) pair is in this collection. Replacing the collection or changing
        /// its contents calls ShowHideProducts.
        /// </summary>
        public static readonly DependencyProperty SelectedProductsProperty =
            DependencyProperty.Register("SelectedProducts", typeof(ObservableCollection<Tuple<int, string>>), typeof(ProductionEditorDataBehavior), new PropertyMetadata(null, OnSelectedProductsChanged));
        public static readonly DependencyProperty ShowTimeColumnProperty =
            DependencyProperty.Register("ShowTimeColumn", typeof(bool), typeof(ProductionEditorDataBehavior), new PropertyMetadata(false, OnShowTimeColumnChanged));
        /// <summary>
        /// SetFieldData invokes this to get the column descriptions; while it is null, no layout is
        /// built.
        /// </summary>
        public static readonly DependencyProperty GetColumnDetailsProperty =
            DependencyProperty.Register("GetColumnDetails", typeof(Func<ObservableCollection<ProductionColumns>>), typeof(ProductionEditorDataBehavior), new PropertyMetadata(null));
        /// <summary>
        /// Turning this on locks every field of the first layout, and turning it off restores the
        /// saved edit permissions.
        /// </summary>
        public static readonly DependencyProperty EditorIsReadOnlyProperty =
            DependencyProperty.Register("EditorIsReadOnly", typeof(bool), typeof(ProductionEditorDataBehavior), new PropertyMetadata(false, OnEditorIsReadOnlyChanged));

        public ProductionEditorTypeEnum EditorType { get; private set; }
        public ObservableCollection<Tuple<int, string>> SelectedProducts {
            get { return (ObservableCollection<Tuple<int, string>>)GetValue(SelectedProductsProperty); }
            set { SetValue(SelectedProductsProperty, value); }
        }
        public bool ShowTimeColumn {
            get { return (bool)GetValue(ShowTimeColumnProperty); }
            set { SetValue(ShowTimeColumnProperty, value); }
        }
        public Func<ObservableCollection<ProductionColumns>> GetColumnDetails {
            get { return (Func<ObservableCollection<ProductionColumns>>)GetValue(GetColumnDetailsProperty); }
            set { SetValue(GetColumnDetailsProperty, value); }
        }
        public bool EditorIsReadOnly {
            get { return (bool)GetValue(EditorIsReadOnlyProperty); }
            set { SetValue(EditorIsReadOnlyProperty, value); }
        }
        public IValueConverter TimeSpanConverter {
            get { return _timeSpanConverter ?? (_timeSpanConverter = new ProductionTimeSpanConverter()); }
        }
        public Brush ForecastFieldBrush {
            // Only a non-null lookup result is cached, so a missing resource is searched for again
            // on every read.
            get { return _forecastFieldBrush ?? (_forecastFieldBrush = DataGrid.TryFindResource("ForecastFieldBrush") as Brush); }
        }
        /// <summary>
        /// The binding is created once, using the format from the first call; later calls return
        /// that same binding whatever format they pass.
        /// </summary>
        public Binding GetProductionBinding(string format) {
            if (_isReadOnlyBinding == null) {
                _isReadOnlyBinding = new Binding() {
                    Converter = new ProductionMonthlyRowConverter(),
                    ConverterParameter = format,
                    ConverterCulture = CultureInfo.CurrentCulture
                };
            }

            return _isReadOnlyBinding;
        }
        /// <summary>
        /// One converter is shared by all monthly product columns; SetFieldData overwrites its
        /// DecimalPlaces for each such column.
        /// </summary>
        public ProductionForecastTextConverter ForecastFieldConverter {
            get { return _forecastFieldConverter ?? (_forecastFieldConverter = new ProductionForecastTextConverter()); }
        }

        /// <summary>
        /// Each style getter caches its first non-null lookup, so editorType only matters until a
        /// style has been found.
        /// </summary>
        public Style GetDateEditorStyle(Type editorType) {
            if (_dateEditorStyle == null) {
                _dateEditorStyle = FindEditorStyle("ProductionEditorDateEditorStyle", editorType);
            }

            return _dateEditorStyle;
        }

        public Style GetMonthlyNumericEditorStyle(Type editorType) {
            if (_monthlyNumericEditorStyle == null) {
                _monthlyNumericEditorStyle = FindEditorStyle("ProductionEditorMonthlyNumericEditorStyle", editorType);
            }

            return _monthlyNumericEditorStyle;
        }

        public Style GetNumericEditorStyle(Type editorType) {
            if (_numericEditorStyle == null) {
                _numericEditorStyle = FindEditorStyle("ProductionEditorNumericEditorStyle", editorType);
            }

            return _numericEditorStyle;
        }

        public Style GetTextEditorStyle(Type editorType) {
            if (_textEditorStyle == null) {
                _textEditorStyle = FindEditorStyle("DataGridTextEditorStyle", editorType);
            }

            return _textEditorStyle;
        }

        public Style GetNoteEditorStyle(Type editorType) {
            if (_noteEditorStyle == null) {
                _noteEditorStyle = FindEditorStyle("NoteEditorStyle", editorType);
            }

            return _noteEditorStyle;
        }

        protected override void OnAttached() {
            base.OnAttached();
            if (DataGrid != null) {
                // Rebuilding the layout on every data source change is how the grid picks up new
                // column sets.
                DataGrid.DataSourceChanged += OnDataGridDataSourceChanged;
            }
        }

        protected override void OnDetaching() {
            // Both subscriptions made in this class are released here: the one to the current
            // SelectedProducts collection and the one to the grid's data source event.
            if (SelectedProducts != null) {
                SelectedProducts.CollectionChanged -= OnSelectedProductsCollectionChanged;
            }
            if (DataGrid != null) {
                DataGrid.DataSourceChanged -= OnDataGridDataSourceChanged;
            }
            base.OnDetaching();
        }

        private void OnDataGridDataSourceChanged(object sender, RoutedPropertyChangedEventArgs<System.Collections.IEnumerable> e) {
            if (DataGrid == null) {
                return;
            }

            // When the source is not a DataView, TableData becomes null and the rebuild is not
            // forced, so ColumnsMatch may leave the current layout untouched.
            TableData = DataGrid.DataSource as DataView;
            SetFieldData(TableData != null);
        }

        private static void OnShowTimeColumnChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            var behavior = o as ProductionEditorDataBehavior;
            if (behavior == null) {
                return;
            }

            behavior.UpdateShowHideTime();
        }

        private void UpdateShowHideTime() {
            if (DataGrid == null || DataGrid.FieldLayouts.Count == 0) {
                return;
            }

            // Only the first field layout is searched; SetFieldData keeps the grid at exactly one
            // layout.
            var timeField = DataGrid.FieldLayouts[0].Fields.FirstOrDefault(f => f.Name == "Time");
            if (timeField == null) {
                // With no Time field yet, the whole layout is built, and the new Time field gets
                // its visibility from ShowTimeColumn during construction.
                InitializeFieldData();
            }
            else {
                timeField.Visibility = ShowTimeColumn ? Visibility.Visible : Visibility.Collapsed;
            }

            ResetDragFill();
        }

        private void ResetDragFill() {
            // The drag-fill behavior is found among all behaviors attached to the same object as
            // this one.
            var behaviors = Interaction.GetBehaviors(AssociatedObject);
            if (behaviors != null) {
                var dragFillBehavior = behaviors.FirstOrDefault(b => b is GridDragFillBehavior) as GridDragFillBehavior;
                if (dragFillBehavior != null) {
                    dragFillBehavior.Reset();
                }
            }
        }

        private static void OnEditorIsReadOnlyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            var behavior = o as ProductionEditorDataBehavior;
            if (behavior == null) {
                return;
            }

            behavior.UpdateEditorReadOnlyState();
        }

        /// <summary>
        /// Example: a Date field with AllowEditResolved true and no Tag gets Tag = true and is
        /// locked; when read-only mode ends, the bool Tag restores AllowEdit to true and is
        /// cleared. A product field tagged 7 has its state saved in the dictionary instead.
        /// </summary>
        private void UpdateEditorReadOnlyState() {
            if (DataGrid == null || DataGrid.FieldLayouts.Count == 0) {
                return;
            }

            foreach (var field in DataGrid.FieldLayouts[0].Fields) {
                if (EditorIsReadOnly) {
                    if (field.Tag == null) {
                        // Null-tagged fields keep their edit state in Tag itself, which turns the
                        // Tag into a bool until read-only mode ends.
                        field.Tag = field.AllowEditResolved;
                    }
                    else if (field.Tag is int && !_productFieldAllowEdit.ContainsKey(field)) {
                        // The ContainsKey check keeps the first saved value, so a repeated lock
                        // does not overwrite the original state with false.
                        _productFieldAllowEdit[field] = field.AllowEditResolved;
                    }

                    field.AllowEdit = false;
                }
                else {
                    // A bool Tag means this field was locked by read-only mode; product fields
                    // whose Tag is an int product id get their saved edit state back; other
                    // fields are simply made editable again.
                    if (field.Tag is bool) {
                        field.AllowEdit = (bool)field.Tag;
                        field.Tag = null;
                    }
                    else if (field.Tag is int && _productFieldAllowEdit.ContainsKey(field)) {
                        field.AllowEdit = _productFieldAllowEdit[field];
                        _productFieldAllowEdit.Remove(field);
                    }
                    else {
                        field.AllowEdit = true;
                    }
                }
            }
        }

        private static void OnSelectedProductsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            var behavior = o as ProductionEditorDataBehavior;
            if (behavior == null) {
                return;
            }

            // When Application.Current is null the comparison is against null, so this branch is
            // taken; off the UI thread the handler returns without updating visibility or moving
            // the CollectionChanged subscription.
            if (Thread.CurrentThread != Application.Current?.Dispatcher.Thread) {
                behavior.RemoveBehavior();
                return;
            }

            var oldValue = e.OldValue as ObservableCollection<Tuple<int, string>>;
            var newValue = e.NewValue as ObservableCollection<Tuple<int, string>>;

            if (oldValue != newValue) {
                // SelectedProducts already returns the new collection here, so visibility is
                // computed from the new value before the subscriptions are swapped.
                behavior.ShowHideProducts();

                if (oldValue != null) {
                    // Unsubscribing from the old collection stops its changes from still toggling
                    // this grid's fields.
                    oldValue.CollectionChanged -= behavior.OnSelectedProductsCollectionChanged;
                }
                if (newValue != null) {
                    newValue.CollectionChanged += behavior.OnSelectedProductsCollectionChanged;
                }
            }
        }

        private void RemoveBehavior() {

        }

        private void OnSelectedProductsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // Collection changes raised off the UI thread are not applied to field visibility.
            if (Thread.CurrentThread != Application.Current?.Dispatcher.Thread) {
                RemoveBehavior();
                return;
            }

            ShowHideProducts();
        }

        private void ShowHideProducts() {
            if (DataGrid == null || DataGrid.FieldLayouts.Count == 0) {
                return;
            }

            foreach (Field field in DataGrid.FieldLayouts[0].Fields) {
                // Only fields tagged with an int product id are touched; Date, Time, Note and
                // other fields keep their visibility.
                if (field.Tag is int) {
                    field.Visibility = ProductIsSelected((int)field.Tag, field.Name) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        protected override void OnViewModelChanged() {
            // SetFieldData branches on EditorType, so it only changes when the grid's DataContext
            // is a ProductionEditorViewModel; otherwise the previous value stays.
            var viewModel = DataGrid.DataContext as ProductionEditorViewModel;
            if (viewModel != null) {
                EditorType = viewModel.EditorType;
            }
        }

        protected override void InitializeFieldData() {
            // Not forced, so a layout whose field names already match the column labels is kept as
            // is.
            SetFieldData(false);
        }

        protected override void ClearDataGrid() {
            if (DataGrid != null) {
                // Removes the clipboard converters that SetFieldData registers for Days On columns
                // before the base class clears the grid.
                DataGridClipboardHelper.RemoveCustomCellTypeConverters(DataGrid);
            }

            base.ClearDataGrid();
        }

        private void SetFieldData(bool forceUpdate) {
            if (_loadingFieldLayout || DataGrid == null || GetColumnDetails == null) {
                return;
            }

            try {
                _loadingFieldLayout = true;

                // The delegate may return null, which aborts the build; the finally block still
                // clears the guard and resets drag fill.
                ObservableCollection<ProductionColumns> columns = GetColumnDetails.Invoke();
                if (columns == null) {
                    return;
                }

                // In monthly mode Date is moved to the front of the returned collection in place,
                // e.g. [Well Number, Date, Oil] becomes [Date, Well Number, Oil].
                if (EditorType == ProductionEditorTypeEnum.Monthly) {
                    var dateColumnInfo = columns.FirstOrDefault(c => c.ColumnLabel == "Date");
                    if (dateColumnInfo != null) {
                        int index = columns.IndexOf(dateColumnInfo);
                        if (index > 0) {
                            columns.Remove(dateColumnInfo);
                            columns.Insert(0, dateColumnInfo);
                        }
                    }
                }

                // Layouts are removed from the front until one is left, so the last layout
                // survives; any removal or the creation of a new layout forces a rebuild.
                while (DataGrid.FieldLayouts.Count > 1) {
                    DataGrid.FieldLayouts.RemoveAt(0);
                    forceUpdate = true;
                }

                if (DataGrid.FieldLayouts.Count == 0) {
                    DataGrid.FieldLayouts.Add(new FieldLayout());
                    forceUpdate = true;
                }

                FieldLayout layout = DataGrid.FieldLayouts[0];
                // ColumnsMatch compares only count and names, so changes in order, labels or edit
                // status alone do not cause a rebuild.
                if (!forceUpdate && ColumnsMatch(layout.Fields, columns)) {
                    return;
                }

                layout.Fields.Clear();
                layout.SortedFields.Clear();

                int columnIndex = 0;
                foreach (ProductionColumns columnInfo in columns) {
                    columnIndex++;
                    // Records whether a specialized editor style was applied; if none was, the
                    // default text editor style is used instead.
                    bool isHistoryType = false;                
                    Style editorStyle = new Style();
                    // EditStatus is a flag set; a column with both Edit and ReadOnly flags ends up
                    // not editable.
                    bool allowEdit = columnInfo.EditStatus.HasFlag(GridEditStatusEnum.Edit);
                    bool readOnly = columnInfo.EditStatus.HasFlag(GridEditStatusEnum.ReadOnly);
                    // Columns flagged Hidden, the RecordStatus column, and any column without a
                    // display label are created but collapsed.
                    bool hideOnly = columnInfo.EditStatus.HasFlag(GridEditStatusEnum.Hidden)
                        || columnInfo.ColumnLabel == "RecordStatus" || string.IsNullOrEmpty(columnInfo.DisplayLabel);

                    Field field = new Field() {
                        Name = columnInfo.ColumnLabel,
                        Label = columnInfo.DisplayLabel,
                        Width = FieldLength.Auto,
                        AllowEdit = allowEdit && !readOnly,
                        Visibility = hideOnly ? Visibility.Collapsed : Visibility.Visible,
                        AlwaysValidate = false
                    };

                    field.Settings.LabelTextAlignment = TextAlignment.Center;
                    field.Settings.CellMinWidth = 82;

                    if (columnInfo.IsProduct) {
                        // Example: DisplayLabel "P" with numerator unit "N" and denominator unit
                        // "D" gives the label "P***N/D"; with no denominator it gives "P***N".
                        if (!string.IsNullOrEmpty(columnInfo.baseNUnitLabel)) {
                            string baseUnit = (!string.IsNullOrEmpty(columnInfo.baseDUnitLabel))
                                ? columnInfo.baseNUnitLabel + "/" + columnInfo.baseDUnitLabel
                                : columnInfo.baseNUnitLabel ?? "";

                            field.Label = string.Format("{0}***{1}", columnInfo.DisplayLabel, baseUnit);
                        } 

                        // The int Tag marks this as a product field for ShowHideProducts,
                        // UpdateEditorReadOnlyState and ProductIsSelected.
                        field.Tag = columnInfo.ProductId;
                        // Product fields ignore the Edit flag and are editable unless marked
                        // ReadOnly.
                        field.AllowEdit = !readOnly;
                        field.Settings.EditAsType = typeof(double);

                        string mask;
                        if (columnInfo.DisplayLabel == "Days On") {
                            mask = "{double:2.1}";
                        }
                        else {
                            // Example: DecimalPlaces 3 gives the mask "{double:-15.3}", and 0
                            // gives "{double:-12.0}".
                            mask = "{double:-" + (columnInfo.DecimalPlaces + 12).ToString() + "." + columnInfo.DecimalPlaces.ToString() + "}";
                        }

                        editorStyle.TargetType = typeof(XamNumericEditor);

                        // If the base style is not found, no mask or handlers are added and
                        // isHistoryType stays false, so the field falls back to the text editor
                        // style below.
                        var baseEditorStyle = EditorType == ProductionEditorTypeEnum.Monthly ? GetMonthlyNumericEditorStyle(editorStyle.TargetType) : GetNumericEditorStyle(editorStyle.TargetType);
                        if (baseEditorStyle != null) {
                            editorStyle.BasedOn = baseEditorStyle;
                            editorStyle.Setters.Add(new Setter(XamNumericEditor.MaskProperty, mask));

                            if (EditorType == ProductionEditorTypeEnum.Monthly) {
                                if (columnInfo.DisplayLabel == "Days On") {
                                    // Days On columns get a value-changed handler plus a clipboard
                                    // converter registered under the display label, which
                                    // ClearDataGrid removes again.
                                    editorStyle.Setters.Add(new EventSetter(ValueEditor.ValueChangedEvent, new RoutedPropertyChangedEventHandler<object>(GridEditorDataHelper.OnDaysOnValueChanged)));
                                    DataGridClipboardHelper.AddCustomCellTypeConverter(DataGrid, columnInfo.DisplayLabel, GridEditorDataHelper.CopyCellDataForClipboard, GridEditorDataHelper.ValidateDaysOnColumnPaste);
                                }
                                else {
                                    ProductionForecastTextConverter converter = ForecastFieldConverter;
                                    // At least two decimals are shown, e.g. 0 becomes 2 and 4
                                    // stays 4.
                                    converter.DecimalPlaces = Math.Max(2, columnInfo.DecimalPlaces);
                                    editorStyle.Setters.Add(new Setter(XamMaskedEditor.ValueToDisplayTextConverterProperty, converter));
                                    // These handlers clamp negative values when editing starts and
                                    // reject empty or non-positive values when editing ends.
                                    editorStyle.Setters.Add(new EventSetter(ValueEditor.EditModeStartingEvent, new EventHandler<EditModeStartingEventArgs>(OnMonthlyHistoryEditModeStarting)));
                                    editorStyle.Setters.Add(new EventSetter(ValueEditor.EditModeEndingEvent, new EventHandler<EditModeEndingEventArgs>(OnMonthlyHistoryEditModeEnding)));
                                }
                            }

                            isHistoryType = true;
                        }

                        // Product fields start collapsed unless their id and name are selected, so
                        // all of them are hidden while SelectedProducts is null.
                        if (!ProductIsSelected(columnInfo.ProductId, field.Name)) {
                            field.Visibility = Visibility.Collapsed;
                        }
                    }
                    else {
                        if (columnInfo.ColumnLabel == "Date") {
                            editorStyle.TargetType = typeof(XamDateTimeEditor);
                            Style baseEditorStyle = GetDateEditorStyle(editorStyle.TargetType);
                            if (baseEditorStyle != null) {
                                // Falls back to "mm/dd/yyyy" when DateMask is empty, then adapts
                                // the mask to the current culture.
                                string mask = string.IsNullOrEmpty(DateMask) ? "mm/dd/yyyy" : DateMask;
                                mask = PHDWinWPFHelper.GetCurrentCultureMask(mask);

                                editorStyle.BasedOn = baseEditorStyle;
                                editorStyle.Setters.Add(new Setter(XamMaskedEditor.MaskProperty, mask));

                                // Minimum, maximum and width are all set to the same value, which
                                // pins the Date cell at 88, or 76 in monthly mode.
                                double cellWidth = 88;
                                if (EditorType == ProductionEditorTypeEnum.Monthly) {
                                    cellWidth = 76;

                                    // format the date to show only MM/yyyy when monthly history editor
                                    editorStyle.Setters.Add(new Setter(ValueEditor.FormatProperty, GetProductionBinding("MM/yyyy")));
                                    editorStyle.Setters.Add(new Setter(System.Windows.Controls.Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right));
                                    // Blocks editing of the first record's date.
                                    editorStyle.Setters.Add(new EventSetter(ValueEditor.EditModeStartingEvent, new EventHandler<EditModeStartingEventArgs>(OnMonthlyHistoryDateEditModeStarting)));
                                }

                                // force the date column to be fixed to the left because the 'Note' column is extremely long
                                // making it difficut to see the date/time columns
                                field.FixedLocation = FixedFieldLocation.FixedToNearEdge;
                                // Date takes the first column slot of the fixed area, and Time
                                // takes the second.
                                field.ActualPosition = new FieldPosition(0, 0, 1, 1);
                                field.Settings.CellMinWidth = field.Settings.CellMaxWidth = field.Settings.CellWidth = cellWidth;

                                isHistoryType = true;
                            }
                        }
                        else if (columnInfo.ColumnLabel == "Time") {
                            // Time starts hidden unless ShowTimeColumn is set; UpdateShowHideTime
                            // later toggles this field without a rebuild.
                            if (!ShowTimeColumn) {
                                field.Visibility = Visibility.Collapsed;
                            }
                            
                            field.EditAsType = typeof(string);

                            // force the date column to be fixed to the left because the 'Note' column is extremely long
                            // making it difficut to see the date/time columns
                            field.FixedLocation = FixedFieldLocation.FixedToNearEdge;
                            field.ActualPosition = new FieldPosition(1, 0, 1, 1);
                            field.Settings.CellMinWidth = field.Settings.CellMaxWidth = field.Settings.CellWidth = 72;
                            // The Time field is edited as a string, and the converter handles
                            // values between the data item and the cell.
                            field.Converter = TimeSpanConverter;
                        }
                        else if (columnInfo.ColumnLabel == "Note") {
                            field.Width = new FieldLength(120);
                            field.Settings.CellMinWidth = 120;
                            // The data item is updated on each cell value change rather than when
                            // the cell is left.
                            field.Settings.DataItemUpdateTrigger = DataItemUpdateTrigger.OnCellValueChange;

                            editorStyle.TargetType = typeof(XamTextEditor);

                            Style baseEditorStyle = GetNoteEditorStyle(editorStyle.TargetType);
                            if (baseEditorStyle != null) {
                                editorStyle.BasedOn = baseEditorStyle;
                                isHistoryType = true;
                            }
                        }
                        else if (columnInfo.ColumnLabel == "Well Number") {
                            field.FixedLocation = FixedFieldLocation.FixedToNearEdge;
                            field.ActualPosition = new FieldPosition(1, 0, 1, 1);
                        }
                        else if (columnInfo.ProductId > 0) {
                            field.Tag = columnInfo.ProductId;
                            if (!ProductIsSelected(columnInfo.ProductId, field.Name)) {
                                field.Visibility = Visibility.Collapsed;
							}
                        }
                    }

                    // Covers Well Number, plain columns, Time, and any column whose specialized
                    // base style was not found.
                    if (!isHistoryType) {
                        editorStyle.TargetType = typeof(XamTextEditor);

                        Style baseEditorStyle = GetTextEditorStyle(editorStyle.TargetType);
                        if (baseEditorStyle != null) {
                            editorStyle.BasedOn = baseEditorStyle;
                        }
                    }

                    // The style is assigned even when no base style was found, in which case it
                    // carries only its TargetType.
                    field.Settings.EditorStyle = editorStyle;
                    layout.Fields.Add(field);
                }
            }
            catch (Exception ex) {
                // Errors are logged and not rethrown, so a partly built layout can remain in the
                // grid.
                LogCl.Instance.GuiLogError(ex);
            }
            finally {
                _loadingFieldLayout = false;
                // Runs on every exit path, including the early returns for null columns and
                // matching layouts.
                ResetDragFill();
            }
        }

        private void OnMonthlyHistoryEditModeStarting(object sender, EditModeStartingEventArgs e) {
            var editor = sender as XamNumericEditor;
            if (editor == null) {
                return;
            }

            // A negative value shown in the cell is replaced by 0.0 as soon as editing starts.
            if (editor.Value != null && editor.Value is double && (double)editor.Value < 0) {
                editor.Value = 0.0;
            }
        }

        private void OnMonthlyHistoryEditModeEnding(object sender, EditModeEndingEventArgs e) {
            var editor = sender as XamNumericEditor;
            if (editor == null) {
                return;
            }

            // Only editors whose Tag holds a double are checked; for them null, DBNull and any
            // value of zero or below keep the old value, e.g. 0.0 and -5.0 are both rejected.
            if (editor.Tag is double) {
                // Cannot set to null
                if (editor.Value == null || editor.Value == DBNull.Value) {
                    e.AcceptChanges = false;
                }
                // Cannot set to negative values
                else if (editor.Value is double && (double)editor.Value <= 0) {
                    e.AcceptChanges = false;
                }
            }
        }

        private void OnMonthlyHistoryDateEditModeStarting(object sender, EditModeStartingEventArgs e) {
            var editor = sender as ValueEditor;
            if (editor == null) {
                return;
            }

            var record = editor.DataContext as DataRecord;
            if (record == null) {
                return;
            }

            // The first record's date cannot be edited; other records edit normally.
            if (record.Index == 0) {
                e.Cancel = true;
            }
        }

        protected override void MarkRowAsEdited(DataRecord record, Cell cell, object newValue) {

        }

        protected override bool OnEditorValueChanged(ValueEditor editor) {
            return true;
        }

        /// <summary>
        /// Every date is accepted without checks.
        /// </summary>
        protected override bool ValidateDate(DataRecord record, DateTime date, string displayString) {
            return true;
        }

        /// <summary>
        /// Example: fields [Date, Oil] match columns [Oil, Date], because only count and membership
        /// by name are compared; DisplayLabel and EditStatus are ignored.
        /// </summary>
        private bool ColumnsMatch(FieldCollection fields, ObservableCollection<ProductionColumns> columns) {
            if (fields.Count != columns.Count) {
                return false;
            }

            foreach (var field in fields) {
                if (columns.All(c => c.ColumnLabel != field.Name)) {
                    return false;
                }
            }
            
            return true;
        }

        private bool ProductIsSelected(int productId, string label) {
            if (SelectedProducts == null) {
                return false;
            }

            // Both the product id and the field name must match a pair; a null collection hides
            // every product column.
            return SelectedProducts.Any(t => t.Item1 == productId && t.Item2 == label);
        }
    }
}
