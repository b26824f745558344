using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.ScenarioManager
{
    /// <summary>
    /// The hurdles tab of the scenario manager.
    /// </summary>
    public class HurdlesTabViewModel : ScenarioManagerContentViewModel
    {
        public HurdlesTabViewModel()
        {
            Title = UIResources.ScenarioManagerHurdlesLabel;
            HeaderLabel = UIResources.ScenarioManagerHurdlesHeaderLabel;
            DeleteToolTip = UIResources.ScenarioManagerDeleteHurdleToolTip;
        }
    }
}
