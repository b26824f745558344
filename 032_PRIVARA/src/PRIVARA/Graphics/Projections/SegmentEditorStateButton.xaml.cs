/*
 * Code-behind for a three-way switch that maps the nullable bool SelectionState onto left, middle
 * and right radio buttons. Setting the property, whether by binding or by a button click, runs
 * OnSelectionStateChanged, which checks the matching button: null the middle, true the right,
 * false the left.
 */
#region

using System.Windows;
using System.Windows.Controls;

#endregion

namespace PRIVARA.Graphics.Projections {
    public partial class SegmentEditorStateButton : UserControl {
        /// <summary>
        /// The default is null; WPF does not run the change callback for the default value, so this
        /// code checks no button until the property is first set.
        /// </summary>
        public static readonly DependencyProperty SelectionStateProperty =
            DependencyProperty.Register("SelectionState", typeof(bool?), typeof(SegmentEditorStateButton),
                new PropertyMetadata(null, OnSelectionStateChanged));

        public SegmentEditorStateButton() => InitializeComponent();

        public bool? SelectionState {
            get => (bool?)GetValue(SelectionStateProperty);
            set => SetValue(SelectionStateProperty, value);
        }

        private static void OnSelectionStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (!(d is SegmentEditorStateButton view))
                return;

            view.UpdateSelection();
        }

        private void UpdateSelection() {
            if (SelectionState == null)
                MiddleRadioButton.IsChecked = true;
            else if (SelectionState.GetValueOrDefault())
                RightRadioButton.IsChecked = true;
            else
                LeftRadioButton.IsChecked = true;
        }

        private void OnLeftRadioButtonClick(object sender, RoutedEventArgs e) => SelectionState = false;

        private void OnMiddleRadioButtonClick(object sender, RoutedEventArgs e) => SelectionState = null;

        private void OnRightRadioButtonClick(object sender, RoutedEventArgs e) => SelectionState = true;
    }
}
