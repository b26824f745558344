using System;
using System.Text;
using System.Data;
using System.Threading;
using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
  /// <summary>
  /// Accesses the database tables that contain the corp models: 
  /// Qualifier Types, Deck Types, Deck and Deck Segments.
  /// From these tables the various functions, such as values and results
  /// as well as the reports and related views are constructed.
  /// </summary>
  public class CorpModelsClass : phdSqlBaseTable<CorpModelsStruc>
  {
    /// <summary>
    /// The shared instance is built at type initialisation, so its CurrentLanguage is the UI
    /// culture of the thread that first touches the type.
    /// </summary>
    private static readonly CorpModelsClass instance = new CorpModelsClass();

    private object lockObj;

    // a string used to access the current cultural information of a thread.
    private string CurrentLanguage;

    /// <summary>
    /// Singelton pattern to gain access to the constructor
    /// without a current intance.
    /// </summary>
    public static CorpModelsClass CorpModelsClassInstance
    {
      get { return instance; }
    }

    public static CorpModelsClass CorpModelsClassNewInstance(string dalLabel)
    {
      return new CorpModelsClass(dalLabel);
    }

    /// <summary>
    /// Default constructor, setups up/resolves the strings used to create the SQL statements.
    /// </summary>
    internal CorpModelsClass()
    {
      setupSqlStatements();

      // a lock object is a cheap object that provides the lock mechanism 
      // needed for lock and/or multithread applications.
      lockObj = new object();

      // used to access the current cultural information of a thread.
      CurrentLanguage = Thread.CurrentThread.CurrentUICulture.Name;
    }

    /// <summary>
    /// Constructor, setups up/resolves the strings used to create the SQL statements.
    /// </summary>
    internal CorpModelsClass(string dalLabel) : base(dalLabel)
    {
      setupSqlStatements();

      // a lock object is a cheap object that provides the lock mechanism 
      // needed for lock and/or multithread applications.
      lockObj = new object();

      // used to access the current cultural information of a thread.
      CurrentLanguage = Thread.CurrentThread.CurrentUICulture.Name;
    }
    #region == read methods =================================================
    /// <summary>
    /// Using the current Qualifier Type, returns the set of Corp Models. 
    /// </summary>
    /// <returns></returns>
    public virtual phdBaseListCl<CorpModelsStruc>
           getByType(CorpQualifierTypeEnum qualifierTypeId)
    {
      // Parameters and SQL are prepared before the list is cleared, and an exception there leaves
      // the previous list in place.
      PrepRead(qualifierTypeId);

      Clear(); // clear the list of all elements

      bool opened = false;
      try
      {
        // Reads pass false, the same flag passed to CloseConn below.
        opened = OpenConn(false);

        ReadRows();

      }
      catch (PhdDbException dbe)
      {
        // Only PhdDbException is wrapped with this message; other exceptions pass through
        // unchanged.
        throw new
            Exception("Unable to read the Corp Models data.", dbe);
      }
      finally
      {
        CloseConn(opened, false);
      }

      // The live workList is returned, so the next getByType call clears what the caller holds.
      return workList;
    }
    #endregion
    #region == Read rows methods  ===============================================

    /// <summary>
    /// Prepare a sql Read statement. 
    /// </summary>
    /// <param name="qualifierTypeId">The Corp Qualifier Type</param>
    private void PrepRead(CorpQualifierTypeEnum qualifierTypeId)
    {
      PhdAdoClass.clearParameters();
      // The enum is sent as its int value to match CorpQualifierTypeId.
      PhdAdoClass.AddInputParameter("inQualifierTypeId", (int)qualifierTypeId);
      PhdAdoClass.CmdType = CommandType.Text;

      // May 1, 2019: The where clause on the LinkDate is eliminated because
      // the corp models need to access all the models over time. When computing
      // a price, the .EffDate is used to look up the correct rate(s) for each 
      // time block.

      // 03-16-2020: Previously, the link date used in a applied premium display
      // was the latest link date which would be incorrect when a prior well had
      // been preseviously priced a differing economic model.

      PhdAdoClass.CmdText =
          @"select cqt.CorpQualifierTypeId, cqt.DisplayLabel, cqt.DoNotDelete,
                 cdt.CorpDeckTypesId, cdt.DisplayLabel, cdt.Abbr,
                 md.ModelDeckId, md.Label, md.CapValue, md.DoNotApplyCap,
                 isnull(mds.ModelDeckSegmentId, 0), isnull(mds.Sequence, 0), isnull(mds.SegmentValue, 0),
                 isnull(mds.Length, 0), ld.LinkDate
          from Corp.QualifierType cqt 
          inner join Corp.DeckTypes cdt on 
            cdt.CorpQualifierTypeId = cqt.CorpQualifierTypeId
          inner join Model.Deck md on 
            md.CorpQualifierTypeId = @inQualifierTypeId and 
            md.IsPublished = 1 
          inner join corp.LinkDate ld on 
            ld.LinkDateId = md.LinkDateId  
          left outer join Model.DeckSegment mds on 
            mds.ModelDeckId = md.ModelDeckId     
          where (cqt.CorpQualifierTypeId = @inQualifierTypeId)
          order by cqt.CorpQualifierTypeId, cdt.CorpDeckTypesId, md.ModelDeckId, mds.Sequence; ";
    }

    /// <summary>
    /// This method reads the rows from the Corp Models tables 
    /// and adds the rows of the read to the worklist.
    /// </summary>
    private void ReadRows()
    {
      PhdAdoClass.ExecuteReader();

      while (PhdAdoClass.Read())
      {
        fillWorkStruct();
        // should be the last record since dbMap sorted.
        workList.AddFromRead(workStruct);
      }
    }
    #endregion
    #region == impelemnted abstract methods =================================

    /// <summary>
    /// Fill the workStruct field variables. 
    /// </summary>
    protected override void fillWorkStruct()
    {
      workStruct = new CorpModelsStruc();

      workStruct.CorpQualifierTypeId = PhdAdoClass.GetInt32(0);
      workStruct.QtLabel = PhdAdoClass.GetString(1).Trim();
      // DoNotDelete is read as an int, and only 1 counts as true; any other value is false.
      if (PhdAdoClass.GetInt32(2) == 1)
      {
        workStruct.DoNotDelete = true;
      }
      else
      {
        workStruct.DoNotDelete = false;
      }
      workStruct.CorpDeckTypesId = PhdAdoClass.GetInt32(3);
      workStruct.DtLabel = PhdAdoClass.GetString(4).Trim();
      workStruct.Abbr = PhdAdoClass.GetString(5).Trim();
      workStruct.ModelDeckId = PhdAdoClass.GetInt32(6);
      workStruct.MdLabel = PhdAdoClass.GetString(7).Trim();
      workStruct.CapValue = PhdAdoClass.GetDouble(8);
      workStruct.DoNotApplyCap = PhdAdoClass.GetBoolean(9);

      // A segment id of 0 comes from the isnull in the select and marks a deck that has no segment
      // rows.
      workStruct.ModelDeckSegmentId = PhdAdoClass.GetInt32(10);
      workStruct.Sequence = PhdAdoClass.GetInt32(11);
      workStruct.SegmentValue = PhdAdoClass.GetDouble(12);

      workStruct.CustomInterest = 0;
      workStruct.Length = PhdAdoClass.GetInt32(13);
      workStruct.StartDate = PhdAdoClass.GetDateTime(14);
    }
    #endregion
    #region == private method ===============================================
    // formating a new table and columns
    private void setupSqlStatements()
    {
      TableId =
          TableIdCl.TableId("CorpModels");
      TableName = "CorpModels";
    }
    #endregion
  }
}
