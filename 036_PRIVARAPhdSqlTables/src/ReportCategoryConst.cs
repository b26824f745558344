using System.Linq;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Positions are internal statics starting at zero until assigned; labels give the column names
    /// to look them up by.
    /// </summary>
    public static class ReportCategoryConst
    {
        //male sure the output statements match the order and columns from the calculation itself
        // Must be public so that I can check it with the ResultClassOk method

        /// <summary>
        /// column position of report category ID
        /// </summary>
        internal static int ReportCategoryIdPos;
        /// <summary>
        /// column position of label
        /// </summary>
        internal static int LabelPos;


        #region Labels

        /// <summary>
        /// These labels pair with the Pos fields above.
        /// </summary>
        internal const string ReportCategoryIdLbl      = "ReportCategoryId";
        internal const string LabelLbl              = "Label";

        #endregion
    }

    /// <summary>
    /// Ordinals for the report group result, with label at one.
    /// </summary>
    internal enum ReportGroupColId
    {
        reportGroupId = 0,        
        label
    }

}
