/*
 * Criteria selection step that selects the MergeMatchCriteriaViewModel under a double click in its
 * SelectMergeCriteriaStepViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.ViewModels.MergeWizard;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcSelectMergeCriteriaStepView.xaml
    /// </summary>
    public partial class UcSelectMergeCriteriaStepView : UserControl
    {
        public UcSelectMergeCriteriaStepView()
        {
            InitializeComponent();
        }

        private void Control_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var vm = DataContext as SelectMergeCriteriaStepViewModel;
            if (vm == null)
                return;

            // OriginalSource is the innermost element hit, such as a text block inside a row; it
            // usually inherits the row item as its DataContext.
            var control = e.OriginalSource as FrameworkElement;
            if (control == null)
                return;

            var dataContext = control.DataContext as MergeMatchCriteriaViewModel;
            // Double clicks on elements bound to anything else are left unhandled so they keep
            // bubbling.
            if (dataContext != null)
            {
                vm.SelectItem(dataContext);
                e.Handled = true;
            }
        }

    }
}
