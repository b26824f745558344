/*
 * A drop-down of color swatches whose chosen color is kept in the SelectedColor dependency
 * property and mirrored both ways with the combo box's SelectedItem. When the user picks an item,
 * OnSelectionChanged copies it into SelectedColor. When SelectedColor is set from code or a
 * binding, the change callback selects the matching item. The round trip stops because an
 * unchanged value raises no further change.
 */
namespace PRIVARA.Controls.Windows.Special
{
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// Picks one of the named colors from a drop-down list of swatches; SelectedColor holds the choice.
    /// </summary>
    public class CustomColorPicker : ComboBox
    {
        /// <summary>
        /// The default is Black and the property binds two-way by default, so a binding pushes the
        /// user's pick back to its source without setting Mode.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color),
            typeof(CustomColorPicker), new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public CustomColorPicker()
        {
            // Items are the values of the public static properties of Colors, and Distinct keeps
            // one entry for names that share a value.
            ItemsSource = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Select(p => (Color)p.GetValue(null, null)).Distinct().ToList();

            var swatch = new FrameworkElementFactory(typeof(Rectangle));
            swatch.SetValue(WidthProperty, 40.0);
            swatch.SetValue(HeightProperty, 12.0);
            // The binding has no path, so each swatch's Fill is bound to the item itself, the
            // Color, which the converter turns into a brush.
            swatch.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding { Converter = new ColorToBrush() });
            ItemTemplate = new DataTemplate { VisualTree = swatch };
            // The change callback only runs when the value changes, so the default Black has to be
            // selected here by hand.
            SelectedItem = SelectedColor;
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Only Color items are copied, so clearing the selection (SelectedItem null) leaves
            // SelectedColor as it was.
            if (SelectedItem is Color color)
            {
                SelectedColor = color;
            }
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CustomColorPicker)d).SelectedItem = e.NewValue;
        }

        /// <summary>
        /// Makes a SolidColorBrush from a Color, and null from anything else; the way back reads
        /// the color of a SolidColorBrush.
        /// </summary>
        private sealed class ColorToBrush : System.Windows.Data.IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => value is Color color ? new SolidColorBrush(color) : null;

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => (value as SolidColorBrush)?.Color;
        }
    }
}
