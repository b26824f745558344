// Stands in for the Infragistics WPF v21.2 DataPresenter library: its enumerations.
namespace Infragistics.Windows.DataPresenter
{
    public enum AllowFieldHiding { Default, Never, ViaFieldChooserOnly, Always }
    public enum AutoArrangeCells { Default, Never, LeftToRight, TopToBottom }
    public enum AutoFitMode { Default, Always, Never, OnlyWithVisibleStarFields, ExtendLastField }
    public enum BindingType { Unknown, Unbound, UseNameBinding, UseAlternateBinding, UnboundDataValue, PassThru, Virtual }
    public enum CellClickAction { Default, EnterEditModeIfAllowed, SelectCell, SelectRecord }
    public enum LabelClickAction { Default, Nothing, SelectField, SortByOneFieldOnly, SortByMultipleFields, SortByOneFieldOnlyTriState, SortByMultipleFieldsTriState }
    public enum DataItemUpdateTrigger { Default, OnRecordEdit, OnCellValueChange }
    public enum FieldLengthUnitType { Auto, InitialAuto, Pixel, Star }
    public enum ExpansionIndicatorDisplayMode { Default, Always, Never, CheckOnExpand, CheckOnDisplay }
    public enum LabelLocation { Default, Hidden, InCells, SeparateHeader }
    public enum RecordSelectorLocation { Default, None, LeftOfCellArea, RightOfCellArea, AboveCellArea, BelowCellArea }
    public enum RecordType
    {
        DataRecord, ExpandableFieldRecord, GroupByField, GroupByFieldLayout, HeaderRecord, SummaryRecord, FilterRecord,
        /// <summary>Name used by callers for a group-by record (same as GroupByField).</summary>
        GroupByRecord = GroupByField,
    }
    public enum ScrollingMode { Default, Deferred, DeferredWithScrollTips, Immediate }
    /// <summary>
    /// The library's FixedFieldLocation, FixedRecordLocation and RecordType define none of the
    /// alias names added in this file. Code that uses those aliases builds against this stub but
    /// not against the library.
    /// </summary>
    public enum FixedFieldLocation
    {
        Scrollable, FixedToNearEdge, FixedToFarEdge,
        // Names used by callers for the same three locations.
        Unfixed = Scrollable, Scrolling = Scrollable,
        FixedToNear = FixedToNearEdge, FixedNear = FixedToNearEdge,
        FixedToFar = FixedToFarEdge, FixedFar = FixedToFarEdge,
    }

    public enum FixedRecordLocation
    {
        Scrollable, FixedToTop, FixedToBottom,
        // Names used by callers for a record fixed at the top.
        FixedTop = FixedToTop, FixedAtNearTop = FixedToTop,
    }

    public enum AllowRecordFixing { Default, No, Top, Bottom, TopOrBottom }
    public enum ExpandableFieldRecordHeaderDisplayMode { Default, NeverDisplayHeader, AlwaysDisplayHeader, DisplayHeaderOnlyWhenExpanded, DisplayHeaderOnlyWhenCollapsed }
    public enum AddNewRecordLocation { Default, OnTop, OnTopFixed, OnBottom, OnBottomFixed }
    public enum DataRecordSizingMode { Default, Fixed, IndividuallySizable, SizedToContentAndFixed, SizedToContentAndIndividuallySizable, SizableSynchronized, SizedToContentAndSynchronizedSizable }
    public enum HeaderPlacement { Default, OnTopOnly, OnRecordBreak }
    public enum RecordContainerGenerationMode { Recycle, PreLoad, Virtualize, LazyLoad }
    public enum FieldGroupByMode { Default, Value, Text, FirstCharacter, Year, Month, Date, OutlookDate }
    public enum SortStatus { NotSorted, Ascending, Descending }
    public enum FilterUIType { Default, FilterRecord, LabelIcons }
    public enum ReportSection { Default, None, Header }
    public enum HighlightPrimaryField { Default, Highlight, DontHighlight }
    public enum FieldChooserDisplayOrder { SameAsDataPresenter, Alphabetical }
    public enum EditModeBehaviorOnDataUpdate { Default, Commit, Cancel, Ignore }
    public enum AllowFieldMoving { Default, Yes, No, WithinLogicalRow, WithinLogicalColumn }
}
