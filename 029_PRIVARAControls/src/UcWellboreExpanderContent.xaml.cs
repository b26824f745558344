/*
 * Switches a wellbore entry form and a completion form between two canvas arrangements: a wide,
 * short one and a narrower, taller one. Setting IsCompact fires its change callback, which resizes
 * LayoutCanvas and moves both forms. MeasureOverride reports the matching fixed size.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls
{

	/// <summary>
	/// Interaction logic for UcWellboreExpanderContent.xaml
	/// Entry/Edit Wellbore Form
	/// </summary>
	public partial class UcWellboreExpanderContent : FormBuilderClass
	{
		public UcWellboreExpanderContent()
		{
			this.InitializeComponent();
		}

		#region public properties
		public bool IsCompact
		{
			get { return (bool)GetValue(IsCompactProperty); }
			set { SetValue(IsCompactProperty, value); }
		}

		public static readonly DependencyProperty IsCompactProperty =
			DependencyProperty.Register(nameof(IsCompact), typeof(bool), typeof(UcWellboreExpanderContent),
			new UIPropertyMetadata(false, IsCompactPropertyChanged));

		/// <summary>
		/// WPF calls this only when the effective value changes. Leaving the default false
		/// therefore never runs UpdateFormLayout, so code applies the inline positions only after
		/// IsCompact goes from true back to false.
		/// </summary>
		private static void IsCompactPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is UcWellboreExpanderContent elm)
			{
				elm.UpdateFormLayout();
			}
		} 
		#endregion

		/// <summary>
		/// Ignores availableSize and returns the same fixed sizes that UpdateFormLayout gives
		/// LayoutCanvas, so the two sets of numbers must be changed together.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			if (!IsCompact)
			{
				//one line 
				return new Size
				{
					Height = 245,
					Width = 1287
				};
			}
			//two lines
			return new Size
			{
				Height = 413,
				Width = 825
			};
		}

		#region Methods
		private void UpdateFormLayout()
		{
			const double StackedHeight = 413;
			const double InlineHeight = 245;
			const double StackedWidth = 825;
			const double InlineWidth = 1287;
			if (IsCompact)
			{
				LayoutCanvas.Width = StackedWidth;
				LayoutCanvas.Height = StackedHeight;

				WellboreForm.SetValue(Canvas.LeftProperty, 0d);
				WellboreForm.SetValue(Canvas.TopProperty, 0d);
				CompletionForm.SetValue(Canvas.LeftProperty, 0d);
				// Stacked: the completion form starts 270 down, leaving 143 of the 413 height
				// below it.
				CompletionForm.SetValue(Canvas.TopProperty, 270d);
				return;
			}
			LayoutCanvas.Width = InlineWidth;
			LayoutCanvas.Height = InlineHeight;
			WellboreForm.SetValue(Canvas.LeftProperty, 0d);
			WellboreForm.SetValue(Canvas.TopProperty, 0d);
			CompletionForm.SetValue(Canvas.LeftProperty, 0d);
			// Inline: the completion form starts 146 down, inside the 245 height.
			CompletionForm.SetValue(Canvas.TopProperty, 146d); 
		}
		#endregion
	}
}
