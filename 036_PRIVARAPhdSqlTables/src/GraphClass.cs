/*
 * Loads and saves the graph records of a case through the PhdSql data layer, mapping each database
 * row to a GraphStruc held in the inherited work list. getAll runs a stored procedure and fills
 * the list from up to two result sets, while readRows rebuilds graphs from joined rows, grouping
 * each graph's products and comments under it. setAll saves the whole list and setById saves one
 * record, both inside a transaction: setAll first removes deletions in one batched statement, then
 * upserts inserted and changed records by stored procedure, which marks them clean. The list event
 * handlers fire graph events and keep the dirty flag and the deleted list current for the next
 * save.
 */
using System;
using System.Data;
using System.Text;
using System.Runtime.InteropServices;

using PRIVARA.EventManager;
using PRIVARA.Common;
using PRIVARA.Constants;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
  public class GraphClass : phdSqlBaseTable<GraphStruc>
  {
    /// <summary>
    /// Shared instance returned by GraphClassInstance; GraphClassNewInstance builds separate
    /// instances bound to a DAL label.
    /// </summary>
    private static readonly GraphClass instance = new GraphClass();

    /// <summary>
    /// Serialises readRows, setAll and setById, which all work through the shared PhdAdoClass
    /// connection object and the work list.
    /// </summary>
    private object lockObj;
    public SequenceGenerator seqGenerator;

    #region Read and Re-read routines
    // this routine is used during a re-read to combine records that would normally
    //  be represented as separate records into one.  I don't like this but
    //  the corp graph designers thought it would be cool :-).
    internal phdBaseListCl<GraphStruc> readRows(IPhdAdo ado)
    {
      // id, curKey and comPsize hold the graph, product and comment keys of the previous row.
      // Because they start at 0, a first row with nonzero keys always starts a new graph, product
      // and comment.
      bool retVal = false;
      int id = 0;
      int curKey = 0;
      int comPsize = 0;
      phdBaseListCl<GraphStruc> localList = new
        phdBaseListCl<GraphStruc>();

      // Lists of the graph added most recently, so that later rows with the same graph id append
      // their products and comments to that graph.
      phdBaseListCl<GraphProducts.GraphProductData> prList = null;
      phdBaseListCl<GraphCommentStruc> cmList = null;

      GraphProductClass gp = GraphProductClass.GraphProductClassInstance;
      GraphCommentClass gc = GraphCommentClass.GraphCommentClassInstance;

      lock (lockObj)
      {
        // The caller's reader is swapped in so that fillWorkStruct and the product and comment
        // fillers, which all read PhdAdoClass, read from it; the old object is put back after the
        // loop.
        IPhdAdo curAdo = PhdAdoClass;
        PhdAdoClass = ado;

        retVal = PhdAdoClass.Read();
        for (; retVal; retVal = PhdAdoClass.Read())
        {
          int iId = PhdAdoClass.GetInt32(0);
          // A new graph id starts a new graph. Example: rows (graph 5, product 10, comment 20),
          // (5, 10, 21), (5, 11, 21) build graph 5 once, add product 10 on row one and 11 on row
          // three, and add comment 20 on row one and 21 on row two.
          if (iId != id)
          {
            // build a structure
            fillWorkStruct();
            localList.AddFromRead(workStruct);

            // save for the next round
            prList = workStruct.productList;
            cmList = workStruct.commentsList;

            id = iId;
          }

          // Only a change from the previous row's product key adds a product, so join rows that
          // repeat one product add it once.
          int posKey = PhdAdoClass.GetInt32(38);
          if (curKey != posKey)
          {
            fillProductStructure(gp, prList);
            curKey = posKey;
          }

          // Same rule for comments, keyed on the column at position 57.
          int comKey = PhdAdoClass.GetInt32(57);
          if (comKey != comPsize)
          {
            fillCommentStructure(gc, cmList);
            comPsize = comKey;
          }
        }

        PhdAdoClass = curAdo;
      }

      return localList;
    }
    private void fillProductStructure(
      GraphProductClass gp, phdBaseListCl<GraphProducts.GraphProductData> productList)
    {
      GraphProducts.GraphProductData graphProduct = new GraphProducts.GraphProductData();

      // The product is filled from the current row by the product table's own reader logic; an id
      // of -1 is skipped and nothing is added.
      graphProduct = gp.fillWorkStruct(PhdAdoClass);
      if (graphProduct.GraphProductId != -1)
      {
        productList.AddFromRead(graphProduct);
      }
    }
    private void fillCommentStructure(
      GraphCommentClass gc, phdBaseListCl<GraphCommentStruc> commentList)
    {
      GraphCommentStruc graphComment = new GraphCommentStruc();

      // Same pattern as fillProductStructure: the comment is read from the current row, and an id
      // of -1 adds nothing.
      graphComment = gc.fillWorkStruct(PhdAdoClass);
      if (graphComment.GraphCommentId != -1)
      {
        commentList.AddFromRead(graphComment);
      }
    }
    #endregion Read and Re-read routines

    static public GraphClass GraphClassInstance
    {
      get
      {
        return instance;
      }
    }
    /// <summary>
    /// Returns a fresh instance, not the shared one, whose base is built from dalLabel; it has its
    /// own lock and sequence generator.
    /// </summary>
    static public GraphClass GraphClassNewInstance(string dalLabel)
    {
      return new GraphClass(dalLabel);
    }
    internal GraphClass()
    {
      // Both constructors run the same setup and create their own lock object.
      setupSqlStatements();

      lockObj = new object();
    }
    internal GraphClass(string dalLabel)
      : base(dalLabel)
    {
      setupSqlStatements();

      lockObj = new object();
    }

    // main public routine for returning graph records from the database
    //  for the given case and user.  Corp graphs have the records from
    //  the current user and corp users for a given case returned.  Non
    //  corp graphs only return the records for the given user.
    public virtual phdBaseListCl<GraphStruc> getAll(GraphStruc struc)
    {
      return getAll(struc.CaseCaseId, struc.UserId);
    }
    /// <summary>
    /// Throws if either id is zero or negative. Only caseId is sent to the stored procedure; userId
    /// is checked here but not passed on.
    /// </summary>
    public virtual phdBaseListCl<GraphStruc> getAll(int caseId, int userId)
    {
      bool retVal = false;

      if (caseId <= 0)
      {
        throw (new Exception("Attempt to load Graph records with out a Case."));
      }
      if (userId <= 0)
      {
        throw (new Exception("Attempt to load Graph records with out a User."));
      }

      PrepRead(caseId, userId);

      // The list is emptied before reading, so the result holds only rows from this call.
      Clear();
      try
      {
        // retVal records whether this call opened the connection, so CloseConn in finally closes
        // only what was opened here.
        retVal = OpenConn(false);

        ReadRows();
      }
      catch (Exception ex)
      {
        // Any read or connection failure is wrapped, with the original kept as the inner
        // exception.
        throw (new Exception("Unable to read the Graph table.", ex));
      }
      finally
      {
        CloseConn(retVal, false);
      }

      return workList;
    }
    /// <summary>
    /// Runs inside a transaction (OpenConn(true)). Deletions run first so that deleted entries
    /// leave the list before GraphOrder is renumbered from list positions.
    /// </summary>
    public override void setAll()
    {
      // must be wrapped in a transaction
      GraphStruc struc = new GraphStruc();
      bool newConn = false;

      lock (lockObj)
      {
        try
        {
          newConn = OpenConn(true);

          // After this call the list holds no entries marked Delete.
          DeleteByPk();

          for (int i = 0; i < workList.Count; ++i)
          {
            struc = workList[i];
            // Order follows list position after removals. Example: [A clean, B delete, C change]
            // becomes [A, C]; A gets order 0, C gets 1 and only C is upserted.
            struc.GraphOrder = i;
            switch (struc.Status)
            {
              case RecordStatus.Insert:
                // For inserts the id returned by the procedure's output parameter becomes the
                // record's GraphId; UpsertTable also sets the status to Clean, so the updated
                // struc is written back into the list.
                struc.GraphId = UpsertTable(ref struc, PhdAdoClass);
                workList[i] = struc;
                break;
              case RecordStatus.Change:
                UpsertTable(ref struc, PhdAdoClass);
                workList[i] = struc;
                break;
              // Clean records are not sent to the database.
              default:
                break;
            }
          }
        }
        catch (Exception e)
        {
          // Marks the transaction as failed before CloseConn runs in finally; only the message is
          // carried into the new exception.
          PhdAdoClass.TransactionError = true;
          throw (new Exception(e.Message));
        }
        finally
        {
          CloseConn(newConn, true);
        }
      }
    }
    /// <summary>
    /// Gathers the ids of records already moved to DeletedList and of list entries still marked
    /// Delete into one comma-separated string, then deletes them all with a single statement.
    /// Example: ids 4 and 9 give "4, 9".
    /// </summary>
    private void DeleteByPk()
    {
      // delete all of the records from the deleted list
      StringBuilder keyList = new StringBuilder();
      for (int i = 0; i < workList.DeletedList.Count; ++i)
      {
        if (keyList.Length > 0)
        {
          keyList.Append(", ");
        }
        keyList.Append(workList.DeletedList[i].GraphId.ToString());
      }
      // Walks backwards so RemoveAt does not shift entries not yet visited.
      for (int i = workList.Count - 1; i >= 0; --i)
      {
        // delete any table marked as Delete
        if (workList[i].Status == RecordStatus.Delete)
        {
          if (keyList.Length > 0)
          {
            keyList.Append(", ");
          }
          keyList.Append(workList[i].GraphId.ToString());
          workList.RemoveAt(i);
        }
      }

      // With nothing to delete no command is run.
      if (keyList.Length > 0)
      {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.AddInputParameter<string>("idStr", keyList.ToString());

        // dbo.DelimitedSplit splits the id string on commas, and the join removes every Graph row
        // whose GraphId matches an item.
        PhdAdoClass.CmdText =
          "delete from phdGrp.Graph\r\n         from phdGrp.Graph t \r\n         inner join dbo.DelimitedSplit(@idStr, ',') ds on \r\n           ds.Item = t.GraphId; ";

        PhdAdoClass.ExecuteNonQuery();
      }
    }
    /// <summary>
    /// Saves one record in its own transaction without touching the work list. Insert and Change
    /// upsert it, Delete removes it by id, and any other status does nothing. The returned copy
    /// carries any new GraphId and the Clean status.
    /// </summary>
    public GraphStruc setById(GraphStruc struc)
    {
      bool newConn = false;

      lock (lockObj)
      {
        try
        {
          newConn = OpenConn(true);

          switch (struc.Status)
          {
            case RecordStatus.Insert:
              struc.GraphId = UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Change:
              UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Delete:
              deleteByPk(struc);
              break;
          }
        }
        catch (Exception e)
        {
          // Same failure handling as setAll: the transaction is flagged and only the message is
          // rethrown.
          PhdAdoClass.TransactionError = true;
          throw (new Exception(e.Message));
        }
        finally
        {
          CloseConn(newConn, true);
        }
      }

      return struc;
    }
    /// <summary>
    /// Deletes a single Graph row by primary key inside the transaction opened by setById.
    /// </summary>
    private void deleteByPk(GraphStruc struc)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inGraphId", struc.GraphId);

      PhdAdoClass.CmdType = System.Data.CommandType.Text;
      PhdAdoClass.CmdText = @"delete from phdGrp.Graph where (GraphId = @inGraphId);";

      try
      {
        PhdAdoClass.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        // The inner exception is dropped and only its message is kept.
        throw (new Exception(ex.Message));
      }
    }
    /// <summary>
    /// Binds every graph column as an input parameter of Upsert_Graph. Colours are packed to ints
    /// by ColorConvert.ColorToRBG, the reverse of the RBGToColor calls in fillWorkStruct, and enums
    /// are passed as their int values.
    /// </summary>
    private void SetupUpdate(GraphStruc struc, IPhdAdo phdAdo)
    {
     phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inGraphId", struc.GraphId);
      phdAdo.AddInputParameter<int>("inGraphOrder", struc.GraphOrder);
      phdAdo.AddInputParameter<int>("inCaseCaseId", struc.CaseCaseId);
      phdAdo.AddInputParameter<int>("inUserId", struc.UserId);
      phdAdo.AddInputParameter<int>("inGraphTemplateId", struc.GraphTemplateId);
      phdAdo.AddInputParameter<int>("inCorpScenarioId", struc.CorpScenarioId);
      phdAdo.AddInputParameter<string>("inLabel", struc.Label);
      phdAdo.AddInputParameter<int>("inGraphStyle", struc.GraphStyle);
      phdAdo.AddInputParameter<byte>("inTitleBlock", struc.TitleBlock);
      phdAdo.AddInputParameter<byte>("inBaseUnit", struc.BaseUnit);
      phdAdo.AddInputParameter<int>("inGraphType", struc.GraphType);
      phdAdo.AddInputParameter<short>("inLegends", struc.Legends);
      phdAdo.AddInputParameter<byte>("inNumLogCycles", struc.NumLogCycles);
      phdAdo.AddInputParameter<int>("inComPsize", struc.ComPsize);
      phdAdo.AddInputParameter<int>("inComVsize", struc.ComVsize);
      phdAdo.AddInputParameter<byte>("inPointSize", struc.PointSize);
      phdAdo.AddInputParameter<bool>("inBlockEdit", struc.BlockEdit);
      phdAdo.AddInputParameter<int>("inRCXProd", struc.RCXProd);
      phdAdo.AddInputParameter<double>("inRCXMin", struc.RCXMin);
      phdAdo.AddInputParameter<double>("inRCXMax", struc.RCXMax);
      phdAdo.AddInputParameter<int>("inRTNumberYears", struc.RTNumberYears);
      phdAdo.AddInputParameter<int>("inRTStartYear", struc.RTStartYear);
      phdAdo.AddInputParameter<int>("inBackStartColor", ColorConvert.ColorToRBG(struc.BackStartColor));
      phdAdo.AddInputParameter<int>("inBackEndColor", ColorConvert.ColorToRBG(struc.BackEndColor));
      phdAdo.AddInputParameter<int>("inGraphStartColor", ColorConvert.ColorToRBG(struc.GraphStartColor));
      phdAdo.AddInputParameter<int>("inGraphEndColor", ColorConvert.ColorToRBG(struc.GraphEndColor));
      phdAdo.AddInputParameter<int>("inTitleScenarioIdOne", struc.TitleScenarioIdOne);
      phdAdo.AddInputParameter<int>("inTitleQualifierIdOne", struc.TitleQualifierIdOne);
      phdAdo.AddInputParameter<int>("inTitleScenarioIdTwo", struc.TitleScenarioIdTwo);
      phdAdo.AddInputParameter<int>("inTitleQualifierIdTwo", struc.TitleQualifierIdTwo);
      phdAdo.AddInputParameter<int>("inGridColor", ColorConvert.ColorToRBG(struc.GridColor));
      phdAdo.AddInputParameter<int>("inBackBitMapId", struc.BackBitMapId);
      phdAdo.AddInputParameter<int>("inBackAlign", struc.BackAlign);
      phdAdo.AddInputParameter<int>("inGraphBitMapId", struc.GraphBitMapId);
      phdAdo.AddInputParameter<int>("inGraphAlign", struc.GraphAlign);
      phdAdo.AddInputParameter<int>("inActiveGraphColor", ColorConvert.ColorToRBG(struc.ActiveGraphColor));
      phdAdo.AddInputParameter<bool>("inIsIpPlot", struc.IsIpPlot);
      phdAdo.AddInputParameter<int>("inRtAxisStyle", (int)struc.RtAxisStyle);
      phdAdo.AddInputParameter<double>("inGraphOpacity", struc.GraphOpacity);
      phdAdo.AddInputParameter<double>("inBackOpacity", struc.BackOpacity);
      phdAdo.AddInputParameter<Guid>("inTemplateVersion", struc.TemplateVersion);
      phdAdo.AddInputParameter<int>("inXLogCycles", struc.XLogCycles);
      phdAdo.AddInputParameter<int>("inSpecialtyGraphId", (int)struc.SpecialtyGraphId);
      phdAdo.AddInputParameter<int>("inNumberDaysDaily", struc.NumberDaysDaily);
      phdAdo.AddInputParameter<int>("inNumberDaysTest", struc.NumberDaysTest);

      // Must stay the last parameter added: UpsertTable reads the output by index Parameters.Count
      // - 1.
      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    /// <summary>
    /// Inserts or updates through the phdGrp.Upsert_Graph procedure and returns the value of its
    /// last parameter, outAutoId. The status is set to Clean through ref, so callers see the
    /// change.
    /// </summary>
    private int UpsertTable(ref GraphStruc struc, IPhdAdo phdAdo)
    {
      SetupUpdate(struc, phdAdo);

       int retVal = phdAdo.ExecuteNonQueryOut("phdGrp.Upsert_Graph",
        System.Data.CommandType.StoredProcedure, phdAdo.Command.Parameters.Count - 1);

      struc.Status = RecordStatus.Clean;
      return retVal;
    }
    /// <summary>
    /// Sets up the read_Graphs procedure call; getAll must call this before ReadRows opens the
    /// reader.
    /// </summary>
    private void PrepRead(int caseId, int userId)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;

      PhdAdoClass.AddInputParameter<int>("inCaseId", caseId);
      PhdAdoClass.CmdText = "phdGrp.read_Graphs";
    }
    /// <summary>
    /// Rows of the first result set are added in order, then rows of a second result set, if the
    /// procedure returns one, are appended to the same list.
    /// </summary>
    private void ReadRows()
    {
      PhdAdoClass.ExecuteReader();

      // read first recordset
      while (PhdAdoClass.Read())
      {
        fillWorkStruct();
        workList.Add(workStruct);
      }
      // read the rest of the returns
      if (PhdAdoClass.NextResultSet())
      {
        while (PhdAdoClass.Read())
        {
          fillWorkStruct();
          workList.Add(workStruct);
        }
      }
    }
    /// <summary>
    /// Maps the current row to a new GraphStruc by fixed column position, so the procedure's column
    /// order must match these positions. A new struct per call keeps each added record separate
    /// from the next row's.
    /// </summary>
    protected override void fillWorkStruct()
    {
      workStruct = new GraphStruc();

      workStruct.GraphId = PhdAdoClass.GetInt32(0);
      workStruct.GraphOrder = PhdAdoClass.GetInt32(1);
      workStruct.CaseCaseId = PhdAdoClass.GetInt32(2);
      workStruct.UserId = PhdAdoClass.GetInt32(3);
      workStruct.GraphTemplateId = PhdAdoClass.GetInt32(4);
      workStruct.CorpScenarioId = PhdAdoClass.GetInt32(5);
      // Label is trimmed of surrounding whitespace.
      workStruct.Label = PhdAdoClass.GetString(6).Trim();
      workStruct.GraphStyle = PhdAdoClass.GetInt32(7);
      workStruct.TitleBlock = PhdAdoClass.GetByte(8);
      workStruct.BaseUnit = PhdAdoClass.GetByte(9);
      workStruct.GraphType = PhdAdoClass.GetInt32(10);
      workStruct.Legends = PhdAdoClass.GetInt16(11);
      workStruct.NumLogCycles = PhdAdoClass.GetByte(12);
      workStruct.ComPsize = PhdAdoClass.GetInt32(13);
      workStruct.ComVsize = PhdAdoClass.GetInt32(14);
      workStruct.PointSize = PhdAdoClass.GetByte(15);
      workStruct.BlockEdit = PhdAdoClass.GetBoolean(16);
      workStruct.RCXProd = PhdAdoClass.GetInt32(17);
      workStruct.RCXMin = PhdAdoClass.GetDouble(18);
      workStruct.RCXMax = PhdAdoClass.GetDouble(19);
      workStruct.RTNumberYears = PhdAdoClass.GetInt32(20);
      workStruct.RTStartYear = PhdAdoClass.GetInt32(21);
      // Colours are stored as ints and converted back with ColorConvert.RBGToColor.
      workStruct.BackStartColor = ColorConvert.RBGToColor(PhdAdoClass.GetInt32(22));
      workStruct.BackEndColor = ColorConvert.RBGToColor(PhdAdoClass.GetInt32(23));
      workStruct.GraphStartColor = ColorConvert.RBGToColor(PhdAdoClass.GetInt32(24));
      workStruct.GraphEndColor = ColorConvert.RBGToColor(PhdAdoClass.GetInt32(25));
      workStruct.TitleScenarioIdOne = PhdAdoClass.GetInt32(26);
      workStruct.TitleQualifierIdOne = PhdAdoClass.GetInt32(27);
      workStruct.TitleScenarioIdTwo = PhdAdoClass.GetInt32(28);
      workStruct.TitleQualifierIdTwo = PhdAdoClass.GetInt32(29);
      workStruct.GridColor = ColorConvert.RBGToColor(PhdAdoClass.GetInt32(30));
      workStruct.BackBitMapId = PhdAdoClass.GetInt32(31);
      workStruct.BackAlign = PhdAdoClass.GetInt32(32);
      workStruct.GraphBitMapId = PhdAdoClass.GetInt32(33);
      workStruct.GraphAlign = PhdAdoClass.GetInt32(34);
      workStruct.ActiveGraphColor = ColorConvert.RBGToColor(PhdAdoClass.GetInt32(35));
      workStruct.IsIpPlot = PhdAdoClass.GetBoolean(36);
      // The stored int is cast straight to the enum with no range check.
      workStruct.RtAxisStyle = (RTXAxisStyleEnum)PhdAdoClass.GetInt32(37);
      workStruct.GraphOpacity = PhdAdoClass.GetDouble(38);
      workStruct.BackOpacity = PhdAdoClass.GetDouble(39);
      workStruct.XLogCycles = PhdAdoClass.GetInt32(41);
    }
    /// <summary>
    /// Looks up each column's position by name on the open reader and stores it in the static
    /// GraphConst fields, so a reader must be open on a result set with these columns.
    /// </summary>
    private void PrimeOrdinals()
    {
      GraphConst.GraphIdPos = PhdAdoClass.GetOrdinal("GraphId");
      GraphConst.GraphOrderPos = PhdAdoClass.GetOrdinal("GraphOrder");
      GraphConst.CaseCaseIdPos = PhdAdoClass.GetOrdinal("CaseCaseId");
      GraphConst.UserIdPos = PhdAdoClass.GetOrdinal("UserId");
      GraphConst.GraphTemplateIdPos = PhdAdoClass.GetOrdinal("GraphTemplateId");
      GraphConst.CorpScenarioIdPos = PhdAdoClass.GetOrdinal("CorpScenarioId");
      GraphConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
      GraphConst.GraphStylePos = PhdAdoClass.GetOrdinal("GraphStyle");
      GraphConst.TitleBlockPos = PhdAdoClass.GetOrdinal("TitleBlock");
      GraphConst.BaseUnitPos = PhdAdoClass.GetOrdinal("BaseUnit");
      GraphConst.GraphTypePos = PhdAdoClass.GetOrdinal("GraphType");
      GraphConst.LegendsPos = PhdAdoClass.GetOrdinal("Legends");
      GraphConst.NumLogCyclesPos = PhdAdoClass.GetOrdinal("NumLogCycles");
      GraphConst.ComPsizePos = PhdAdoClass.GetOrdinal("ComPsize");
      GraphConst.ComVsizePos = PhdAdoClass.GetOrdinal("ComVsize");
      GraphConst.PointSizePos = PhdAdoClass.GetOrdinal("PointSize");
      GraphConst.BlockEditPos = PhdAdoClass.GetOrdinal("BlockEdit");
      GraphConst.RCXProdPos = PhdAdoClass.GetOrdinal("RCXProd");
      GraphConst.RCXMinPos = PhdAdoClass.GetOrdinal("RCXMin");
      GraphConst.RCXMaxPos = PhdAdoClass.GetOrdinal("RCXMax");
      GraphConst.RTNumberYearsPos = PhdAdoClass.GetOrdinal("RTNumberYears");
      GraphConst.RTStartYearPos = PhdAdoClass.GetOrdinal("RTStartYear");
      GraphConst.BackStartColorPos = PhdAdoClass.GetOrdinal("BackStartColor");
      GraphConst.BackEndColorPos = PhdAdoClass.GetOrdinal("BackEndColor");
      GraphConst.GraphStartColorPos = PhdAdoClass.GetOrdinal("GraphStartColor");
      GraphConst.GraphEndColorPos = PhdAdoClass.GetOrdinal("GraphEndColor");
      GraphConst.TitleScenarioIdOnePos = PhdAdoClass.GetOrdinal("TitleScenarioIdOne");
      GraphConst.TitleQualifierIdOnePos = PhdAdoClass.GetOrdinal("TitleQualifierIdOne");
      GraphConst.TitleScenarioIdTwoPos = PhdAdoClass.GetOrdinal("TitleScenarioIdTwo");
      GraphConst.TitleQualifierIdTwoPos = PhdAdoClass.GetOrdinal("TitleQualifierIdTwo");
      GraphConst.GridColorPos = PhdAdoClass.GetOrdinal("GridColor");
      GraphConst.BackBitMapIdPos = PhdAdoClass.GetOrdinal("BackBitMapId");
      GraphConst.BackAlignPos = PhdAdoClass.GetOrdinal("BackAlign");
      GraphConst.GraphBitMapIdPos = PhdAdoClass.GetOrdinal("GraphBitMapId");
      GraphConst.GraphAlignPos = PhdAdoClass.GetOrdinal("GraphAlign");
      GraphConst.ActiveGraphColorPos = PhdAdoClass.GetOrdinal("ActiveGraphColor");
      GraphConst.IsIpPlotPos = PhdAdoClass.GetOrdinal("IsIpPlot");
      GraphConst.RtAxisStylePos = PhdAdoClass.GetOrdinal("RtAxisStyle");
      GraphConst.GraphOpacityPos = PhdAdoClass.GetOrdinal("GraphOpacity");
      GraphConst.BackOpacityPos = PhdAdoClass.GetOrdinal("BackOpacity");
      GraphConst.TemplateVersionPos = PhdAdoClass.GetOrdinal("TemplateVersion");
      GraphConst.XLogCyclesPos = PhdAdoClass.GetOrdinal("XLogCycles");
    }

    // routine to make sure that the object in the list AND all of it's
    //  sub-objects that come from it's table also set to nothing.
    //  This makes sure they are taken care of in the event that
    //  any of them are references from somewhere.
    public void DeleteAll(int ndx)
    {
      // Indexes outside 0 to Count - 1 are ignored without error.
      if (ndx >= 0 && ndx <= Count - 1)
      {
        GraphStruc struc = workList[ndx];
        DeleteAll(ref struc);
      }
    }
    /// <summary>
    /// Empties the child lists of a graph, skipping any that are null, then clears the record
    /// itself. Passing clearComments false leaves the comments list alone and is also handed to
    /// Clear.
    /// </summary>
    public void DeleteAll(ref GraphStruc struc, bool clearComments = true)
    {
      if (struc.GraphStartEndList != null)
      {
        struc.GraphStartEndList.RemoveAll();
      }

      if (struc.productList != null)
      {
        struc.productList.RemoveAll();
      }

      if (struc.graphTitles != null)
      {
        struc.graphTitles.RemoveAll();
      }

      if (clearComments && struc.commentsList != null)
      {
        struc.commentsList.RemoveAll();
      }

      struc.Clear(clearComments);
    }

    private void setupSqlStatements()
    {
      // Both constructors go through here, so TableName and the sequence generator are set for
      // every instance.
      TableName = "Graph";
      seqGenerator = new SequenceGenerator(-1, -1);
    }

    #region Event handlers
    /// <summary>
    /// Raises the add event with the "GraphList" label and marks the list dirty, so a later save
    /// knows there is work.
    /// </summary>
    protected override void ListAddEventHandler(object sender, GraphStruc data)
    {
      PhdDbEventArgs<GraphStruc> pe = new PhdDbEventArgs<GraphStruc>(data, "GraphList");
      evMgr.Fire(GraphEvEnum.GraphListAdded, this, pe);

      workList.ListDirty = true;
    }
    protected override void ListChangeEventHandler(object sender, GraphStruc data)
    {
      PhdDbEventArgs<GraphStruc> pe = new PhdDbEventArgs<GraphStruc>(data, "GraphList");
      evMgr.Fire(GraphEvEnum.GraphListChanged, this, pe);

      // A record whose status changes to Delete is copied to the deleted list, which DeleteByPk
      // reads to build its id string.
      if (data.Status == RecordStatus.Delete)
      {
        WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
    }
    /// <summary>
    /// Raises the delete event and marks the list dirty; the deleted list is not touched here.
    /// </summary>
    protected override void ListDeleteEventHandler(object sender, GraphStruc data)
    {
      PhdDbEventArgs<GraphStruc> pe = new PhdDbEventArgs<GraphStruc>(data, "GraphList");
      evMgr.Fire(GraphEvEnum.GraphListDeleted, this, pe);

      workList.ListDirty = true;
    }
    #endregion Event handlers

    /// <summary>
    /// Builds an in-memory DataTable named Graph whose columns mirror the database columns. GraphId
    /// is the only column given true as a third argument, colours are held as Int32 as in the
    /// database, and RowAction is an extra column not read from the database.
    /// </summary>
    protected void buildTableSchema()
    {
      createDataTable("Graph");
      buildTableSchema("GraphId", "int", true);
      buildTableSchema("GraphOrder", "System.Int32");
      buildTableSchema("CaseCaseId", "System.Int32");
      buildTableSchema("UserId", "System.Int32");
      buildTableSchema("GraphTemplateId", "System.Int32");
      buildTableSchema("CorpScenarioId", "System.Int32");
      buildTableSchema("Label", "System.String");
      buildTableSchema("GraphStyle", "System.Int32");
      buildTableSchema("TitleBlock", "System.Byte");
      buildTableSchema("BaseUnit", "System.Byte");
      buildTableSchema("GraphType", "System.Int32");
      buildTableSchema("Legends", "System.Int16");
      buildTableSchema("NumLogCycles", "System.Byte");
      buildTableSchema("ComPsize", "System.Int32");
      buildTableSchema("ComVsize", "System.Int32");
      buildTableSchema("PointSize", "System.Byte");
      buildTableSchema("BlockEdit", "System.Boolean");
      buildTableSchema("RCXProd", "System.Int32");
      buildTableSchema("RCXMin", "System.Double");
      buildTableSchema("RCXMax", "System.Double");
      buildTableSchema("RTNumberYears", "System.Int32");
      buildTableSchema("RTStartYear", "System.Int32");
      buildTableSchema("BackStartColor", "System.Int32");
      buildTableSchema("BackEndColor", "System.Int32");
      buildTableSchema("GraphStartColor", "System.Int32");
      buildTableSchema("GraphEndColor", "System.Int32");
      buildTableSchema("TitleScenarioIdOne", "System.Int32");
      buildTableSchema("TitleQualifierIdOne", "System.Int32");
      buildTableSchema("TitleScenarioIdTwo", "System.Int32");
      buildTableSchema("TitleQualifierIdTwo", "System.Int32");
      buildTableSchema("GridColor", "System.Int32");
      buildTableSchema("BackBitMapId", "System.Int32");
      buildTableSchema("BackAlign", "System.Int32");
      buildTableSchema("GraphBitMapId", "System.Int32");
      buildTableSchema("GraphAlign", "System.Int32");
      buildTableSchema("ActiveGraphColor", "System.Int32");
      buildTableSchema("IsIpPlot", "System.Boolean");
      buildTableSchema("RtAxisStyle", "System.Int32");
      buildTableSchema("GraphOpacity", "System.Double");
      buildTableSchema("BackOpacity", "System.Double");
      buildTableSchema("TemplateVersion", "System.Guid");
      buildTableSchema("RowAction", "int");
    }
  }
}
