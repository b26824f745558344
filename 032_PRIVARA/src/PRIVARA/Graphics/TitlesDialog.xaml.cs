/*
 * Hosts the titles editing control by replacing its own content with a new TitlesDialogUC, then on
 * load fixes its minimum size to its first laid-out size.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Interaction logic for TitlesDialog.xaml
    /// </summary>
    public partial class TopTitlesDialog : UserControl
    {
        public TopTitlesDialog(TitlesLocationEnum titlesLocation, GraphLevelTitlesDataCls graphLevelTitlesDataCls, GraphTitlesViewModel parentVm)
        {
            InitializeComponent();
            Content = new TitlesDialogUC(titlesLocation, graphLevelTitlesDataCls, parentVm);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MinHeight = ActualHeight;
            MinWidth = ActualWidth;
        }
    }
}
