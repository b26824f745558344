/*
 * A dialog view model that either adds a layout to a shared layout collection, optionally as a
 * copy of an existing one, or renames the selected layout. The constructor picks the mode,
 * proposes a default name and sets up the dialog. ApplyExecute rejects a name already used by
 * another layout, ignoring case. It then changes the collection or the selected layout directly,
 * so the caller sees the change through its own collection, and closes with Yes.
 * InitializeCommands must run before LayoutName is first set, because the setter calls
 * ApplyCommand.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Resources;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.ViewModels
{
    public class ImportCenterMappingEditLayoutViewModel : DialogViewModel
    {
        #region Properties

        public DelegateCommand ApplyCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        private string _layoutName;
        public string LayoutName
        {
            get { return _layoutName; }
            set
            {
                _layoutName = value;
                OnPropertyChanged("LayoutName");
                // Re-evaluates ApplyCanExecute so the Apply button follows the text as it is
                // typed.
                ApplyCommand.RaiseCanExecuteChanged();
            }
        }

        public ObservableCollection<Layout> CurrentLayouts { get; set; }

        public Layout SelectedLayout { get; set; }

        private int _selectedLayoutIndex;
        public int SelectedLayoutIndex
        {
            get { return _selectedLayoutIndex; }
            set
            {
                _selectedLayoutIndex = value;
                OnPropertyChanged("SelectedLayoutIndex");
            }
        }

        private bool _copyLayout;
        public bool CopyLayout
        {
            get { return _copyLayout; }
            set
            {
                _copyLayout = value;
                OnPropertyChanged("CopyLayout");
            }
        }

        private bool _showCopyLayout;
        public bool ShowCopyLayout
        {
            get { return _showCopyLayout; }
            set
            {
                _showCopyLayout = value;
                OnPropertyChanged("ShowCopyLayout");
            }
        }
        /// <summary>
        /// Set once in the constructor; it decides whether Apply adds a layout or renames one.
        /// </summary>
        private readonly bool _addingNewLayout;
        #endregion //Properties

        #region Private Functions

        private void InitializeCommands()
        {
            ApplyCommand = new DelegateCommand(ApplyExecute, ApplyCanExecute);
            CancelCommand = new DelegateCommand(CancelExecute);
        }

        /// <summary>
        /// Returns a trimmed name that no current layout uses, ignoring case. A trailing "
        /// &lt;integer&gt;" is stripped and counting resumes after it. For example, if "Sales 3" is
        /// taken, it tries "Sales 4", then "Sales 5". If "New Layout Mapping" is taken, it tries
        /// "New Layout Mapping 2". A name not yet in use comes back unchanged apart from trimming.
        /// </summary>
        private  string UpdateLayoutName(string nameToCopy)
        {
            var counter = 2;
            var sEndCopy = nameToCopy.Trim();
            var newName = nameToCopy.Trim();

            int idxCopyNum = newName.LastIndexOf(' ');
            int numCopy;
            // The space must come after index 1 and must not be the last character, so a number is
            // parsed only when text precedes it.
            if (idxCopyNum > 1 && idxCopyNum + 1 < newName.Length)
            {
                if (int.TryParse(newName.Substring(idxCopyNum + 1), out numCopy))
                {
                    counter = numCopy + 1;
                    sEndCopy = newName.Substring(0, idxCopyNum);
                }
            }
            while (CurrentLayouts.Any(x => x.Label.Equals(newName, StringComparison.CurrentCultureIgnoreCase)))
            {
                newName = $"{sEndCopy} {counter++}";
            }
            return newName;

        }

        #endregion //Private Functions

        #region Public Functions

        public ImportCenterMappingEditLayoutViewModel(Layout selectedLayout, ObservableCollection<Layout> layouts, bool addLayout)
        {
            InitializeCommands();

            CurrentLayouts = layouts;
            SelectedLayout = selectedLayout;

            DialogTitle = addLayout ? "Add New Layout" : "Rename Layout";
            // The copy option is offered only when there is at least one layout to copy from.
            ShowCopyLayout = addLayout && CurrentLayouts.Any();

            if (selectedLayout != null && CurrentLayouts != null && layouts.Any())
            {
                // IndexOf gives -1 when the layout is not in the collection; Math.Max turns that
                // into 0, so the first layout is preselected.
                SelectedLayoutIndex = Math.Max(0, CurrentLayouts.IndexOf(SelectedLayout));
            }
            else
            {
                SelectedLayoutIndex = -1;
            }
            CopyLayout = false;

            if (addLayout)
            {
                if (CopyLayout && SelectedLayoutIndex >= 0 && CurrentLayouts != null)
                    LayoutName = UpdateLayoutName(CurrentLayouts[SelectedLayoutIndex].Label);
                else
                    LayoutName = UpdateLayoutName("New Layout Mapping");
            }
            else
            {
                // Rename mode needs a non-null selected layout, and its current label becomes the
                // starting text.
                LayoutName = SelectedLayout.Label;
            }
            _addingNewLayout = addLayout;

            CanResize = false;
            DefaultHeight = double.NaN;
            DefaultWidth = 380;
        }

        /// <summary>
        /// Runs the same path as the Apply button, including the duplicate check and closing the
        /// dialog, without user input.
        /// </summary>
        public void AddSilent()
        {
            ApplyExecute();
        }
        #endregion //Public Functions

        #region Commanding

        /// <summary>
        /// rename layout, or if copying, will create new layout object and then attach and rename
        /// </summary>
        private void ApplyExecute()
        {
            var newName = LayoutName.Trim();

            // In rename mode the selected layout is excluded from the check. Keeping the same
            // name, or changing only its case, such as "Sales" to "sales", is therefore allowed.
            var isDuplicateName = _addingNewLayout ? CurrentLayouts.Any(x => x.Label.Equals(newName, StringComparison.CurrentCultureIgnoreCase))
                : CurrentLayouts.Any(x => x != SelectedLayout && x.Label.Equals(newName, StringComparison.CurrentCultureIgnoreCase));

            if(isDuplicateName )
            { 
                DialogService.Instance.ShowMessage($"The name '{newName}' is already in use. Please select a new layout name.", DialogTitle,
                    false, null, null, PrivaraMessageBoxModes.Warning);
                return;
            }

            if (_addingNewLayout)
            {
                // The index is bounds-checked because it can be -1 when no layout was selected.
                if (CopyLayout && CurrentLayouts != null && SelectedLayoutIndex >= 0 && SelectedLayoutIndex < CurrentLayouts.Count)
                {
                    // Reassigned so that AddCopiedLayout copies the layout chosen in the dialog
                    // rather than the one passed to the constructor.
                    SelectedLayout = CurrentLayouts[SelectedLayoutIndex];
                    AddCopiedLayout(newName);
                }
                else
                    AddNewLayout(newName);
            }
            else
            {
                // The rename changes the shared object in place, and IsDirty flags it as changed.
                SelectedLayout.Label = newName;
                SelectedLayout.IsDirty = true;
            }

            DialogResult = PrivaraDialogResults.Yes;
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        private void AddNewLayout(string newName)
        {
            // The new layout is created with RecordStatus.Insert and no copied maps or view
            // settings.
            var layout = new Layout(-1, newName, RecordStatus.Insert, null);
            CurrentLayouts.Add(layout);
            // Selecting the new layout lets the caller read it from SelectedLayout after a Yes
            // result.
            SelectedLayout = layout;
        }

        private void AddCopiedLayout(string newName)
        {
            // The view settings and query string are copied from the source layout.
            var layout = new Layout(-1, newName, RecordStatus.Insert, null)
            {
                CustomViewId = SelectedLayout.CustomViewId,
                EditorXml = SelectedLayout.EditorXml,
                CustomViewLabel = SelectedLayout.CustomViewLabel,
                QueryStr = SelectedLayout.QueryStr
            };

            // add selected layout's maps if they have not been deleted
            foreach (var map in SelectedLayout.CustomMapList.Where(s => s.Status != RecordStatus.Delete))
            {
                // Each copied map gets -1 ids and Insert status, so it forms its own set of
                // records rather than pointing at the source's maps.
                layout.CustomMapList.Add(new CustomMap()
                {
                    ActionItemId = map.ActionItemId,
                    CustomMapId = -1,
                    DefaultValue = map.DefaultValue,
                    Label = map.Label,
                    LayoutId = -1,
                    Replace = map.Replace,
                    Sequence = map.Sequence,
                    SrcColumn = map.SrcColumn,
                    SrcTable = map.SrcTable,
                    Status = RecordStatus.Insert
                });
            }
            CurrentLayouts.Add(layout);
            SelectedLayout = layout;
        }

        /// <summary>
        /// allow apply button to be enabled if text has been entered in the layout name textbox
        /// </summary>
        private bool ApplyCanExecute()
        {
            // Whitespace-only names keep Apply disabled; ApplyExecute trims the name before using
            // it.
            return !string.IsNullOrWhiteSpace(LayoutName);
        }

        private void CancelExecute()
        {
            // Cancel leaves the layout collection and the selected layout untouched.
            DialogResult = PrivaraDialogResults.Cancel;
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        #endregion
    }
}
