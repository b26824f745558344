/*
 * UcManageModels shows the model list bound to ManageModelsViewModel.Instance, and turns a
 * double-click, Return or Escape into edit-mode calls on that view model. ManageModelsDlgClass
 * represents one model row. It holds the committed Label, the NewLabel being edited and the
 * OriginalLabel given at construction. It validates NewLabel through IDataErrorInfo against the
 * other rows in the view model's ModelList. Whenever a validation error is added, removed or
 * cleared, it calls UpdateCommandStates on the view model, so command availability can follow the
 * row's error state.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using PRIVARA.Graphics;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Interaction logic for UcManageModels.xaml
    /// </summary>
    public partial class UcManageModels : UserControl
    {
        public UcManageModels()
        {
            // ViewModel is assigned before InitializeComponent, and DataContext is set afterwards.
            // Loaded() is called only after the view model has been attached to the control.
            ViewModel = ManageModelsViewModel.Instance;
            InitializeComponent();
            DataContext = ViewModel;
            ViewModel.Loaded();
        }

        public ManageModelsViewModel ViewModel { get; private set; }
        #region control events
        /// <summary>
        /// Only a change to true matters. Focus and SelectAll are queued on the dispatcher rather
        /// than run directly, so they execute after the current property-change notification has
        /// finished.
        /// </summary>
        private void OnModelItemVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool) e.NewValue) return;

            var textBox = sender as TextBox;
            if (textBox == null) return;

            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                textBox.Focus();
                textBox.SelectAll();
            }));
        }

        /// <summary>
        /// Only a double-click (ClickCount == 2) enters edit mode. The row comes from the clicked
        /// element's DataContext, and clicks on elements whose context is not a
        /// ManageModelsDlgClass are ignored.
        /// </summary>
        private void OnModelItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                var element = sender as FrameworkElement;
                if (element == null) return;
                var model = element.DataContext as ManageModelsDlgClass;
                if (model == null) return;
                ViewModel.EnterEditMode(model);
            }
        }

        /// <summary>
        /// Return toggles edit mode for the selected item, which is passed as null when nothing
        /// suitable is selected. Escape exits edit mode with false, and is marked handled only
        /// while editing, so otherwise the key keeps routing.
        /// </summary>
        private void OnModelItemKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    ViewModel.ToggleEditMode(ModelListBox.SelectedItem as ManageModelsDlgClass);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    if (ViewModel.IsInEditMode)
                    {
                        ViewModel.ExitEditMode(false);
                        e.Handled = true;
                    }
                    break;
            }
        }
        #endregion
    }

    public class ManageModelsDlgClass : PRIVARA.ViewModels.NotifiableDataViewModel, IDataErrorInfo
    {
        private readonly ManageModelsViewModel _vm;
        private int _userId;
        private string _label;
        private string _newLabel;
        private PRIVARA.Common.ProtectionLevels _protectionLevel;
        private bool _inEditMode;

        #region error ops IDataErrorInfo
        /// <summary>
        /// This dictionary is created lazily by AddError and is keyed by property name. While it is
        /// null, GetErrorCount, HasError and ClearErrors treat the row as having no errors.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> _errorList;
        #endregion
        /// <summary>
        /// All three labels start equal, so LabelHasChanged is false and ValidateNewName returns
        /// null until NewLabel is edited.
        /// </summary>
        public ManageModelsDlgClass(ManageModelsViewModel vm, string label, int id, bool canDelete)
        {
            _vm = vm;
            Id = id;
            OriginalLabel = label;
            Label = label;
            NewLabel = label;
            CanDelete = canDelete;
        }

        public int Id { get; private set; }

        public string DeleteButtonTooltip
        {
            // The non-deletable text is formatted with NewLabel. The NewLabel setter raises
            // DeleteButtonTooltip, so this text follows the edit as it is typed.
            get { return CanDelete ? PRIVARA.Resources.Properties.UIResources.DeleteTemplateToolTip : string.Format(PRIVARA.Resources.Properties.UIResources.DeleteTemplateToolTipModelApplied, NewLabel); }
        }

        public bool CanDelete { get; private set; }

        public string OriginalLabel { get; private set; }

        public string Label
        {
            get { return _label; }
            private set
            {
                _label = value;
                OnPropertyChanged("Label");
            }
        }

        public string NewLabel
        {
            get { return _newLabel; }
            set
            {
                _newLabel = value;
                OnPropertyChanged("NewLabel");
                OnPropertyChanged("DeleteButtonTooltip");
            }
        }

        public PRIVARA.Common.ProtectionLevels ProtectionLevel
        {
            get { return _protectionLevel; }
            set
            {
                _protectionLevel = value;
                OnPropertyChanged("ProtectionLevel");
            }
        }

        public int UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                OnPropertyChanged("UserId");
            }
        }

        public bool InEditMode
        {
            get { return _inEditMode; }
            set
            {
                _inEditMode = value;
                OnPropertyChanged("InEditMode");
            }
        }

        public ICommand DeleteButtonCommand { get; set; }

        public bool LabelHasChanged
        {
            // This compares against OriginalLabel, which never changes after construction, not
            // against Label. For example, renaming "A" to "B" and applying it leaves Label "B" and
            // OriginalLabel "A", so the result stays true.
            get { return NewLabel != OriginalLabel; }
        }

        public void ApplyNewLabel()
        {
            // Commits the edited text. RevertLabel does the reverse, discarding the edit by
            // copying Label back into NewLabel.
            Label = NewLabel;
        }

        public void RevertLabel()
        {
            NewLabel = Label;
        }

        public string ValidateNewName()
        {
            // Unchanged text is accepted without further checks. The duplicate test is
            // case-insensitive against the other rows' committed Label values, not their NewLabel.
            // For example, "base" is rejected when another row is labelled "Base".
            if (Label == NewLabel) return null;
            if (string.IsNullOrWhiteSpace(NewLabel))
                return "The Model name cannot be empty.";
            if (_vm.ModelList.Any(t => (t != this) && (t.Label.Equals(NewLabel, System.StringComparison.OrdinalIgnoreCase))))
                return string.Format("The Model name '{0}' is already in use. Please choose another name.", NewLabel);
            return null;
        }


        //  Error ops
        #region error ops
        public int GetErrorCount()
        {
            return (_errorList == null) ? 0 : _errorList.Count;
        }

        public bool HasError(string columnName)
        {
            return (_errorList != null && _errorList.ContainsKey(columnName));
        }

        public void ClearErrors()
        {
            // UpdateCommandStates is called whenever the list exists, even if it was already
            // empty.
            if (_errorList != null)
            {
                _errorList.Clear();
                _vm.UpdateCommandStates();
            }
        }

        private void RemoveError(string columnName)
        {
            if ((_errorList != null) && (_errorList.ContainsKey(columnName)))
            {
                _errorList.Remove(columnName);
                _vm.UpdateCommandStates();
            }
        }

        private void AddError(string columnName, string errorstr)
        {
            if (_errorList == null)
                _errorList = new System.Collections.Generic.Dictionary<string, string>(20);
            // Dictionary.Add throws on a duplicate key. The indexer always calls RemoveError
            // before AddError, so the same column is never added twice.
            _errorList.Add(columnName, errorstr);
            _vm.UpdateCommandStates();
        }


        public string Error
        {
            // The row-level error is always empty; errors are reported only per property through
            // the indexer.
            get { return string.Empty; }
        }

        public string this[string columnName]
        {
            get
            {
                // WPF validation calls this indexer per bound property. Each call first drops the
                // previous error for that column, so the error list always reflects the latest
                // result. Only NewLabel is validated; every other column returns null.
                RemoveError(columnName);
                string errorString = null;
                if (columnName == "NewLabel")
                {
                    errorString = this.ValidateNewName();
                    if (!string.IsNullOrEmpty(errorString))
                        AddError(columnName, errorString);
                }
                return errorString;
            }
        }
        #endregion error ops
    }
}
