/*
 * Dialog for choosing a table name, either an existing table of the current database from the
 * combo box or a new name typed by the user. The chosen name is left in the public tableName field
 * for the caller to read after the window closes. The two radio handlers switch which input is
 * enabled. OK checks the active input before closing, and Cancel closes with an empty name.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Managers;
using VisualQueryBuilder.Windows;

namespace VisualQueryBuilder
{
    /// <summary>
    /// Interaction logic for MakeTableNameWindow.xaml
    /// </summary>
    public partial class MakeTableNameWindow : Window
    {
        /// <summary>
        /// Set to empty by Cancel; stays null if the window is closed any other way before OK
        /// succeeds.
        /// </summary>
        public string tableName;

        public MakeTableNameWindow()
        {
            InitializeComponent();
            // The combo stays disabled until the existing-table radio is checked.
            cb1.IsEnabled = false;     
            foreach (Entities.TableEntity table in GlobalAccess.MainUserInterface._currentDataBase.Tables)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = table.Name;
                cb1.Items.Add(item);
            }
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            tableName = string.Empty;
            this.Close();
        }

       private void btnOk_Click(object sender, RoutedEventArgs e)
       {
            if (rbExistingTable.IsChecked == true)
            {
                 if (cb1.SelectedIndex == -1)
             {
                 MessagesManager.Create(MessageType.Warning, "Please select a table");
                 return;
             }
             else
             {
                 tableName = ((ComboBoxItem)cb1.SelectedItem).Content.ToString();
                 Close();
             }
            }
            else
            {
                if (!string.IsNullOrEmpty(tbNewTable.Text))
                {
                    tableName = tbNewTable.Text;
                   Close();
                }
                else
                    MessagesManager.Create(MessageType.Warning, "Please select or enter a table name");
            }
       }

        private void rbNewTable_Checked(object sender, RoutedEventArgs e)
        {
            cb1.IsEnabled = false;
            tbNewTable.IsEnabled = true;

        }

        private void rbExistingTable_Checked(object sender, RoutedEventArgs e)
        {
            cb1.IsEnabled = true;
            tbNewTable.IsEnabled = false;
            // Clearing the text means a name typed earlier cannot linger after switching to an
            // existing table.
            tbNewTable.Text = string.Empty;
        }
   }
}	
