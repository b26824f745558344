/*
 * Moves fifteen wellbore field controls between two grid arrangements: a compact one of three
 * columns over rows 1 to 5, and a wide one over rows 0 to 2 using up to seven columns. Setting
 * IsCompact runs the change callback, which calls UpdateFormLayout. The width of Col4 acts as the
 * marker for which arrangement is in place, so the method can return early without reassigning
 * anything.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls
{
	/// <summary>
	/// Interaction logic for UcWellboreFormOld.xaml
	/// Form displaying wellbore properties
	/// </summary>
	public partial class UcWellboreFormOld : FormBuilderClass
	{
		public UcWellboreFormOld()
		{
			InitializeComponent();
		} 

		public bool IsCompact
		{
			get { return (bool)GetValue(IsCompactProperty); }
			set { SetValue(IsCompactProperty, value); }
		}
		public static readonly DependencyProperty IsCompactProperty =
			DependencyProperty.Register(nameof(IsCompact), typeof(bool), typeof(UcWellboreFormOld),
			new UIPropertyMetadata(false, IsCompactPropertyChanged));
		/// <summary>
		/// Runs only on an actual value change, so the default false never triggers a layout pass
		/// at construction.
		/// </summary>
		private static void IsCompactPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is UcWellboreFormOld elm)
			{
				elm.UpdateFormLayout();
			}
		}

		#region Methods
		private void UpdateFormLayout()
		{

			if (IsCompact)
			{
				// An Auto width on Col4 is taken to mean the compact arrangement is already
				// applied, and every reassignment below is skipped.
				if (Col4.Width.IsAuto) return;//already compact
				//reassign widths
				Col4.Width = new GridLength(1, GridUnitType.Auto);
				Col5.Width = new GridLength(1, GridUnitType.Auto);
				//reassign row/columns
				Grid.SetRow(SpudDate, 1);
				Grid.SetRow(PluggedDate, 1);
				Grid.SetRow(MTD, 1);
				Grid.SetRow(TVD, 2);
				Grid.SetRow(PBMTD, 2);
				Grid.SetRow(PBTVD, 2);
				Grid.SetRow(LateralLength, 3);
				Grid.SetRow(HoleDirection, 3);
				Grid.SetRow(KBElevation, 3);
				Grid.SetRow(GroundElevation, 4);
				Grid.SetRow(SurfaceHoleLat, 4);
				Grid.SetRow(SurfaceHoleLong, 4);
				Grid.SetRow(BottomHoleLat, 5);
				Grid.SetRow(BottomHoleLong, 5);
				Grid.SetRow(LongLatDatum, 5);

				Grid.SetColumn(SpudDate, 0);
				Grid.SetColumn(PluggedDate, 1);
				Grid.SetColumn(MTD, 2);
				Grid.SetColumn(TVD, 0);
				Grid.SetColumn(PBMTD, 1);
				Grid.SetColumn(PBTVD, 2);
				Grid.SetColumn(LateralLength, 0);
				Grid.SetColumn(HoleDirection, 1);
				Grid.SetColumn(KBElevation, 2);
				Grid.SetColumn(GroundElevation, 0);
				Grid.SetColumn(SurfaceHoleLat, 1);
				Grid.SetColumn(SurfaceHoleLong, 2);
				Grid.SetColumn(BottomHoleLat, 0);
				Grid.SetColumn(BottomHoleLong, 1);
				Grid.SetColumn(LongLatDatum, 2);
				return;
			}
			else
			{
				// Only an absolute width matching 200, compared with a 1e-12 tolerance, counts as
				// already wide. An Auto or star width falls through and the wide arrangement is
				// reapplied.
				if (Col4.Width.IsAbsolute)
				{
					if (Utils.NumberEquals(Col4.Width.Value, 200d, 1e-12)) return;//already wide
				}
				//reassign widths
				Col4.Width = new GridLength(200d);
				Col5.Width = new GridLength(148d);

				// Wide: SpudDate and PluggedDate sit in row 0 at columns 3 and 4. MTD through
				// HoleDirection fill row 1 at columns 0 to 5, and KBElevation through LongLatDatum
				// fill row 2 at columns 0 to 6.
				Grid.SetRow(SpudDate, 0);
				Grid.SetRow(PluggedDate, 0);
				Grid.SetRow(MTD, 1);
				Grid.SetRow(TVD, 1);
				Grid.SetRow(PBMTD, 1);
				Grid.SetRow(PBTVD, 1);
				Grid.SetRow(LateralLength, 1);
				Grid.SetRow(HoleDirection, 1);
				Grid.SetRow(KBElevation, 2);
				Grid.SetRow(GroundElevation, 2);
				Grid.SetRow(SurfaceHoleLat, 2);
				Grid.SetRow(SurfaceHoleLong, 2);
				Grid.SetRow(BottomHoleLat, 2);
				Grid.SetRow(BottomHoleLong, 2);
				Grid.SetRow(LongLatDatum, 2);

				Grid.SetColumn(SpudDate, 3);
				Grid.SetColumn(PluggedDate, 4);
				Grid.SetColumn(MTD, 0);
				Grid.SetColumn(TVD, 1);
				Grid.SetColumn(PBMTD, 2);
				Grid.SetColumn(PBTVD, 3);
				Grid.SetColumn(LateralLength, 4);
				Grid.SetColumn(HoleDirection, 5);
				Grid.SetColumn(KBElevation, 0);
				Grid.SetColumn(GroundElevation, 1);
				Grid.SetColumn(SurfaceHoleLat, 2);
				Grid.SetColumn(SurfaceHoleLong, 3);
				Grid.SetColumn(BottomHoleLat, 4);
				Grid.SetColumn(BottomHoleLong, 5);
				Grid.SetColumn(LongLatDatum, 6);

			}
		}
		#endregion
	}
}
