using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Bindings for the manage models dialog: the saved graph templates (models), renamed in
    /// place and deleted one by one.
    /// </summary>
    public class ManageModelsViewModel : PRIVARA.ViewModels.NotifiableDataViewModel
    {
        /// <summary>
        /// Created on first use and kept for the life of the program. Loaded resets its list and
        /// edit state.
        /// </summary>
        private static ManageModelsViewModel _instance;
        private ManageModelsDlgClass _editItem;

        public static ManageModelsViewModel Instance => _instance ?? (_instance = new ManageModelsViewModel());

        public ObservableCollection<ManageModelsDlgClass> ModelList { get; } = new ObservableCollection<ManageModelsDlgClass>();

        /// <summary>
        /// Only one model is edited at a time. While one is, every delete button is disabled.
        /// </summary>
        public bool IsInEditMode => _editItem != null;

        /// <summary>
        /// Reads the template list from the database afresh.
        /// </summary>
        public void Loaded()
        {
            // Clearing the edit item here drops any unsaved rename without saving it.
            _editItem = null;
            ModelList.Clear();

            foreach (GraphTemplateStruc template in GraphTemplateManager.GetTemplateListNoChildData())
            {
                var item = new ManageModelsDlgClass(this, template.Label, template.GraphTemplateId,
                    GraphTemplateManager.CanDeleteTemplate(template.GraphTemplateId, template.Protection, template.UserId))
                {
                    UserId = template.UserId,
                    ProtectionLevel = template.Protection
                };
                // Each lambda captures its own iteration's item, so each button deletes its own
                // row. Delete is allowed only when the template may be deleted and no rename is
                // open.
                item.DeleteButtonCommand = new DelegateCommand(() => DeleteModel(item), () => item.CanDelete && !IsInEditMode);
                ModelList.Add(item);
            }
        }

        public void EnterEditMode(ManageModelsDlgClass model)
        {
            // Entering again on the model already being edited does nothing.
            if (model == null || model == _editItem)
                return;

            // Any other open rename is applied before switching to this model.
            ExitEditMode(true);
            _editItem = model;
            model.InEditMode = true;
            OnPropertyChanged(nameof(IsInEditMode));
            UpdateCommandStates();
        }

        public void ToggleEditMode(ManageModelsDlgClass model)
        {
            // While any model is edited, a toggle ends that edit, even when it is for a different
            // model.
            if (IsInEditMode)
                ExitEditMode(true);
            else
                EnterEditMode(model);
        }

        /// <summary>
        /// Leaves edit mode; a valid changed name is saved when <paramref name="apply"/> is set,
        /// otherwise the name goes back to the saved one.
        /// </summary>
        public void ExitEditMode(bool apply)
        {
            var model = _editItem;
            if (model == null)
                return;

            // The name is saved only when apply is set, the name changed, validation returns no
            // error, and the disk save succeeds. Anything else reverts to the saved label.
            if (apply && model.Label != model.NewLabel && model.ValidateNewName() == null &&
                GraphTemplateManager.SaveTemplateNameToDisk(model.Id, model.NewLabel))
                model.ApplyNewLabel();
            else
                model.RevertLabel();

            model.ClearErrors();
            model.InEditMode = false;
            _editItem = null;
            OnPropertyChanged(nameof(IsInEditMode));
            UpdateCommandStates();
        }

        public void UpdateCommandStates()
        {
            // The delete buttons re-read IsInEditMode only when told the state changed.
            foreach (var item in ModelList)
                (item.DeleteButtonCommand as DelegateCommand)?.RaiseCanExecuteChanged();
        }

        private void DeleteModel(ManageModelsDlgClass model)
        {
            // The row stays in the list when the database delete fails.
            if (GraphTemplateManager.DeleteTemplateById(model.Id))
                ModelList.Remove(model);
        }
    }
}
