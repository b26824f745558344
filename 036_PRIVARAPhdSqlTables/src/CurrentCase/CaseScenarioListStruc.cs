using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  /// <summary>
  /// Structure used to display list of Scenarios for a case
  /// </summary>
  public class CaseScenarioListStruc : IComparer<CaseScenarioListStruc>
  {
    /// <summary>
    /// Case Scenario Id
    /// </summary>
    public int CaseScenarioId { get; internal set; }

    /// <summary>
    /// Project Id, fk for Case Id
    /// </summary>
    public int ProjProjectId { get; internal set; }
    /// <summary>
    /// Scenario Id, fk for Case
    /// </summary>
    public int CorpScenarioId { get; internal set; }
    /// <summary>
    /// Case Id, (pk)
    /// </summary>
    public int CaseCaseId { get; internal set; }
    /// <summary>
    /// Project Label, (label of the project containing this scenario)
    /// </summary>
    public string ProjectLabel { get; set; }
    /// <summary>
    /// Scenario Label, corp label for scenario
    /// </summary>
    public string ScenarioLabel { get; set; }
    /// <summary>
    /// Scenario Abbr, corp abbreviation for scenario
    /// </summary>
    public string ScenarioAbbr { get; set; }

    /// <summary>
    /// Minimum Projection Date, minimum date of all scenarios and qualifiers (for this scenario)
    /// </summary>
    public DateTime MinProjectionDate { get; set; }

    /// <summary>
    /// Compare Case Scenario List, compares on ScenarioLabel
    /// </summary>
    public int Compare(CaseScenarioListStruc ls, CaseScenarioListStruc rs)
    {
      // Throws if the left label is null; readResultRow and Clear always give an empty or trimmed
      // string.
      return ls.ScenarioLabel.CompareTo(rs.ScenarioLabel);
    }

    /// <summary>
    /// Clears all information in this
    /// </summary>
    public void Clear()
    {
      this.CaseScenarioId = (int)OpdCode.Failure;
      this.ProjProjectId = (int)OpdCode.Failure;
      this.CorpScenarioId = (int)OpdCode.Failure;
      this.CaseCaseId = (int)OpdCode.Failure;
      this.ProjectLabel = string.Empty; 
      this.ScenarioLabel = string.Empty; 
      this.ScenarioAbbr = string.Empty;
      this.MinProjectionDate = CurrentUser.DefaultDate;
    }

    internal phdBaseListCl<CaseScenarioListStruc> readGraphCaseScenList(IPhdAdo ado, int projId, int caseId)
    {
      // Always returns a new list; an empty result gives an empty list, not null.
      phdBaseListCl<CaseScenarioListStruc> csList = new phdBaseListCl<CaseScenarioListStruc>();

      setupRead(ado, projId, caseId);
      try
      {
        ado.openConnection();
        ado.ExecuteReader();

        while (ado.Read())
        {
           CaseScenarioListStruc csLSTruc = readResultRow(ado);
           // AddFromRead is used so rows read from the database are not added through the
           // new-record path.
           csList.AddFromRead(csLSTruc);
        }
      }
      catch (Exception e)
      {
        // Any failure is wrapped, with the original kept as the inner exception.
        throw new Exception("Unable to read the Graph, Case Scenario List.", e);
      }
      finally
      {
        // Closed only if open, so a failed open does not cause a second error in finally.
        if(ado.State == ConnectionState.Open)
        {
          ado.closeConnection();
        }
      }
      return csList;
    }
    /// <summary>
    /// Extract the output results from the IPhdAdo object
    /// </summary>
    /// <param name="ado">IPhdAdo object</param>
    /// <returns> Results of CaseScenarioListStruc</returns>
    internal CaseScenarioListStruc readResultRow(IPhdAdo ado)
    {
      CaseScenarioListStruc csLSTruc = new CaseScenarioListStruc();

      csLSTruc.CaseScenarioId = ado.GetInt32(0);
      csLSTruc.ProjProjectId = ado.GetInt32(1);
      csLSTruc.CorpScenarioId = ado.GetInt32(2);
      csLSTruc.CaseCaseId = ado.GetInt32(3);
      csLSTruc.ProjectLabel = ado.GetString(4).Trim();
      csLSTruc.ScenarioLabel = ado.GetString(5).Trim();
      csLSTruc.ScenarioAbbr = ado.GetString(6).Trim();
      // Not read from the query; it is always set to the default date here.
      csLSTruc.MinProjectionDate = CurrentUser.DefaultDate;
      return csLSTruc;
    }

    private void setupRead(IPhdAdo ado, int projId, int caseId)
    {
      // Parameters from any previous command on this ado object are cleared before these two are
      // added.
      ado.clearParameters();
      ado.AddInputParameter<int>("inProjectId", projId);
      ado.AddInputParameter<int>("inCaseId", caseId);

      ado.CmdType = CommandType.Text;
      ado.CmdText = "select cs.CaseScenarioId, cs.ProjProjectId, cs.CorpScenarioId,\r\n" +
                  "                  cs.CaseCaseId,\r\n" +
                  "                  proj.Label, scen.Label, scen.Abbr\r\n" +
                  "           from Cases.Scenario cs \r\n" +
                  "           inner join dbo.ProjProject proj on \r\n" +
                  "             proj.ProjProjectId = cs.ProjProjectId\r\n" +
                  "           inner join Corp.Scenario scen on \r\n" +
                  "              scen.CorpScenarioId = cs.CorpScenarioId\r\n" +
                  "           where (cs.ProjProjectId = @inProjectId and \r\n" +
                  "                  cs.CaseCaseId = @inCaseId);";
    }

  }
}
