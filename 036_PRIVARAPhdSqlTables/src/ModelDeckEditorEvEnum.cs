using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Change kinds raised for the model deck editor list; members count up from zero, so order
    /// decides each value.
    /// </summary>
    public enum ModelDeckEditorEvEnum
    {
        /// <summary>
        /// A model was added
        /// </summary>
        ModelDeckEditorListAdded = 0,
        /// <summary>
        /// Model was changed
        /// </summary>
        ModelDeckEditorListChanged,
        /// <summary>
        /// Model was deleted.
        /// </summary>
        ModelDeckEditorListDeleted
    }
}
