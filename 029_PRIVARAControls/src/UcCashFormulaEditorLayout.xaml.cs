/*
 * Hosts a formula editor and a static variable editor behind a tab selector, and passes form
 * deactivation on to both. A selection change copies the selected index into the bindable
 * SelectedTab property and into the shared fiscal models view model. Moving to the second tab also
 * makes sure a fiscal model is selected and, on the first visit only, expands every static
 * variable record.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{

    #region StandardUserInterface UcCashFormulaEditorLayout

    public partial class UcCashFormulaEditorLayout : IFormBuilderComponent, INotifyPropertyChanged
    {
        private int _selectedTab;
        public UcCashFormulaEditorLayout()
        {
            InitializeComponent();
        }
        public void Dispose() { }
        public void OnFormDeactivated()
        {
            FormulaEditor.OnFormDeactivated();
            StaticVariableEditor.OnFormDeactivated();
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the new value equals the old one.
        /// </summary>
        public int SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                _selectedTab = value;
                RaisePropertyChanged("SelectedTab");
            }
        }

        private void OnModelsSelectorSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            SelectedTab = ModelsSelector.SelectedIndex;
            FiscalModelsClassViewModel.Instance.SelectedTab = ModelsSelector.SelectedIndex;
            if (ModelsSelector.SelectedIndex != 1)
                return;
            if (FiscalModelsClassViewModel.Instance.SelectedFiscalModel == null)
                FiscalModelsClassViewModel.Instance.SelectModel();
            // HasBeenLoaded is set after the expand, so later visits to this tab keep whatever
            // expansion the user left; it is set even when Records is null and nothing was
            // expanded.
            if (StaticVariableEditor.HasBeenLoaded)
                return;
            StaticVariableEditor.StatVarList.Records?.ExpandAll(expandChildrenRecursively: true);
            StaticVariableEditor.HasBeenLoaded = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    #endregion StandardUserInterface
}
