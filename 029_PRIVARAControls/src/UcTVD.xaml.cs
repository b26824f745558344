/*
 * A code-behind class deriving from FormBuilderClass; construction does nothing beyond loading the
 * control's XAML content with InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for ucTVD.xaml
    /// </summary>
    public partial class UcTVD : FormBuilderClass
    {
        public UcTVD()
        {
            this.InitializeComponent();
        }
    }
}
