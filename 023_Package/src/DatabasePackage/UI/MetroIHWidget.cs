/*
 * Code-behind for a WPF user control that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace DatabasePackage.UI
{
    public partial class MetroIHWidget : UserControl
    {
        public MetroIHWidget()
        {
            InitializeComponent();
        }
    }
}
