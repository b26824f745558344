using System;

using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Projects {
  /// <summary>
  /// One row of dbo.ProjectScenario. A reference type, so a wrapper shares the row held in the
  /// table's list. Rows sort by project, then scenario, as the table's reads order them.
  /// </summary>
  public class ProjectScenarioStruc : IComparable<ProjectScenarioStruc> {
    public Int32 ProjectScenarioId { get; set; }
    public Int32 ProjProjectId { get; set; }
    public Int32 CorpScenarioId { get; set; }
    public DateTime ReportDate { get; set; }
    public Boolean AllCases { get; set; }
    public RecordStatus Status { get; set; }

    public Int32 CompareTo(ProjectScenarioStruc other) {
      Int32 cmp = ProjProjectId.CompareTo(other.ProjProjectId);
      if (cmp == 0)
        cmp = CorpScenarioId.CompareTo(other.CorpScenarioId);
      return cmp;
    }
  }
}
