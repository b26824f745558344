namespace PRIVARA.ViewModels.Interfaces
{
    /// <summary>
    /// Interface to define basic DataGridEditor capabilities.
    /// </summary>
    public interface IBasicDataGridEditorViewModel
    {
        /// <summary>
        /// Set while one edit is being applied across several cells at once.
        /// </summary>
        bool MultiCellEditAction { get; set; }
    }
}
