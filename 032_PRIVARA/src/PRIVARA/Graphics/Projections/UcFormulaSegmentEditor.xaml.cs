/*
 * Code-behind for a formula segment editor with a UseRibbonStyle dependency property that defaults
 * to false. When the property is true, loading the formula box applies the "RibbonTextBox" style
 * if that resource is found, and sets a height of 65 and zero margin.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Graphics.Projections {
	/// <summary>
	/// Interaction logic for UcFormulaSegmentEditor.xaml
	/// </summary>
	public partial class UcFormulaSegmentEditor {

		public static DependencyProperty UseRibbonStyleProperty = DependencyProperty.Register("UseRibbonStyle", typeof(bool), typeof(UcFormulaSegmentEditor), new UIPropertyMetadata(false));
		public bool UseRibbonStyle {
			get { return (bool)GetValue(UseRibbonStyleProperty); }
			set { SetValue(UseRibbonStyleProperty, value); }

		}

		public UcFormulaSegmentEditor() {
			InitializeComponent();
		}

		private void OnFormulaBoxLoaded(object sender, RoutedEventArgs e) {
			// The flag is read only when the box loads, so changing it later does not restyle the
			// box.
			if (this.UseRibbonStyle) {
				Style style = TryFindResource("RibbonTextBox") as Style;
				if (style != null) {
					FormulaBox.Style = style;
				}
				FormulaBox.Height = 65;
				FormulaBox.Margin = new Thickness(0);
			}
		}
	}
}
