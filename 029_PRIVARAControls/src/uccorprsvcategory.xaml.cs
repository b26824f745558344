using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Common;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    ///     Interaction logic for ucCorpRsvCategory.xaml
    /// </summary>
    public partial class ucRsvCategory : UserControl, IFormBuilderComponent
    {
        /// <summary>
        /// Routed commands for inserting and deleting rows in the reserve category grid.
        /// </summary>
        public static RoutedUICommand InsertItems = new RoutedUICommand("Insert", "InsertItems", typeof(ucRsvCategory));
        public static RoutedUICommand DeleteItems = new RoutedUICommand("Delete", "DeleteItems", typeof(ucRsvCategory));

        public ucRsvCategory()
        {
            MinWidth = 300;
            MinHeight = 250;

            InitializeComponent();

            // Shares one view model instance, so edits made in any open copy of this control go to
            // the same list.
            DataContext = CorpRsvCategoryViewModel.Instance;
        }

        public void Dispose()
        {
        }

        public void OnFormDeactivated()
        {
        }

        private void InsertExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Despite its name and the Add button label, this saves the whole shared reserve category
        /// list.
        /// </summary>
        private void AddClick(object sender, RoutedEventArgs e)
        {
            CorpRsvCategoryViewModel.Instance.Save();
        }
    }
}
