using System;

namespace PRIVARA.PhdSql.Tables.Projects {
  /// <summary>
  /// One scenario of a project as read with the project properties (ProjectScenario joined to
  /// Corp.Scenario). A project's ScenariosList is kept sorted by ProjectScenarioId.
  /// </summary>
  public class ProjPropScenClass : IComparable<ProjPropScenClass> {
    public Int32 ProjectScenarioId { get; set; }
    public DateTime ReportDate { get; set; }
    public String Label { get; set; }
    public String Abbr { get; set; }
    public Int32 CorpScenarioId { get; set; }

    public Int32 CompareTo(ProjPropScenClass other) {
      return ProjectScenarioId.CompareTo(other.ProjectScenarioId);
    }
  }
}
