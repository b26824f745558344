/*
 * Holds column ordinals, which loadScenarioProjects fills from the reader and all instances share,
 * and constant column labels.
 */
namespace PRIVARA.ProjectsProspects
{
  public static class ProspectsConst
  {
    public static int ProjectIdPos;
    public static int ProjectPos;
    public static int ScenarioPos;
    public static int StartDatePos;
    public static int NotePos;

    public const string ProjectIdLbl = "ProjectId";
    public const string ProjectLbl = "Project";
    public const string ScenarioLbl = "Scenario";
    public const string StartDateLbl = "StartDate";
    public const string NoteLbl = "Note";
  }
}
