/*
 * Keeps the designer view model given at construction and offers calls for field check marks, the
 * selected field and field status; each method body returns without reading or changing any state.
 */
namespace PRIVARA.Controls.Windows.Special
{
    using System.Windows;
    using PRIVARA.Controls.Windows.Interfaces;

    public class FieldBoxSynchronizer
    {
        #region fields
        private readonly IDesignerViewModel _designerViewModel;
        #endregion fields

        #region methods
        /// <summary>
        /// The reference is stored as given, with no null check, so a null view model is accepted.
        /// </summary>
        public FieldBoxSynchronizer(IDesignerViewModel designerViewModel)
        {
            _designerViewModel = designerViewModel;
        }

        private void SetFieldStatusFor(IFieldItem fieldItem)
        {
        }

        public void ClearCheckMarksAndSelectedField()
        {
        }

        public void SetSelectedField(IFieldItem fieldItem)
        {
        }

        /// <summary>
        /// Returns an empty string for any element passed, including null.
        /// </summary>
        private string GetActualPath(FrameworkElement element)
        {
            return string.Empty;
        }

        public void UpdateFieldsStatus(ItemsContainer itemsContainer)
        {
        }
        #endregion methods
    }
}
