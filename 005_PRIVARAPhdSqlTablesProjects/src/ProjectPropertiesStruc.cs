/*
 * Holds a project's settings as a mutable class despite the Struc name. The constructor calls
 * Clear, so every new instance starts with fixed defaults and an empty scenario list. The
 * Discounting setter keeps NumberOfDiscounts at 0 for continuous discounting. Equality compares
 * every scalar setting but not ScenariosList or Status. Ordering is by Label, ignoring case.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;


namespace PRIVARA.PhdSql.Tables.Projects {
  public class ProjectPropertiesStruc : IEquatable<ProjectPropertiesStruc>, IComparer<ProjectPropertiesStruc>, IComparable<ProjectPropertiesStruc> {
    /// <summary>
    /// Running Clear here means ScenariosList is never null on a freshly built instance.
    /// </summary>
    public ProjectPropertiesStruc() {
      Clear();
    }
    //<CSCodeGenerator> ---------- Begin Cut Here for Struct fields ---------- Do NOT change this line!
    //values that are target of binding
    public Int32 ProjProjectId { get; set; }
    public String Label { get; set; }
    public CashAccrualEnum CashAccural { get; set; }
    private DiscountingTypeEnum discounting;
    public DiscountingTypeEnum Discounting {
      get { return discounting; }
      set {
        discounting = value;
        // Only Continuously changes NumberOfDiscounts. Assign Discounting before
        // NumberOfDiscounts: setting Continuously after a count would overwrite that count with 0.
        switch (discounting) {
          case DiscountingTypeEnum.Continuously:
            NumberOfDiscounts = 0;
            break;
          default:
            break;
        }
      }
    }
    public Int32 NumberOfDiscounts { get; set; }
    public EconomicBasisEnum EconomicBasis { get; set; }
    public Int32 MaxEcoYears { get; set; }
    public Double PrimaryDiscountFactor { get; set; }
    public Double Pwa { get; set; }
    public Double Pwb { get; set; }
    public Double Pwc { get; set; }
    public Double Pwd { get; set; }
    public Double Pwe { get; set; }
    public Double Pwf { get; set; }
    public Double Pwg { get; set; }
    public Double Pwh { get; set; }
    public Double Pwi { get; set; }
    public Double Pwj { get; set; }
    public String ProjectNote { get; set; }
    public String ProjectReportNote { get; set; }
    public phdBaseListCl<ProjPropScenClass> ScenariosList { get; set; }
    public RecordStatus Status { get; set; }
    #region from business table
    #endregion
    #region public properties
    #endregion
    //</CSCodeGenerator> ---------- End Cut Here for Struct fields ---------- Do NOT change this line!

    public void Clear() {
      //<CSCodeGenerator> ---------- Begin Cut Here for Struct fields ---------- Do NOT change this line!
      ProjProjectId = -1;
      Label = String.Empty;
      CashAccural = CashAccrualEnum.Mid_Month;
      Discounting = DiscountingTypeEnum.n_Times_a_Year;
      // This is assigned after Discounting so the setter cannot undo it. With n_Times_a_Year the
      // setter leaves the count alone, and it ends at 1.
      NumberOfDiscounts = 1;
      EconomicBasis = EconomicBasisEnum.Calendar_Year;
      MaxEcoYears = 50;
      PrimaryDiscountFactor = 0.1;
      // The ten defaults rise in steps of 0.05, from Pwa at 0.05 to Pwj at 0.5.
      Pwa = 0.05;
      Pwb = 0.1;
      Pwc = 0.15;
      Pwd = 0.2;
      Pwe = 0.25;
      Pwf = 0.3;
      Pwg = 0.35;
      Pwh = 0.4;
      Pwi = 0.45;
      Pwj = 0.5;
      ProjectNote = String.Empty;
      ProjectReportNote = String.Empty;
      // Clear makes a new empty list rather than emptying the old one, so any other reference to
      // the previous list still sees its scenarios.
      ScenariosList = new phdBaseListCl<ProjPropScenClass>();
      Status = RecordStatus.Clean;
      //</CSCodeGenerator> ---------- End Cut Here for Struct fields ---------- Do NOT change this line!
    }

    public override Boolean Equals(Object struc) {
      return Equals((ProjectPropertiesStruc)struc);
    }
    /// <summary>
    /// Both null, or the same instance, gives true. Exactly one null gives false. Anything else
    /// goes to the field-by-field Equals, so this operator never throws on null.
    /// </summary>
    public static Boolean operator ==(ProjectPropertiesStruc leftSide, ProjectPropertiesStruc rightSide) {
      if(ReferenceEquals(leftSide, rightSide)) {
        return true;
      }

      if (ReferenceEquals(leftSide, null) || ReferenceEquals(rightSide, null)) {
        return false;
      }
      return leftSide.Equals(rightSide);
    }
    public static Boolean operator !=(ProjectPropertiesStruc leftSide, ProjectPropertiesStruc rightSide) {
      return !(leftSide == rightSide);
    }
    public override String ToString() {
      return "";
    }//ToString
    public override Int32 GetHashCode() {
      return base.GetHashCode();
    }

    #region IEquatable<ProjectPropertiesStruc>, IComparer<ProjectPropertiesStruc>, IComparable<ProjectPropertiesStruc> Members
    /// <summary>
    /// Doubles are compared with exact !=, so 0.1 and a computed 0.1000000001 are unequal. Changes
    /// to ScenariosList or Status do not make two instances unequal.
    /// </summary>
    public Boolean Equals(ProjectPropertiesStruc struc) {
      Boolean retValue = true;
      if (ReferenceEquals(struc, null)) return false;
      //<CSCodeGenerator> ---------- Begin Cut Here for Struct fields ---------- Do NOT change this line!
      if (ProjProjectId != struc.ProjProjectId) return false;
      if (Label != struc.Label) return false;
      if (CashAccural != struc.CashAccural) return false;
      if (Discounting != struc.Discounting) return false;
      if (NumberOfDiscounts != struc.NumberOfDiscounts) return false;
      if (EconomicBasis != struc.EconomicBasis) return false;
      if (MaxEcoYears != struc.MaxEcoYears) return false;
      if (PrimaryDiscountFactor != struc.PrimaryDiscountFactor) return false;
      if (Pwa != struc.Pwa) return false;
      if (Pwb != struc.Pwb) return false;
      if (Pwc != struc.Pwc) return false;
      if (Pwd != struc.Pwd) return false;
      if (Pwe != struc.Pwe) return false;
      if (Pwf != struc.Pwf) return false;
      if (Pwg != struc.Pwg) return false;
      if (Pwh != struc.Pwh) return false;
      if (Pwi != struc.Pwi) return false;
      if (Pwj != struc.Pwj) return false;
      if (ProjectNote != struc.ProjectNote) return false;
      if (ProjectReportNote != struc.ProjectReportNote) return false;
      //</CSCodeGenerator> ---------- End Cut Here for Struct fields ---------- Do NOT change this line!

      return retValue;
    }//Equals
    public Int32 CompareTo(ProjectPropertiesStruc ls) {
      return Compare(this, ls);
    }//CompareTo
    public Int32 Compare(ProjectPropertiesStruc ls, ProjectPropertiesStruc rs) {
      // The true argument ignores case, so "Alpha" and "ALPHA" give 0. A null Label sorts before
      // any non-null Label, and two nulls give 0.
      return String.Compare(ls.Label, rs.Label, true);
    }
    #endregion
  }//ProjProject
}
