/*
 * Options step that, whenever a non-null DataContext arrives, loads the view model's
 * AvailableOptionsList into the options grid and expands every record.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels.MergeWizard;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcSelectMergeOptionsStepView.xaml
    /// </summary>
    public partial class UcSelectMergeOptionsStepView : UserControl
    {
        public UcSelectMergeOptionsStepView()
        {
            InitializeComponent();
        }

        private void UcSelectMergeOptionsStepView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext == null)
                return;

            // A hard cast: a DataContext other than a SelectMergeOptionsStepViewModel throws
            // InvalidCastException here.
            OptionsDataGrid.DataSource = ((SelectMergeOptionsStepViewModel)DataContext).AvailableOptionsList;
            // Runs after every DataContext change, so a newly assigned list also starts fully
            // expanded.
            OptionsDataGrid.Records.ExpandAll(true);
        }
    }
}
