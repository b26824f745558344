/*
 * Builds, inside the attached Grid, a header row that mirrors one field layout of a XamDataGrid.
 * Column 0 is an indentation gap. Each field fixed to the near edge then gets its own column and
 * splitter. A final star column holds a ScrollViewer with hidden scroll bars, which contains an
 * inner grid for the unfixed fields and follows the data grid's horizontal scroll. Widths flow
 * both ways: resizing a header writes a pixel width into its Field, and a field's width change
 * resizes the matching header column. Initialize must be called once the data grid has its visual
 * ScrollViewer; headers are rebuilt whenever the layout with the matching key is initialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Windows.Interactivity;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.CaseList
{
    public class ReplicateHeaderBehavior : Behavior<Grid>
    {
        /// <summary>
        /// Maps each header ContentControl to the grid that owns its column, either the attached
        /// Grid or the inner scrolling grid, so width updates reach the right ColumnDefinitions.
        /// </summary>
        private readonly IDictionary<ContentControl, Grid> _contentControlGrid;

        private const string AssociatedXamdatagridPropertyName = "AssociatedXamDataGrid";
        private const string FieldLayoutKeyPropertyName = "FieldLayoutKey";
        private const string GridSplitterStylePropertyName = "GridSplitterStyle";
        private const string IndentationAmountPropertyName = "IndentationAmount";
        private const string HeaderTemplatePropertyName = "HeaderTemplate";
        private const string FixedGridSplitterStylePropertyName = "FixedGridSplitterStyle";
        private const string FieldLayoutKeyMessage = "Field Layout key object must be specified.";
        private const string FieldLayoutNotExistsMessage = "Field Layout key does not exist in Associated XamDataGrid.";
        private const string StarWidthMessage = "Attached Fields must have a specified star width value.";
        private const string CellWidthResolvedPropertyName = "CellWidthResolved";

        /// <summary>
        /// Set while a header's size is being written into its Field, so the resulting field
        /// notification does not resize the header columns again.
        /// </summary>
        private bool _eventRunning;
        private bool _isInitialized;
        private FieldLayout _fieldLayout;
        private ScrollViewer _gridScrollViewer;
        private ScrollViewer _headerScrollViewer;

        #region Dependency Properties

        public static readonly DependencyProperty AssociatedXamDataGridProperty = DependencyProperty.Register("AssociatedXamDataGrid", typeof (XamDataGrid), typeof (ReplicateHeaderBehavior), new PropertyMetadata(null));
        
        public static readonly DependencyProperty FieldLayoutKeyProperty = DependencyProperty.Register("FieldLayoutKey", typeof (object), typeof (ReplicateHeaderBehavior), new PropertyMetadata(default(object)));

        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof (DataTemplate), typeof (ReplicateHeaderBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty GridSplitterStyleProperty = DependencyProperty.Register("GridSplitterStyle", typeof (Style), typeof (ReplicateHeaderBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty FixedGridSplitterStyleProperty = DependencyProperty.Register("FixedGridSplitterStyle", typeof(Style), typeof(ReplicateHeaderBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty IndentationAmountProperty = DependencyProperty.Register("IndentationAmount", typeof (double), typeof (ReplicateHeaderBehavior), new PropertyMetadata(0.0, OnIndentationAmountChanged));

        private static void OnIndentationAmountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var replicateHeaderManager = d as ReplicateHeaderBehavior;
            if (replicateHeaderManager == null)
            {
                return;
            }

            replicateHeaderManager.UpdateIndentationColumn();
        }

        /// <summary>
        /// Only column 0, the indentation column, is touched, and nothing happens before the grid
        /// has columns. The new pixel width is clamped at zero; for example, an amount of 12 gives
        /// a 12-pixel column.
        /// </summary>
        private void UpdateIndentationColumn()
        {
            if (AssociatedObject == null || AssociatedObject.ColumnDefinitions.Any() == false)
            {
                return;
            }

            if (Math.Abs(AssociatedObject.ColumnDefinitions[0].Width.Value - IndentationAmount) > double.Epsilon)
            {
                AssociatedObject.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(Math.Max(IndentationAmount, 0), GridUnitType.Pixel) };
            }
        }

        public ReplicateHeaderBehavior()
        {
             _contentControlGrid = new Dictionary<ContentControl, Grid>();
        }

        #endregion

        #region Public Properties

        public double IndentationAmount
        {
            get { return (double) GetValue(IndentationAmountProperty); }
            set { SetValue(IndentationAmountProperty, value); }
        }

        public Style FixedGridSplitterStyle
        {
            get { return (Style)GetValue(FixedGridSplitterStyleProperty); }
            set { SetValue(FixedGridSplitterStyleProperty, value); }
        }

        public Style GridSplitterStyle
        {
            get { return (Style) GetValue(GridSplitterStyleProperty); }
            set { SetValue(GridSplitterStyleProperty, value); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate) GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        public object FieldLayoutKey
        {
            get { return GetValue(FieldLayoutKeyProperty); }
            set { SetValue(FieldLayoutKeyProperty, value); }
        }

        public XamDataGrid AssociatedXamDataGrid
        {
            get { return (XamDataGrid)GetValue(AssociatedXamDataGridProperty); }
            set { SetValue(AssociatedXamDataGridProperty, value); }
        }

        #endregion

        /// <summary>
        /// The scroll handler and the layout handler are attached on every call, but the headers
        /// are built directly only on the first call.
        /// </summary>
        public void Initialize()
        {
            _gridScrollViewer = AssociatedXamDataGrid.GetVisualChild <ScrollViewer>();
            _gridScrollViewer.ScrollChanged += OnAssociatedXamDataGridScrollChanged;

            AssociatedXamDataGrid.FieldLayoutInitialized += AssociatedXamDataGridFieldLayoutInitialized;
            if (_isInitialized) return;
            _isInitialized = true;
            CreateHeaders();
        }

        private void AssociatedXamDataGridFieldLayoutInitialized(object sender, FieldLayoutInitializedEventArgs e)
        {
            // Keys are compared by their ToString text, so a key object and a string with the same
            // text count as the same layout.
            if (e.FieldLayout.Key.ToString() != FieldLayoutKey.ToString())
            {
                return;
            }

            CreateHeaders();
        }

        private void OnAssociatedXamDataGridScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_headerScrollViewer == null) return;
            // Copies the data grid's horizontal offset to the hidden header viewer, so the unfixed
            // headers slide in step with the cells below them.
            _headerScrollViewer.ScrollToHorizontalOffset(_gridScrollViewer.HorizontalOffset);
        }

        private void OnFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_eventRunning)
            {
                return;
            }
            
            // Only CellWidthResolved or Width changes matter. Any such change on any field
            // re-checks every header column, not just the one for the sender.
            if (e.PropertyName != CellWidthResolvedPropertyName && e.PropertyName != "Width")
            {
                return;
            }

            foreach (var contentControl in _contentControlGrid.Keys)
            {
                var grid = _contentControlGrid[contentControl];
                var field = contentControl.Content as Field;
                if (field != null)
                {
                    var colDef = grid.ColumnDefinitions[Grid.GetColumn(contentControl)];
                    // A column that is already in pixels and equal to the resolved cell width is
                    // skipped. For example, a field resolved to 90 sets a 120-pixel column to 90
                    // and leaves a 90-pixel column alone.
                    if (colDef.Width.GridUnitType == GridUnitType.Pixel && Math.Abs(colDef.Width.Value - field.CellWidthResolved) < double.Epsilon)
                    {
                        continue;
                    }

                    colDef.Width = new GridLength(field.CellWidthResolved, GridUnitType.Pixel);
                }
            }

            _eventRunning = false;
        }

        /// <summary>
        /// Writes a header's new rendered width back into its Field as a pixel length, which is how
        /// dragging a header splitter resizes the data grid's cells.
        /// </summary>
        private void OnContentControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            _eventRunning = true;
            var contentControl = sender as ContentControl;
            if (contentControl != null)
            {
                var width = contentControl.ActualWidth;
                var field = contentControl.Content as Field;
                if (field != null)
                {
                    if (width < 0)
                    {
                        width = 0;
                    }

                    // The Field is only written when its width is unset, is not in pixels, or
                    // differs in value. For example, a header resized to 150 with a field at 140
                    // px becomes 150 px.
                    if (field.Width == null || 
                        field.Width.Value.UnitType != FieldLengthUnitType.Pixel || 
                        Math.Abs(field.Width.Value.Value - width) > double.Epsilon)
                    {
                        field.Width = new FieldLength(width, FieldLengthUnitType.Pixel);
                    }
                }
            }

            _eventRunning = false;
        }

        /// <summary>
        /// A null key or a key missing from the grid's layouts throws. A grid with no layouts yet
        /// returns quietly and leaves the current headers in place.
        /// </summary>
        private void CreateHeaders()
        {
            if (FieldLayoutKey == null)
            {
                throw new InvalidOperationException(FieldLayoutKeyMessage);
            }

            if (AssociatedXamDataGrid.FieldLayouts.Count <= 0)
            {
                return;
            }

            if (AssociatedXamDataGrid.FieldLayouts.Exists(FieldLayoutKey) == false)
            {
                throw new InvalidOperationException(FieldLayoutNotExistsMessage);
            }

            // Old headers are unhooked and removed before the layout is read, so a rebuild never
            // leaves stale columns or duplicate handlers.
            ClearHeaders();
            _fieldLayout = AssociatedXamDataGrid.FieldLayouts[FieldLayoutKey];

            AssociatedObject.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Math.Max(IndentationAmount, 0), GridUnitType.Pixel) });

            // With a single field, that field is forced unfixed and lands in the scrolling part.
            // Otherwise, fields tagged "Fixed" are pinned to the near edge, and the other fields
            // keep their current location.
            if (_fieldLayout.Fields.Count == 1)
            {
                _fieldLayout.Fields[0].FixedLocation = FixedFieldLocation.Unfixed;
            }
            else
            {
                foreach (var field in _fieldLayout.Fields)
                {
                    if (field.Tag != null && field.Tag.ToString() == "Fixed")
                    {
                        field.FixedLocation = FixedFieldLocation.FixedToNearEdge;
                    }
                }
            }

            // Despite its name, unfixedFields holds the near-edge fixed fields that get their own
            // columns in the outer grid, while fixedFields holds the unfixed ones that go into the
            // scrolling grid.
            var unfixedFields = _fieldLayout.Fields.Where(x => x.FixedLocation == FixedFieldLocation.FixedToNearEdge).ToList();
            var fixedFields = _fieldLayout.Fields.Where(x => x.FixedLocation == FixedFieldLocation.Unfixed).ToList();

            int index = 1;

            var fieldCount = unfixedFields.Count;
            foreach (var field in unfixedFields)
            {
                var contentControl = BuildContentControlForField(field);
                // Headers need an explicit, non-star width because its numeric value becomes a
                // pixel column width.
                if (field.Width == null || field.Width.Value.IsStar)
                    throw new InvalidOperationException(StarWidthMessage);

                AssociatedObject.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(field.Width.Value.Value, GridUnitType.Pixel),
                    MinWidth = field.CellMinWidthResolved
                }
                    );    
                
                Grid.SetColumn(contentControl, index);
                AssociatedObject.Children.Add(contentControl);
                _contentControlGrid.Add(contentControl, AssociatedObject);
                // The splitter in the last pinned column uses FixedGridSplitterStyle. For example,
                // with pinned fields A and B, A sits in column 1 with the normal style and B in
                // column 2 with the fixed style.
                InsertSplitterIntoGrid(AssociatedObject, index == fieldCount ? FixedGridSplitterStyle : GridSplitterStyle, index);
                index++;
            }

            _headerScrollViewer = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Hidden,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden
            };

            // The inner grid numbers its columns from 0 because it has no indentation column.
            var grid = new Grid();
            _headerScrollViewer.Content = grid;
            var innerIndex = 0;
            foreach (var field in fixedFields)
            {
                var contentControl = BuildContentControlForField(field);

                if (field.Width == null || field.Width.Value.IsStar)
                    throw new InvalidOperationException(StarWidthMessage);

                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(field.Width.Value.Value, GridUnitType.Pixel),
                    MinWidth = field.CellMinWidthResolved
                });

                Grid.SetColumn(contentControl, innerIndex);
                grid.Children.Add(contentControl);
                _contentControlGrid.Add(contentControl, grid);
                InsertSplitterIntoGrid(grid, GridSplitterStyle, innerIndex);
                innerIndex++;
            }

            // A trailing star column in the inner grid takes up any space left after the unfixed
            // headers.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // The scroll viewer goes in the column after the last pinned field. With one pinned
            // field that is column 2; with none it is column 1.
            AssociatedObject.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Grid.SetColumn(_headerScrollViewer, index);
            AssociatedObject.Children.Add(_headerScrollViewer);
        }

        /// <summary>
        /// Unhooks every header's field and size handlers before dropping them. Clearing the
        /// attached Grid's children also discards the scroll viewer and the inner grid inside it.
        /// </summary>
        private void ClearHeaders()
        {
            foreach (var contentControl in _contentControlGrid.Keys)
            {
                var field = contentControl.Content as Field;
                if (field != null)
                {
                    field.PropertyChanged -= OnFieldPropertyChanged;
                }

                contentControl.SizeChanged -= OnContentControlSizeChanged;
            }
            _contentControlGrid.Clear();
            AssociatedObject.Children.Clear();
            AssociatedObject.ColumnDefinitions.Clear();
        }

        /// <summary>
        /// Each header shows its Field through HeaderTemplate and is hooked both ways: field
        /// changes resize columns, and size changes update the field.
        /// </summary>
        private ContentControl BuildContentControlForField(Field field)
        {
            var cc = new ContentControl
            {
                Content = field,
                ContentTemplate = HeaderTemplate,
                MinWidth = 0
            };

            field.PropertyChanged += OnFieldPropertyChanged;
            cc.SizeChanged += OnContentControlSizeChanged;

            return cc;
        }

        /// <summary>
        /// The splitter shares the header's column rather than getting its own, so it is placed
        /// according to its style within that column.
        /// </summary>
        private void InsertSplitterIntoGrid(Grid grid, Style splitterStyle, int column)
        {
            var gridSplitter = new GridSplitter
            {
                Style = splitterStyle,
                Tag = "NoPersistence"
            };

            Grid.SetColumn(gridSplitter, column);

            grid.Children.Add(gridSplitter);
        }  
    }
}
