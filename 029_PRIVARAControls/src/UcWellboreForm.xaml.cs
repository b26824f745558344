/*
 * Places a fixed set of wellbore fields on a canvas in one of two hard-coded layouts, chosen by
 * the IsCompact dependency property. When IsCompact changes, its change callback runs
 * UpdateFormLayout, which sets the canvas size and each field's Canvas.Left and Canvas.Top. The
 * constructor also runs UpdateFormLayout once, after InitializeComponent has created the named
 * fields. MeasureOverride reports the same two fixed sizes, so those numbers must match the canvas
 * sizes set in UpdateFormLayout.
 */
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcWellboreForm.xaml
    /// </summary>
    public partial class UcWellboreForm : FormBuilderClass
    {
        #region "Dependency Properties"
        /// <summary>
        /// The default is false, so a new form starts in the wide layout. WPF calls the change
        /// callback only when the effective value actually changes, so leaving the default never
        /// triggers a layout pass.
        /// </summary>
        public static readonly DependencyProperty IsCompactProperty = DependencyProperty.Register("IsCompact", typeof(bool), typeof(UcWellboreForm), new UIPropertyMetadata(false, IsCompactPropertyChanged));
        
        /// <summary>
        /// XAML and bindings set the dependency property directly and skip this setter, so layout
        /// logic belongs in the callback rather than here.
        /// </summary>
        public bool IsCompact
        {
            get { return (bool)GetValue(IsCompactProperty); }
            set { SetValue(IsCompactProperty, value); }
        }
        private static void IsCompactPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The as-cast with a null check makes the callback do nothing if the sender is not a
            // UcWellboreForm.
            UcWellboreForm ucf = sender as UcWellboreForm;
            if (ucf != null)
                ucf.UpdateFormLayout();
        }
        #endregion

        /// <summary>
        /// InitializeComponent must run first, because UpdateFormLayout uses the named elements
        /// that it creates.
        /// </summary>
        public UcWellboreForm()
        {
            this.InitializeComponent();
            // The XAML gives the fields no places, so the wide layout is set here.
            UpdateFormLayout();
        }

        #region "Overrides"
        /// <summary>
        /// Ignores availableSize and returns a fixed desired size: 825 by 265 when compact, 1287 by
        /// 145 when wide.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (IsCompact)
                return new Size() { Width = 825, Height = 265 };
            else
                return new Size() { Width = 1287, Height = 145 };
        }
        #endregion

        /// <summary>
        /// The coordinates are double literals because Canvas.Left and Canvas.Top are double
        /// properties; passing a boxed int to SetValue would be rejected.
        /// </summary>
        private void UpdateFormLayout()
        {
            // Compact layout: three columns at Left 0, 200 and 400, in five rows at Top 46, 88,
            // 130, 174 and 220. The last row starts at 220 and leaves 45 of the 265 height.
            if (IsCompact)
            {
                // These two numbers must stay equal to the compact size returned by
                // MeasureOverride.
                LayoutCanvas.Width = 825;
                LayoutCanvas.Height = 265;

                // Nothing is placed above Top 46, so the band from 0 to 46 stays empty in this
                // layout.
                SpudDate.SetValue(Canvas.LeftProperty, 0.0);
                SpudDate.SetValue(Canvas.TopProperty, 46.0);

                PluggedDate.SetValue(Canvas.LeftProperty, 200.0);
                PluggedDate.SetValue(Canvas.TopProperty, 46.0);

                MTD.SetValue(Canvas.LeftProperty, 400.0);
                MTD.SetValue(Canvas.TopProperty, 46.0);

                TVD.SetValue(Canvas.LeftProperty, 0.0);
                TVD.SetValue(Canvas.TopProperty, 88.0);

                PBMTD.SetValue(Canvas.LeftProperty, 200.0);
                PBMTD.SetValue(Canvas.TopProperty, 88.0);

                PBTVD.SetValue(Canvas.LeftProperty, 400.0);
                PBTVD.SetValue(Canvas.TopProperty, 88.0);

                LateralLength.SetValue(Canvas.LeftProperty, 0.0);
                LateralLength.SetValue(Canvas.TopProperty, 130.0);

                HoleDirection.SetValue(Canvas.LeftProperty, 200.0);
                HoleDirection.SetValue(Canvas.TopProperty, 130.0);

                KBElevation.SetValue(Canvas.LeftProperty, 400.0);
                KBElevation.SetValue(Canvas.TopProperty, 130.0);

                GroundElevation.SetValue(Canvas.LeftProperty, 0.0);
                GroundElevation.SetValue(Canvas.TopProperty, 174.0);

                SurfaceHoleLat.SetValue(Canvas.LeftProperty, 200.0);
                SurfaceHoleLat.SetValue(Canvas.TopProperty, 174.0);

                SurfaceHoleLong.SetValue(Canvas.LeftProperty, 400.0);
                SurfaceHoleLong.SetValue(Canvas.TopProperty, 174.0);

                BottomHoleLat.SetValue(Canvas.LeftProperty, 0.0);
                BottomHoleLat.SetValue(Canvas.TopProperty, 220.0);

                BottomHoleLong.SetValue(Canvas.LeftProperty, 200.0);
                BottomHoleLong.SetValue(Canvas.TopProperty, 220.0);

                LongLatDatum.SetValue(Canvas.LeftProperty, 400.0);
                LongLatDatum.SetValue(Canvas.TopProperty, 220.0);
            }
            else
            {
                // Wide layout: columns every 200 from Left 0 to 1200, in three rows at Top 0, 46
                // and 92. LongLatDatum at 1200 leaves 87 of the 1287 width.
                LayoutCanvas.Width = 1287;
                LayoutCanvas.Height = 145;

                // Only SpudDate and PluggedDate use the top row, sitting at the right side at 800
                // and 1000.
                SpudDate.SetValue(Canvas.LeftProperty, 800.0);
                SpudDate.SetValue(Canvas.TopProperty, 0.0);

                PluggedDate.SetValue(Canvas.LeftProperty, 1000.0);
                PluggedDate.SetValue(Canvas.TopProperty, 0.0);

                // The field order differs between the layouts; for example, MTD moves from (400,
                // 46) in compact to (0, 46) here.
                MTD.SetValue(Canvas.LeftProperty, 0.0);
                MTD.SetValue(Canvas.TopProperty, 46.0);

                TVD.SetValue(Canvas.LeftProperty, 200.0);
                TVD.SetValue(Canvas.TopProperty, 46.0);

                PBMTD.SetValue(Canvas.LeftProperty, 400.0);
                PBMTD.SetValue(Canvas.TopProperty, 46.0);

                PBTVD.SetValue(Canvas.LeftProperty, 600.0);
                PBTVD.SetValue(Canvas.TopProperty, 46.0);

                LateralLength.SetValue(Canvas.LeftProperty, 800.0);
                LateralLength.SetValue(Canvas.TopProperty, 46.0);

                HoleDirection.SetValue(Canvas.LeftProperty, 1000.0);
                HoleDirection.SetValue(Canvas.TopProperty, 46.0);

                // The third row holds seven fields, from KBElevation at 0 to LongLatDatum at 1200.
                KBElevation.SetValue(Canvas.LeftProperty, 0.0);
                KBElevation.SetValue(Canvas.TopProperty, 92.0);

                GroundElevation.SetValue(Canvas.LeftProperty, 200.0);
                GroundElevation.SetValue(Canvas.TopProperty, 92.0);

                SurfaceHoleLat.SetValue(Canvas.LeftProperty, 400.0);
                SurfaceHoleLat.SetValue(Canvas.TopProperty, 92.0);

                SurfaceHoleLong.SetValue(Canvas.LeftProperty, 600.0);
                SurfaceHoleLong.SetValue(Canvas.TopProperty, 92.0);

                BottomHoleLat.SetValue(Canvas.LeftProperty, 800.0);
                BottomHoleLat.SetValue(Canvas.TopProperty, 92.0);

                BottomHoleLong.SetValue(Canvas.LeftProperty, 1000.0);
                BottomHoleLong.SetValue(Canvas.TopProperty, 92.0);

                LongLatDatum.SetValue(Canvas.LeftProperty, 1200.0);
                LongLatDatum.SetValue(Canvas.TopProperty, 92.0);
            }
        }

    }
}
