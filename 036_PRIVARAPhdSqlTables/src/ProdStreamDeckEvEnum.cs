namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Events that are possible concerning 
    /// </summary>
    public enum ProdStreamDeckEvEnum
    {
        /// <summary>
        /// A model was added
        /// </summary>
        ProdStreamDeckListAdded = 0,
        /// <summary>
        /// Model was changed
        /// </summary>
        ProdStreamDeckListChanged,
        /// <summary>
        /// Model was deleted.
        /// </summary>
        ProdStreamDeckListDeleted


    }
}
