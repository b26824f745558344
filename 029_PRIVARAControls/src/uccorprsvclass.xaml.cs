/*
 * Shows the shared corporate reserve class list and saves the whole list through the view model
 * when Save is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Common;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    ///     Interaction logic for ucCorpRsvClass.xaml
    /// </summary>
    public partial class ucRsvClass : UserControl, IFormBuilderComponent
    {
        public ucRsvClass()
        {
            // DataContext is set before InitializeComponent, so bindings created from the markup
            // find the shared view model from the start.
            DataContext = CorpRsvClassViewModel.Instance;

            MinHeight = 250;

            InitializeComponent();
        }

        public void Dispose()
        {
        }

        public void OnFormDeactivated()
        {
        }

        /// <summary>
        /// Saves the whole shared reserve class list.
        /// </summary>
        private void SaveClick(object sender, RoutedEventArgs e)
        {
            CorpRsvClassViewModel.Instance.Save();
        }
    }
}
