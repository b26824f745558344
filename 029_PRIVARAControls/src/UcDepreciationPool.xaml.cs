/*
 * Shows and deletes the depreciation pools of one model template as a WPF user control. Setting
 * ModelTemplateId drives the control: it looks up the fiscal model to build the header, creates a
 * ModelDepreciationPoolViewModel as the DataContext, and points the bindable Models property at
 * that view model's DeprModels. The delete command passes work to the same view model. It is
 * enabled only while the DataContext is that view model type and the item is in its WorkList.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcDepreciationPool.xaml
    /// </summary>
    public partial class UcDepreciationPool : UserControl, IFiscalFormComponent, IFormBuilderComponent,
        IDisposableComponent, IPhdComponent, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered as a dependency property so XAML can bind to the collection; ModelTemplateId
        /// fills it from the view model.
        /// </summary>
        public static readonly DependencyProperty ModelsProperty = DependencyProperty.Register("Models",
            typeof(IEnumerable), typeof(UcDepreciationPool));
        public string HeaderString
        {
            get
            {
                return _headerString;
            }
            set
            {
                _headerString = value;
                // Notifies bindings so the displayed header follows each change.
                RaisePropertyChanged("HeaderString");
            }
        }

        private string _headerString;

        private int _modelTemplateId;

        public IEnumerable Models
        {
            get { return (IEnumerable)GetValue(ModelsProperty); }
            set { SetValue(ModelsProperty, value); }
        }

        public ICommand DeleteDepreciationPoolCommand { get; set; }

        /// <summary>
        /// Returns false when the DataContext is not a ModelDepreciationPoolViewModel, such as
        /// before ModelTemplateId is set or after Dispose.
        /// </summary>
        private bool DeleteDepreciationPoolCanExecute(ModelDepreciationPoolCl mt)
        {
            var f = DataContext as ModelDepreciationPoolViewModel;
            if (f == null) return false;
            return f.WorkList.Contains(mt);
        }

        private void DeleteDepreciationPoolExecuted(ModelDepreciationPoolCl mt)
        {
            var f = DataContext as ModelDepreciationPoolViewModel;
            if (f == null) return;
            f.DeleteDepreciatonPool(mt);
        }

        public UcDepreciationPool()
        {
            // This default header stays until ModelTemplateId finds a fiscal model.
            HeaderString = "Depreciation Pools";
            InitializeComponent();
            DeleteDepreciationPoolCommand =
               new DelegateCommand<ModelDepreciationPoolCl>(DeleteDepreciationPoolExecuted, DeleteDepreciationPoolCanExecute);
        }

        public void Dispose()
        {
            // Drops the view model and the command so bindings no longer reach them.
            DataContext = null;
            DeleteDepreciationPoolCommand = null;
        }


        public void OnFormDeactivated()
        {
        }

        public int ModelTemplateId
        {
            get
            {
                return _modelTemplateId;
            }
            set
            {
                _modelTemplateId = value;
                // If no fiscal model matches, the header keeps its earlier text; a label "A" gives
                // "A Depreciation Pools".
                var fm = FiscalModelsClassViewModel.GetById(value);
                if (fm != null)
                {
                    HeaderString = fm.Label + " Depreciation Pools";
                }

                // Every assignment builds a new view model, replacing the earlier one, and Models
                // must be read after it because the cast relies on this DataContext.
                DataContext = new ModelDepreciationPoolViewModel(_modelTemplateId);
                Models = ((ModelDepreciationPoolViewModel)DataContext).DeprModels;
            }
        }

        // Used to track if the info is changing
        public virtual event PropertyChangedEventHandler PropertyChanged;

        /*
         * This is used to signal when something is changed
         */
        protected void RaisePropertyChanged(string propertyName)
        {
            // Returns when nothing has subscribed, which avoids calling a null delegate.
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
       

        /// <summary>
        /// Handle what happens if the Base changes
        /// </summary>
        public virtual void BaseChanged()
        {
            // Tell all the bindings that are based on this class that everything needs to be refreshed
            RaisePropertyChanged("");
        }

        #region IFormBuilderComponent Members

        ControlTemplate IFormBuilderComponent.Template
        {
            get
            {
                // Passes the interface member through to the control's own Template.
                return Template;
            }
            set
            {
                Template = value;
            }
        }

        #endregion
    }
}
