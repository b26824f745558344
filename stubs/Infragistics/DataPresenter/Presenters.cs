// Stands in for the Infragistics WPF v21.2 DataPresenter library: the elements that show records, cells and labels.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Infragistics.Windows.Editors;

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>Element showing one record.</summary>
    public class RecordPresenter : ContentControl
    {
        public static readonly DependencyProperty RecordProperty = DependencyProperty.Register("Record", typeof(Record), typeof(RecordPresenter), new FrameworkPropertyMetadata(null, OnRecordChanged));

        public Record Record { get => (Record)GetValue(RecordProperty); set => SetValue(RecordProperty, value); }

        public DataPresenterBase DataPresenter => Record?.DataPresenter;

        public FieldLayout FieldLayout => Record?.FieldLayout;

        public bool IsSelected { get => Record?.IsSelected ?? false; set { if (Record != null) Record.IsSelected = value; } }

        public bool IsActive { get => Record?.IsActive ?? false; set { if (Record != null) Record.IsActive = value; } }

        public bool IsExpanded { get => Record?.IsExpanded ?? false; set { if (Record != null) Record.IsExpanded = value; } }

        public bool IsHeaderRecord => Record is HeaderRecord;

        /// <summary>The presenter currently showing <paramref name="record"/>, or null when none is shown.</summary>
        public static RecordPresenter FromRecord(Record record) => record?.DataPresenter?.GetRecordPresenter(record);

        private static void OnRecordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = (RecordPresenter)d;
            if (e.OldValue is Record old)
            {
                old.DataPresenter?.UnregisterRecordPresenter(old, presenter);
                old.PropertyChanged -= presenter.OnRecordPropertyChanged;
            }
            if (e.NewValue is Record record)
            {
                record.DataPresenter?.RegisterRecordPresenter(record, presenter);
                record.PropertyChanged += presenter.OnRecordPropertyChanged;
            }
            presenter.InvalidateVisual();
        }

        private void OnRecordPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Record.IsSelected) || e.PropertyName == nameof(Record.IsActive)) InvalidateVisual();
        }

        /// <summary>Fills the row, so its blank parts take the mouse; a selected or active record is highlighted.</summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Draws a fixed light blue fill for a selected or active record, where the library
            // shows selection and activation through its theme styles and templates.
            drawingContext.DrawRectangle(IsSelected || IsActive ? Brushes.LightBlue : Brushes.Transparent, null, new Rect(RenderSize));
        }
    }

    public class DataRecordPresenter : RecordPresenter
    {
        public DataRecord DataRecord => Record as DataRecord;
    }

    public class GroupByRecordPresenter : RecordPresenter
    {
        public GroupByRecord GroupByRecord => Record as GroupByRecord;
    }

    public class ExpandableFieldRecordPresenter : RecordPresenter
    {
    }

    /// <summary>The area of a data record presenter that holds its cells.</summary>
    public class DataRecordCellArea : ContentControl
    {
        public static readonly DependencyProperty RecordProperty = DependencyProperty.Register("Record", typeof(DataRecord), typeof(DataRecordCellArea));

        public DataRecord Record { get => (DataRecord)GetValue(RecordProperty); set => SetValue(RecordProperty, value); }
    }

    /// <summary>Base of the elements that show something of one field (a cell value or a label).</summary>
    public abstract class DataItemPresenter : ContentControl
    {
        public abstract Field Field { get; }

        public abstract DataPresenterBase DataPresenter { get; }
    }

    /// <summary>Element showing the value of one cell through an editor.</summary>
    public class CellValuePresenter : DataItemPresenter
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(CellValuePresenter));

        private Cell cell;
        private ValueEditor editor;

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        /// <summary>The cell shown; setting it registers this presenter with the grid and follows the cell's data item (weakly, as a bound cell does, so a data item that outlives the grid does not hold it).</summary>
        public Cell Cell
        {
            get => cell;
            set
            {
                if (cell == value) return;
                if (cell != null)
                {
                    cell.DataPresenter?.UnregisterCellPresenter(cell, this);
                    if (cell.Record.DataItem is INotifyPropertyChanged oldItem) PropertyChangedEventManager.RemoveHandler(oldItem, OnDataItemPropertyChanged, string.Empty);
                }
                cell = value;
                if (cell != null)
                {
                    ShowValue();
                    cell.DataPresenter?.RegisterCellPresenter(cell, this);
                    if (cell.Record.DataItem is INotifyPropertyChanged item) PropertyChangedEventManager.AddHandler(item, OnDataItemPropertyChanged, string.Empty);
                }
            }
        }

        private void ShowValue()
        {
            Value = cell.Value;
            if (editor != null) editor.Value = cell.Value;
            else if (cell.EditorStyle != null || (cell.Field.Settings.EditorType ?? cell.Field.Owner?.FieldSettings.EditorType) != null) Content = Editor;
            else Content = DisplayValue(cell);
        }

        /// <summary>A change of the data item shows in the cell, as in a bound cell (changes raised on another thread show on this one); an edit in progress is kept.</summary>
        private void OnDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => OnDataItemPropertyChanged(sender, e)));
                return;
            }
            if (cell == null || cell.Record.DataItem != sender || IsInEditMode) return;
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == cell.Field.Name || cell.Field.BindingType == BindingType.PassThru)
                ShowValue();
        }

        /// <summary>A value the user picks in a combo or check editor shown outside edit mode is committed, once the pick is done, as an edit of the cell.</summary>
        private void OnEditorValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (cell != null && (editor is XamComboEditor || editor is XamCheckEditor) && IsEditingAllowed && !IsInEditMode && editor.IsKeyboardFocusWithin && editor.IsValueValid && !Equals(cell.Value, editor.Value))
            {
                Cell picked = cell;
                Dispatcher.BeginInvoke(new Action(() => { if (cell == picked && !IsInEditMode) cell.DataPresenter?.CommitPick(cell, editor); }));
            }
        }

        /// <summary>Fills the cell, so its blank parts take the mouse.</summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
        }

        public override Field Field => cell?.Field;

        public DataRecord Record => cell?.Record;

        public override DataPresenterBase DataPresenter => cell?.DataPresenter;

        public bool IsActive { get => cell?.IsActive ?? false; set { if (cell != null) cell.IsActive = value; } }

        public bool IsSelected => cell?.IsSelected ?? false;

        public bool IsRecordSelected => cell?.Record.IsSelected ?? false;

        /// <summary>
        /// In this stub this is true only while the mouse is over this one cell, whereas the
        /// library's property is true while the mouse is over any part of the cell's record.
        /// </summary>
        public bool IsMouseOverRecord => IsMouseOver;

        public bool IsEditingAllowed => cell != null && cell.Field.AllowEditResolved && !(editor?.IsReadOnly ?? false);

        public bool IsInEditMode => editor?.IsInEditMode ?? false;

        /// <summary>True for a presenter made only to edit a cell that was not shown.</summary>
        internal bool IsTransient => Parent == null && VisualTreeHelper.GetParent(this) == null;

        /// <summary>The editor of the cell, made from the field's editor type, edit type or data type.</summary>
        public ValueEditor Editor
        {
            get
            {
                if (editor == null && cell != null)
                {
                    editor = CreateEditor(cell);
                    editor.Host = this;
                    editor.Value = cell.Value;
                    editor.ValueChanged += OnEditorValueChanged;
                    Content = editor;
                }
                return editor;
            }
        }

        /// <summary>The value shown outside edit mode: through the field's converter, in its format.</summary>
        private static object DisplayValue(Cell cell)
        {
            object value = cell.Record.GetCellValue(cell.Field, true);
            return value is IFormattable formattable && !string.IsNullOrEmpty(cell.Field.Format) ? formattable.ToString(cell.Field.Format, System.Globalization.CultureInfo.CurrentCulture) : value;
        }

        private static ValueEditor CreateEditor(Cell cell)
        {
            Type editorType = cell.Field.Settings.EditorType ?? cell.Field.Owner?.FieldSettings.EditorType;
            ValueEditor result;
            if (editorType != null && typeof(ValueEditor).IsAssignableFrom(editorType))
                result = (ValueEditor)Activator.CreateInstance(editorType);
            else
            {
                Type type = cell.EditAsType ?? cell.Value?.GetType() ?? typeof(string);
                type = Nullable.GetUnderlyingType(type) ?? type;
                if (type == typeof(DateTime)) result = new XamDateTimeEditor();
                else if (type == typeof(bool)) result = new XamCheckEditor();
                else if (type == typeof(decimal)) result = new XamCurrencyEditor();
                else if (type.IsPrimitive && type != typeof(char)) result = new XamNumericEditor { ValueType = type };
                else result = new XamTextEditor();
            }
            Style style = cell.EditorStyle;
            if (style != null && style.TargetType.IsInstanceOfType(result))
                result.Style = style;
            if (cell.Field.ValueConstraint != null)
                result.ValueConstraint = cell.Field.ValueConstraint;
            if (!string.IsNullOrEmpty(cell.Field.Format))
                result.Format = cell.Field.Format;
            return result;
        }

        /// <summary>The presenter showing <paramref name="cell"/>, or null when none is shown.</summary>
        public static CellValuePresenter FromCell(Cell cell) => cell?.DataPresenter?.GetCellPresenter(cell);

    }

    /// <summary>Element showing the label of a field.</summary>
    public class LabelPresenter : DataItemPresenter
    {
        public static readonly DependencyProperty FieldProperty = DependencyProperty.Register("Field", typeof(Field), typeof(LabelPresenter), new FrameworkPropertyMetadata(null, (d, e) => ((LabelPresenter)d).Content = (e.NewValue as Field)?.Label ?? (e.NewValue as Field)?.Name));

        public override Field Field => (Field)GetValue(FieldProperty);

        public void SetField(Field field) => SetValue(FieldProperty, field);

        public override DataPresenterBase DataPresenter => Field?.Owner?.DataPresenter;

        public SortStatus SortStatus => Field?.SortStatus ?? SortStatus.NotSorted;
    }

    /// <summary>List of record presenters inside a grid.</summary>
    public class RecordListControl : ItemsControl
    {
    }

    /// <summary>Panel arranging the cells of a data record.</summary>
    public class VirtualizingDataRecordCellPanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0, height = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(new Size(double.PositiveInfinity, availableSize.Height));
                width += child.DesiredSize.Width;
                height = Math.Max(height, child.DesiredSize.Height);
            }
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double x = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Arrange(new Rect(x, 0, child.DesiredSize.Width, finalSize.Height));
                x += child.DesiredSize.Width;
            }
            return finalSize;
        }
    }

    /// <summary>
    /// The scrolling panel of a grid: its first child is the label row, kept on top, then one row per record in view.
    /// Offsets count records (vertically) and pixels (horizontally).
    /// </summary>
    public class GridViewPanelFlat : Infragistics.Windows.Virtualization.RecyclingItemsPanel, IScrollInfo
    {
        private double verticalOffset;
        private double horizontalOffset;
        private double extentWidth;
        private int recordsShown;

        internal DataPresenterBase Owner { get; set; }

        private int RecordCount => Owner?.GetRecordsShown().Length ?? InternalChildren.Count;

        public bool CanVerticallyScroll { get; set; } = true;
        public bool CanHorizontallyScroll { get; set; } = true;
        public double ExtentWidth => extentWidth;
        public double ExtentHeight => RecordCount;
        public double ViewportWidth => ActualWidth;
        /// <summary>The records that fit whole below the label row at the last layout.</summary>
        public double ViewportHeight => recordsShown > 0 ? recordsShown : RecordCount;
        public double HorizontalOffset => horizontalOffset;
        public double VerticalOffset => verticalOffset;
        public ScrollViewer ScrollOwner { get; set; }

        public void SetVerticalOffset(double offset)
        {
            double max = Math.Max(0, ExtentHeight - 1);
            offset = Math.Max(0, Math.Min(offset, max));
            if (offset == verticalOffset) return;
            verticalOffset = offset;
            ScrollOwner?.InvalidateScrollInfo();
            InvalidateArrange();
        }

        public void SetHorizontalOffset(double offset)
        {
            horizontalOffset = Math.Max(0, Math.Min(offset, Math.Max(0, ExtentWidth - ViewportWidth)));
            ScrollOwner?.InvalidateScrollInfo();
            InvalidateArrange();
        }

        public void LineUp() => SetVerticalOffset(verticalOffset - 1);
        public void LineDown() => SetVerticalOffset(verticalOffset + 1);
        public void LineLeft() => SetHorizontalOffset(horizontalOffset - 16);
        public void LineRight() => SetHorizontalOffset(horizontalOffset + 16);
        public void PageUp() => SetVerticalOffset(verticalOffset - Math.Max(1, ViewportHeight));
        public void PageDown() => SetVerticalOffset(verticalOffset + Math.Max(1, ViewportHeight));
        public void PageLeft() => SetHorizontalOffset(horizontalOffset - ViewportWidth);
        public void PageRight() => SetHorizontalOffset(horizontalOffset + ViewportWidth);
        public void MouseWheelUp() => SetVerticalOffset(verticalOffset - 3);
        public void MouseWheelDown() => SetVerticalOffset(verticalOffset + 3);
        public void MouseWheelLeft() => LineLeft();
        public void MouseWheelRight() => LineRight();

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            int index = InternalChildren.IndexOf(visual as UIElement) - 1;
            if (index >= 0 && (index < verticalOffset || index >= verticalOffset + ViewportHeight)) SetVerticalOffset(index);
            return rectangle;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0, height = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                width = Math.Max(width, child.DesiredSize.Width);
                height += child.DesiredSize.Height;
            }
            if (width != extentWidth)
            {
                extentWidth = width;
                ScrollOwner?.InvalidateScrollInfo();
            }
            return new Size(double.IsInfinity(availableSize.Width) ? width : availableSize.Width, double.IsInfinity(availableSize.Height) ? height : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double y = 0;
            int shown = 0;
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                UIElement child = InternalChildren[i];
                if (i > 0 && i - 1 < verticalOffset)
                {
                    child.Arrange(new Rect(0, 0, 0, 0));
                    continue;
                }
                child.Arrange(new Rect(-horizontalOffset, y, Math.Max(finalSize.Width, child.DesiredSize.Width), child.DesiredSize.Height));
                y += child.DesiredSize.Height;
                if (i > 0 && y <= finalSize.Height) shown++;
            }
            if (shown != recordsShown)
            {
                recordsShown = shown;
                ScrollOwner?.InvalidateScrollInfo();
            }
            return finalSize;
        }
    }
}
