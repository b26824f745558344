using System.Windows;
using System.Windows.Input;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Windows;

namespace VisualQueryBuilder
{
    /// <summary>
    /// Renames the table selected in the schema explorer. Only the entity's name changes here;
    /// SyncDB then finds the name no longer matching its snapshot and renames the table in the
    /// database.
    /// </summary>
    public partial class RenTableWindow : Window
    {
        private readonly TableEntity _table = GlobalAccess.MainUserInterface.dataBaseExplorer.SelectedItem as TableEntity;

        public RenTableWindow()
        {
            InitializeComponent();
            if (_table != null)
                tb_pages.Text = _table.Name;
            tb_pages.Focus();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
            if (_table == null || string.IsNullOrEmpty(tb_pages.Text))
                return;
            _table.Name = tb_pages.Text;
            var explorer = GlobalAccess.MainUserInterface.dataBaseExplorer;
            explorer.ItemsSource = new[] { GlobalAccess.MainUserInterface._currentDataBase };
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
