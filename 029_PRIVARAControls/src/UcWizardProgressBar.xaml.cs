/*
 * Wizard progress bar control whose code-behind only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcWizardProgressBar.xaml
    /// </summary>
    public partial class UcWizardProgressBar : UserControl
    {
        public UcWizardProgressBar()
        {
            InitializeComponent();
        }
    }
}
