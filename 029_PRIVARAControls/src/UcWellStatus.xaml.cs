/*
 * A code-behind class for a FormBuilderClass control; its constructor only builds the XAML-defined
 * content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcWellStatus.xaml
    /// </summary>
    public partial class UcWellStatus : FormBuilderClass
    {
        public UcWellStatus()
        {
            this.InitializeComponent();
            
        }
    }
}
