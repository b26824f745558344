/*
 * Hosts a completion form whose fields sit on a canvas that switches between two fixed
 * arrangements. Setting IsCompact fires a change callback that repositions five child controls and
 * resizes the canvas. MeasureOverride reports the matching fixed size, so the parent layout
 * reserves the same space the canvas now fills.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    public partial class UcCompletionForm
    {
        /// <summary>
        /// Defaults to false. WPF calls IsCompactPropertyChanged only when the effective value
        /// changes, so assigning false to a control that is still at the default does not call
        /// UpdateFormLayout.
        /// </summary>
        public static readonly DependencyProperty IsCompactProperty = DependencyProperty.Register("IsCompact", typeof(bool), typeof(UcCompletionForm), new UIPropertyMetadata(false, IsCompactPropertyChanged));

        public bool IsCompact
        {
            get => (bool)GetValue(IsCompactProperty);
            set => SetValue(IsCompactProperty, value);
        }

        private static void IsCompactPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The pattern check skips any other sender type; for this control it always passes.
            if (sender is UcCompletionForm ucForm) ucForm.UpdateFormLayout();
        }

        public UcCompletionForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ignores availableSize and returns a size fixed by the mode, so the control never shrinks
        /// to fit its parent. Keep these numbers equal to the canvas sizes set in UpdateFormLayout.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (!IsCompact)
                return new()
                {
                    Height = 100,
                    Width = 1287
                };

            // Compact mode is narrower and taller because it moves fields onto an extra row.
            return new()
            {
                Height = 145,
                Width = 825
            };
        }

        // ReSharper disable InconsistentNaming
        private void UpdateFormLayout()
        {
            // Compact mode uses rows 46 units apart. LowerPerf, TubingDiameter and FracProppant
            // leave the top row at x 600, 800 and 1000, and fill y 46 at x 0, 200 and 400. The
            // pressure and temperature fields drop from y 46 to y 92. The result is 825 by 145
            // instead of 1287 by 100.
            if (IsCompact)
            {
                LayoutCanvas.Width = 825;
                LayoutCanvas.Height = 145;

                // Literals are written as doubles (0.0, 46.0) because Canvas.Left and Canvas.Top
                // are double properties, and SetValue throws on a boxed int.
                LowerPerf.SetValue(Canvas.LeftProperty, 0.0);
                LowerPerf.SetValue(Canvas.TopProperty, 46.0);

                TubingDiameter.SetValue(Canvas.LeftProperty, 200.0);
                TubingDiameter.SetValue(Canvas.TopProperty, 46.0);

                FracProppant.SetValue(Canvas.LeftProperty, 400.0);
                FracProppant.SetValue(Canvas.TopProperty, 46.0);

                ReserviorPressure.SetValue(Canvas.LeftProperty, 0.0);
                ReserviorPressure.SetValue(Canvas.TopProperty, 92.0);

                ReserviorTemperature.SetValue(Canvas.LeftProperty, 200.0);
                ReserviorTemperature.SetValue(Canvas.TopProperty, 92.0);
            }
            else
            {
                LayoutCanvas.Width = 1287;
                LayoutCanvas.Height = 100;

                LowerPerf.SetValue(Canvas.LeftProperty, 600.0);
                LowerPerf.SetValue(Canvas.TopProperty, 0.0);

                TubingDiameter.SetValue(Canvas.LeftProperty, 800.0);
                TubingDiameter.SetValue(Canvas.TopProperty, 0.0);

                FracProppant.SetValue(Canvas.LeftProperty, 1000.0);
                FracProppant.SetValue(Canvas.TopProperty, 0.0);

                ReserviorPressure.SetValue(Canvas.LeftProperty, 0.0);
                ReserviorPressure.SetValue(Canvas.TopProperty, 46.0);

                ReserviorTemperature.SetValue(Canvas.LeftProperty, 200.0);
                ReserviorTemperature.SetValue(Canvas.TopProperty, 46.0);
            }
        }
        // ReSharper restore InconsistentNaming
    }
}
