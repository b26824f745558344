/*
 * Shows a modal message with up to three captioned buttons plus an optional cancel button. A null
 * or empty caption hides its button. The caller reads the caption of the clicked button from
 * SelectedButton after ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics
{
	/// <summary>
	/// Interaction logic for ThreeButtonMsg.xaml
	/// </summary>
	public partial class ThreeButtonMsg
	{
		public ThreeButtonMsg(string title, string prompt, string button1, string button2, string button3 = null, string cancelButton = null)
		{
			InitializeComponent();

			Title = title;
            MessageLabel.Text = prompt;

		    // This starts as the cancel caption, so closing without a click reports cancel. Enter
		    // activates Button1.
		    SelectedButton = cancelButton;

            Button1.Visibility = string.IsNullOrEmpty(button1) ? Visibility.Collapsed : Visibility.Visible;
            Button1.Content = button1;
            Button1.IsDefault = true;
            
			Button2.Visibility = string.IsNullOrEmpty(button2) ? Visibility.Collapsed : Visibility.Visible;
			Button2.Content = button2;

			Button3.Visibility = string.IsNullOrEmpty(button3) ? Visibility.Collapsed : Visibility.Visible;
			Button3.Content = button3;

            CancelButton.Visibility = string.IsNullOrEmpty(cancelButton) ? Visibility.Collapsed : Visibility.Visible;
            CancelButton.Content = cancelButton;
            
            // The window's close button is shown only when a cancel button is.
            CloseButtonVisibility = CancelButton.Visibility;
        }

        public string SelectedButton { get; private set; }
        
		private void OnButtonClick(object sender, RoutedEventArgs e)
		{
			var button = sender as Button;
            if (button == null || !(button.Content is string)) return;

            // Buttons are told apart by caption, so two identical captions cannot be
            // distinguished. Any button other than CancelButton gives a true result.
            SelectedButton = button.Content.ToString();
			DialogResult = button != CancelButton;
		}

		public bool ShowDialog(Window owner = null)
		{
			// With no owner given, the application's main window is used. A dialog closed without
			// a result returns false.
			Owner = owner ?? Application.Current.MainWindow;
			DialogService.Instance.Show(this);
			return DialogResult ?? false;
		} 

		
	}
}
