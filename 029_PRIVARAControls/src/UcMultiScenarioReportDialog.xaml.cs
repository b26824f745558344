using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// The multi-scenario report dialog's view: the scenarios to report, how they are grouped, and
    /// run. The grouping choices are disabled while the chosen scenarios can only be reported
    /// separately.
    /// </summary>
    public partial class UcMultiScenarioReportDialog : UserControl
    {
        public UcMultiScenarioReportDialog()
        {
            InitializeComponent();
        }
    }
}
