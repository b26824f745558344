/*
 * Exposes one static command that builds a new ScenarioManagerViewModel, hands it to
 * DialogService.Instance.Show, and disposes the view model as soon as that call returns.
 */
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.ScenarioManager
{
    public static class ScenarioManagerCommands
    {
        static ScenarioManagerCommands()
        {
            ShowScenarioManagerCommand = new DelegateCommand(ShowScenarioManagerExecute);
        }

        public static ICommand ShowScenarioManagerCommand { get; private set; }

        private static void ShowScenarioManagerExecute()
        {
            var viewModel = new ScenarioManagerViewModel();

            DialogService.Instance.Show(viewModel, null, false);
            viewModel.Dispose();
        }
    }
}
