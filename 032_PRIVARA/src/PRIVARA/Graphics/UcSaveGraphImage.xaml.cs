/*
 * Shows the save-image dialog's controls, bound to the single shared SaveGraphImageViewModel
 * before the XAML loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Graphics {
    /// <summary>
    /// Interaction logic for UcSaveGraphImage.xaml
    /// </summary>
    public partial class UcSaveGraphImage : UserControl {

        public UcSaveGraphImage() {
            this.DataContext = SaveGraphImageViewModel.Instance;

            InitializeComponent();
        }
    }
}
