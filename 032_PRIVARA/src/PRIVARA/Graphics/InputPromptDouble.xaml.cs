using System.Windows;

using PRIVARA.ViewModels.Classes;
using PRIVARA.Controls.Custom_Controls;

namespace PRIVARA.Graphics
	{
	/// <summary>Interaction logic for InputPromptDouble.xaml</summary>
	public partial class InputPromptDouble : DialogWindow
		{
		public double DoubleValue { get; private set; }                           //This is the value selected by the user

		/// <summary>Constructor with parameter inputs- - - - - - - - - - - - - - - - - - - - - - - - - - - - -</summary>
		/// <param name="title">The title for this prompt dialog</param>
		/// <param name="entryPrompt">The string that will prompt the user for which value you would like to enter</param>
		/// <param name="defaultValue">The default value that will be shown to the user</param>
		/// <param name="stringFormat">The format used to show the default value</param>
		public InputPromptDouble(
							string				title,
							string				entryPrompt,
							double				defaultValue,
							string				stringFormat
									)
			{
			InitializeComponent();

			Title			= title;
			IsResizable		= false;
			EntryPrompt.Text= entryPrompt;
			DoubleValue		= defaultValue;
			// The box shows the default formatted with stringFormat, while DoubleValue keeps the
			// exact default until OK replaces it with the parsed entry.
			EntryControl.Text= defaultValue.ToString(stringFormat);
			}

		/// <summary>ShowDialog - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -</summary>
		/// <param name="owner">The owner window; the main window when null</param>
		/// <returns>True when the user accepted a value</returns>
		public new bool ShowDialog(
								Window	owner		= null
								)
			{
			Owner			= owner ?? Application.Current.MainWindow;
			DialogService.Instance.Show(this, null)	;

			// A dialog closed without a result yields false, the same as Cancel.
			return DialogResult ?? false;
			}
		#region Events- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -

		void OnDefaultButtonClick(object sender, RoutedEventArgs e)
			{
			// Empty text, text that doesn't parse as a double under the current culture, and zero
			// or negative values are all rejected. The dialog then stays open with the entry
			// refocused and selected, so the user can retype it.
			if (   string.IsNullOrWhiteSpace(EntryControl.Text)
			    || !double.TryParse(EntryControl.Text , out double result) 
                || result <= 0.0
				   )
				{
				DialogService.Instance.ShowMessage("The value must be a number greater than 0.", "Invalid Value", false);
				EntryControl.Focus();
				EntryControl.SelectAll();

				return;
				}

			DoubleValue		= result;
			DialogResult	= true;
			Close();
			}

		void OnCancelButtonClick(object sender, RoutedEventArgs e)
			{
			// Setting DialogResult on a modal window closes it, so no Close call is needed here.
			DialogResult	= false;
			}

		void OnPromptDialogLoaded(object sender, RoutedEventArgs e)
			{
			// Focus and select the whole default so typing replaces it.
			EntryControl.Focus();
			EntryControl.SelectAll();
			}
		#endregion
		}//Class

	}//Namespace
