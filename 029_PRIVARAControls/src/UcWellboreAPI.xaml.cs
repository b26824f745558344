/*
 * A code-behind class deriving from FormBuilderClass whose only work is loading its XAML-declared
 * content through InitializeComponent during construction.
 */
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Editors;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcWellboreAPI.xaml
    /// </summary>
    public partial class UcWellboreAPI : FormBuilderClass
    {
        public UcWellboreAPI()
        {
            this.InitializeComponent();
        }
    }
}
