using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Change kinds for deck types; the member names repeat those of ModelDeckEvEnum, so the enum
    /// type tells them apart.
    /// </summary>
    public enum ModelDeckTypesEvEnum 
        {
                /// <summary>
        /// A model was added
        /// </summary>
        ModelDeckListAdded = 0,
        /// <summary>
        /// Model was changed
        /// </summary>
        ModelDeckListChanged,
        /// <summary>
        /// Model was deleted.
        /// </summary>
        ModelDeckListDeleted
    }
}
