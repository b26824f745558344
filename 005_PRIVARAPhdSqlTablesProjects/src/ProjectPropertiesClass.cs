/*
 * Loads and saves project settings. Each dbo.ProjProject row is read together with its scenario
 * settings and project scenarios into a ProjectPropertiesStruc that holds a sorted list of
 * scenarios. The read methods set the command text and parameters on the shared PhdAdoClass and
 * open the connection. ReadRows then folds the joined rows into one struct per project id in
 * workList. setAll and setById go the other way: deletes, then upserts through the statement built
 * in the constructor, then report dates written back for each kept record's scenarios. Each public
 * read and write ends up under a per-instance lock, because the command, its parameters and
 * workList are shared state that every step overwrites.
 */
using System;
using System.Text;
using PRIVARA.EventManager;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Projects
{
  /// <summary>
  /// Table access for dbo.ProjProject, whose rows are ProjectPropertiesStruc records kept in the
  /// inherited workList.
  /// </summary>
  public class ProjectPropertiesClass : phdSqlBaseTable<ProjectPropertiesStruc>
  {
    /// <summary>
    /// Shared instance, built with the parameterless constructor when the type is first used;
    /// ProjectPropertiesClassNewInstance gives a separate instance bound to a given dalLabel
    /// instead.
    /// </summary>
    private static readonly ProjectPropertiesClass instance = new ProjectPropertiesClass();
    public static ProjectPropertiesClass ProjectPropertiesClassInstance { get { return instance; } }

    public static ProjectPropertiesClass ProjectPropertiesClassNewInstance( string dalLabel )
    {
      return new ProjectPropertiesClass( dalLabel );
    }

    /// <summary>
    /// Per-instance lock that serializes use of PhdAdoClass and workList; two instances do not
    /// block each other.
    /// </summary>
    private object lockObj;
    /// <summary>
    /// Created in setupSqlStatements; nothing else in this class reads it.
    /// </summary>
    public SequenceGenerator seqGenerator;

    /// <summary>
    /// Shared select that every read extends with a where or order by clause. The left joins keep a
    /// project with no scenario, and the isnull calls give the notes '' instead of null. The
    /// bracketed aliases are the names PrimeOrdinals looks up, so renaming one here means changing
    /// it there too.
    /// </summary>
    String defaultSelect =
       "select proj.ProjProjectId, proj.Label, \r\n" +
       "               ss.CashAccrual, ss.DiscountingMethod,\r\n" +
       "               ss.DiscountsPerYear, ss.ReportingPeriod, ss.MaxEcoYears,\r\n" +
       "               ss.PrimaryDiscount,                  \r\n" +
       "               proj.PWA, proj.PWB, proj.PWC, proj.PWD, proj.PWE,                  \r\n" +
       "               proj.PWF, proj.PWG, proj.PWH, proj.PWI, proj.PWJ,                  \r\n" +
       "               isnull(ss.ScenarioNotes, '') [ProjectNote], isnull(ss.ReportNotes,'') [ReportNote],         \r\n" +
       "               ps.ProjectScenarioId [ps_ProjectScenarioId], \r\n" +
       "               ps.ReportDate [ps_ReportDate],                  \r\n" +
       "               cs.Label [cs_Label], cs.Abbr [cs_Abbr], cs.CorpScenarioId [cs_ScenarioId] \r\n" +
       "        from dbo.ProjProject proj            \r\n" +
       "        left outer join dbo.ProjectScenario ps on              \r\n" +
       "          ps.ProjProjectId = proj.ProjProjectId           \r\n" +
       "        left outer join Corp.Scenario cs on              \r\n" +
       "          cs.CorpScenarioId = ps.CorpScenarioId \r\n" +
       "        left outer join corp.ScenarioSettings ss on \r\n" +
       "          ss.CorpScenarioId = ps.CorpScenarioId ";

    #region constructors

    /// <summary>
    /// Both constructors must run setupSqlStatements, because UpsertTable depends on the upsert
    /// statement it builds.
    /// </summary>
    internal ProjectPropertiesClass()
    {
      setupSqlStatements();
      lockObj = new object();
    }

    internal ProjectPropertiesClass( string dalLabel )
      : base( dalLabel )
    {
      setupSqlStatements();
      lockObj = new object();
    }

    #endregion

    #region methods

    /// <summary>
    /// Gets a complete list of current records
    /// </summary>
    /// <returns></returns>
    public override phdBaseListCl<ProjectPropertiesStruc> getAll()
    {
      // The flag OpenConn returns is handed back to CloseConn in the finally block, so the close
      // step runs on success and on failure alike.
      bool local = false;
      lock ( lockObj )
      {
        // PrepRead sets the command text to the default select ordered by label, with no
        // parameters.
        PrepRead();
        Clear();

        try
        {
          local = OpenConn( false );
          ReadRows();
        }
        catch ( Exception ex )
        {
          // Any failure, not only a database one, is wrapped with this message, and the original
          // is kept as the inner exception.
          throw new Exception( "Unable to read the Project Properties.", ex );
        }
        finally
        {
          CloseConn( local, false );
        }
      }

      // The same workList object is returned on every call, so a later read on this instance
      // refills what a caller is holding.
      return workList;
    }

    /// <summary>
    /// Looks up by the label stored in the struct; no other field of the struct is used.
    /// </summary>
    public override phdBaseListCl<ProjectPropertiesStruc> getByLabel( ProjectPropertiesStruc struc )
    {
      return getByLabel( struc.Label );
    }

    /// <summary>
    /// Gets the record based on the project label (dbo.ProjProject.Label).
    /// </summary>
    /// <param name="label"></param>
    /// <returns>ProjectPropertiesStruc</returns>
    public virtual phdBaseListCl<ProjectPropertiesStruc> getByLabel( String label )
    {
      // Builds the label filter as a parameter (@inLabel) instead of pasting the label into the
      // text.
      bool local = false;

      StringBuilder sbStatement = new StringBuilder();

      lock ( lockObj )
      {
        sbStatement.Append( defaultSelect );
        sbStatement.Append( " where proj.Label = @inLabel" );

        // Parameters from an earlier command are cleared first, or stale ones would be sent with
        // this query.
        PhdAdoClass.clearParameters();
        PhdAdoClass.AddInputParameter<string>( "inLabel", label );

        PhdAdoClass.CmdType = System.Data.CommandType.Text;
        PhdAdoClass.CmdText = sbStatement.ToString();

        Clear();

        try
        {
          local = OpenConn( false );
          ReadRows();
        }
        catch ( PhdDbException ex )
        {
          // Only PhdDbException is wrapped here; any other exception leaves unwrapped, although
          // CloseConn still runs.
          throw new Exception( "Unable to read the dbo.ProjProject table.", ex );
        }
        finally
        {
          CloseConn( local, false );
        }

      }

      return workList;
    }

    /// <summary>
    /// Get the record data based on the primary key
    /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
    public override phdBaseListCl<ProjectPropertiesStruc> getByPk( ProjectPropertiesStruc struc )
    {
      return getByPk( struc.ProjProjectId );
    }

    /// <summary>
    /// Same as getByPk(struc): only ProjProjectId is used.
    /// </summary>
    public virtual phdBaseListCl<ProjectPropertiesStruc> getById( ProjectPropertiesStruc struc )
    {
      return getByPk( struc.ProjProjectId );
    }

    /// <summary>
    /// Filters the default select on ProjProjectId. The result is a list that holds at most the one
    /// project, with all of its scenarios.
    /// </summary>
    public virtual phdBaseListCl<ProjectPropertiesStruc> getByPk( int id )
    {
      bool local = false;

      lock ( lockObj )
      {
        PhdAdoClass.clearParameters();
        PhdAdoClass.AddInputParameter<int>( "inId", id );

        PhdAdoClass.CmdType = System.Data.CommandType.Text;
        PhdAdoClass.CmdText = defaultSelect + " where proj.ProjProjectId = @inId";

        Clear();
        try
        {
          local = OpenConn( false );
          ReadRows();
        }
        catch ( Exception ex )
        {
          throw new Exception( "Unable to read the Project Properties by Primary Key.", ex );
        }
        finally
        {
          CloseConn( local, false );
        }
      }

      return workList;
    }

    #region bulk updategetter methods

    /// <summary>
    /// Performs Update, Insert and Deletes in one shot, saves time in roundtrips
    /// to the server.  The method uses dynamic parameters to accomplish this and
    /// IRecordStatus enum to flag the stuc class.
    /// </summary>
    public override void setAll()
    {
      // Placeholder value; each loop pass replaces it with the current list entry.
      ProjectPropertiesStruc struc = new ProjectPropertiesStruc();

      bool local = false;

      lock ( lockObj )
      {
        try
        {
          local = OpenConn( false );
          // Deletes go first, and DeleteByPk removes the Delete-flagged entries from workList, so
          // the loop below only sees records that stay.
          DeleteByPk();

          // The loop is index-based so each updated struct can be stored back into its own slot.
          for ( int i = 0; i < workList.Count; i++ )
          {
            struc = workList[i];
            switch ( struc.Status )
            {
              // A Clean record sends no row update, but its scenarios' report dates are still
              // written.
              case RecordStatus.Clean:
                UpdateReportDates( struc );
                continue;
              case RecordStatus.Insert:
                // The upsert returns the key from the output parameter, and it becomes the
                // record's ProjProjectId. Storing struc back keeps the list entry in step with the
                // new id and its Clean status.
                struc.ProjProjectId = UpsertTable( ref struc, PhdAdoClass );
                workList[i] = struc;
                UpdateReportDates( struc );
                continue;
              case RecordStatus.Change:
                // For a change the returned key is ignored; the record keeps its existing id.
                UpsertTable( ref struc, PhdAdoClass );
                workList[i] = struc;
                UpdateReportDates( struc );
                continue;
              // Any other status, for example one not yet handled, is skipped without a write.
              default:
                continue;
            }//switch
          }

        }//try
        catch ( Exception ex )
        {
          // The transaction error flag is set before rethrowing. The new exception carries only
          // the message, not the original as its inner exception.
          this.PhdAdoClass.TransactionError = true;
          throw new Exception( ex.Message );
        }
        finally
        {
          CloseConn( local, false );
        }
      }//lock
    }

    /// <summary>
    /// Gathers every id to delete into one comma-separated string and removes them all in a single
    /// statement.
    /// </summary>
    private void DeleteByPk()
    {
      StringBuilder sbStatement = new StringBuilder();

      // Ids come first from DeletedList, which ListChangeEventHandler fills when an entry's status
      // becomes Delete.
      string ids = "";
      for ( int id = 0; id < workList.DeletedList.Count; id++ )
      {
        if ( ids.Length > 0 )
        {
          ids += ", ";
        }
        ids += workList.DeletedList[id].ProjProjectId.ToString();
      }

      // Walks backwards so RemoveAt never shifts an entry that has not been checked yet. Example:
      // DeletedList holds 4 and 7, and entry 9 in workList is flagged Delete; ids becomes "4, 7,
      // 9" and entry 9 leaves the list.
      for ( int i = workList.Count - 1; i >= 0; i-- )
      {
        if ( workList[i].Status == RecordStatus.Delete )
        {
          if ( ids.Length > 0 ) ids += ", ";
          ids += workList[i].ProjProjectId.ToString();
          workList.RemoveAt( i );
        }
      }

      if ( ids.Length > 0 )
      {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = System.Data.CommandType.Text;
        PhdAdoClass.AddInputParameter<string>( "idStr", ids );

        // The id string is split by dbo.DelimitedSplit on commas, and each item is joined to
        // ProjProjectId. When ids is empty, no statement runs at all.
        PhdAdoClass.CmdText = "delete from dbo.ProjProject\r\n          from dbo.ProjProject t \r\n          inner join dbo.DelimitedSplit(@idStr, ',') ds on \r\n            ds.Item = t.ProjProjectId; ";
        PhdAdoClass.ExecuteNonQuery();
      }

    }

    #endregion bulk updategetter methods

    #region individual updategetter methods

    /// <summary>
    /// Updates, Inserts or deletes (based on Enum) a struct and returns an updated struct.  If
    /// a struct is updated/new, the relavant fields are updated in the struct.  If a struct flaged
    /// as deleted, the struct parameter is returned as is.  Struct status must be configured
    /// in calling routine, before calling this method.  Will not update list tables - project tables
    /// related back to the project info.
    /// </summary>
    /// <param name="struc"></param>
    /// <returns>ProjectPropertiesStruc with updated data</returns>
    public ProjectPropertiesStruc setById( ProjectPropertiesStruc struc )
    {
      // Handles one record by its status. Unlike setAll, a Delete here goes straight to deleteByPk
      // and does not touch workList.
      bool local = false;

      lock ( lockObj )
      {
        try
        {
          local = OpenConn( false );

          // A status with no case here falls through with no database call, and struc is returned
          // unchanged.
          switch ( struc.Status )
          {
            case RecordStatus.Clean:
              UpdateReportDates( struc );
              break;
            case RecordStatus.Insert:
              struc.ProjProjectId = UpsertTable( ref struc, PhdAdoClass );
              UpdateReportDates( struc );
              break;
            case RecordStatus.Change:
              UpsertTable( ref struc, PhdAdoClass );
              UpdateReportDates( struc );
              break;
            // Deleted records get no report date update.
            case RecordStatus.Delete:
              deleteByPk( struc );
              break;
          }
        }//try
        catch ( Exception ex )
        {
          this.PhdAdoClass.TransactionError = true;
          throw new Exception( ex.Message );
        }
        finally
        {
          CloseConn( local, false );
        }
      }

      return struc;
    }

    /// <summary>
    /// Updates the report date in the ProjectScenario table
    /// </summary>
    /// <param name="struc"></param>
    private void UpdateReportDates( ProjectPropertiesStruc struc )
    {
      // One update command is prepared and then re-run for each scenario, changing only its two
      // parameter values.
      phdBaseListCl<ProjPropScenClass> ProjectScenarios = struc.ScenariosList;
      PhdAdoClass.clearParameters();

      // These first values only create the parameters with the right types; the loop sets the real
      // values before each run.
      PhdAdoClass.AddInputParameter<DateTime>( "inRptDate", DateTime.Now );
      PhdAdoClass.AddInputParameter<int>( "inPsId", 0 );

      PhdAdoClass.CmdType = System.Data.CommandType.Text;

      PhdAdoClass.CmdText = "update dbo.ProjectScenario \r\n" +
        "            set ReportDate = @inRptDate \r\n" +
        "          where (ProjectScenarioId = @inPsId);";

      // With an empty scenario list the loop body never runs, so no update is sent.
      for ( int i = 0; i < ProjectScenarios.Count; i++ )
      {
        ProjPropScenClass ps = ProjectScenarios[i];

        // Each scenario's own ReportDate is written to its ProjectScenario row, matched by
        // ProjectScenarioId.
        PhdAdoClass.SetInputParameter<DateTime>( "inRptDate", ps.ReportDate );
        PhdAdoClass.SetInputParameter<int>( "inPsId", ps.ProjectScenarioId );

        PhdAdoClass.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Deletes the record based on the ProjProjectId.  Should not be used as other
    /// tables are dependent on the ProjProjectId
    /// </summary>
    /// <param name="struc"></param>
    private void deleteByPk( ProjectPropertiesStruc struc )
    {
      // Deletes a single project row by its id, on whatever connection the caller has open.
      PhdAdoClass.clearParameters();

      PhdAdoClass.AddInputParameter<int>( "inProjProjectId", struc.ProjProjectId );

      PhdAdoClass.CmdType = System.Data.CommandType.Text;
      PhdAdoClass.CmdText = "delete from dbo.ProjProject where (ProjProjectId = @inProjProjectId);";

      try
      {
        PhdAdoClass.ExecuteNonQuery();
      }
      catch ( PhdDbException ex )
      {
        // The rethrow keeps only the message, not the original exception.
        throw new PhdDbException( ex.Message );
      }
    }

    #endregion individual updategetter methods

    /// <summary>
    /// Sets the sql statments for an update to the actual table
    /// </summary>
    /// <param name="struc"></param>
    /// <param name="phdAdo"></param>
    private void SetupUpdate( ProjectPropertiesStruc struc, IPhdAdo phdAdo )
    {
      // Binds one input parameter per struct field, named as the upsert statement expects, and
      // appends the output parameter for the key.
      phdAdo.clearParameters();

      phdAdo.AddInputParameter<int>( "inProjProjectId", struc.ProjProjectId );
      phdAdo.AddInputParameter<string>( "inLabel", struc.Label );
      phdAdo.AddInputParameter<byte>( "inCashAccural", (byte)struc.CashAccural );
      phdAdo.AddInputParameter<byte>( "inDiscounting", (byte)struc.Discounting );
      phdAdo.AddInputParameter<int>( "inNumberOfDiscounts", struc.NumberOfDiscounts );
      phdAdo.AddInputParameter<byte>( "inEconomicBasis", (byte)struc.EconomicBasis );
      phdAdo.AddInputParameter<int>( "inMaxEcoYears", struc.MaxEcoYears );
      phdAdo.AddInputParameter<double>( "inPrimaryDiscountFactor", struc.PrimaryDiscountFactor );
      phdAdo.AddInputParameter<double>( "inPWA", struc.Pwa );
      phdAdo.AddInputParameter<double>( "inPWB", struc.Pwb );
      phdAdo.AddInputParameter<double>( "inPWC", struc.Pwc );
      phdAdo.AddInputParameter<double>( "inPWD", struc.Pwd );
      phdAdo.AddInputParameter<double>( "inPWE", struc.Pwe );
      phdAdo.AddInputParameter<double>( "inPWF", struc.Pwf );
      phdAdo.AddInputParameter<double>( "inPWG", struc.Pwg );
      phdAdo.AddInputParameter<double>( "inPWH", struc.Pwh );
      phdAdo.AddInputParameter<double>( "inPWI", struc.Pwi );
      phdAdo.AddInputParameter<double>( "inPWJ", struc.Pwj );

      // Null notes are swapped for empty strings, so these parameters are never bound as null.
      if ( struc.ProjectNote == null ) { struc.ProjectNote = String.Empty; }
      phdAdo.AddInputParameter<string>( "inProjectNote", struc.ProjectNote );

      if ( struc.ProjectReportNote == null ) { struc.ProjectReportNote = String.Empty; }
      phdAdo.AddInputParameter<string>( "inReportNote", struc.ProjectReportNote );

      // Note the output parm is the last parm in the list
      phdAdo.AddOutputParameter<int>( "outAutoId" );
    }

    /// <summary>
    /// Updates or inserts (upsert) a record into the database
    /// </summary>
    /// <param name="struc"></param>
    /// <param name="phdAdo"></param>
    private int UpsertTable( ref ProjectPropertiesStruc struc, IPhdAdo phdAdo )
    {

      // SetupUpdate must run first, because the output parameter it adds last is located by index
      // (Count - 1) in the call below.
      SetupUpdate( struc, phdAdo );

      // Setting the last parmeter is an output paramter for the auto generation field
      int newId_PK = phdAdo.ExecuteNonQueryOut( PhdSqlCode.UpsertStatement, System.Data.CommandType.Text, phdAdo.Command.Parameters.Count - 1 );

      // Marks the record Clean so a second setAll will not upsert it again.
      struc.Status = RecordStatus.Clean;
      return newId_PK;
    }

    private void PrepRead()
    {

      // Clears earlier parameters, because the select used by getAll takes none.
      PhdAdoClass.clearParameters();

      PhdAdoClass.CmdType = System.Data.CommandType.Text;
      PhdAdoClass.CmdText = defaultSelect + " order by proj.Label;";

    }

    /// <summary>
    /// Reads the joined result into workList. Rows are assumed to arrive grouped by project, since
    /// a new struct starts only when ProjProjectId differs from the previous row's.
    /// </summary>
    private void ReadRows()
    {
      bool oneRecord;
      int primaryKeyId;
      // Starts at 0, so the first row always starts a new project as long as its id is not 0.
      int oldPrimaryKeyId = 0;
      ProjPropScenClass scenario;
      // A single probe object reused for the binary search; only its ProjectScenarioId is set.
      ProjPropScenClass compare = new ProjPropScenClass();

      PhdAdoClass.ExecuteReader();

      // Ordinals must be resolved after ExecuteReader opens the result and before the first Get
      // call.
      PrimeOrdinals();
      oneRecord = PhdAdoClass.Read();

      while ( oneRecord )
      {
        // Example: rows with project ids 5, 5, 8 produce two structs; the second row of project 5
        // only adds a scenario to the struct already built.
        primaryKeyId = PhdAdoClass.GetInt32( ProjectConst.ProjProjectIdPos );

        // workStruct keeps pointing at the current project's struct, so the scenario code below
        // adds to that struct.
        if ( primaryKeyId != oldPrimaryKeyId )
        {
          // Loads the data from each call to dbParams and builds the struct record
          fillWorkStruct();

          // Adds the struct data to the list, but does not reset the list add status.
          workList.AddFromRead( workStruct );
          oldPrimaryKeyId = primaryKeyId;
        }

        // A scenario is added only when its id is positive and not already in the list. Re-sorting
        // after each add keeps the list valid for the next BinarySearch.
        compare.ProjectScenarioId = PhdAdoClass.GetInt32( ProjectConst.ps_ProjectScenarioIdPos );

        // this section processes the scenarios
        if ( compare.ProjectScenarioId > 0 && workStruct.ScenariosList.BinarySearch( compare ) < 0 )
        {
          scenario = FillScenarioStruc();
          workStruct.ScenariosList.AddFromRead( scenario );
          workStruct.ScenariosList.Sort();
        }
        // advance to the next row
        oneRecord = PhdAdoClass.Read();
      }

    }

    /// <summary>
    /// Builds one scenario from the current row. The label and abbreviation are trimmed of padding.
    /// </summary>
    private ProjPropScenClass FillScenarioStruc()
    {
      return new ProjPropScenClass() {
        ProjectScenarioId = PhdAdoClass.GetInt32( ProjectConst.ps_ProjectScenarioIdPos ), 
        ReportDate = PhdAdoClass.GetDateTime( ProjectConst.ps_ReportDatePos ), 
        Label = PhdAdoClass.GetString( ProjectConst.cs_LabelPos ).Trim(), 
        Abbr = PhdAdoClass.GetString( ProjectConst.cs_AbbrPos ).Trim(), 
        CorpScenarioId = PhdAdoClass.GetInt32( ProjectConst.cs_ScenarioIdPos ) 
      };
    }

    /// <summary>
    /// Sets the workStruct struct with the current data from the database. Creates the data
    /// structure for the list tables - the scenario infomation
    /// </summary>
    protected override void fillWorkStruct()
    {
      // A fresh struct for each project, so scenarios from one project never leak into the next.
      workStruct = new ProjectPropertiesStruc();

      workStruct.ProjProjectId = PhdAdoClass.GetInt32( ProjectConst.ProjProjectIdPos );
      // The label is trimmed and its underscores become spaces, e.g. "North_Field " reads as
      // "North Field".
      workStruct.Label = PhdAdoClass.GetString( ProjectConst.LabelPos ).Trim().Replace( '_', ' ' );
      workStruct.CashAccural = (CashAccrualEnum)PhdAdoClass.GetByte( ProjectConst.CashAccuralPos );
      workStruct.Discounting = (DiscountingTypeEnum)PhdAdoClass.GetByte( ProjectConst.DiscountingPos );
      workStruct.NumberOfDiscounts = PhdAdoClass.GetInt32( ProjectConst.NumberOfDiscountingPos );
      workStruct.EconomicBasis = (EconomicBasisEnum)PhdAdoClass.GetByte( ProjectConst.EconomicBasisPos );
      workStruct.MaxEcoYears = PhdAdoClass.GetInt32( ProjectConst.MaxEcoYearsPos );
      workStruct.PrimaryDiscountFactor = PhdAdoClass.GetDouble( ProjectConst.PrimaryDiscountFactorPos );
      workStruct.Pwa = PhdAdoClass.GetDouble( ProjectConst.PWAPos );
      workStruct.Pwb = PhdAdoClass.GetDouble( ProjectConst.PWBPos );
      workStruct.Pwc = PhdAdoClass.GetDouble( ProjectConst.PWCPos );
      workStruct.Pwd = PhdAdoClass.GetDouble( ProjectConst.PWDPos );
      workStruct.Pwe = PhdAdoClass.GetDouble( ProjectConst.PWEPos );
      workStruct.Pwf = PhdAdoClass.GetDouble( ProjectConst.PWFPos );
      workStruct.Pwg = PhdAdoClass.GetDouble( ProjectConst.PWGPos );
      workStruct.Pwh = PhdAdoClass.GetDouble( ProjectConst.PWHPos );
      workStruct.Pwi = PhdAdoClass.GetDouble( ProjectConst.PWIPos );
      workStruct.Pwj = PhdAdoClass.GetDouble( ProjectConst.PWJPos );
      // The notes come from the isnull aliases in the select, so they read as '' when the database
      // holds null.
      workStruct.ProjectNote = PhdAdoClass.GetString( ProjectConst.ProjectNotePos );
      workStruct.ProjectReportNote = PhdAdoClass.GetString( ProjectConst.ReportNotePos );

      // Projects list tables
      workStruct.ScenariosList = new phdBaseListCl<ProjPropScenClass>();
    }


    /// <summary>
    /// Gets the file ordinals from the files
    /// </summary>
    private void PrimeOrdinals()
    {
      // Column positions are looked up by the names and aliases in defaultSelect and stored in the
      // ProjectConst fields. The fill methods then read by position.
      ProjectConst.ProjProjectIdPos = PhdAdoClass.GetOrdinal( "ProjProjectId" );
      ProjectConst.LabelPos = PhdAdoClass.GetOrdinal( "Label" );
      ProjectConst.CashAccuralPos = PhdAdoClass.GetOrdinal( "CashAccrual" );
      ProjectConst.DiscountingPos = PhdAdoClass.GetOrdinal( "DiscountingMethod" );
      ProjectConst.NumberOfDiscountingPos = PhdAdoClass.GetOrdinal( "DiscountsPerYear" );
      ProjectConst.EconomicBasisPos = PhdAdoClass.GetOrdinal( "ReportingPeriod" );
      ProjectConst.MaxEcoYearsPos = PhdAdoClass.GetOrdinal( "MaxEcoYears" );
      ProjectConst.PrimaryDiscountFactorPos = PhdAdoClass.GetOrdinal( "PrimaryDiscount" );
      ProjectConst.PWAPos = PhdAdoClass.GetOrdinal( "PWA" );
      ProjectConst.PWBPos = PhdAdoClass.GetOrdinal( "PWB" );
      ProjectConst.PWCPos = PhdAdoClass.GetOrdinal( "PWC" );
      ProjectConst.PWDPos = PhdAdoClass.GetOrdinal( "PWD" );
      ProjectConst.PWEPos = PhdAdoClass.GetOrdinal( "PWE" );
      ProjectConst.PWFPos = PhdAdoClass.GetOrdinal( "PWF" );
      ProjectConst.PWGPos = PhdAdoClass.GetOrdinal( "PWG" );
      ProjectConst.PWHPos = PhdAdoClass.GetOrdinal( "PWH" );
      ProjectConst.PWIPos = PhdAdoClass.GetOrdinal( "PWI" );
      ProjectConst.PWJPos = PhdAdoClass.GetOrdinal( "PWJ" );
      ProjectConst.ProjectNotePos = PhdAdoClass.GetOrdinal( "ProjectNote" );
      ProjectConst.ReportNotePos = PhdAdoClass.GetOrdinal( "ReportNote" );

      ProjectConst.ps_ProjectScenarioIdPos = PhdAdoClass.GetOrdinal( "ps_ProjectScenarioId" );
      ProjectConst.ps_ReportDatePos = PhdAdoClass.GetOrdinal( "ps_ReportDate" );

      ProjectConst.cs_LabelPos = PhdAdoClass.GetOrdinal( "cs_Label" );
      ProjectConst.cs_AbbrPos = PhdAdoClass.GetOrdinal( "cs_Abbr" );
      ProjectConst.cs_ScenarioIdPos = PhdAdoClass.GetOrdinal( "cs_ScenarioId" );
    }

    /// <summary>
    /// Sets up the sql statment objects and others for creating records.
    /// </summary>
    private void setupSqlStatements()
    {
      // TableName must be set before the upsert is built, because the builder receives it.
      base.TableName = "ProjProject";

      try
      {
        // Builds the upsert for table dbo.ProjProject with alias proj; UpsertTable later runs it
        // from PhdSqlCode.UpsertStatement.
        PhdSqlCode.BuildUpsertStatment( base.TableName, "dbo", "proj" );
      }
      catch ( PhdDbException ex )
      {
        throw new PhdDbException( ex.Message );
      }

      // Defines the in-memory table layout after the upsert statement is ready.
      buildTableSchema();

      seqGenerator = new SequenceGenerator( -1, -1 );
    }

    #endregion

    #region events

    #region register overrides

    /// <summary>
    /// Each list handler raises the matching ProjProject event with the changed record and marks
    /// the list dirty.
    /// </summary>
    protected override void ListAddEventHandler( object sender, ProjectPropertiesStruc data )
    {
      PhdDbEventArgs<ProjectPropertiesStruc> args = new PhdDbEventArgs<ProjectPropertiesStruc>( data, "ProjProjectList" );
      base.evMgr.Fire<ProjProjectEvEnum, PhdDbEventArgs<ProjectPropertiesStruc>>( ProjProjectEvEnum.ProjProjectListAdded, this, args );
      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler( object sender, ProjectPropertiesStruc data )
    {
      PhdDbEventArgs<ProjectPropertiesStruc> args = new PhdDbEventArgs<ProjectPropertiesStruc>( data, "ProjProjectList" );
      base.evMgr.Fire<ProjProjectEvEnum, PhdDbEventArgs<ProjectPropertiesStruc>>( ProjProjectEvEnum.ProjProjectListChanged, this, args );
      // An entry whose status changes to Delete is copied to the deleted list, which DeleteByPk
      // reads in the next setAll.
      if ( data.Status == RecordStatus.Delete )
      {
        base.WorkList.saveToDeleted( data );
      }
      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler( object sender, ProjectPropertiesStruc data )
    {
      PhdDbEventArgs<ProjectPropertiesStruc> args = new PhdDbEventArgs<ProjectPropertiesStruc>( data, "ProjProjectList" );
      base.evMgr.Fire<ProjProjectEvEnum, PhdDbEventArgs<ProjectPropertiesStruc>>( ProjProjectEvEnum.ProjProjectListDeleted, this, args );
      workList.ListDirty = true;
    }

    #endregion

    #endregion events

    #region ADO.Net methods



    /// <summary>
    /// Describes the ProjProject data table column by column, with each column's name and type.
    /// </summary>
    protected void buildTableSchema()
    {
      base.createDataTable( "ProjProject" );
      // The key column is the only one given the extra true argument.
      base.buildTableSchema( "ProjProjectId", "int", true );
      base.buildTableSchema( "Label", "string" );
      base.buildTableSchema( "CashAccural", "byte" );
      base.buildTableSchema( "Discounting", "byte" );
      base.buildTableSchema( "EconomicBasis", "byte" );
      base.buildTableSchema( "MaxEcoYears", "int" );
      base.buildTableSchema( "PrimaryDiscountFactor", "double" );
      base.buildTableSchema( "PWA", "double" );
      base.buildTableSchema( "PWB", "double" );
      base.buildTableSchema( "PWC", "double" );
      base.buildTableSchema( "PWD", "double" );
      base.buildTableSchema( "PWE", "double" );
      base.buildTableSchema( "PWF", "double" );
      base.buildTableSchema( "PWG", "double" );
      base.buildTableSchema( "PWH", "double" );
      base.buildTableSchema( "PWI", "double" );
      base.buildTableSchema( "PWJ", "double" );
      base.buildTableSchema( "RowAction", "int" );
    }

    #endregion
  }

}
