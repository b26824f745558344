/*
 * Draws a border around a XamDataGrid selection and places a small drag thumb at its bottom-right
 * corner, on a layer above the grid. Callers supply the selection and visible-area rectangles
 * through two delegates, which ArrangeOverride and OnRender both call, so both must be set before
 * the first layout pass. The thumb is the only visual child, while the border is drawn directly in
 * OnRender. Both passes apply the same right-edge trim so the thumb and border stay aligned.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors.Events;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Behaviors.IGGrid {
	public class GridDragFillAdorner : Adorner {
		private const double ThinLineWeight = 0.5;
		private const double BoldLineWeight = 2;
		private const double ThumbWidth = 7;

		private readonly XamDataGrid _dataGrid;
		private readonly VisualCollection _elements;
		private readonly Pen _adornerPen;

		public GridDragFillAdorner(XamDataGrid adornedElement) : base(adornedElement) {
			_dataGrid = adornedElement;
			var barsBrush = adornedElement.TryFindResource("MainAccentBrush") as Brush;
			if (barsBrush == null) {
				// If the resource is missing and this conversion fails, the brush stays null and
				// the pen is created without one.
				if (ColorConverter.ConvertFromString("#FF8D9934") is Color color) {
					barsBrush = new SolidColorBrush(color);
				}
			}
			_elements = new VisualCollection(this);
			DragHandle = new Thumb {
				Style = adornedElement.TryFindResource("GridDragHandlerThumbStyle") as Style,
				Width = ThumbWidth,
				Height = ThumbWidth
			};
			_elements.Add(DragHandle);
			_adornerPen = new Pen(barsBrush, BoldLineWeight);
		}

		public Thumb DragHandle { get; private set; }
		public Func<Rect> GetSelectionBounds { get; set; }
		public Func<Rect> GetClippedBounds { get; set; }

		public bool UseBoldLine {
			get => _adornerPen != null && _adornerPen.Thickness.NumberEquals(BoldLineWeight);
			set {
				// Thickness changes only when the requested state differs from the current one.
				if (_adornerPen != null && value != UseBoldLine) {
					_adornerPen.Thickness = value ? BoldLineWeight : ThinLineWeight;
				}
			}
		}


		protected override int VisualChildrenCount {
			get { return _elements.Count; }
		}

		protected override Visual GetVisualChild(int index) {
			return _elements[index];
		}

		protected override Size ArrangeOverride(Size finalSize) {
			var bounds = GetSelectionBounds();
			if (!bounds.IsEmpty && bounds.Width > 0 && bounds.Height > 0) {
				var clip = GetClippedBounds();
				AdjustFarRightBounds(ref clip, ref bounds);
				// Puts the thumb over the corner, overhanging it by 3; a selection whose Right is
				// 100 gives X = 96, so the thumb spans 96 to 103.
				bounds.X = bounds.Right - ThumbWidth + 3;
				bounds.Y = bounds.Bottom - ThumbWidth + 3;
				bounds.Width = ThumbWidth;
				bounds.Height = ThumbWidth;
				// A zero size hides the thumb when it falls outside the visible area, but an empty
				// clip leaves it shown.
				if (!clip.IsEmpty && !bounds.IntersectsWith(clip)) {
					bounds.Width = 0;
					bounds.Height = 0;
				}
			}
			DragHandle.Arrange(bounds);

			return base.ArrangeOverride(finalSize);
		}

		protected override void OnRender(DrawingContext drawingContext) {
			var bounds = GetSelectionBounds();
			if (!bounds.IsEmpty && bounds.Width > 0 && bounds.Height > 0) {
				var clip = GetClippedBounds();
				// An empty visible area skips drawing the border entirely, although
				// ArrangeOverride still places the thumb.
				if (clip.IsEmpty) {
					return;
				}
				AdjustFarRightBounds(ref clip, ref bounds);
				drawingContext.PushClip(new RectangleGeometry(clip));
				drawingContext.DrawRectangle(null, _adornerPen, bounds);
				drawingContext.Pop();
			}
		}

		private void AdjustFarRightBounds(ref Rect clip, ref Rect bounds) {
			// Because of some rendering reason, when the last column is selected and in view it eats into
			// the selection rectangle - essentially it's an issue with the XamDataPresenter.CreateClippingGeometry method
			// not taking into account some columns that might be hidden to the user
			if (bounds.Right < clip.Right + 1 && bounds.Right > clip.Right - 1) {
				// With a right margin of 0 the width shrinks by 2, clamped at zero; a margin of 2
				// or more leaves it unchanged.
				var gridMargin = 2.0 - _dataGrid.Margin.Right;
				if (gridMargin > 0) {
					bounds = new Rect(bounds.X, bounds.Y, Math.Max(0, bounds.Width - gridMargin), bounds.Height);
				}

			}
		}
	}
}
