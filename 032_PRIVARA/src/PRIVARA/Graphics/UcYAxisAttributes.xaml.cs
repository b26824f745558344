/*
 * Code-behind for the Y-axis attributes view. It attaches the shared YAxisAttributesViewModel as
 * DataContext, and Dispose detaches it and removes custom cell styles from the products grid.
 */
using System.Windows.Controls;

namespace PRIVARA.Graphics
{
    public partial class UcYAxisAttributes : UserControl
    {
        public UcYAxisAttributes()
        {
            // This runs before InitializeComponent, so the XAML bindings resolve against the
            // singleton as soon as they load.
            ViewModel = YAxisAttributesViewModel.Instance;
            InitializeComponent();
        }

        public void Dispose()
        {
            DataContext = null;
            // The styles are removed from the grid named in the XAML after DataContext is cleared.
            PRIVARA.Controls.Custom_Controls.DialogWindow.RemoveCustomCellValuePresenterStyles(ProductsListDataGrid);
        }

        public YAxisAttributesViewModel ViewModel
        {
            get
            {
                // Returns null if something else has replaced DataContext.
                return DataContext as YAxisAttributesViewModel;
            }
            set
            {
                // Hook up the View and the ViewModel
                DataContext = value;
            }
        }
    }
}
