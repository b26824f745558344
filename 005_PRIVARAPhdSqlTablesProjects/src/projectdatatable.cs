/*
 * Names the event kinds for project lists and keeps, in ProjectConst, two entries for each project
 * setting and for the pn_, ps_ and cs_ groups: a mutable static Int32 position and a const label
 * string. The positions start at 0, like any static Int32 field, and hold a real ordinal only once
 * assigned. Because they are static, one assignment is seen by all callers.
 */
using System;

using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Projects {
  /// <summary>
  /// These members are the same as ProjProjectEvEnum's, but the two are separate types, so their
  /// values cannot be used in place of each other without a cast.
  /// </summary>
  public enum ProjectEvEnum {
    ProjProjectListAdded,
    ProjProjectListChanged,
    ProjProjectListDeleted,
  }//ProjectEvEnum
  public static class ProjectConst{
    /// <summary>
    /// Each data type will have two definitions, a Positional and Label definition
    /// </summary>
    public static Int32 ProjProjectIdPos;
    public static Int32 LabelPos;
    public static Int32 CashAccuralPos;
    public static Int32 DiscountingPos;
    public static Int32 NumberOfDiscountingPos;
    public static Int32 EconomicBasisPos;
    public static Int32 MaxEcoYearsPos;
    public static Int32 PrimaryDiscountFactorPos;
    public static Int32 PWAPos;
    public static Int32 PWBPos;
    public static Int32 PWCPos;
    public static Int32 PWDPos;
    public static Int32 PWEPos;
    public static Int32 PWFPos;
    public static Int32 PWGPos;
    public static Int32 PWHPos;
    public static Int32 PWIPos;
    public static Int32 PWJPos;
    public static Int32 ProjectNotePos;
    public static Int32 ReportNotePos;
    public static Int32 pn_ProjectNotesIdPos;
    public static Int32 pn_ProjProjectIdPos;
    public static Int32 pn_TypeNotePos;
    public static Int32 pn_DateCreatedPos;
    public static Int32 pn_ShowAtClosePos;
    public static Int32 pn_ShowAtLoadPos;
    public static Int32 pn_NotePos;
    public static Int32 ps_ProjectScenarioIdPos;
    public static Int32 ps_ReportDatePos;
    public static Int32 cs_LabelPos;
    public static Int32 cs_AbbrPos;
    public static Int32 cs_ScenarioIdPos;

    /// <summary>
    /// The labels are compile-time constants, while the matching positions can change at run time.
    /// Each pair shares a stem, for example LabelPos with LabelLbl.
    /// </summary>
    public const String ProjProjectIdLbl = "ProjProjectId";
    public const String LabelLbl = "Label";
    /// <summary>
    /// Several labels differ from their member names, for example CashAccuralLbl holds
    /// "CashAccrual", DiscountingLbl holds "DiscountingMethod" and NumberOfDiscountingLbl holds
    /// "DiscountsPerYear". Any lookup by label must use these exact strings.
    /// </summary>
    public const String CashAccuralLbl = "CashAccrual";
    public const String DiscountingLbl = "DiscountingMethod";
    public const String NumberOfDiscountingLbl = "DiscountsPerYear";
    /// <summary>
    /// The constant is named for EconomicBasis, but its text is "ReportingPeriod".
    /// </summary>
    public const String EconomicBasisLbl = "ReportingPeriod";
    public const String MaxEcoYearsLbl = "MaxEcoYears";
    public const String PrimaryDiscountFactorLbl = "PrimaryDiscount";
    public const String PWALbl = "PWA";
    public const String PWBLbl = "PWB";
    public const String PWCLbl = "PWC";
    public const String PWDLbl = "PWD";
    public const String PWELbl = "PWE";
    public const String PWFLbl = "PWF";
    public const String PWGLbl = "PWG";
    public const String PWHLbl = "PWH";
    public const String PWILbl = "PWI";
    public const String PWJLbl = "PWJ";
    public const String ProjectNoteLbl = "ProjectNote";
    public const String ReportNoteLbl = "ReportNote";
    public const String pn_ProjectNotesIdLbl = "pn_ProjectNotesId";
    public const String pn_ProjProjectIdLbl = "pn_ProjProjectId";
    public const String pn_TypeNoteLbl = "pn_TypeNote";
    public const String pn_DateCreatedLbl = "pn_DateCreated";
    public const String pn_ShowAtCloseLbl = "pn_ShowAtClose";
    public const String pn_ShowAtLoadLbl = "pn_ShowAtLoad";
    public const String pn_NoteLbl = "pn_Note";
    public const String ps_ProjectScenarioIdLbl = "ps_ProjectScenarioId";
    public const String ps_ReportDateLbl = "ps_ReportDate";
    public const String cs_LabelLbl = "cs_Label";
    public const String cs_AbbrLbl = "cs_Abbr";
    public const String cs_ScenarioIdLbl = "cs_ScenarioId";
  }
}
