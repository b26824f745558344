// Stands in for the Infragistics WPF v21.2 DataPresenter library: fields, field layouts and their settings.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Editors;

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>A width or height: a number of pixels, a star share, or automatic.</summary>
    public struct FieldLength : IEquatable<FieldLength>
    {
        public FieldLength(double pixels) : this(pixels, FieldLengthUnitType.Pixel) { }

        public FieldLength(double value, FieldLengthUnitType unitType)
        {
            Value = unitType == FieldLengthUnitType.Auto || unitType == FieldLengthUnitType.InitialAuto ? 1d : value;
            UnitType = unitType;
        }

        public static FieldLength Auto => new FieldLength(1d, FieldLengthUnitType.Auto);
        public static FieldLength InitialAuto => new FieldLength(1d, FieldLengthUnitType.InitialAuto);

        public double Value { get; }
        public FieldLengthUnitType UnitType { get; }
        public bool IsAuto => UnitType == FieldLengthUnitType.Auto;
        public bool IsStar => UnitType == FieldLengthUnitType.Star;
        public bool IsPixel => UnitType == FieldLengthUnitType.Pixel;
        public bool IsAbsolute => UnitType == FieldLengthUnitType.Pixel;

        public bool Equals(FieldLength other) => Value.Equals(other.Value) && UnitType == other.UnitType;
        public override bool Equals(object obj) => obj is FieldLength other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode() ^ (int)UnitType;
        public static bool operator ==(FieldLength a, FieldLength b) => a.Equals(b);
        public static bool operator !=(FieldLength a, FieldLength b) => !a.Equals(b);

        public override string ToString()
        {
            switch (UnitType)
            {
                case FieldLengthUnitType.Auto: return "Auto";
                case FieldLengthUnitType.InitialAuto: return "InitialAuto";
                case FieldLengthUnitType.Star: return Value == 1d ? "*" : Value + "*";
                default: return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>Row/column placement of a field in the cell area.</summary>
    public struct FieldPosition
    {
        public FieldPosition(int column, int row, int columnSpan, int rowSpan)
        {
            Column = column;
            Row = row;
            ColumnSpan = columnSpan;
            RowSpan = rowSpan;
        }

        public int Column { get; }
        public int Row { get; }
        public int ColumnSpan { get; }
        public int RowSpan { get; }
    }

    public class FieldCalculationSettings : DependencyObjectNotifier
    {
        public static readonly DependencyProperty FormulaProperty = DependencyProperty.Register("Formula", typeof(string), typeof(FieldCalculationSettings));
        public static readonly DependencyProperty ReferenceIdProperty = DependencyProperty.Register("ReferenceId", typeof(string), typeof(FieldCalculationSettings));
        public static readonly DependencyProperty TreatAsTypeProperty = DependencyProperty.Register("TreatAsType", typeof(Type), typeof(FieldCalculationSettings));

        public string Formula { get => (string)GetValue(FormulaProperty); set => SetValue(FormulaProperty, value); }
        public string ReferenceId { get => (string)GetValue(ReferenceIdProperty); set => SetValue(ReferenceIdProperty, value); }
        public Type TreatAsType { get => (Type)GetValue(TreatAsTypeProperty); set => SetValue(TreatAsTypeProperty, value); }
    }

    /// <summary>Per-field options; values left unset fall back to the layout's and then the grid's FieldSettings.</summary>
    public class FieldSettings : DependencyObjectNotifier
    {
        public static readonly DependencyProperty AllowEditProperty = DependencyProperty.Register("AllowEdit", typeof(bool?), typeof(FieldSettings));
        public static readonly DependencyProperty AllowResizeProperty = DependencyProperty.Register("AllowResize", typeof(bool?), typeof(FieldSettings));
        public static readonly DependencyProperty AllowGroupByProperty = DependencyProperty.Register("AllowGroupBy", typeof(bool?), typeof(FieldSettings));
        public static readonly DependencyProperty AllowRecordFilteringProperty = DependencyProperty.Register("AllowRecordFiltering", typeof(bool?), typeof(FieldSettings));
        public static readonly DependencyProperty AllowHidingProperty = DependencyProperty.Register("AllowHiding", typeof(AllowFieldHiding), typeof(FieldSettings));
        public static readonly DependencyProperty CellClickActionProperty = DependencyProperty.Register("CellClickAction", typeof(CellClickAction), typeof(FieldSettings));
        public static readonly DependencyProperty LabelClickActionProperty = DependencyProperty.Register("LabelClickAction", typeof(LabelClickAction), typeof(FieldSettings));
        public static readonly DependencyProperty CellValuePresenterStyleProperty = DependencyProperty.Register("CellValuePresenterStyle", typeof(Style), typeof(FieldSettings));
        public static readonly DependencyProperty LabelPresenterStyleProperty = DependencyProperty.Register("LabelPresenterStyle", typeof(Style), typeof(FieldSettings));
        public static readonly DependencyProperty EditorStyleProperty = DependencyProperty.Register("EditorStyle", typeof(Style), typeof(FieldSettings));
        public static readonly DependencyProperty EditorTypeProperty = DependencyProperty.Register("EditorType", typeof(Type), typeof(FieldSettings));
        public static readonly DependencyProperty EditAsTypeProperty = DependencyProperty.Register("EditAsType", typeof(Type), typeof(FieldSettings));
        public static readonly DependencyProperty CellWidthProperty = DependencyProperty.Register("CellWidth", typeof(double), typeof(FieldSettings), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty CellHeightProperty = DependencyProperty.Register("CellHeight", typeof(double), typeof(FieldSettings), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty CellMinWidthProperty = DependencyProperty.Register("CellMinWidth", typeof(double), typeof(FieldSettings), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty CellMaxWidthProperty = DependencyProperty.Register("CellMaxWidth", typeof(double), typeof(FieldSettings), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty LabelWidthProperty = DependencyProperty.Register("LabelWidth", typeof(double), typeof(FieldSettings), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(FieldLength?), typeof(FieldSettings));
        public static readonly DependencyProperty DataItemUpdateTriggerProperty = DependencyProperty.Register("DataItemUpdateTrigger", typeof(DataItemUpdateTrigger), typeof(FieldSettings));
        public static readonly DependencyProperty DataValueChangedNotificationsActiveProperty = DependencyProperty.Register("DataValueChangedNotificationsActive", typeof(bool?), typeof(FieldSettings));
        public static readonly DependencyProperty EditModeBehaviorOnDataUpdateProperty = DependencyProperty.Register("EditModeBehaviorOnDataUpdate", typeof(EditModeBehaviorOnDataUpdate), typeof(FieldSettings));
        public static readonly DependencyProperty InvalidValueBehaviorProperty = DependencyProperty.Register("InvalidValueBehavior", typeof(InvalidValueBehavior), typeof(FieldSettings));
        public static readonly DependencyProperty LabelTextAlignmentProperty = DependencyProperty.Register("LabelTextAlignment", typeof(TextAlignment?), typeof(FieldSettings));
        public static readonly DependencyProperty AlwaysValidateProperty = DependencyProperty.Register("AlwaysValidate", typeof(bool?), typeof(FieldSettings));
        public static readonly DependencyProperty GroupByModeProperty = DependencyProperty.Register("GroupByMode", typeof(FieldGroupByMode), typeof(FieldSettings));
        public static readonly DependencyProperty CellMaxHeightProperty = DependencyProperty.Register("CellMaxHeight", typeof(double), typeof(FieldSettings), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty LabelHeightProperty = DependencyProperty.Register("LabelHeight", typeof(double), typeof(FieldSettings), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty LabelMaxHeightProperty = DependencyProperty.Register("LabelMaxHeight", typeof(double), typeof(FieldSettings), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty SortComparerProperty = DependencyProperty.Register("SortComparer", typeof(System.Collections.IComparer), typeof(FieldSettings));
        public static readonly DependencyProperty GroupByComparerProperty = DependencyProperty.Register("GroupByComparer", typeof(System.Collections.IComparer), typeof(FieldSettings));
        public static readonly DependencyProperty ExpandableFieldRecordHeaderDisplayModeProperty = DependencyProperty.Register("ExpandableFieldRecordHeaderDisplayMode", typeof(ExpandableFieldRecordHeaderDisplayMode), typeof(FieldSettings));

        public bool? AllowEdit { get => (bool?)GetValue(AllowEditProperty); set => SetValue(AllowEditProperty, value); }
        public bool? AllowResize { get => (bool?)GetValue(AllowResizeProperty); set => SetValue(AllowResizeProperty, value); }
        public bool? AllowGroupBy { get => (bool?)GetValue(AllowGroupByProperty); set => SetValue(AllowGroupByProperty, value); }
        public bool? AllowRecordFiltering { get => (bool?)GetValue(AllowRecordFilteringProperty); set => SetValue(AllowRecordFilteringProperty, value); }
        public AllowFieldHiding AllowHiding { get => (AllowFieldHiding)GetValue(AllowHidingProperty); set => SetValue(AllowHidingProperty, value); }
        public CellClickAction CellClickAction { get => (CellClickAction)GetValue(CellClickActionProperty); set => SetValue(CellClickActionProperty, value); }
        public LabelClickAction LabelClickAction { get => (LabelClickAction)GetValue(LabelClickActionProperty); set => SetValue(LabelClickActionProperty, value); }
        public Style CellValuePresenterStyle { get => (Style)GetValue(CellValuePresenterStyleProperty); set => SetValue(CellValuePresenterStyleProperty, value); }
        public Style LabelPresenterStyle { get => (Style)GetValue(LabelPresenterStyleProperty); set => SetValue(LabelPresenterStyleProperty, value); }
        public Style EditorStyle { get => (Style)GetValue(EditorStyleProperty); set => SetValue(EditorStyleProperty, value); }
        public Type EditorType { get => (Type)GetValue(EditorTypeProperty); set => SetValue(EditorTypeProperty, value); }
        public Type EditAsType { get => (Type)GetValue(EditAsTypeProperty); set => SetValue(EditAsTypeProperty, value); }
        public double CellWidth { get => (double)GetValue(CellWidthProperty); set => SetValue(CellWidthProperty, value); }
        public double CellHeight { get => (double)GetValue(CellHeightProperty); set => SetValue(CellHeightProperty, value); }
        public double CellMinWidth { get => (double)GetValue(CellMinWidthProperty); set => SetValue(CellMinWidthProperty, value); }
        public double CellMaxWidth { get => (double)GetValue(CellMaxWidthProperty); set => SetValue(CellMaxWidthProperty, value); }
        public double LabelWidth { get => (double)GetValue(LabelWidthProperty); set => SetValue(LabelWidthProperty, value); }
        public FieldLength? Width { get => (FieldLength?)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public DataItemUpdateTrigger DataItemUpdateTrigger { get => (DataItemUpdateTrigger)GetValue(DataItemUpdateTriggerProperty); set => SetValue(DataItemUpdateTriggerProperty, value); }
        public bool? DataValueChangedNotificationsActive { get => (bool?)GetValue(DataValueChangedNotificationsActiveProperty); set => SetValue(DataValueChangedNotificationsActiveProperty, value); }
        public EditModeBehaviorOnDataUpdate EditModeBehaviorOnDataUpdate { get => (EditModeBehaviorOnDataUpdate)GetValue(EditModeBehaviorOnDataUpdateProperty); set => SetValue(EditModeBehaviorOnDataUpdateProperty, value); }
        public InvalidValueBehavior InvalidValueBehavior { get => (InvalidValueBehavior)GetValue(InvalidValueBehaviorProperty); set => SetValue(InvalidValueBehaviorProperty, value); }
        public TextAlignment? LabelTextAlignment { get => (TextAlignment?)GetValue(LabelTextAlignmentProperty); set => SetValue(LabelTextAlignmentProperty, value); }
        public bool? AlwaysValidate { get => (bool?)GetValue(AlwaysValidateProperty); set => SetValue(AlwaysValidateProperty, value); }
        public FieldGroupByMode GroupByMode { get => (FieldGroupByMode)GetValue(GroupByModeProperty); set => SetValue(GroupByModeProperty, value); }
        public double CellMaxHeight { get => (double)GetValue(CellMaxHeightProperty); set => SetValue(CellMaxHeightProperty, value); }
        public double LabelHeight { get => (double)GetValue(LabelHeightProperty); set => SetValue(LabelHeightProperty, value); }
        public double LabelMaxHeight { get => (double)GetValue(LabelMaxHeightProperty); set => SetValue(LabelMaxHeightProperty, value); }
        /// <summary>Compares cell values when the field is sorted.</summary>
        public System.Collections.IComparer SortComparer { get => (System.Collections.IComparer)GetValue(SortComparerProperty); set => SetValue(SortComparerProperty, value); }
        /// <summary>Compares cell values when records are grouped by the field.</summary>
        public System.Collections.IComparer GroupByComparer { get => (System.Collections.IComparer)GetValue(GroupByComparerProperty); set => SetValue(GroupByComparerProperty, value); }
        public ExpandableFieldRecordHeaderDisplayMode ExpandableFieldRecordHeaderDisplayMode { get => (ExpandableFieldRecordHeaderDisplayMode)GetValue(ExpandableFieldRecordHeaderDisplayModeProperty); set => SetValue(ExpandableFieldRecordHeaderDisplayModeProperty, value); }
    }

    /// <summary>Layout-wide options of a FieldLayout (or of the whole grid).</summary>
    public class FieldLayoutSettings : DependencyObjectNotifier
    {
        public static readonly DependencyProperty AllowAddNewProperty = DependencyProperty.Register("AllowAddNew", typeof(bool?), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty AllowDeleteProperty = DependencyProperty.Register("AllowDelete", typeof(bool?), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty AutoGenerateFieldsProperty = DependencyProperty.Register("AutoGenerateFields", typeof(bool?), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty AllowFieldMovingProperty = DependencyProperty.Register("AllowFieldMoving", typeof(AllowFieldMoving), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty DataRecordPresenterStyleProperty = DependencyProperty.Register("DataRecordPresenterStyle", typeof(Style), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty DataRecordCellAreaStyleProperty = DependencyProperty.Register("DataRecordCellAreaStyle", typeof(Style), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty SelectionTypeRecordProperty = DependencyProperty.Register("SelectionTypeRecord", typeof(SelectionType), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty SelectionTypeCellProperty = DependencyProperty.Register("SelectionTypeCell", typeof(SelectionType), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty SelectionTypeFieldProperty = DependencyProperty.Register("SelectionTypeField", typeof(SelectionType), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty AutoFitModeProperty = DependencyProperty.Register("AutoFitMode", typeof(AutoFitMode), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty AutoArrangeCellsProperty = DependencyProperty.Register("AutoArrangeCells", typeof(AutoArrangeCells), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty LabelLocationProperty = DependencyProperty.Register("LabelLocation", typeof(LabelLocation), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty RecordSelectorLocationProperty = DependencyProperty.Register("RecordSelectorLocation", typeof(RecordSelectorLocation), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty ExpansionIndicatorDisplayModeProperty = DependencyProperty.Register("ExpansionIndicatorDisplayMode", typeof(ExpansionIndicatorDisplayMode), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty HighlightAlternateRecordsProperty = DependencyProperty.Register("HighlightAlternateRecords", typeof(bool?), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty AddNewRecordLocationProperty = DependencyProperty.Register("AddNewRecordLocation", typeof(AddNewRecordLocation), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty DataRecordSizingModeProperty = DependencyProperty.Register("DataRecordSizingMode", typeof(DataRecordSizingMode), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty HeaderPlacementProperty = DependencyProperty.Register("HeaderPlacement", typeof(HeaderPlacement), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty FilterUITypeProperty = DependencyProperty.Register("FilterUIType", typeof(FilterUIType), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty RecordFiltersLogicalOperatorProperty = DependencyProperty.Register("RecordFiltersLogicalOperator", typeof(LogicalOperator?), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty MaxSelectedRecordsProperty = DependencyProperty.Register("MaxSelectedRecords", typeof(int), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty AllowRecordFixingProperty = DependencyProperty.Register("AllowRecordFixing", typeof(AllowRecordFixing), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty HighlightPrimaryFieldProperty = DependencyProperty.Register("HighlightPrimaryField", typeof(HighlightPrimaryField), typeof(FieldLayoutSettings));
        public static readonly DependencyProperty RecordSelectorExtentProperty = DependencyProperty.Register("RecordSelectorExtent", typeof(double), typeof(FieldLayoutSettings), new PropertyMetadata(double.NaN));

        public bool? AllowAddNew { get => (bool?)GetValue(AllowAddNewProperty); set => SetValue(AllowAddNewProperty, value); }
        public bool? AllowDelete { get => (bool?)GetValue(AllowDeleteProperty); set => SetValue(AllowDeleteProperty, value); }
        public bool? AutoGenerateFields { get => (bool?)GetValue(AutoGenerateFieldsProperty); set => SetValue(AutoGenerateFieldsProperty, value); }
        public AllowFieldMoving AllowFieldMoving { get => (AllowFieldMoving)GetValue(AllowFieldMovingProperty); set => SetValue(AllowFieldMovingProperty, value); }
        public Style DataRecordPresenterStyle { get => (Style)GetValue(DataRecordPresenterStyleProperty); set => SetValue(DataRecordPresenterStyleProperty, value); }
        public Style DataRecordCellAreaStyle { get => (Style)GetValue(DataRecordCellAreaStyleProperty); set => SetValue(DataRecordCellAreaStyleProperty, value); }
        public SelectionType SelectionTypeRecord { get => (SelectionType)GetValue(SelectionTypeRecordProperty); set => SetValue(SelectionTypeRecordProperty, value); }
        public SelectionType SelectionTypeCell { get => (SelectionType)GetValue(SelectionTypeCellProperty); set => SetValue(SelectionTypeCellProperty, value); }
        public SelectionType SelectionTypeField { get => (SelectionType)GetValue(SelectionTypeFieldProperty); set => SetValue(SelectionTypeFieldProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public AutoArrangeCells AutoArrangeCells { get => (AutoArrangeCells)GetValue(AutoArrangeCellsProperty); set => SetValue(AutoArrangeCellsProperty, value); }
        public LabelLocation LabelLocation { get => (LabelLocation)GetValue(LabelLocationProperty); set => SetValue(LabelLocationProperty, value); }
        public RecordSelectorLocation RecordSelectorLocation { get => (RecordSelectorLocation)GetValue(RecordSelectorLocationProperty); set => SetValue(RecordSelectorLocationProperty, value); }
        public ExpansionIndicatorDisplayMode ExpansionIndicatorDisplayMode { get => (ExpansionIndicatorDisplayMode)GetValue(ExpansionIndicatorDisplayModeProperty); set => SetValue(ExpansionIndicatorDisplayModeProperty, value); }
        public bool? HighlightAlternateRecords { get => (bool?)GetValue(HighlightAlternateRecordsProperty); set => SetValue(HighlightAlternateRecordsProperty, value); }
        public AddNewRecordLocation AddNewRecordLocation { get => (AddNewRecordLocation)GetValue(AddNewRecordLocationProperty); set => SetValue(AddNewRecordLocationProperty, value); }
        public DataRecordSizingMode DataRecordSizingMode { get => (DataRecordSizingMode)GetValue(DataRecordSizingModeProperty); set => SetValue(DataRecordSizingModeProperty, value); }
        public HeaderPlacement HeaderPlacement { get => (HeaderPlacement)GetValue(HeaderPlacementProperty); set => SetValue(HeaderPlacementProperty, value); }
        public FilterUIType FilterUIType { get => (FilterUIType)GetValue(FilterUITypeProperty); set => SetValue(FilterUITypeProperty, value); }
        public LogicalOperator? RecordFiltersLogicalOperator { get => (LogicalOperator?)GetValue(RecordFiltersLogicalOperatorProperty); set => SetValue(RecordFiltersLogicalOperatorProperty, value); }
        public int MaxSelectedRecords { get => (int)GetValue(MaxSelectedRecordsProperty); set => SetValue(MaxSelectedRecordsProperty, value); }
        public AllowRecordFixing AllowRecordFixing { get => (AllowRecordFixing)GetValue(AllowRecordFixingProperty); set => SetValue(AllowRecordFixingProperty, value); }
        public HighlightPrimaryField HighlightPrimaryField { get => (HighlightPrimaryField)GetValue(HighlightPrimaryFieldProperty); set => SetValue(HighlightPrimaryFieldProperty, value); }
        public double RecordSelectorExtent { get => (double)GetValue(RecordSelectorExtentProperty); set => SetValue(RecordSelectorExtentProperty, value); }
    }

    /// <summary>What fields and field groups share: a name, a label and a visibility.</summary>
    public abstract class FieldItem : DependencyObjectNotifier
    {
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FieldItem));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(object), typeof(FieldItem));
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(FieldItem), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FieldItem));

        public string Name { get => (string)GetValue(NameProperty); set => SetValue(NameProperty, value); }
        public object Label { get => GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public Visibility Visibility { get => (Visibility)GetValue(VisibilityProperty); set => SetValue(VisibilityProperty, value); }
        public object Tag { get => GetValue(TagProperty); set => SetValue(TagProperty, value); }
    }

    /// <summary>One column of a FieldLayout.</summary>
    public class Field : FieldItem
    {
        public static readonly DependencyProperty BindingTypeProperty = DependencyProperty.Register("BindingType", typeof(BindingType), typeof(Field));
        public static readonly DependencyProperty AllowEditProperty = DependencyProperty.Register("AllowEdit", typeof(bool?), typeof(Field));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(FieldLength?), typeof(Field));
        public static readonly DependencyProperty FixedLocationProperty = DependencyProperty.Register("FixedLocation", typeof(FixedFieldLocation), typeof(Field));
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.Register("ToolTip", typeof(object), typeof(Field));
        public static readonly DependencyProperty RowProperty = DependencyProperty.Register("Row", typeof(int), typeof(Field));
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.Register("Column", typeof(int), typeof(Field));
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.Register("RowSpan", typeof(int), typeof(Field), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.Register("ColumnSpan", typeof(int), typeof(Field), new PropertyMetadata(1));
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(Field));
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(Field));

        private FieldSettings settings;
        private FieldCalculationSettings calculationSettings;

        public Field() { }

        public Field(string name) : this()
        {
            Name = name;
        }

        public Field(string name, object label) : this(name)
        {
            Label = label;
        }

        public BindingType BindingType { get => (BindingType)GetValue(BindingTypeProperty); set => SetValue(BindingTypeProperty, value); }
        public bool? AllowEdit { get => (bool?)GetValue(AllowEditProperty); set => SetValue(AllowEditProperty, value); }
        public FieldLength? Width { get => (FieldLength?)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public FixedFieldLocation FixedLocation { get => (FixedFieldLocation)GetValue(FixedLocationProperty); set => SetValue(FixedLocationProperty, value); }
        public object ToolTip { get => GetValue(ToolTipProperty); set => SetValue(ToolTipProperty, value); }
        public int Row { get => (int)GetValue(RowProperty); set => SetValue(RowProperty, value); }
        public int Column { get => (int)GetValue(ColumnProperty); set => SetValue(ColumnProperty, value); }
        public int RowSpan { get => (int)GetValue(RowSpanProperty); set => SetValue(RowSpanProperty, value); }
        public int ColumnSpan { get => (int)GetValue(ColumnSpanProperty); set => SetValue(ColumnSpanProperty, value); }
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        public object DataContext { get => GetValue(DataContextProperty); set => SetValue(DataContextProperty, value); }

        public bool IsFixed => FixedLocation != FixedFieldLocation.Scrollable;

        /// <summary>The editor type used for the field's cells: its own, the layout's, or the one for its edit type.</summary>
        public Type EditorTypeResolved
        {
            get
            {
                Type explicitType = settings?.EditorType ?? Owner?.FieldSettings.EditorType ?? Owner?.DataPresenter?.FieldSettings.EditorType;
                if (explicitType != null) return explicitType;
                Type type = EditAsTypeResolved ?? typeof(string);
                type = Nullable.GetUnderlyingType(type) ?? type;
                if (type == typeof(DateTime)) return typeof(XamDateTimeEditor);
                if (type == typeof(bool)) return typeof(XamCheckEditor);
                if (type == typeof(decimal)) return typeof(XamCurrencyEditor);
                if (type.IsPrimitive && type != typeof(char)) return typeof(XamNumericEditor);
                return typeof(XamTextEditor);
            }
        }

        public BindingBase AlternateBinding { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public Type DataType { get; set; }
        public Type EditAsType { get => Settings.EditAsType; set => Settings.EditAsType = value; }
        /// <summary>
        /// The lookup here is the field's own EditAsType, then the layout's FieldSettings, then
        /// DataType; the grid-wide DataPresenter.FieldSettings.EditAsType is skipped in this stub,
        /// unlike Infragistics, where a FieldSettings value left unset on the field and layout
        /// falls back to the grid's.
        /// </summary>
        public Type EditAsTypeResolved => EditAsType ?? Owner?.FieldSettings.EditAsType ?? DataType;
        public Style EditorStyle { get => Settings.EditorStyle; set => Settings.EditorStyle = value; }
        public string Format { get; set; }
        public ValueConstraint ValueConstraint { get; set; }
        public bool IsReadOnly { get => AllowEditResolved == false; set => AllowEdit = !value; }
        public bool AllowResize { get => AllowResizeResolved; set => Settings.AllowResize = value; }
        public bool? AlwaysValidate { get => Settings.AlwaysValidate; set => Settings.AlwaysValidate = value; }
        public bool IsExpandable { get; set; }
        /// <summary>Expandable when set so, or when its data type is a collection (other than text).</summary>
        public bool IsExpandableResolved => IsExpandable || (DataType != null && DataType != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(DataType));

        public FieldSettings Settings
        {
            get => settings ?? (settings = new FieldSettings());
            set => settings = value;
        }

        public bool HasSettings => settings != null;

        public FieldCalculationSettings CalculationSettings
        {
            get => calculationSettings;
            set { calculationSettings = value; RaisePropertyChangedEvent(nameof(CalculationSettings)); }
        }

        /// <summary>The layout this field belongs to.</summary>
        public FieldLayout Owner { get; internal set; }

        public int Index => Owner?.Fields.IndexOf(this) ?? -1;

        /// <summary>Where the field sits in the cell area; setting it moves the field.</summary>
        public FieldPosition ActualPosition
        {
            get => new FieldPosition(Column, Row, ColumnSpan, RowSpan);
            set
            {
                Column = value.Column;
                Row = value.Row;
                ColumnSpan = value.ColumnSpan;
                RowSpan = value.RowSpan;
            }
        }

        public Visibility VisibilityResolved => Visibility;

        public bool AllowEditResolved => AllowEdit ?? settings?.AllowEdit ?? Owner?.FieldSettings.AllowEdit ?? Owner?.DataPresenter?.FieldSettings.AllowEdit ?? true;

        public bool AllowResizeResolved => settings?.AllowResize ?? Owner?.FieldSettings.AllowResize ?? Owner?.DataPresenter?.FieldSettings.AllowResize ?? true;

        public double CellWidthResolved
        {
            get
            {
                // Only the field's own Width and its own FieldSettings (Width, then CellWidth) are
                // read here; this stub never consults the layout's or the grid's FieldSettings for
                // a width, unlike Infragistics, which resolves FieldSettings values from field to
                // layout to grid.
                FieldLength? width = Width ?? settings?.Width;
                if (width.HasValue && width.Value.IsPixel)
                    return width.Value.Value;
                double cellWidth = settings?.CellWidth ?? double.NaN;
                if (!double.IsNaN(cellWidth))
                    return cellWidth;
                return Math.Max(CellMinWidthResolved, 0d);
            }
        }

        public double CellMinWidthResolved
        {
            get
            {
                double min = settings?.CellMinWidth ?? double.NaN;
                // This stub falls back to the layout's FieldSettings but never to the grid's
                // DataPresenter.FieldSettings, unlike Infragistics, where an unset value continues
                // on to the grid-level settings.
                if (double.IsNaN(min)) min = Owner?.FieldSettings.CellMinWidth ?? double.NaN;
                return double.IsNaN(min) ? 0d : min;
            }
        }

        public double CellMaxWidthResolved
        {
            get
            {
                double max = settings?.CellMaxWidth ?? double.NaN;
                // As with the minimum, the grid-level FieldSettings.CellMaxWidth is not consulted
                // in this stub, unlike Infragistics, which falls back from field to layout to
                // grid.
                if (double.IsNaN(max)) max = Owner?.FieldSettings.CellMaxWidth ?? double.NaN;
                return double.IsNaN(max) ? double.PositiveInfinity : max;
            }
        }

        public SortStatus SortStatus
        {
            get
            {
                FieldSortDescription sort = Owner?.SortedFields.FirstOrDefault(s => s.Field == this || s.FieldName == Name);
                if (sort == null) return SortStatus.NotSorted;
                return sort.Direction == ListSortDirection.Ascending ? SortStatus.Ascending : SortStatus.Descending;
            }
        }

        public bool IsGroupBy => Owner?.SortedFields.Any(s => s.IsGroupBy && (s.Field == this || s.FieldName == Name)) ?? false;

        public override string ToString() => Name ?? base.ToString();
    }

    /// <summary>A field whose cells are shown and edited through data templates.</summary>
    public class TemplateField : Field
    {
        public static readonly DependencyProperty DisplayTemplateProperty = DependencyProperty.Register("DisplayTemplate", typeof(DataTemplate), typeof(TemplateField));
        public static readonly DependencyProperty EditTemplateProperty = DependencyProperty.Register("EditTemplate", typeof(DataTemplate), typeof(TemplateField));

        public DataTemplate DisplayTemplate { get => (DataTemplate)GetValue(DisplayTemplateProperty); set => SetValue(DisplayTemplateProperty, value); }
        public DataTemplate EditTemplate { get => (DataTemplate)GetValue(EditTemplateProperty); set => SetValue(EditTemplateProperty, value); }
    }

    /// <summary>A field not bound to a property of the data item; its values live on the records.</summary>
    public class UnboundField : Field
    {
        public UnboundField()
        {
            BindingType = BindingType.Unbound;
        }

        public BindingBase Binding { get; set; }
    }

    public class FieldCollection : ObservableCollection<Field>
    {
        private readonly FieldLayout owner;

        public FieldCollection() { }

        internal FieldCollection(FieldLayout owner)
        {
            this.owner = owner;
        }

        public Field this[string name] => this.FirstOrDefault(f => f.Name == name);

        public int IndexOf(string name)
        {
            for (int i = 0; i < Count; i++)
                if (this[i].Name == name) return i;
            return -1;
        }

        public bool Exists(string name) => IndexOf(name) >= 0;

        public void AddRange(IEnumerable<Field> fields)
        {
            foreach (Field field in fields)
                Add(field);
        }

        protected override void InsertItem(int index, Field item)
        {
            if (owner != null) item.Owner = owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, Field item)
        {
            if (owner != null) item.Owner = owner;
            base.SetItem(index, item);
        }
    }

    /// <summary>Sorting (and grouping) by one field.</summary>
    public class FieldSortDescription : DependencyObjectNotifier
    {
        public FieldSortDescription() { }

        public FieldSortDescription(string fieldName, ListSortDirection direction, bool isGroupBy)
        {
            FieldName = fieldName;
            Direction = direction;
            IsGroupBy = isGroupBy;
        }

        public string FieldName { get; set; }
        public Field Field { get; set; }
        public ListSortDirection Direction { get; set; }
        public bool IsGroupBy { get; set; }

        internal string ResolvedName => Field?.Name ?? FieldName;
    }

    public class FieldSortDescriptionCollection : ObservableCollection<FieldSortDescription>
    {
        public bool HasGroups => this.Any(s => s.IsGroupBy);


        public FieldSortDescription this[string fieldName] => this.FirstOrDefault(s => s.ResolvedName == fieldName);
    }

    /// <summary>Filter on the values of one field.</summary>
    public class RecordFilter : DependencyObjectNotifier
    {
        public RecordFilter() { }

        public RecordFilter(Field field)
        {
            Field = field;
            FieldName = field?.Name;
        }

        public string FieldName { get; set; }
        public Field Field { get; set; }
        public ConditionGroup Conditions { get; } = new ConditionGroup();

        public bool MeetsCriteria(object value) => Conditions.Count == 0 || Conditions.IsMatch(value);
    }

    public class RecordFilterCollection : ObservableCollection<RecordFilter>
    {
        public RecordFilter this[string fieldName]
        {
            get
            {
                RecordFilter filter = this.FirstOrDefault(f => f.FieldName == fieldName || f.Field?.Name == fieldName);
                if (filter == null)
                {
                    filter = new RecordFilter { FieldName = fieldName };
                    Add(filter);
                }
                return filter;
            }
        }
    }

    /// <summary>The set of fields (columns) used to show items of one kind.</summary>
    [System.Windows.Markup.ContentProperty("Fields")]
    public class FieldLayout : DependencyObjectNotifier
    {
        public static readonly DependencyProperty KeyProperty = DependencyProperty.Register("Key", typeof(object), typeof(FieldLayout));
        public static readonly DependencyProperty IsDefaultProperty = DependencyProperty.Register("IsDefault", typeof(bool), typeof(FieldLayout));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(FieldLayout));
        public static readonly DependencyProperty ParentFieldLayoutKeyProperty = DependencyProperty.Register("ParentFieldLayoutKey", typeof(object), typeof(FieldLayout));
        public static readonly DependencyProperty ParentFieldNameProperty = DependencyProperty.Register("ParentFieldName", typeof(string), typeof(FieldLayout));
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.Register("ToolTip", typeof(object), typeof(FieldLayout));

        private FieldLayoutSettings settings;
        private FieldSettings fieldSettings;

        public FieldLayout()
        {
            Fields = new FieldCollection(this);
            Fields.CollectionChanged += (s, e) => DataPresenter?.RequestFill();
            SortedFields.CollectionChanged += (s, e) => DataPresenter?.OnSortedFieldsChanged(this, e);
            RecordFilters.CollectionChanged += (s, e) => DataPresenter?.OnRecordsChanged(DataPresenter.Records);
        }

        public object Key { get => GetValue(KeyProperty); set => SetValue(KeyProperty, value); }
        public bool IsDefault { get => (bool)GetValue(IsDefaultProperty); set => SetValue(IsDefaultProperty, value); }
        public string Description { get => (string)GetValue(DescriptionProperty); set => SetValue(DescriptionProperty, value); }
        public object ParentFieldLayoutKey { get => GetValue(ParentFieldLayoutKeyProperty); set => SetValue(ParentFieldLayoutKeyProperty, value); }
        public string ParentFieldName { get => (string)GetValue(ParentFieldNameProperty); set => SetValue(ParentFieldNameProperty, value); }
        public object ToolTip { get => GetValue(ToolTipProperty); set => SetValue(ToolTipProperty, value); }

        public FieldCollection Fields { get; }

        /// <summary>All fields of the layout (the real library also lists field groups here).</summary>
        public FieldCollection FieldItems => Fields;

        public FieldSortDescriptionCollection SortedFields { get; } = new FieldSortDescriptionCollection();

        public RecordFilterCollection RecordFilters { get; } = new RecordFilterCollection();

        public FieldLayoutSettings Settings
        {
            get => settings ?? (settings = new FieldLayoutSettings());
            set => settings = value;
        }

        public FieldSettings FieldSettings
        {
            get => fieldSettings ?? (fieldSettings = new FieldSettings());
            set => fieldSettings = value;
        }

        public bool HasSettings => settings != null;

        public bool HasGroupBySortFields => SortedFields.HasGroups;

        public DataPresenterBase DataPresenter { get; internal set; }

        public bool IsInitialized { get; internal set; }

        public Type ItemType { get; internal set; }

        public object Tag { get; set; }

        public bool AutoGenerateFieldsResolved => Settings.AutoGenerateFields ?? DataPresenter?.FieldLayoutSettings.AutoGenerateFields ?? true;


        public bool AllowDeleteResolved => Settings.AllowDelete ?? DataPresenter?.FieldLayoutSettings.AllowDelete ?? true;

        /// <summary>Adds a field for every public property of <paramref name="itemType"/> that has no field yet; a field already there takes the property's type when it has none.</summary>
        internal void GenerateFields(object sampleItem)
        {
            PropertyDescriptorCollection properties = sampleItem != null ? TypeDescriptor.GetProperties(sampleItem) : (ItemType != null ? TypeDescriptor.GetProperties(ItemType) : null);
            if (properties == null)
                return;
            foreach (PropertyDescriptor property in properties)
            {
                if (!property.IsBrowsable)
                    continue;
                Field existing = Fields[property.Name];
                if (existing != null)
                {
                    if (existing.DataType == null) existing.DataType = property.PropertyType;
                    continue;
                }
                Fields.Add(new Field(property.Name, property.DisplayName)
                {
                    DataType = property.PropertyType,
                    IsExpandable = property.PropertyType != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(property.PropertyType),
                });
            }
        }

        public override string ToString() => Key?.ToString() ?? Description ?? base.ToString();
    }

    public class FieldLayoutCollection : ObservableCollection<FieldLayout>
    {
        private readonly DataPresenterBase owner;

        public FieldLayoutCollection() { }

        internal FieldLayoutCollection(DataPresenterBase owner)
        {
            this.owner = owner;
        }

        public FieldLayout this[object key] => this.FirstOrDefault(l => Equals(l.Key, key));

        public bool Exists(object key) => this.Any(l => Equals(l.Key, key));

        protected override void InsertItem(int index, FieldLayout item)
        {
            if (owner != null) item.DataPresenter = owner;
            base.InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            foreach (FieldLayout layout in this)
                layout.DataPresenter = null;
            base.ClearItems();
        }
    }
}
