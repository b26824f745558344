/*
 * Holds the settings of one case-group row, keyed by project, corporate scenario and case ids,
 * along with grouping, volume, life, normalization and allocation options and a list of allocation
 * entries. The constructor calls Clear, so every new instance starts with -1 keys, fixed enum
 * defaults and an Insert status. Equality checks the three keys plus a subset of the settings,
 * while ordering looks only at the three keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;

using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;


namespace PRIVARA.PhdSql.Tables
{
   // This struct is a representation of a row in the dbo.CaseGroupProperties table.
   public class CaseGroupPropertyStruc : IEquatable<CaseGroupPropertyStruc>,
         IComparer<CaseGroupPropertyStruc>, IComparable<CaseGroupPropertyStruc> {
      public CaseGroupPropertyStruc() {
         Clear();
      }

      #region Override logic

      public override bool Equals(object struc) {
         return Equals(struc as CaseGroupPropertyStruc);
      }
      /// <summary>
      /// Both sides are cast to object so that the reference and null tests do not call this
      /// operator again and recurse. Two nulls or the same instance are equal; exactly one null is
      /// unequal; anything else falls through to the typed Equals.
      /// </summary>
      public static bool operator ==(CaseGroupPropertyStruc leftSide, CaseGroupPropertyStruc rightSide) {
         if ((object)leftSide == (object)rightSide)
            return true;
         if ((object)leftSide == null || (object)rightSide == null)
            return false;
         return leftSide.Equals(rightSide);
      }
      public static bool operator !=(CaseGroupPropertyStruc
                                     leftSide, CaseGroupPropertyStruc rightSide) {
         return !(leftSide == rightSide);
      }

      public override string ToString() {
         return "";
      }
      public override int GetHashCode() {
         return base.GetHashCode();
      }
      /// <summary>
      /// Compares the three keys and seven settings in order, returning false at the first
      /// mismatch. NormalizeOn, BeginNormalization, UseBlendedOwnership, CasesCanDieBeforeTheGEL,
      /// DisableGELforQC, SumDaily, BOEAllocations, Status and AGUnitOptions take no part, so two
      /// rows that differ only in those count as equal.
      /// </summary>
      public bool Equals(CaseGroupPropertyStruc struc) {
        bool ret = true;
        if ((object)struc == null)
          return false;
        if (ProjectId != struc.ProjectId)
          return false;
        if (CorpScenarioId != struc.CorpScenarioId)
         return false;
        if (CaseId != struc.CaseId)
         return false;
        if (SumPlot != struc.SumPlot)
         return false;
        if (VolumeInterest != struc.VolumeInterest)
         return false;
        if (VolumeGather != struc.VolumeGather)
         return false;
        if (IncludeTestData != struc.IncludeTestData)
         return false;
        if (EconomicLife != struc.EconomicLife)
         return false;
        if (CaseLife != struc.CaseLife)
         return false;
        if (DebugMode != struc.DebugMode)
         return false;
        return ret;
      }
      /// <summary>
      /// Uses this instance as the left side, so a negative result means this row sorts before the
      /// argument.
      /// </summary>
      public int CompareTo(CaseGroupPropertyStruc ls) {
        return Compare(this, ls);
      }

      /// <summary>
      /// Orders by ProjectId, then CorpScenarioId, then CaseId, moving on only while the earlier
      /// keys tie. For example, (1, 2, 5) against (1, 3, 0) ties on project and returns a negative
      /// value from the scenario ids, before the case ids are checked. Both arguments are
      /// dereferenced, so neither may be null.
      /// </summary>
      public int Compare(CaseGroupPropertyStruc ls, CaseGroupPropertyStruc rs) {
         int ret = 0;
         ret = ls.ProjectId.CompareTo(rs.ProjectId);
         if (ret == 0) {
            ret = ls.CorpScenarioId.CompareTo(rs.CorpScenarioId);
            if (ret == 0) {
               ret = ls.CaseId.CompareTo(rs.CaseId);
            }
         }

         return ret;
      }
      #endregion Override logic

      #region Database Properties
      public int ProjectId { get; set; }
      public int CorpScenarioId { get; set; }
      public int CaseId { get; set; }
      public GroupTypesEnum SumPlot { get {
            return sumPlot;
         }
         set {
            sumPlot = value;
         }
      }
      public VolumeInterestEnum VolumeInterest { get {
            return volumeInterest;
         }
         set {
            volumeInterest = value;
         }
      }
      public GatherVolumeUntilEnum VolumeGather { get {
            return volumeGather;
         }
         set {
            volumeGather = value;
         }
      }
      public bool IncludeTestData { get {
            return includeTestData;
         }
         set {
            includeTestData = value;
         }
      }
      public EconomicLifeEnum EconomicLife { get {
            return economicLife;
         }
         set {
            economicLife = value;
         }
      }
      public CaseLifeEnum CaseLife { get {
            return caseLife;
         }
         set {
            caseLife = value;
         }
      }
      public bool DebugMode { get {
            return debugMode;
         }
         set {
            debugMode = value;
         }
      }
      public NormalizeOnEnum NormalizeOn { get; set; }
      public BeginNormalizationEnum BeginNormalization { get; set; }
      public bool UseBlendedOwnership { get {
            return useBlendedOwnership;
         }
         set {
            useBlendedOwnership = value;
         }
      }
    public bool CasesCanDieBeforeTheGEL { get {
        return casesCanDieBeforeTheGEL;
      }
      set {
        casesCanDieBeforeTheGEL = value;
      }
    }
    public bool DisableGELforQC { get {
        return disableGELforQC;
      }
      set {
        disableGELforQC = value;
      }
    }
    public bool SumDaily { get; set; }
      public bool BOEAllocations { get; set; }
      public RecordStatus Status { get; set; }
      #endregion Database Properties

      /// <summary>
      /// Resets the keys to -1 and the enum settings to their defaults, and marks the row for
      /// insertion. UseBlendedOwnership, CasesCanDieBeforeTheGEL, DisableGELforQC, SumDaily,
      /// BOEAllocations and AGUnitOptions are not touched, so on a reused instance they keep their
      /// earlier values.
      /// </summary>
      public void Clear() {
         ProjectId = -1;
         CorpScenarioId = -1;
         CaseId = -1;
         SumPlot = GroupTypesEnum.GroupByElevation;
         VolumeInterest = VolumeInterestEnum.Gross;
         VolumeGather = GatherVolumeUntilEnum.EconomicLimit;
         IncludeTestData = false;
         EconomicLife = EconomicLifeEnum.NotLinked;
         CaseLife = CaseLifeEnum.CanDieEarly;
         DebugMode = false;
         NormalizeOn = NormalizeOnEnum.TotalWells;
         BeginNormalization = BeginNormalizationEnum.StartOfProduction;
         // Status is set last, so a cleared instance always reads as a new row whatever its status
         // was before.
         Status = RecordStatus.Insert;
      }
      #region Data members

      internal GroupTypesEnum  origSumPlot;

      GroupTypesEnum sumPlot;
      VolumeInterestEnum volumeInterest;
      GatherVolumeUntilEnum volumeGather;
      bool includeTestData;
      EconomicLifeEnum economicLife;
      CaseLifeEnum caseLife;
      bool debugMode;
      bool useBlendedOwnership;
     bool casesCanDieBeforeTheGEL;
    bool disableGELforQC;
    /// <summary>
    /// Public field outside the Database Properties region and not set by Clear, so it stays null
    /// until code elsewhere assigns it.
    /// </summary>
    public phdBaseListCl<CaseGroupAllocationStruc> AGUnitOptions;

      #endregion  Data members
   }
}
