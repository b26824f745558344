using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace PRIVARA.Controls.Assets.DesignTime
{
	/// <summary>
	///     Used to display a grid pattern over an area.
	///     Collapsed space does not show a matrix.
	/// </summary>
	public class Matrix : FrameworkElement
	{
		/// <summary>
		///     This is the absolute value of the statically defined limits
		///     for the cell height and width.  We are intentionally keeping
		///     it conservative here to allow for more values on a smaller canvas.
		///     This came into play when the VisualSurface had a zoom applied that
		///     is sometimes reflected as an extremely small surface.  When zooming
		///     in note that the grid has pixeleted a bit.  This seems like an
		///     acceptable tradeoff for seeing the grid when zoomed in.
		///     Zooming can make the surface smaller than our grid size, which can
		///     cause adjusting the grid size based on the size of the surface
		///     to fail.
		/// </summary>
		private const double MinimumCellSize = 10.0;

		/// <summary>
		/// Must be at least MinimumCellSize; smaller values fail validation and the set throws.
		/// </summary>
		public double CellHeight
		{
			get => (double)GetValue(CellHeightProperty);
			set => SetValue(CellHeightProperty, value);
		}

		public double CellWidth
		{
			get => (double)GetValue(CellWidthProperty);
			set => SetValue(CellWidthProperty, value);
		}

		public Brush Stroke
		{
			get => (Brush)GetValue(StrokeProperty);
			set => SetValue(StrokeProperty, value);
		}

		public double StrokeThickness
		{
			get => (double)GetValue(StrokeThicknessProperty);
			set => SetValue(StrokeThicknessProperty, value);
		}

		public DashStyle DashStyle
		{
			get => (DashStyle)GetValue(DashStyleProperty);
			set => SetValue(DashStyleProperty, value);
		}

		public bool SnapToGrid
		{
			get => (bool)GetValue(SnapToGridProperty);
			set => SetValue(SnapToGridProperty, value);
		}

		public KeyboardNavigationMode TabNavigation
		{
			// An unset or null value reads as Local.
			get => ((KeyboardNavigationMode?)GetValue(KeyboardNavigation.TabNavigationProperty)).GetValueOrDefault(KeyboardNavigationMode.Local);
			set => SetValue(KeyboardNavigation.TabNavigationProperty, value);
		}

		public int KeyboardTabIndex
		{
			// An unset or null value reads as zero.
			get => ((int?)GetValue(KeyboardNavigation.TabIndexProperty)).GetValueOrDefault();
			set => SetValue(KeyboardNavigation.TabIndexProperty, value);
		}

		public bool CanBeTabbed
		{
			get
			{
				// These flags read as false when the attached property is unset or null.
				var a = GetValue(PRIVARA.Controls.DesignTime.CanBeTabbedProperty);
				return a != null && (bool)a;
			}
			set => SetValue(PRIVARA.Controls.DesignTime.CanBeTabbedProperty, value);
		}

		public bool CanBeMoved
		{
			get
			{
				var a = GetValue(PRIVARA.Controls.DesignTime.CanBeMovedProperty);
				return a != null && (bool)a;
			}
			set => SetValue(PRIVARA.Controls.DesignTime.CanBeMovedProperty, value);
		}

		public bool CanBeAdorned
		{
			get
			{
				var a = GetValue(PRIVARA.Controls.DesignTime.CanBeAdornedProperty);
				return a != null && (bool)a;
			}
			set => SetValue(PRIVARA.Controls.DesignTime.CanBeAdornedProperty, value);
		}

		public bool IsTabSet
		{
			get
			{
				var a = GetValue(PRIVARA.Controls.DesignTime.IsTabSetProperty);
				return a != null && (bool)a;
			}
			set => SetValue(PRIVARA.Controls.DesignTime.IsTabSetProperty, value);
		}

		public string TabNumber
		{
			get
			{
				var a = GetValue(PRIVARA.Controls.DesignTime.TabNumberProperty);
				// Null and empty both read back as an empty string, never null.
				if (!string.IsNullOrEmpty((string)a))
				{
					return (string)a;
				}

				return string.Empty;
			}
			set => SetValue(PRIVARA.Controls.DesignTime.TabNumberProperty, value);
		}

		public bool CanBeResized
		{
			get
			{
				var a = GetValue(PRIVARA.Controls.DesignTime.CanBeResizedProperty);
				return a != null && (bool)a;
			}
			set => SetValue(PRIVARA.Controls.DesignTime.CanBeResizedProperty, value);
		}

		/// <summary>
		///     This method is used when an attached property has been changed
		///     that should impact the presentation of the control.
		///     In this case, it causes the visual aspects of the control to
		///     be re-rendered.
		/// </summary>
		/// <param name="o"></param>
		/// <param name="e"></param>
		private static void VisualPropertyChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			(o as Matrix).InvalidateVisual();
		}

		/// <summary>
		///     Method checks to see whether the cell size adheres to the specified
		///     minimum cell size.
		/// </summary>
		/// <param name="target">The target size.</param>
		/// <returns></returns>
		private static bool CellSizeValidateCallback(object target)
		{
			// Applies to both cell dimensions, so 10.0 is accepted and 9.9 is rejected.
			return (double)target >= MinimumCellSize;
		}

		/// <summary>
		///     Renders a grid onto the specified surface area, respecting
		///     the specified cell stroke color, dash style and thickness.
		/// </summary>
		/// <param name="drawingContext">The context.</param>
		protected override void OnRender(DrawingContext drawingContext)
		{
			// A zero or negative thickness draws nothing, which is the default because
			// StrokeThickness starts at 0.0.
			if (StrokeThickness <= 0)
			{
				return;
			}

			// Ceiling rounds up so a partial cell at the edge still gets its line; a height of 25
			// with cells of 10 gives 3 rows.
			var numberOfRows = (int)System.Math.Ceiling(RenderSize.Height / CellHeight);
			var numberOfCols = (int)System.Math.Ceiling(RenderSize.Width / CellWidth);
			var pen = new Pen(Stroke, StrokeThickness) { DashStyle = DashStyle };

			// The loop is inclusive so the closing line is drawn too: 3 rows give 4 horizontal
			// lines, at 0, 10, 20 and 30.
			for (var numberOfCol = 0; numberOfCol <= numberOfCols; numberOfCol++)
			{
				drawingContext.DrawLine(pen, new Point(numberOfCol * CellWidth, 0), new Point(numberOfCol * CellWidth, RenderSize.Height));
			}

			for (var numberOfRow = 0; numberOfRow <= numberOfRows; numberOfRow++)
			{
				drawingContext.DrawLine(pen, new Point(0, numberOfRow * CellHeight), new Point(RenderSize.Width, numberOfRow * CellHeight));
			}
		}

		/// <summary>
		/// Changes to cell size and stroke properties trigger a re-render; SnapToGrid does not.
		/// </summary>
		public static readonly DependencyProperty CellHeightProperty = DependencyProperty.Register(nameof(CellHeight), typeof(double), typeof(Matrix), new UIPropertyMetadata(10.0, VisualPropertyChangedCallback), CellSizeValidateCallback);
		public static readonly DependencyProperty CellWidthProperty = DependencyProperty.Register(nameof(CellWidth), typeof(double), typeof(Matrix), new UIPropertyMetadata(10.0, VisualPropertyChangedCallback), CellSizeValidateCallback);
		public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(nameof(Stroke), typeof(Brush), typeof(Matrix), new UIPropertyMetadata(System.Windows.Media.Brushes.Transparent, VisualPropertyChangedCallback));
		public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(Matrix), new UIPropertyMetadata(0.0, VisualPropertyChangedCallback));
		public static readonly DependencyProperty DashStyleProperty = DependencyProperty.Register(nameof(DashStyle), typeof(DashStyle), typeof(Matrix), new UIPropertyMetadata(new DashStyle(), VisualPropertyChangedCallback));
		public static readonly DependencyProperty SnapToGridProperty = DependencyProperty.Register(nameof(SnapToGrid), typeof(bool), typeof(Matrix), new UIPropertyMetadata(false));
	}
}
