/*
 * Code-behind for a properties editor user control; its constructor only loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcCashFormulaPropertiesEditor.xaml
    /// </summary>
    public partial class UcCashFormulaPropertiesEditor : UserControl
    {
        public UcCashFormulaPropertiesEditor()
        {
            InitializeComponent();
        }
    }
}
