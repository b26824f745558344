/*
 * Builds T-SQL text that reads case zones, their test products and test history, always using the
 * aliases cz, ctp and cth so fragments can be joined in order. The startSelect methods either
 * return the newest or oldest test date as a scalar or assign it to @inDateLimit, and subDate
 * moves that limit back by some days. baseSelect and baseSelectByPoint stop at "from Cases.Zones
 * cz ", so a zone join, a history join and whereClause must follow in that order. Parameters such
 * as @inCaseId, @inProductId and @inZoneId are left for the caller to bind.
 */
using System;
using System.Linq;
using System.Text;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  // Case Zone & Test History
  internal static class CaseThConst
  {
    /// <summary>
    /// Falls back to dbo.getDefaultPhdDate() when no history rows match, so the date is never null.
    /// </summary>
    internal static String maxDate = " isnull(max(cth.TestDate), dbo.getDefaultPhdDate()) ";

    internal static String minDate = " isnull(min(cth.TestDate), dbo.getDefaultPhdDate()) "; 

    internal static String baseSelect = @"select cz.CompletionId, ctp.CaseTestProductId, ctp.CorpProductId,
               cth.SourceCaseId, cth.TestDate, cth.TestTime, cth.TestValue
        from Cases.Zones cz ";

    internal static String subDate(int nDays)
    {
      // Forces the offset negative: 7 and -7 both yield dateadd(d, -7, @inDateLimit), moving the
      // limit a week earlier, and 0 leaves it unchanged.
      if (nDays > 0) nDays *= -1;
      return " select @inDateLimit = dateadd(d, " + nDays.ToString() + ", @inDateLimit); ";
    }

    internal static String startSelect(bool max, bool scalar)
    {
      StringBuilder cmdText = new StringBuilder();
      // The scalar form yields a one-column date result, while the other form assigns the date to
      // @inDateLimit for later statements.
      if (scalar)
      {
        // used in sub select
        if (max)
          cmdText.Append("select" + CaseThConst.maxDate);
        else
          cmdText.Append("select" + CaseThConst.minDate);
      }
      else
      {
        // used in core results
        cmdText.Append("select @inDateLimit = ");
        if (max)
          cmdText.Append(CaseThConst.maxDate);
        else
          cmdText.Append(CaseThConst.minDate);
      }

      // Because the joins are inner, zones without products or history add no rows, and the isnull
      // fallback supplies the date instead.
      cmdText.Append(@" from Cases.Zones cz
        inner join dbo.CaseTestProduct ctp on 
          ctp.CompletionId = cz.CompletionId 
         inner join dbo.CaseTestHistory cth on 
           cth.CaseTestProductId = ctp.CaseTestProductId
         where (cz.CaseCaseId = @inCaseId); ");
      return cmdText.ToString();
    }

    internal static String startSelectAProduct(bool max, bool scalar)
    {
      StringBuilder cmdText = new StringBuilder();
      if (scalar)
      {
        // used in sub select
        if (max)
          cmdText.Append("select" + CaseThConst.maxDate);
        else
          cmdText.Append("select" + CaseThConst.minDate);
      }
      else 
      {
        // used in core results
        cmdText.Append("select @inDateLimit = ");
        if (max)
          cmdText.Append(CaseThConst.maxDate);
        else
          cmdText.Append(CaseThConst.minDate);
      }

      cmdText.Append(@" from Cases.Zones cz
        inner join dbo.CaseTestProduct ctp on 
          ctp.CorpProductId = @inProductId and 
          ctp.CompletionId = cz.CompletionId 
         inner join dbo.CaseTestHistory cth on 
           cth.CaseTestProductId = ctp.CaseTestProductId
         where (cz.CaseCaseId = @inCaseId); ");
      return cmdText.ToString();
    }

    internal static String startSelectAProductZone(bool max, bool scalar)
    {
      StringBuilder cmdText = new StringBuilder();
      if (scalar)
      {
        // used in sub select
        if (max)
          cmdText.Append("select" + CaseThConst.maxDate);
        else
          cmdText.Append("select" + CaseThConst.minDate);
      }
      else
      {
        // used in core results
        cmdText.Append("select @inDateLimit = ");
        if (max)
          cmdText.Append(CaseThConst.maxDate);
        else
          cmdText.Append(CaseThConst.minDate);
      }

      cmdText.Append(@" from Cases.Zones cz
        inner join dbo.CaseTestProduct ctp on 
          ctp.CorpProductId = @inProductId and 
          ctp.CompletionId = @inZoneId
         inner join dbo.CaseTestHistory cth on 
           cth.CaseTestProductId = ctp.CaseTestProductId
         where (cz.CaseCaseId = @inCaseId); ");
      return cmdText.ToString();
    }

    /// <summary>
    /// Ends with a semicolon, so it must be the last fragment of the statement.
    /// </summary>
    internal static String whereClause = " where (cz.CaseCaseId = @inCaseId);"; 

    internal static String zoneJoin = @"inner join dbo.CaseTestProduct ctp on 
          ctp.CompletionId = cz.CompletionId ";

    internal static String zoneJoinAProduct = @"inner join dbo.CaseTestProduct ctp on 
          ctp.CompletionId = cz.CompletionId and 
          ctp.CorpProductId = @inProductId ";

    /// <summary>
    /// Filters products by parameters alone rather than by the cz row being joined.
    /// </summary>
    internal static String zoneJoinAZoneProduct = @"inner join dbo.CaseTestProduct ctp on 
          ctp.CompletionId = @inZoneId and 
          ctp.CorpProductId = @inProductId ";

    // used to find dates for start and end dates, without considering given dates
    internal static String thJoinNoDate = @" inner join dbo.CaseTestHistory cth on 
          cth.CaseTestProductId = ctp.CaseTestProductId ";
    // include applicable dates
    internal static String thJoin = @" inner join dbo.CaseTestHistory cth on 
          cth.CaseTestProductId = ctp.CaseTestProductId and 
          cth.TestDate >= @indateLimit ";
    // select date range
    internal static String thJoinRange = @" inner join dbo.CaseTestHistory cth on 
          cth.CaseTestProductId = ctp.CaseTestProductId and 
          (cth.TestDate >= @inStartLimit and 
          cth.TestDate <= @inEndDate) ";

    /// <summary>
    /// Returns the same columns as baseSelect, capped at numPoints rows by top; any ordering must
    /// come from text appended after the joins.
    /// </summary>
    internal static string baseSelectByPoint(int numPoints)
    {
      StringBuilder cmdText = new StringBuilder();
      cmdText.Append("select top ");
      cmdText.Append(numPoints.ToString() + " ");
      cmdText.Append(@"cz.CompletionId, ctp.CaseTestProductId, ctp.CorpProductId,
          cth.SourceCaseId, cth.TestDate, cth.TestTime, cth.TestValue
        from Cases.Zones cz ");
      return cmdText.ToString();
    }
  }
}
