/*
 * Dialog window that shows the given title both in its TitleBlock text and as the window Title,
 * with null becoming empty for Title, and returns its Content.
 */
namespace PRIVARA.Controls.Controls {
	using System.Windows.Controls;

	using Custom_Controls;

	/// <summary>
	/// Interaction logic for ucDialogControl.xaml
	/// </summary>
	public partial class UcDialogControl : DialogWindow {
		
		public UcDialogControl(string title) {
			InitializeComponent();

			TitleBlock.Text = title;
			Title = title ?? string.Empty;
		}

		public override object GetContent() {
			return Content;
		}
	}
}
