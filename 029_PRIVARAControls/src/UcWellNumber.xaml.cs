/*
 * A code-behind class deriving from FormBuilderClass whose only work is loading its XAML-declared
 * content through InitializeComponent during construction.
 */
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcWellNumber.xaml
    /// </summary>
    public partial class UcWellNumber : FormBuilderClass
    {
        public UcWellNumber()
        {
            this.InitializeComponent();
        }
    }
}
