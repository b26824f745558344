/*
 * Shared values for the case list. They include column positions within case, total, blind and
 * subtotal rows, counts and offsets used when writing edits, reserved labels with the st prefix,
 * relation names, and a comma helper for building lists. specialCaseId is a small pair of an index
 * and a label. Callers index rows and build text with these values, so changing one affects every
 * caller that uses it.
 */
using System.Text;

namespace PRIVARA.PhdSql.CaseList {
  /// <summary>
  /// Plain pair with public fields; the constructor copies id into index and lbl into label.
  /// </summary>
  public class specialCaseId {
    public int index;
    public string label;

    public specialCaseId(int id, string lbl) {
      index = id;
      label = lbl;
    }
  }

  public static class CaseListConst {

    /// <summary>
    /// Positions restart at 0 for each row kind, so each name only has meaning within its own
    /// block.
    /// </summary>
    public const int CaseCaseIdPos = 0; //IntegerFilterBaseId
    public const int CaseBookmarkPos = 1;
    public const int CaseMajorPhasePos = 2;
    public const int CaseIsIncrementalPos = 2;
    public const int CaseFlagsPos = 4;//ByteValueBase
    public const int CaseIsSelectedPos = 4;
    public const int CaseIsExpandedPos = 7;

    public const string caseBlindIdLabel = "BlindId";
    public const string caseNameLabel = "Case Name";

    public const int totalBlindIdPos = 0; // BlindTotalId
    public const int TotalPos = 1;
    public const int ValuePos = 2;
    public const int TotalLocationPos = 3; //ByteValueBase
    public const int IsSumPos = 4;
    public const int HasSubTotalsPos = 5;
    public const int IsSelectedPos = 6;
    public const int IsExpnadedPos = 7;

    public const int BlindIdPos = 0;  //BlindTotalId
    public const int ParentBlindIdPos = 1;
    public const int BlindTotalPos = 2;
    public const int BlindValuePos = 3;
    public const int BlindTotalLocationPos = 4;
    public const int BlindIsSumPos = 5;//ByteValueBase
    public const int BlindHasSubTotalsPos = 6;
    public const int BlindIsSelectedPos = 7;
    public const int BlindIsExpnadedPos = 8;

    public const int SubTotalIdPos =0;  //BlindTotalId
    public const int SubtotalBlindIdPos = 1;  //BlindTotalId
    public const int ParentSubTotalIdPos = 2;
    public const int SubTotalValuePos = 3;
    public const int SubTotalIsSelectedPos = 4;
    public const int SubTotalIsExpnadedPos = 5;
    public const int SubTotalActualValuePos = 9;
    public const int SubTotalActualTypePos = 11;
    public const int SubTotalidQueryPos = 15;
    public const int brkColLabelPos = 16;

    /*Uses in the Edit Wrtie Step */
    public const int NoGroups = 1;
    public const int OneGroup = 2;
    public const int OneOrMoreGroups = 3;
    public const int CountIndexPos = 2;
    public const int LabelOffsetPos = 3;
    public const int ctrlBreakIndexPos = 1;
    public const int ReadIdStart = 0;
    public const int BreakIdStart = 0;

    /// <summary>
    /// The labels from StRsvClassId to StPrmsGroupIdLabel all begin with StRsvPrefix.
    /// </summary>
    public const string StRsvPrefix = "st";
    public const string StRsvClassId = "stRsv ClassId";
    public const string StRsvCategoryId = "stRsv CategoryId";
    public const string StPrmsType = "stClassification";
    public const string StRsvClass = "stCategory";
    public const string StRsvCategory = "stSubcategory";
    public const string StPrmsTypeIdLabel = "stPRMS - ClassificationId";
    public const string StRsvClassIdLabel = "stPRMS - CategoryId";
    public const string StRsvCategoryIdLabel = "stPRMS - SubcategoryId";
    public const string StPrmsGroupLabel = "stPRMS - Group";
    public const string StPrmsGroupIdLabel = "stPRMS - GroupId";
    public const string CommaDelimiter = ", ";
    public const string GpColumnLabel = "Label";

    #region Relation Types
    public const string ReletionTotalToBlind = "TotalBlind_To_Blind";
    public const string ReletionTotalToSub = "TotalBlind_To_SubTotal";
    public const string RelationBlindTSub = "Blind_To_SubTotals";
    public const string RelationBlindToCase = "Blind_To_Case";
    public const string RelationSubToSubLabel = "SubTotals To SubTotals";
    public const string RelationBlindToBlind = "Blind_To_Blind";
    #endregion

    /// <summary>
    /// Adds ", " only when the builder already holds text, so calling this before each item leaves
    /// no leading delimiter: appending "a" and then "b" gives "a, b".
    /// </summary>
    public static void AppendComma(ref StringBuilder sb) {
      if (sb.Length > 0) {
        sb.Append(CommaDelimiter);
      }
    } //end AppendComma.

    /// <summary>
    /// The values from here on are static fields, not constants, so they are read at run time and
    /// any code can reassign them.
    /// </summary>
    public static int BrkSeperation = 20;

    public static int RptBreakPointIdPos = 0;
    public static int RptCaseIdPos = 1;
    public static int RptParentBreakPointIdPos = 2;
    public static int RptTotal_CasesPos = 3;
    public static int RptLabelPos = 4;
    public static int RptHasSumsPos = 5;
    public static int RptSumsPositionPos = 6;
    public static int RptHasSubTotalsPos = 7;
    public static int RptSuppressTotalsPos = 10;

  } //end CaseListConst class.

  
} //end PRIVARA.PhdSql.CaseList
