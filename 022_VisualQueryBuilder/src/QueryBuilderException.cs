using System;

namespace VisualQueryBuilder
{
    #region QueryBuilderException
    /// <summary>
    /// Implements the class QueryBuilderException.
    /// </summary>
    //==========================================================================
    public class QueryBuilderException : Exception
    {
        /// <summary>
        /// This constructor defines the exception passed back.
        /// </summary>
        public QueryBuilderException( string excepText ) : base(excepText)
        {
        }
    }
    #endregion
}
