using System.Collections.ObjectModel;
using PRIVARA.Common;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Settings for the Test editor, which also tracks selected test completions by id.
    /// </summary>
    public class ProductionEditorTestSettings : ProductionEditorSettings
    {
        /// <summary>
        /// SelectedCompletions field.
        /// </summary>
        public ObservableCollection<int> SelectedCompletions { get; set; }

        public ProductionEditorTestSettings() : base(ProductionEditorTypeEnum.Test)
        {
        }

        /// <summary>
        /// Add specified completionId to the list
        /// </summary>
        /// <param name="completionId"></param>
        public void AddCompletion(int completionId)
        {
            // Created lazily; duplicates are skipped so each completion id appears once.
            if (SelectedCompletions == null)
                SelectedCompletions = new ObservableCollection<int>();

            if (!SelectedCompletions.Contains(completionId))
                SelectedCompletions.Add(completionId);
        }

        /// <summary>
        /// Remove completionId from the collection
        /// </summary>
        /// <param name="completionId"></param>
        public void RemoveCompletion(int completionId)
        {
            // Nothing happens if no completion was ever added or the id is absent.
            if (SelectedCompletions == null) return;
            SelectedCompletions.Remove(completionId);
        }

        /// <summary>
        /// Check if specified completionId exists in the collection
        /// </summary>
        /// <param name="completionId"></param>
        /// <returns></returns>
        public bool HasCompletion(int completionId)
        {
            return SelectedCompletions != null && SelectedCompletions.Contains(completionId);
        }

        /// <summary>
        /// Clear completions
        /// </summary>
        public void ClearCompletions()
        {
            // Keeps the existing collection instance, unlike ResetSelectedProducts, so bindings
            // stay attached.
            SelectedCompletions?.Clear();
        }

    }
}
