/*
 * Holds the parameter names and SQL text used to read one rule with its parameters, and the column
 * ordinals used to read the joined result.
 */
using System.Linq;

namespace PRIVARA.PhdSql.Evaluation
{
    static class PhdRuleConst
    {
        /// <summary>
        /// The queries put these names after @, so a command must add its parameters under exactly
        /// these names.
        /// </summary>
        internal const string grpParamLabel = "inGroup";
        internal const string secParamLabel = "inSection";
        internal const string nameParamLabel = "inRuleName";

        #region SQL querys

        /// <summary>
        /// The inner join gives one row per parameter of the rule's group and section, repeating
        /// the rule columns on each row, so a rule with no parameters returns no rows.
        /// </summary>
        internal const string selectOneRule =
             "select cr.RuleGroup, cr.RuleSection, cr.Label,\r\n" +
             "               cr.RuleCode, cr.RuleReturn, cr.IsFunction,\r\n" +
             "               cp.RuleGroup, cp.RuleSection,\r\n" +
             "               cp.Label, cp.ValueOf, cp.TypeOf\r\n" +
             "        from dbo.CorpRules cr \r\n" +
             "          inner join dbo.CorpParameters cp on \r\n" +
             "            cp.RuleGroup = cr.RuleGroup and \r\n" +
             "            cp.RuleSection = cr.RuleSection\r\n" +
            "        where (cr.RuleGroup = @" + grpParamLabel + ") and \r\n              (cr.RuleSection = @" + secParamLabel + ");";

        internal const string selectOneRuleParams =
             "select params.Label, params.ValueOf, params.typeOf\r\n          from dbo.CorpParameters params\r\n          where (params.ruleGroup = @" + grpParamLabel + " and \r\n                 params.RuleSection = @" + secParamLabel + ")";

        #endregion

    }

    /// <summary>
    /// The ordinals 0 to 10 follow the column order of selectOneRule; for example, ParamValueOfPos
    /// is 9, the cp.ValueOf column.
    /// </summary>
    enum PhdRulePos
    {
        RuleGroupPos,               // Rules index
        RuleSectionPos,
        LabelPos,
        RuleCodePos,
        RuleReturnPos,
        IsFunctionPos,
        ParamRulePos,               // Parameter index
        ParamGroupPos,
        ParamLabelPos,
        ParamValueOfPos,
        ParamTypeOfPos
    }

}
