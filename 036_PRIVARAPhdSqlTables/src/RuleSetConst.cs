/*
 * Names the columns of four rule-set result shapes (rule sets, indicators, action items and
 * rules); there are no ordinals here, only names.
 */
using System;
using System.Linq;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Column labels of the rule set data returned from server side
    /// </summary>
    internal static class RuleSetConst
    {
        #region Rule set labels
        internal const string RuleSetIdLbl = "RuleSetId";
        /// <summary>
        /// "Label" is the value of LabelLbl, IndicatorLabelLbl and ActionLabelLbl; separate
        /// constants let each group's name change without touching the others.
        /// </summary>
        internal const string LabelLbl = "Label";
        internal const string SignatureLbl = "Signature";
        internal const string StringDelimiterLbl = "StringDelimiter";
        internal const string SeparatorLbl = "Separator";
        internal const string ExtensionLbl = "Extension";
        internal const string SubStartLbl = "SubStart";
        internal const string SubLengthLbl = "SubLength";
        #endregion

        #region Indicator labels
        internal const string IndicatorIdLbl = "IndicatorId";
        internal const string IndicatorLabelLbl = "Label";
        /// <summary>
        /// IndicatorRuleSetIdLbl has the same value as RuleSetIdLbl, and RulesIndicatorLbl and
        /// RulesActionItemIdLbl match IndicatorIdLbl and ActionItemIdLbl, so one column name recurs
        /// across groups.
        /// </summary>
        internal const string IndicatorRuleSetIdLbl = "RuleSetId";
        #endregion

        #region Action item labels
        internal const string ActionItemIdLbl = "ActionItemId";
        internal const string ActionLabelLbl = "Label";
        internal const string CodeIdLbl = "CodeId";
        internal const string DescriptionLbl = "Description";
        internal const string ActTypeLbl = "ActType";
        internal const string CannedOnlyLbl = "CannedOnly";
        #endregion

        #region Rules labels
        internal const string RulesIdLbl = "RulesId";
        internal const string RulesIndicatorLbl = "IndicatorId";
        internal const string RulesActionItemIdLbl = "ActionItemId";
        internal const string RulesActionSequenceLbl = "ActionSequence";
        internal const string RulesLinePositionLbl = "LinePosition";
        /// <summary>
        /// RulesActionItemLbl names "ActionItemLabel", not "Label", so it differs from
        /// ActionLabelLbl.
        /// </summary>
        internal const string RulesActionItemLbl = "ActionItemLabel";
        internal const string RulesAppendLbl = "Append";
        #endregion
    }
}
