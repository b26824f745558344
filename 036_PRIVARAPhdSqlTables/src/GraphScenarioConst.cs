/*
 * Pairs twelve static position fields with twelve constant column labels. Each position is set
 * from a GraphScenarioColId member when the class initializes, so the positions follow that enum's
 * numbering. The fields are not readonly, so an assignment elsewhere would change the value every
 * reader sees.
 */
namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Used to access the graph object in a manner more suited to Silverlight, couldn't use enums because nested in class
    /// </summary>
    public static class GraphScenarioConst 
    {
        /// <summary>
        /// Each value is the enum member cast to int; for example LabelPos is 7 and HasDataPos is
        /// 11.
        /// </summary>
        internal static int GraphScenarioIdPos = (int)GraphScenarioColId.graphScenarioId;
        internal static int CaseCaseIdPos = (int)GraphScenarioColId.caseCaseId;
        internal static int GraphIdPos = (int)GraphScenarioColId.graphId;
        internal static int CorpScenarioIdPos = (int)GraphScenarioColId.corpScenarioId;
        internal static int CorpQualifierIdPos = (int)GraphScenarioColId.corpQualifierId;
        internal static int IsBaseCaseProjPos = (int)GraphScenarioColId.isBaseCaseProj;
        internal static int LabelPos = (int)GraphScenarioColId.label;
        internal static int AbbrPos = (int)GraphScenarioColId.abbr;
        internal static int QualifierLabelPos = (int)GraphScenarioColId.qLabel;
        internal static int QualifierAbbrPos = (int)GraphScenarioColId.qAbbr;
        /// <summary>
        /// This field is declared after the qualifier fields but holds 6, because its value comes
        /// from the enum and not from the order of the fields here.
        /// </summary>
        internal static int CurrentScenarioIdPos = (int)GraphScenarioColId.currentScenarioId;
        internal static int HasDataPos = (int)GraphScenarioColId.hasData;

        internal const string GraphScenarioIdLbl = "GraphScenarioId";
        internal const string CaseCaseIdLbl = "CaseCaseId";
        internal const string GraphIdLbl = "GraphId";
        internal const string CorpScenarioIdLbl = "CorpScenarioId";
        internal const string CorpQualifierIdLbl = "CorpQualifierId";
        /// <summary>
        /// The text IsBaseCaseProj matches the enum member, while GraphScenarioStruc names the
        /// matching property IsBaseCaseProjection.
        /// </summary>
        internal const string IsBaseCaseProjLbl = "IsBaseCaseProj";
        internal const string LabelLbl = "Label";
        /// <summary>
        /// The name is spelled AbrrLbl, while its text is "Abbr".
        /// </summary>
        internal const string AbrrLbl = "Abbr";
        internal const string QualifierLabelLbl = "QualifierLabel";
        internal const string QualifierAbbrLbl = "QualifierAbbr";
        internal const string CurrentScenarioIdLbl = "CurrentScenarioId";
        internal const string HasDataLbl = "HasData";
    }
}
