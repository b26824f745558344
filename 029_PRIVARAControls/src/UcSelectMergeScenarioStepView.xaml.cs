/*
 * Scenario selection step that handles a double click by finding the MergeSourceFullScenarioStruc
 * under the pointer and passing it to SelectScenario on its SelectMergeScenarioStepViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.ViewModels.MergeWizard;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcSelectMergeScenarioStepView.xaml
    /// </summary>
    public partial class UcSelectMergeScenarioStepView : UserControl
    {
        public UcSelectMergeScenarioStepView()
        {
            InitializeComponent();
        }

        private void Control_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var vm = DataContext as SelectMergeScenarioStepViewModel;
            if (vm == null)
                return;

            // OriginalSource is the innermost element clicked, whose DataContext normally comes
            // down from the row.
            var control = e.OriginalSource as FrameworkElement;
            if (control == null)
                return;

            // Clicks on elements bound to other data are left unhandled, so they keep bubbling.
            if (control.DataContext is MergeSourceFullScenarioStruc dataContext)
            {
                vm.SelectScenario(dataContext);
                e.Handled = true;
            }
        }
    }
}
