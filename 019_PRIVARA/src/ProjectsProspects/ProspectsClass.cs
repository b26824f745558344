/*
 * Loads and saves prospect projects through the PhdAdoClass and workList inherited from
 * phdSqlBaseTable. The read methods fill workList with ProspectsStruc items from stored procedures
 * and return it. CreateSeries opens a connection and a transaction, runs prospects.createSet, then
 * clears this app's casesAdded rows through a ProjectsProspectsLd that shares the same
 * PhdAdoClass. On failure it sets TransactionError before EndTransaction runs. setById upserts one
 * project and takes its id from the output parameter.
 */
using System;

using System.Data;

using PRIVARA.PhdSql.Framework.Dal;

using PRIVARA.PhdSql.Tables.Base;

using PRIVARA.Common;



namespace PRIVARA.ProjectsProspects
{

  public class ProspectsClass : phdSqlBaseTable<ProspectsStruc>
  {


    public ProspectsClass()
    {

    }



    ~ProspectsClass()
    {
      // Removes this instance's data access object from TableIdCl's list when the object is
      // finalized.
      TableIdCl.removeFromList(this.PhdAdoClass);
    }



    #region "read methods"


    /// <summary>
    /// Reads project and scenario rows by column name: the ordinals are looked up after
    /// ExecuteReader and stored in the static ProspectsConst fields, which every instance shares.
    /// The scenario label comes from the column right after Note, so the procedure must keep that
    /// order.
    /// </summary>
    public phdBaseListCl<ProspectsStruc> loadScenarioProjects()
    {
      ProspectsStruc structure;
      bool opened = false;

      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "prospects.readScenarioProjects";

      try
      {
        // OpenConn reports whether it opened the connection, and CloseConn gets that flag in
        // finally.
        opened = OpenConn(false);

        PhdAdoClass.ExecuteReader();
        PrimeProjScenarioOrdinals();

        while (PhdAdoClass.Read())
        {
          structure = new ProspectsStruc();

          structure.ProjectId = PhdAdoClass.GetInt32(ProspectsConst.ProjectIdPos);
          structure.Label = PhdAdoClass.GetString(ProspectsConst.ProjectPos).Trim();
          structure.StartDate = PhdAdoClass.GetDateTime(ProspectsConst.StartDatePos);
          structure.Note = PhdAdoClass.GetString(ProspectsConst.NotePos).Trim();
          structure.ScenarioLabel = PhdAdoClass.GetString(ProspectsConst.NotePos + 1).Trim();

          workList.AddFromRead(structure);
        }
      }
      catch (Exception e)
      {
        throw new Exception("Unable to load the projects and scenarios.", e);
      }
      finally
      {
        CloseConn(opened, false);
      }

      return workList;
    }


    private void PrimeProjScenarioOrdinals()
    {
      PrimeProjectsOrdinals();
      ProspectsConst.StartDatePos = PhdAdoClass.GetOrdinal("StartDate");
    }


    private void PrimeProjectsOrdinals()
    {
      ProspectsConst.ProjectIdPos = PhdAdoClass.GetOrdinal("ProjectId");
      ProspectsConst.ProjectPos = PhdAdoClass.GetOrdinal("Project");
      ProspectsConst.NotePos = PhdAdoClass.GetOrdinal("Note");
    }


    /// <summary>
    /// Unlike loadScenarioProjects, this reads fixed column positions 0 to 3 and leaves
    /// ScenarioLabel empty.
    /// </summary>
    public phdBaseListCl<ProspectsStruc> loadProjects()
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "prospects.readProjects";

      try
      {
        PhdAdoClass.openConnection();
        PhdAdoClass.ExecuteReader();

        while (PhdAdoClass.Read())
        {
          ProspectsStruc structure = new ProspectsStruc();

          structure.ProjectId = PhdAdoClass.GetInt32(0);
          structure.Label = PhdAdoClass.GetString(1).Trim();
          structure.StartDate = PhdAdoClass.GetDateTime(2);
          structure.Note = PhdAdoClass.GetString(3).Trim();
          structure.ScenarioLabel = string.Empty;

          workList.AddFromRead(structure);
        }
      }
      catch (Exception e)
      {
        throw new Exception("Unable to load the projects.", e);
      }
      finally
      {
        // Closes any connection that is not closed, even one opened before this call.
        if (PhdAdoClass.State != ConnectionState.Closed)
        {
          PhdAdoClass.closeConnection();
        }
      }

      return workList;
    }


    public NormalizedOnEnum GetNormalizedOnEnum(int caseId, int projectId)
    {
      // TotalWells is returned when the procedure gives no row; with several rows the last one
      // wins.
      NormalizedOnEnum tempEnum = NormalizedOnEnum.TotalWells;

      PhdAdoClass.clearParameters();

      PhdAdoClass.AddInputParameter<int>("@inCorpScenarioId", CurrentUserClass.Instance.ScenarioId);
      PhdAdoClass.AddInputParameter<int>("@inCaseId", caseId);
      PhdAdoClass.AddInputParameter<int>("@inProjectId", projectId);

      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "prospects.GetNormalizedOnValue";

      try
      {
        PhdAdoClass.openConnection();
        PhdAdoClass.ExecuteReader();

        while (PhdAdoClass.Read())
        {
          // The byte is turned into a string and parsed, so a value with no named member still
          // becomes that numeric enum value instead of failing.
          tempEnum = (NormalizedOnEnum)Enum.Parse(typeof(NormalizedOnEnum), PhdAdoClass.GetByte(0).ToString());
        }
      }
      catch (Exception e)
      {
        throw new Exception("Unable to get the NormalizedOn value.", e);
      }
      finally
      {
        if (PhdAdoClass.State != ConnectionState.Closed)
        {
          PhdAdoClass.closeConnection();
        }
      }

      return tempEnum;
    }

    #endregion              // end of read methods



    #region "Create and Save"

    /// <summary>
    /// Both steps share PhdAdoClass inside one BeginTransaction/EndTransaction pair, and the
    /// casesAdded rows for this AppId are deleted only after createSet succeeds.
    /// </summary>
    public void CreateSeries(int projectId, string projectName, DateTime projectStartDate, int scenId, int totalCases,
                             int numberDryHoles, int successCaseId, int dryCaseId, string seriesName, 
                             DateTime seriesStartDate, ProspectOffsetTypeEnum offSetType, int offsetValue,
                             double lateralLength, double proppant)
    {
      ProjectsProspectsLd p = new ProjectsProspectsLd(PhdAdoClass);

      try
      {
        PhdAdoClass.openConnection();
        PhdAdoClass.BeginTransaction();

        CreateSeriesDb(projectId, projectName, projectStartDate, scenId, totalCases,
                             numberDryHoles, successCaseId, dryCaseId, seriesName,
                             seriesStartDate, offSetType, offsetValue, lateralLength, proppant);

        p.deleteCasesAdded();
        
      }
      catch (Exception e)
      {
        // The flag is set before the finally block calls EndTransaction, so EndTransaction sees
        // the failure.
        PhdAdoClass.TransactionError = true;
        throw new Exception("The creation of the project failed.", e);
      }
      finally
      {
        PhdAdoClass.EndTransaction();
        if (PhdAdoClass.State != ConnectionState.Closed)
        {
          PhdAdoClass.closeConnection();
        }
      }

    }

    /// <summary>
    /// Passes every series setting, plus this app's AppId, to prospects.createSet, with offSetType
    /// sent as its int value. A failure sets TransactionError and is rethrown, and CreateSeries
    /// wraps it once more.
    /// </summary>
    private void CreateSeriesDb(int projectId, string projectName, DateTime projectStartDate, int scenId, int totalCases,
                             int numberDryHoles, int successCaseId, int dryCaseId, string seriesName, 
                             DateTime seriesStartDate, ProspectOffsetTypeEnum offSetType, int offsetValue, 
                             double lateralLength, double proppant)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inProjId", projectId);
      PhdAdoClass.AddInputParameter<string>("ProjectName", projectName);
      PhdAdoClass.AddInputParameter<DateTime>("inProjectStartDate", projectStartDate);
      PhdAdoClass.AddInputParameter<int>("inscenId", scenId);
      PhdAdoClass.AddInputParameter<int>("totalCases", totalCases);
      PhdAdoClass.AddInputParameter<int>("DryHoles", numberDryHoles);
      PhdAdoClass.AddInputParameter<int>("origCaseId", successCaseId);
      PhdAdoClass.AddInputParameter<int>("dryCaseId", dryCaseId);
      PhdAdoClass.AddInputParameter<string>("seriesName", seriesName);
      PhdAdoClass.AddInputParameter<DateTime>("inSeriesStartDate", seriesStartDate);
      PhdAdoClass.AddInputParameter<int>("inOffSetType", (int)offSetType);
      PhdAdoClass.AddInputParameter<int>("inOffsetValue", offsetValue);
      PhdAdoClass.AddInputParameter<double>("inLateralLength", lateralLength);
      PhdAdoClass.AddInputParameter<double>("inProppant", proppant);
      PhdAdoClass.AddInputParameter<Guid>("inAppId", TableIdCl.AppId);

      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "prospects.createSet";

      try
      {
        PhdAdoClass.ExecuteNonQuery();
      }
      catch (Exception e)
      {
        PhdAdoClass.TransactionError = true;
        throw new Exception("Unable to create Project cases.", e);
      }
      finally
      {
        PhdAdoClass.CloseReader();
      }

    }


    #endregion // end of save methods


    #region "save methods"


    public override ProspectsStruc setById(ProspectsStruc struc)
    {
      setupUpdate(struc);

      try
      {
        PhdAdoClass.openConnection();
        // setupUpdate adds outAutoId last, so Count - 1 points at it, and its value becomes the
        // returned struc's ProjectId. Adding a parameter after outAutoId would read the wrong one.
        struc.ProjectId = PhdAdoClass.ExecuteNonQueryOut(
                          "prospects.upsert_projects", CommandType.StoredProcedure, PhdAdoClass.Command.Parameters.Count - 1);
      }
      catch (Exception e)
      {
        throw new Exception("Update of the Projects failed", e);
      }
      finally
      {
        if (PhdAdoClass.State != ConnectionState.Closed)
        {
          PhdAdoClass.closeConnection();
        }
      }

      return struc;
    }

    private void setupUpdate(ProspectsStruc struc)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inProjectId", struc.ProjectId);
      PhdAdoClass.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);

      // A null Label is saved as the text No Label Entered and a null Note as an empty string;
      // Status goes in inRowAction as its int value.
      if (struc.Label == null)
      {
        PhdAdoClass.AddInputParameter<string>("inLabel", "No Label Entered");
      }
      else
      {
        PhdAdoClass.AddInputParameter<string>("inLabel", struc.Label);
      }

      PhdAdoClass.AddInputParameter<DateTime>("inStartDate", struc.StartDate);

      if (struc.Note == null)
      {
        PhdAdoClass.AddInputParameter<string>("inNote", string.Empty);
      }
      else
      {
        PhdAdoClass.AddInputParameter<string>("inNote", struc.Note);
      }

      PhdAdoClass.AddInputParameter<int>("inRowAction", (int)(struc.Status));
      PhdAdoClass.AddOutputParameter<int>("outAutoId");
    }


    #endregion            // end of save methods

  }

}
