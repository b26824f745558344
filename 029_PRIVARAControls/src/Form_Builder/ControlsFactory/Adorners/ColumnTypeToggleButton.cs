/*
 * A small button on a grid adorner that shows and cycles the sizing unit of one grid column. A
 * binding to the column's Width feeds the ColumnWidth dependency property, and its change callback
 * redraws the icon and asks the adorner to lay itself out again. A click copies every column into
 * wrappers, has GridHandler switch the clicked column's unit, and writes the wrappers back to all
 * columns. It then refreshes the adorner and the designer's grid info.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using PRIVARA.Core.Extensions;
using PRIVARA.Controls.Windows.Handlers;

namespace PRIVARA.Controls.Form_Builder.ControlsFactory.Adorners
{
    public class ColumnTypeToggleButton : Button
    {
        private readonly ColumnDefinition _gridColumn;
        private readonly GridAdorner _adorner;
        private readonly Grid _grid;
        /// <summary>
        /// Position of _gridColumn within _grid.ColumnDefinitions, which tells GridHandler which
        /// wrapper in the list to switch.
        /// </summary>
        private readonly int _gridColumnIndex;

        /// <summary>
        /// Mirrors the column's declared Width through the binding set in the constructor, so the
        /// change callback keeps the icon in step with the column even when something else edits
        /// the width.
        /// </summary>
        public static readonly DependencyProperty ColumnWidthProperty = DependencyProperty.Register("ColumnWidth",
            typeof(GridLength), typeof(ColumnTypeToggleButton),
            new UIPropertyMetadata(default(GridLength), ColumnWidthChanged));

        public ColumnTypeToggleButton(ColumnDefinition gridColumn, int columnIndex, GridAdorner adorner, Grid grid)
        {
            HorizontalContentAlignment = HorizontalAlignment.Center;
            VerticalContentAlignment = VerticalAlignment.Center;
            Cursor = Cursors.Hand;
            _adorner = adorner;
            _grid = grid;
            _gridColumn = gridColumn;
            _gridColumnIndex = columnIndex;
            // The binding is set before InvalidateButton runs, so the first icon shows the
            // column's current Width rather than the property default.
            Binding binding = new Binding("Width")
            {
                Source = _gridColumn
            };
            SetBinding(ColumnWidthProperty, binding);
            InvalidateButton();

            Effect = new System.Windows.Media.Effects.DropShadowEffect()
            {
                ShadowDepth = 3,
                Color = Colors.Gray
            };
        }

        public GridLength ColumnWidth
        {
            get => (GridLength)GetValue(ColumnWidthProperty);
            set => SetValue(ColumnWidthProperty, value);
        }

        private static void ColumnWidthChanged(DependencyObject s, DependencyPropertyChangedEventArgs args)
        {
            ColumnTypeToggleButton toggleButton = s as ColumnTypeToggleButton;
            toggleButton?.InvalidateButton();
        }

        /// <summary>
        /// The rendered width from the last layout pass, unlike ColumnWidth, which is the declared
        /// GridLength.
        /// </summary>
        public double ActualColumnWidth
        {
            get
            {
                return _gridColumn.ActualWidth;
            }
        }

        /// <summary>
        /// Picks the icon brush by unit: star, then auto, and anything else counts as pixel.
        /// FindResource searches from this button upward and throws if a GridLength-* key can't be
        /// found.
        /// </summary>
        private void InvalidateButton()
        {
            if (ColumnWidth.IsStar)
            {
                Content = new Rectangle()
                {
                    Height = 12,
                    Width = 12,
                    Fill = FindResource("GridLength-Star") as Brush,
                };
            }
            else if (ColumnWidth.IsAuto)
            {
                Content = new Rectangle()
                {
                    Height = 12,
                    Width = 12,
                    Fill = FindResource("GridLength-Auto") as Brush,
                };
            }
            else
            {
                Content = new Rectangle()
                {
                    Height = 12,
                    Width = 12,
                    Fill = FindResource("GridLength-Pixel") as Brush,
                };
            }

            // This runs on every Width change and also from the constructor, so the adorner lays
            // itself out again whenever the column's unit or size changes.
            _adorner.InvalidateAdornerLayout();
        }

        /// <summary>
        /// Cycles the unit Star, then Pixel, then Auto, then back to Star. For example, a 2* column
        /// becomes Pixel, a second click makes it Auto and a third makes it Star again.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();

            // Builds one wrapper per column, in order, holding the declared width, the rendered
            // width and the minimum width, so index i matches ColumnDefinitions[i] on write-back.
            List<GridLengthWrapper> columns = _grid.ColumnDefinitions
                .Select(column => new GridLengthWrapper(column.Width, column.ActualWidth, column.MinWidth)).ToList();

            if (ColumnWidth.IsStar)
            {
                GridHandler.SwitchColumnWidthUnit(columns, _gridColumnIndex, GridUnitType.Pixel, _grid);
            }
            else if (ColumnWidth.IsAbsolute)
            {
                GridHandler.SwitchColumnWidthUnit(columns, _gridColumnIndex, GridUnitType.Auto, _grid);
            }
            else
            {
                GridHandler.SwitchColumnWidthUnit(columns, _gridColumnIndex, GridUnitType.Star, _grid);
            }

            // Writes the wrappers back to every column, not only the clicked one, because the
            // handler works on the whole list. MinWidth is kept only for Auto columns with a
            // positive minimum and is reset to 0 otherwise, so a column switched to Star with
            // MinWidth 40 ends with MinWidth 0.
            for (int i = 0; i < _grid.ColumnDefinitions.Count; i++)
            {
                _grid.ColumnDefinitions[i].Width = columns[i].Length;
                if (columns[i].Length.GridUnitType == GridUnitType.Auto && columns[i].MinimumLength > 0)
                {
                    _grid.ColumnDefinitions[i].MinWidth = columns[i].MinimumLength;
                }
                else
                {
                    _grid.ColumnDefinitions[i].MinWidth = 0;
                }
            }

            // Redraws the icon right away, now that the Width has been rewritten.
            InvalidateButton();

            _adorner.InvalidateMeasure();
            _adorner.InvalidateVisual();
            _adorner.InvalidateArrange();

            // Lets the designer rebuild its grid data after the column widths have changed.
            _adorner.SurfaceViewModel.Designer.RepopulateGridInfo();
        }
    }
}
