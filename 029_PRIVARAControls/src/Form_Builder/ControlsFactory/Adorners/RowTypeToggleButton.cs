/*
 * A button on a grid adorner that shows and cycles the sizing unit of one grid row. A binding to
 * the row's Height drives RowHeight, whose change callback swaps the icon. A click wraps every
 * row, has GridHandler switch the clicked row's unit, writes all rows back, and then refreshes the
 * adorner and the designer's grid info.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using PRIVARA.Controls.Windows.Handlers;

namespace PRIVARA.Controls.Form_Builder.ControlsFactory.Adorners
{
    public class RowTypeToggleButton : Button
    {
        private readonly RowDefinition _gridRow;
        private readonly GridAdorner _adorner;
        private readonly Grid _grid;

        /// <summary>
        /// Position of _gridRow within _grid.RowDefinitions, which tells GridHandler which wrapper
        /// to switch.
        /// </summary>
        private readonly int _gridRowIndex;

        /// <summary>
        /// Mirrors the row's declared Height through the binding set in the constructor, so the
        /// callback redraws the icon whenever that Height changes.
        /// </summary>
        public static readonly DependencyProperty RowHeightProperty = DependencyProperty.Register("RowHeight",
            typeof(GridLength), typeof(ColumnTypeToggleButton),
            new UIPropertyMetadata(default(GridLength), RowHeightChanged));

        public RowTypeToggleButton(RowDefinition gridRow, int rowIndex, GridAdorner adorner, Grid grid)
        {
            HorizontalContentAlignment = HorizontalAlignment.Center;
            VerticalContentAlignment = VerticalAlignment.Center;
            Cursor = Cursors.Hand;
            _adorner = adorner;
            _grid = grid;
            _gridRow = gridRow;
            _gridRowIndex = rowIndex;
            // Binding before the first InvalidateButton call means the initial icon already shows
            // the row's current Height.
            Binding binding = new Binding("Height")
            {
                Source = _gridRow
            };
            SetBinding(RowHeightProperty, binding);
            InvalidateButton();

            Effect = new System.Windows.Media.Effects.DropShadowEffect()
            {
                ShadowDepth = 3,
                Color = Colors.Gray
            };
        }

        public GridLength RowHeight
        {
            get => (GridLength)GetValue(RowHeightProperty);
            set => SetValue(RowHeightProperty, value);
        }

        private static void RowHeightChanged(DependencyObject s, DependencyPropertyChangedEventArgs args)
        {
            RowTypeToggleButton toggleButton = s as RowTypeToggleButton;
            toggleButton?.InvalidateButton();
        }

        /// <summary>
        /// The rendered height from the last layout pass, unlike RowHeight, which is the declared
        /// GridLength.
        /// </summary>
        public double ActualRowHeight
        {
            get
            {
                return _gridRow.ActualHeight;
            }
        }

        /// <summary>
        /// Chooses the icon brush: star, then auto, and anything else counts as pixel. Unlike the
        /// column button, this only swaps Content and leaves the adorner's layout to the click
        /// handler.
        /// </summary>
        private void InvalidateButton()
        {
            if (RowHeight.IsStar)
            {
                Content = new Rectangle()
                {
                    Height = 12,
                    Width = 12,
                    Fill = FindResource("GridLength-Star") as Brush,
                };
            }
            else if (RowHeight.IsAuto)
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
        }

        /// <summary>
        /// Cycles Star, then Pixel, then Auto, then Star again. For example, an Auto row becomes
        /// 1-based Star on one click, depending on what GridHandler assigns.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();

            // Builds one wrapper per row, in order, holding declared height, rendered height and
            // minimum height, so rows[i] lines up with RowDefinitions[i] on write-back.
            List<GridLengthWrapper> rows = _grid.RowDefinitions
                .Select(row => new GridLengthWrapper(row.Height, row.ActualHeight, row.MinHeight)).ToList();

            if (RowHeight.IsStar)
            {
                GridHandler.SwitchRowHeightUnit(rows, _gridRowIndex, GridUnitType.Pixel, _grid);
            }
            else if (RowHeight.IsAbsolute)
            {
                GridHandler.SwitchRowHeightUnit(rows, _gridRowIndex, GridUnitType.Auto, _grid);
            }
            else
            {
                GridHandler.SwitchRowHeightUnit(rows, _gridRowIndex, GridUnitType.Star, _grid);
            }

            // Every row is rewritten, because the handler may change rows other than the clicked
            // one. MinHeight survives only on Auto rows with a positive minimum; a Pixel row that
            // had MinHeight 30 ends with 0.
            for (int i = 0; i < _grid.RowDefinitions.Count; i++)
            {
                _grid.RowDefinitions[i].Height = rows[i].Length;
                if (rows[i].Length.GridUnitType == GridUnitType.Auto && rows[i].MinimumLength > 0)
                {
                    _grid.RowDefinitions[i].MinHeight = rows[i].MinimumLength;
                }
                else
                {
                    _grid.RowDefinitions[i].MinHeight = 0;
                }
            }

            // Refreshes the icon straight after the Height is rewritten.
            InvalidateButton();

            _adorner.InvalidateMeasure();
            _adorner.InvalidateVisual();
            _adorner.InvalidateArrange();

            // The designer rebuilds its grid data once the new heights are in place.
            _adorner.SurfaceViewModel.Designer.RepopulateGridInfo();
        }
    }
}
