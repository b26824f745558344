using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// The batch reports dialog's view: the batch groups, each with its reports (report, group,
    /// scenario, sort and filter), and the add, rename, delete and run commands.
    /// </summary>
    public partial class UcMultiBatchReports : UserControl
    {
        public UcMultiBatchReports()
        {
            InitializeComponent();
        }
    }
}
