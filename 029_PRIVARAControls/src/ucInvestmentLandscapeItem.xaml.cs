/*
 * Code-behind for a WPF user control that loads its XAML-defined layout when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for ucInvestmentLandscapeItem.xaml
    /// </summary>
    public partial class ucInvestmentLandscapeItem : UserControl
    {
        public ucInvestmentLandscapeItem()
        {
            // Builds the element tree from the XAML; named child elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
