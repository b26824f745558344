/*
 * Binds the form to the shared current-case object and fills the category combo box from that
 * case's investment category list. The constructor does nothing beyond InitializeComponent when
 * the control is opened in a designer.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using PRIVARA.Common;
using PRIVARA.ViewModels;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.PhdSql.ManageDatabase;
using System.Windows.Media.Effects;
using PRIVARA.Constants;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for ucCaseInvestmentConfig.xaml
    /// </summary>
    public partial class ucCaseInvestmentConfig : UserControl, IFormBuilderComponent
    {
        public ucCaseInvestmentConfig()
        {
            InitializeComponent();

            // If the control is in design mode just return.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Bindings in the markup resolve against the shared case singleton, so every instance
            // of this control shows the same case.
            DataContext = CurrentCaseCl.Instance;

            // Assigned after the design-mode return, so the designer never reads the shared case's
            // category list.
            CategoryComboBox.ItemsSource = CurrentCaseCl.Instance.InvestmentCategories.WorkList;
        }

        public void Dispose()
        {

        }

        public void OnFormDeactivated()
        {
        }

        private void LinkDate_Closing(object sender, CancelEventArgs e)
        {

        }

        private void AddCategoryButton_Click(object sender, RoutedEventArgs e)
        {
          
        }
    }
}
