/*
 * A code-behind class for a FormBuilderClass control; its constructor only builds the XAML-defined
 * content through InitializeComponent.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcLowerPerf.xaml
    /// </summary>
    public partial class UcLowerPerf : FormBuilderClass
    {
        public UcLowerPerf()
        {
            InitializeComponent();
        }
    }
}
