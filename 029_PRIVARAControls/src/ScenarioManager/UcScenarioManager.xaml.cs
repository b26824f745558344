using System.Windows.Controls;

namespace PRIVARA.Controls.ScenarioManager
{
    /// <summary>
    /// The view of ScenarioManagerViewModel: its tabs and the apply and cancel buttons.
    /// </summary>
    public partial class UcScenarioManager : UserControl
    {
        public UcScenarioManager()
        {
            InitializeComponent();
        }
    }
}
