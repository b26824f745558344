/*
 * Code-behind for a form that switches one grid between two layouts according to the IsCompact
 * dependency property. A change to IsCompact runs the static change callback, which calls
 * UpdateFormLayout on that instance. In compact mode the method sizes columns Col4 and Col5 to
 * Auto and moves the LowerPerf, TubingDiameter and FracProppant panels into row 1, columns 0 to 2.
 * In normal mode it gives the columns fixed widths of 200 and 148 and puts the panels back in row
 * 0, columns 3 to 5. The callback does not run for the default value false, so until IsCompact
 * changes, the layout is whatever the markup defines.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls
{
    public partial class UcCompletionFormOld
    {
        public UcCompletionFormOld()
        {
            InitializeComponent();
        }

        public bool IsCompact
        {
            get => (bool)GetValue(IsCompactProperty);
            set => SetValue(IsCompactProperty, value);
        }

        /// <summary>
        /// Registered with a default of false and a change callback, so the layout only updates
        /// when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty IsCompactProperty =
            DependencyProperty.Register("IsCompact", typeof(bool), typeof(UcCompletionFormOld),
                new UIPropertyMetadata(false, IsCompactPropertyChanged));

        /// <summary>
        /// Ignores senders of any other type; for this form it applies the layout that matches the
        /// new IsCompact value.
        /// </summary>
        private static void IsCompactPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is UcCompletionFormOld form)
            {
                form.UpdateFormLayout();
            }
        }

        private void UpdateFormLayout()
        {
            if (IsCompact)
            {
                // Col4 already being Auto is taken to mean the compact layout is in place, so
                // nothing is reapplied; Col5 is not checked.
                if (Col4.Width.IsAuto)
                    return;

                // Set up the grid as a compact layout
                Col4.Width = new GridLength(1, GridUnitType.Auto);
                Col5.Width = new GridLength(1, GridUnitType.Auto);

                // select the panels to be laid out
                Grid.SetRow(LowerPerf, 1);
                Grid.SetRow(TubingDiameter, 1);
                Grid.SetRow(FracProppant, 1);

                // Columns 0, 1 and 2 in row 1 place the three panels side by side beneath the
                // first row.
                Grid.SetColumn(LowerPerf, 0);
                Grid.SetColumn(TubingDiameter, 1);
                Grid.SetColumn(FracProppant, 2);
            }
            else
            {
                // A Col4 with an absolute width of 200, compared through Utils.NumberEquals, marks
                // the normal layout as already applied.
                if (Col4.Width.IsAbsolute && Utils.NumberEquals(Col4.Width.Value, 200))
                    return;

                // Set up the grid as a normal layout
                Col4.Width = new GridLength(200);
                Col5.Width = new GridLength(148);

                // select the panels to be laid out
                Grid.SetRow(LowerPerf, 0);
                Grid.SetRow(TubingDiameter, 0);
                Grid.SetRow(FracProppant, 0);

                // Columns 3, 4 and 5 put the panels back into the first row.
                Grid.SetColumn(LowerPerf, 3);
                Grid.SetColumn(TubingDiameter, 4);
                Grid.SetColumn(FracProppant, 5);
            }
        }
    }
}
