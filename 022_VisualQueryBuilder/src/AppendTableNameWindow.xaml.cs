/*
 * Lets the user pick one table of the current database and hands its name back in the public
 * tableName field, which the caller reads after the window closes. Cancel sets the field to an
 * empty string, OK refuses to close until an item is chosen, and closing from the title bar leaves
 * it null.
 */
namespace VisualQueryBuilder
{
    using System.Windows;
    using System.Windows.Controls;
    using VisualQueryBuilder.Enums;
    using VisualQueryBuilder.Managers;
    using VisualQueryBuilder.Windows;

    /// <summary>
    /// Interaction logic for AppendTableNameWindow.xaml
    /// </summary>
    public partial class AppendTableNameWindow : Window
    {
        public string tableName;

        public AppendTableNameWindow()
        {
            this.InitializeComponent();

            // The combo box is filled once, at construction, and holds ComboBoxItem wrappers, so
            // btnOk_Click reads the name back from Content.
            foreach (var table in GlobalAccess.MainUserInterface._currentDataBase.Tables)
            {
                ComboBoxItem cbi = new ComboBoxItem()
                {
                    Content = table.Name,
                };

                this.cb1.Items.Add(cbi);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.tableName = string.Empty;
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (this.cb1.SelectedIndex == -1)
            {
                MessagesManager.Create(MessageType.Warning, "Please select a table");
                return;
            }

            this.tableName = ((ComboBoxItem)this.cb1.SelectedItem).Content.ToString();
            this.Close();
        }
    }
}
