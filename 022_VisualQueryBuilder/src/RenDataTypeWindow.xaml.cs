/*
 * Dialog for changing the data type of the column selected in the main window's dg_DBModel grid.
 * It writes the new type both to the matching grid rows and to the columns of the table selected
 * in the database explorer, then rebuilds and expands the explorer tree.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VisualQueryBuilder.Controls;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Managers;
using VisualQueryBuilder.Windows;
using VisualQueryBuilder.Entities;

namespace VisualQueryBuilder
{
    public partial class RenDataTypeWindow : Window
    {
        // properties
        int currentIndex = GlobalAccess.MainUserInterface.dg_DBModel.SelectedIndex;
        /// <summary>
        /// Field initialisers run before the constructor body, so both values capture the main
        /// window's selection at the moment this dialog is created.
        /// </summary>
        DBmodeler colItem = GlobalAccess.MainUserInterface.dg_DBModel.SelectedItem as DBmodeler;
        
        // constructors
        public RenDataTypeWindow()
        {
            InitializeComponent();
            // SelectedIndex -1 means nothing is selected, so the current type is not filled in.
            if (currentIndex != -1)
            {
                tb_pages.Text = colItem.DataTypeID;
                tb_pages.Focus();
            }
            else
                MessagesManager.Create(MessageType.Informal, "Please select the data type that you want to edit (in the editing list)");
        }
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
                EntityModel item = GlobalAccess.MainUserInterface.dataBaseExplorer.SelectedItem as EntityModel;
                System.Windows.Controls.TreeViewItem n = GlobalAccess.MainUserInterface.dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(
                    GlobalAccess.MainUserInterface.dataBaseExplorer.Items[0]) as System.Windows.Controls.TreeViewItem;
                // Position of the selected explorer item among the children of the first tree
                // node, used as an index into _currentDataBase.Tables; this relies on the tree
                // children being in the same order as Tables.
                int currIndex = n.Items.IndexOf(item);
                (GlobalAccess.MainUserInterface.DataContext as ViewModelDBModeler).DBmodeler.ToList().ForEach(col =>
                {
                    // Every grid row whose FieldName matches is updated, and so is every column
                    // with that name in the chosen table.
                    if (col.FieldName == colItem.FieldName)
                    {
                        GlobalAccess.MainUserInterface._currentDataBase.Tables[currIndex].Columns.ToList().ForEach(colDB =>
                        {
                            if (colDB.Name == col.FieldName)
                                colDB.DataType = tb_pages.Text;
                        });
                        col.DataTypeID = tb_pages.Text;
                    }
                });
                // update vsetkych zavislych udajov
                GlobalAccess.MainUserInterface.dataBaseExplorer.ItemsSource = new DataBaseEntity[] { GlobalAccess.MainUserInterface._currentDataBase };
                (GlobalAccess.MainUserInterface.dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(
                    GlobalAccess.MainUserInterface.dataBaseExplorer.Items[0]) as System.Windows.Controls.TreeViewItem).IsExpanded = true;
            }
            catch
            {
                MessageWindow msgWnd = new MessageWindow(MessageType.Error);
                msgWnd.MessageTextBlock.Text = "The data type could not be changed";
                msgWnd.ShowDialog();                               
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
