/*
 * Pairs eleven reference-line columns, from case id and line type to the left, right, bottom and
 * top values, each with an ordinal field and a name constant of the same stem.
 */
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public static class ReferenceLinesConst
    {
        #region All field names & their column locations in return table
        /// <summary>
        /// The ordinals have no initializer and start at 0; as public statics, one assignment is
        /// seen by every reader.
        /// </summary>
        public static int CaseIdPos;
        public static int LineTypePos;
        public static int XAxisTypePos;
        public static int LineColorPos;
        public static int LineStylePos;
        public static int DrawLineIndicatorPos;
        public static int IsVisiablePos;
        public static int leftValuePos;
        public static int rightValuePos;
        public static int bottomValuePos;
        public static int topValuePos;
        #endregion

        #region All names
        public const string CaseIdLbl = "CaseId";
        public const string LineTypeLbl = "LineType";
        public const string XAxisTypeLbl = "XAxisType";
        public const string LineColorLbl = "LineColor";
        public const string LineStyleLbl = "LineStyle";
        public const string DrawLineIndicatorLbl = "DrawLineIndicator";
        /// <summary>
        /// IsVisiable is spelled this way in both the identifier and the column name.
        /// </summary>
        public const string IsVisiableLbl = "IsVisiable";
        public const string leftValueLbl = "leftValue";
        public const string rightValueLbl = "rightValue";
        public const string bottomValueLbl = "bottomValue";
        public const string topValueLbl = "topValue";
        #endregion
    }    
}
