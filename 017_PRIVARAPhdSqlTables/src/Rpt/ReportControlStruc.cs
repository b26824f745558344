/*
 * Holds one report-control row with its run settings and an edit status. Equality and hashing use
 * only ReportControlId, ReportNamesId, UserId and ReportName, while sorting uses ReportControlId
 * alone, so no other field, Status included, affects either.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Rpt
{
  public class ReportControlStruc : IEquatable<ReportControlStruc>, IComparer<ReportControlStruc>, IComparable<ReportControlStruc>
  {
    public int ReportControlId { get; set; }
    public int ReportNamesId { get; set; }
    public int UserId { get; set; }
    public string ReportName { get; set; }
    public int ReportType { get; set; }
        public int CorpScenarioId { get; set; }
        public bool SingleCase { get; set; }
        public string OriginalDatabase { get; set; }
        public int CurrencyId { get; set; }
        public string CurrencyPrefix { get; set; }
        public int ConventionId { get; set; }
        /// <summary>
        /// DateRun and TimeRun have internal setters, so only code in this assembly can assign
        /// them.
        /// </summary>
        public DateTime DateRun { get; internal set; }
        public TimeSpan TimeRun { get; internal set; }
        public ReportCtrlUiTypes RpCtrlType { get; set; }
        public RecordStatus Status { get; set; }

    /// <summary>
    /// Only the id (set to -1), names id, user id, name and status are reset; every other field
    /// keeps its value.
    /// </summary>
    public void Clear()
    {
      ReportControlId = -1;
      ReportNamesId = 0;
      UserId = 0;
      ReportName = string.Empty;
      Status = RecordStatus.Clean;
    }

    #region Interface Implementation: IEquatable, IComparer, IComparable

    public override bool Equals(object struc)
    {
      // Returns false when given null or an object of another type.
      return struc is ReportControlStruc && Equals((ReportControlStruc)struc);
    }

    public static bool operator ==(ReportControlStruc leftSide, ReportControlStruc rightSide)
    {
      // Two nulls compare equal, and a single null gives false before Equals runs.
      if ((object)leftSide == (object)rightSide) return true;
      if ((object)leftSide == null || (object)rightSide == null) return false;

      return (leftSide.Equals(rightSide));
    }
    public static bool operator !=(ReportControlStruc leftSide, ReportControlStruc rightSide)
    {
      return !(leftSide == rightSide);
    }

    public override string ToString()
    {
      return "";
    }

    public override int GetHashCode()
    {
      // Uses the same fields as Equals, so equal records hash alike.
      unchecked
      {
        // For example, id 1, names id 2, user id 3 and a null name give 17*31+1 = 528, then 16370,
        // then 507473, then 15731663.
        int hash = 17;
        hash = hash * 31 + ReportControlId;
        hash = hash * 31 + ReportNamesId;
        hash = hash * 31 + UserId;
        hash = hash * 31 + (ReportName == null ? 0 : ReportName.GetHashCode());
        return hash;
      }
    }

    // IEquatable<ReportControlStruc> Member
    public bool Equals(ReportControlStruc struc)
    {
      bool rtnbool = true;
      if (this.ReportControlId != struc.ReportControlId) return false;
      if (this.ReportNamesId != struc.ReportNamesId) return false;
      if (this.UserId != struc.UserId) return false;
      // String != compares by value, so two equal names held in different string objects still
      // match.
      if (this.ReportName != struc.ReportName) return false;

      return rtnbool;
    }

    // IComparable<ReportControlStruc> Member
    public int CompareTo(ReportControlStruc ls)
    {
      return Compare(this, ls);
    }

    // IComparer<ReportControlStruc> Member
    public int Compare(ReportControlStruc ls, ReportControlStruc rs)
    {
      // rtnVal starts at 0, so the id comparison always runs and alone gives the result, -1, 0 or
      // 1.
      int rtnVal = 0;
      if (0 == rtnVal)
        rtnVal = ls.ReportControlId.CompareTo(rs.ReportControlId);
      return rtnVal;
    }
    #endregion
  }
}
