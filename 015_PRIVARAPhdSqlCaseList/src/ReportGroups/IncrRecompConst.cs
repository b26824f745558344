/*
 * Holds SQL templates that load a case hierarchy under the node @inHid, along with column
 * positions into their results. Each template joins a link row to its case and, through
 * GetAncestor(1), to its parent's link row, then keeps descendants of @inHid ordered by LinkNode.
 * The #selectCols# and #sortJoins# markers must be replaced before the text is run. IsDescendantOf
 * counts a node as its own descendant, so @inHid itself can appear in the results.
 */
using System.Linq;

namespace PRIVARA.PhdSql.CaseList.ReportGroups {
  public static class IncrRecompConst {
    #region incr recomp class 
    public const int IRBaseCaseParentId = -1;
    /// <summary>
    /// These positions match the leading columns shared by every template: newPath 0, LinkLevel 1,
    /// caseId 2, Case Name 3.
    /// </summary>
    public const int IRNodePos = 0;
    public const int IRLinkLevelPos = 1;
    public const int IRCaseIdPos = 2;
    public const int IRCaseNamePos = 3;
    public const int IRParentCaseIdPos = 5;
    public const int RiskParentCaseIdPos = 6;
    public const int IROffsetPos = 6;
    /// <summary>
    /// Matches RiskOfCase, the sixth column of RiskTreeBaseSelect.
    /// </summary>
    public const int RiskOfCasePos = 5;
    public const int RiskOfClassificationPos = 6;
    public const int WriteNodePos = 0;
    public const int WriteLinkLevelPos = 1;
    public const int WriteGroupTypePos = 2;
    public const int WriteScenrioIdPos = 3;
    public const int WriteCaseIdPos = 4;
    public const int WriteParentCaseIdPos = 5;
    public const int WriteOffsetPos = 6;
    public const short baseCaseLevel = 3;
    public const short IncrClassPos = 4;
    public const short RecompClassPos = 4;
    public const short RiskClassPos = 8;
    public const int bulkInsertCount = 500000000;
    public const string selectToken = "#selectCols#";
    public const string orderToken = "#orderCols#";
    public const string FirstBaseNode = "/1/1/1/";
    /// <summary>
    /// Keeps only LinkLevel above 2, so rows start at level 3, the value of baseCaseLevel. Because
    /// the parent join is inner, a row whose parent node has no link row is dropped.
    /// </summary>
    public const string IncrBaseSelect = @"select lcg.LinkNode [newPath], lcg.LinkLevel, lcg.caseId [caseId], cc.Label [Case Name], plcg.CaseId [ParentCaseId] #selectCols#
          from Cases.LinksCaseGroup lcg
          inner join Cases.Cases cc on 
            lcg.CaseId = cc.CaseCaseId
          inner join Cases.LinksCaseGroup plcg on 
            lcg.LinkNode.GetAncestor(1) = plcg.LinkNode
          #sortJoins#
          where lcg.LinkNode.IsDescendantOf(@inHid) = 1 and 
                lcg.LinkLevel > 2
          order by lcg.LinkNode;";
    /// <summary>
    /// Same shape as the incremental select plus lcg.Offset, with no level limit.
    /// </summary>
    public const string RecompBaseSelect = @"select lcg.LinkNode [newPath], lcg.LinkLevel, lcg.caseId [caseId], cc.Label [Case Name], plcg.CaseId [ParentCaseId], lcg.Offset #selectCols#
          from Cases.LinksCaseGroup lcg
          inner join Cases.Cases cc on 
            lcg.CaseId = cc.CaseCaseId
          inner join Cases.LinksCaseGroup plcg on 
            lcg.LinkNode.GetAncestor(1) = plcg.LinkNode
          #sortJoins#
          where lcg.LinkNode.IsDescendantOf(@inHid)= 1
          order by lcg.LinkNode;";
    /// <summary>
    /// Returns the node as a string and adds RiskOfCase.
    /// </summary>
    public const string RiskTreeBaseSelect = @"select lcg.LinkNode.ToString() [newPath], lcg.LinkLevel, lcg.caseId [caseId], cc.Label [Case Name], plcg.CaseId [ParentCaseId], lcg.RiskOfCase #selectCols#
          from Cases.LinksCaseGroup lcg
          inner join Cases.Cases cc on 
            lcg.CaseId = cc.CaseCaseId
          inner join Cases.LinksCaseGroup plcg on 
            lcg.LinkNode.GetAncestor(1) = plcg.LinkNode
          #sortJoins#
          where lcg.LinkNode.IsDescendantOf(@inHid)= 1
          order by lcg.LinkNode;";
    /// <summary>
    /// Matches the [Case Name] alias used in all three templates.
    /// </summary>
    public const string caseLabel = "Case Name";
    #endregion
  }
}
