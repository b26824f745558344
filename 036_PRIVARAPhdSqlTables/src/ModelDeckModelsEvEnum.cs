namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Events that are possible concerning 
    /// </summary>
    public enum ModelDeckModelsEvEnum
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
