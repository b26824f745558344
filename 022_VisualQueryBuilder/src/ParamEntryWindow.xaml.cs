/*
 * Asks for one value for a named parameter and stores it as a SQL literal in _paramSelection,
 * which the caller reads along with _isCancelled after the window closes. The Boolean radio button
 * shows a combo box, and Number or Text shows the text box; btnOk_Click formats the value for
 * whichever is checked.
 */
namespace VisualQueryBuilder
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using VisualQueryBuilder.Enums;
    using VisualQueryBuilder.Managers;

    /// <summary>
    /// Interaction logic for ParamEntryWindow.xaml
    /// </summary>
    public partial class ParamEntryWindow : Window
    {
        public string _paramSelection;
        public string _parameter;
        /// <summary>
        /// Set true only by Cancel; closing through OK or the title bar leaves it false.
        /// </summary>
        public bool _isCancelled;

        public ParamEntryWindow(string parameter)
        {
            this.InitializeComponent();
            this._parameter = parameter;
            this.tbParamTitle.Text = "Enter your parameter for " + parameter;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this._isCancelled = true;
            this._paramSelection = string.Empty;
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (this.rBBoolean.IsChecked == true)
            {
                if (this.cbBool.SelectedIndex == -1)
                {
                    MessagesManager.Create(MessageType.Warning, "Please select True or False");
                    return;
                }

                // The item's text is quoted, e.g. True becomes 'True'.
                this._paramSelection = "'" + ((ComboBoxItem)this.cbBool.SelectedItem).Content.ToString() + "'";
                this.Close();
            }
            else
            {
                if (this.tbParam.Text != string.Empty)
                {
                    if (this.rBNumber.IsChecked == true)
                    {
                        decimal number;
                        // Parsed with the invariant culture and NumberStyles.Float, so "1e3" is
                        // stored as 1000, while "1,5" is rejected.
                        if (!decimal.TryParse(this.tbParam.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                        {
                            MessagesManager.Create(MessageType.Warning, "Please enter a number");
                            return;
                        }

                        this._paramSelection = number.ToString(CultureInfo.InvariantCulture);
                    }
                    else if (this.rBText.IsChecked == true)
                    {
                        // Single quotes are doubled, so O'Brien is stored as 'O''Brien'.
                        this._paramSelection = "'" + this.tbParam.Text.Replace("'", "''") + "'";
                    }

                    // If no radio button is checked, the window still closes here and
                    // _paramSelection keeps its earlier value.
                    this.Close();
                }
                else
                {
                    // An empty box repeats the prompt as a warning and keeps the window open.
                    MessagesManager.Create(MessageType.Warning, this.tbParamTitle.Text.ToString());
                }
            }
        }

        private void rbBoolean_Checked(object sender, RoutedEventArgs e)
        {
            this.cbBool.Visibility = Visibility.Visible;
            this.tbParam.Visibility = Visibility.Hidden;
        }

        private void rbNumber_Checked(object sender, RoutedEventArgs e)
        {
            this.cbBool.Visibility = Visibility.Hidden;
            this.tbParam.Visibility = Visibility.Visible;
        }

        private void rbText_Checked(object sender, RoutedEventArgs e)
        {
            this.cbBool.Visibility = Visibility.Hidden;
            this.tbParam.Visibility = Visibility.Visible;
        }
    }
}
