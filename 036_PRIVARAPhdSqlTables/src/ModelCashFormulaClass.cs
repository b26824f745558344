/*
 * Reads and writes rows of the Model.CashFormula table through the inherited PhdAdoClass command
 * object, either filling the shared workList or building a separate list for one template. Each
 * public read or write takes lockObj, loads the command's parameters and text with a PrepRead or
 * setup helper, opens the connection only if it is closed, and closes it again only if it opened
 * it. Writes first delete a list's deleted rows, then insert, update or delete each remaining row
 * by its status. Inserts and updates use one of two upsert stored procedures, chosen by whether
 * binary form data is present. List events from the base class are passed to the event manager and
 * mark the list dirty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using System.Data.SqlClient;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables
{
  /// <summary>
  /// Contains getAll, setAll, and setById for the Model.CashFormula table. 
  /// It also contains the table schema with the ModelCashFormulaStruc rowstruct
  /// and two dataTables. One dataTable contains the rows in the table and the second 
  /// one is a scratch pad that can be use to insert new rows.
  /// </summary>    
  public class ModelCashFormulaClass : phdSqlBaseTable<ModelCashFormulaStruc>
  {
    /// <summary>
    /// Guards every read and write in this instance, since they all reuse the same PhdAdoClass
    /// parameters and command text; two threads interleaving would mix one call's query with
    /// another call's parameters.
    /// </summary>
    private object lockObj;
    public SequenceGenerator seqGenerator;

    #region Instance and testable class instantiation

    /// <summary>
    /// Shared instance built with the parameterless constructor; ModelCashFormulaClassNewInstance
    /// instead gives a separate object that passes a data access label to the base.
    /// </summary>
    private static readonly ModelCashFormulaClass instance = new ModelCashFormulaClass();
    public static ModelCashFormulaClass ModelCashFormulaClassInstance
    {
      get { return instance; }
    }
    public static ModelCashFormulaClass ModelCashFormulaClassNewInstance(String dalLabel)
    {
      return new ModelCashFormulaClass(dalLabel);
    }
    #endregion

    internal ModelCashFormulaClass() 
    { 
      setupSqlStatements();
      lockObj = new object();
    }
    internal ModelCashFormulaClass(String dalLabel) : 
      base(dalLabel) 
    {
      setupSqlStatements();
      lockObj = new object();
    }
    /// <summary>
    /// Return all rows in the table as a List.
    /// </summary>
    /// <returns>PRIVARA.PhdSql.Tables.Base.phdBaseListCl<ModelCashFormulaStruc> with all rows in the table.</returns>
    public override phdBaseListCl<ModelCashFormulaStruc> getAll()
    {
      bool weOpenedConn = false;

      lock (lockObj)
      {
        // PrepRead and Clear run inside the lock, so no other call can swap the command or the
        // list between setting up the query and reading it.
        PrepRead();
        // Emptying workList first means the result holds only this read's rows; callers get the
        // shared workList itself, which the next getAll or array getByTemplate refills.
        Clear();

        try
        {
          // OpenConn reports whether this call opened the connection, so CloseConn leaves alone a
          // connection the caller already had open, for example during a transaction.
          weOpenedConn = OpenConn();
          ReadRows();
        }
        catch (System.Exception ex)
        {
          throw new System.Exception("Unable to read the Model.CashFormula table.", ex);
        }
        finally
        {
          CloseConn(weOpenedConn);
        }
      }
      return workList;
    }

    /// <summary>
    /// Loads the formulas for struc's ModelCashTemplateId straight into struc.FormulaList and
    /// leaves workList alone; nothing clears FormulaList first, so new rows are appended after any
    /// it already holds.
    /// </summary>
    public virtual void getFormulaByTemplateId(ref ModelCashTemplateStruc struc)
    {
      bool weOpenedConn = false;

      lock (lockObj)
      {
        PrepRead(struc.ModelCashTemplateId);

        try
        {
          weOpenedConn = OpenConn();
          ReadRowsOneList(ref struc.FormulaList);
        }
        catch (System.Exception ex)
        {
          throw new System.Exception("Unable to read the Model Cash Formulas.", ex);
        }
        finally
        {
          CloseConn(weOpenedConn);
        }
      }
    }
    /// <summary>
    /// This overload builds and returns a new list and leaves the shared workList untouched. It
    /// takes the lock, as it rewrites the shared command.
    /// </summary>
    public virtual phdBaseListCl<ModelCashFormulaStruc> getByTemplate(int templateId)
    {
      phdBaseListCl<ModelCashFormulaStruc> formulaList;
      bool weOpenedConn = false;

      lock (lockObj)
      {
        PrepRead(templateId);

        try
        {
          weOpenedConn = OpenConn();
          formulaList = ReadRowsOneList();
        }
        catch (System.Exception ex)
        {
          throw new System.Exception("Unable to read the Model.CashFormula table.", ex);
        }
        finally
        {
          CloseConn(weOpenedConn);
        }
      }

      return formulaList;
    }
    /// <summary>
    /// Unlike the single-id overload, this one refills and returns the shared workList.
    /// </summary>
    public virtual phdBaseListCl<ModelCashFormulaStruc> getByTemplate(int[] templateIds)
    {
      bool weOpenedConn = false;

      // Joins the ids into one comma separated string, for example {3, 7, 12} becomes "3, 7, 12",
      // which PrepRead(String) sends as a single parameter for the query to split on commas; an
      // empty array gives an empty string.
      StringBuilder abc = new StringBuilder();
      for (int temp = 0; temp < templateIds.Length; temp++)
      {
        if (abc.Length > 0)
        {
          abc.Append(", ");
        }
        abc.Append(templateIds[temp].ToString());
      }

      lock (lockObj)
      {
        PrepRead(abc.ToString());

        Clear();

        try
        {
          weOpenedConn = OpenConn();
          ReadRows();
        }
        catch (PhdDbException ex)
        {
          // Only PhdDbException is wrapped here; other exceptions pass through unchanged, and the
          // connection is still closed in finally.
          throw new System.Exception("Unable to read the Model.CashFormula table.", ex);
        }
        finally
        {
          CloseConn(weOpenedConn);
        }
      }
      return workList;
    }
    /// <summary>
    /// Saves formulaList through a caller-supplied ado, so the writes join that object's connection
    /// and transaction; the instance's own ado and workList are swapped out and restored in finally
    /// even if a write throws.
    /// </summary>
    internal void setAll(phdBaseListCl<ModelCashFormulaStruc> formulaList, IPhdAdo ado)
    {
      // A null or empty list returns at once, without touching the connection.
      if (formulaList == null || formulaList.Count < 1)
      {
        return;
      }
      lock (lockObj)
      {
        phdBaseListCl<ModelCashFormulaStruc> holdList = workList;
        IPhdAdo holdAdo = PhdAdoClass;

        PhdAdoClass = ado;
        workList = formulaList;
        try
        {
          // setAll takes lockObj again; C# locks are re-entrant for the thread that holds them, so
          // this nested lock does not block.
          setAll();
        }
        finally
        {
          PhdAdoClass = holdAdo;
          workList = holdList;
        }
      }
    }
    /// <summary>
    /// Same swap as the overload above, but the instance keeps its own PhdAdoClass.
    /// </summary>
    internal void setAll(phdBaseListCl<ModelCashFormulaStruc> formulaList)
    {
      if (formulaList == null || formulaList.Count < 1)
      {
        return;
      }
      lock (lockObj)
      {
        phdBaseListCl<ModelCashFormulaStruc> holdList = workList;

        workList = formulaList;
        try
        {
          setAll();
        }
        finally
        {
          workList = holdList;
        }
      }
    }
    public override void setAll()
    {
      ModelCashFormulaStruc struc = new ModelCashFormulaStruc();
      bool weOpenedConn = false;

      lock (lockObj)
      {
        try
        {
          weOpenedConn = OpenConn();

          // Rows that the change handler moved into DeletedList are deleted before the live rows
          // are processed.
          for (int x = 0; x < workList.DeletedList.Count; x++)
          {
            struc = workList.DeletedList[x];
            DeleteFormula(ref struc);
          }
          for (int x = 0; x < workList.Count; x++)
          {
            struc = workList[x];
            // Rows in any other status, such as Clean, are skipped.
            switch (struc.Status)
            {
              case RecordStatus.Insert:
                // Passing in the PhdAdoClass keeps the insert in the same transaction as the previous statement.
                struc.ModelCashFormulaId = UpsertTable(ref struc, PhdAdoClass);
                // Writes struc back into slot x, so the list holds the new id and the Clean status
                // set by UpsertTable.
                workList[x] = struc;
                break;
              case RecordStatus.Change:
                // The returned id is ignored for changes; the row keeps its existing
                // ModelCashFormulaId.
                UpsertTable(ref struc, PhdAdoClass);
                workList[x] = struc;
                break;
              case RecordStatus.Delete:
                DeleteFormula(ref struc);
                break;
            }
          }
        }
        catch (PhdDbException ex)
        {
          // Let calling procedure know that something went wrong.
          PhdAdoClass.TransactionError = true;
          // Only PhdDbException sets TransactionError; the new exception carries just the original
          // message.
          throw new PhdDbException(ex.Message);
        }
        finally
        {
          CloseConn(weOpenedConn);
        }
      }
    }

    /// <summary>
    /// Writes one row according to its status and returns it; an insert comes back with the new id,
    /// an upsert leaves the status Clean, and a delete leaves the status as it was.
    /// </summary>
    public override ModelCashFormulaStruc setById(ModelCashFormulaStruc struc)
    {
      bool weOpenedConn = false;

      lock (lockObj)
      {
        try
        {
          weOpenedConn = OpenConn();
          switch (struc.Status)
          {
            case RecordStatus.Insert:
              struc.ModelCashFormulaId = UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Change:
              UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Delete:
              DeleteFormula(ref struc);
              break;
          }
        }
        catch (PhdDbException ex)
        {
          // Let calling procedure know that something went wrong.
          PhdAdoClass.TransactionError = true;
          throw new PhdDbException(ex.Message);
        }
        finally
        {
          CloseConn(weOpenedConn);
        }
      }
      return struc;
    }
    /// <summary>
    /// Runs a plain delete by ModelCashFormulaId on the current connection and leaves struc's
    /// status unchanged.
    /// </summary>
    private void DeleteFormula(ref ModelCashFormulaStruc struc)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inFormulaId", struc.ModelCashFormulaId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
        @"delete from Model.CashFormula 
            where (ModelCashFormulaId = @inFormulaId);";

      PhdAdoClass.ExecuteNonQuery();
    }
    /// <summary>
    /// Loads the upsert parameters onto phdAdo and returns which stored procedure to call: the full
    /// one when BinForm is set, otherwise the NoBin one, in which case inBinForm is not added at
    /// all.
    /// </summary>
    private Int32 SetupUpdate(ModelCashFormulaStruc struc, IPhdAdo phdAdo)
    {
      int sprocIndicator = (int)Stored_Procedures.UpsertModelCashFormula;

      phdAdo.clearParameters();
      phdAdo.AddInputParameter<Int32>("inModelCashFormulaId", struc.ModelCashFormulaId);
      phdAdo.AddInputParameter<Int32>("inModelCashTemplateId", struc.ModelCashTemplateId);
      phdAdo.AddInputParameter<Int32>("inCorpProductId", struc.CorpProductId);
      phdAdo.AddInputParameter<bool>("inIsDisabled", struc.IsDisabled);
      phdAdo.AddInputParameter<Int32>("inInterestType", struc.InterestType);
      phdAdo.AddInputParameter<bool>("inConvertCurrency", struc.ConvertCurrency);
      phdAdo.AddInputParameter<bool>("inSumAcrossCases", struc.SumAcrossCases);
      phdAdo.AddInputParameter<bool>("inAnnualSum", struc.AnnualSum);
      phdAdo.AddInputParameter<Int32>("inReportStream", struc.ReportStream);
      phdAdo.AddInputParameter<Int32>("inReportProduct", struc.ReportProduct);
      // A null XMLForm is sent as an empty string.
      if (struc.XMLForm == null)
      {
        phdAdo.AddInputParameter<String>("inXMLForm", string.Empty);
      }
      else
      {
        phdAdo.AddInputParameter<String>("inXMLForm", struc.XMLForm);
      }
      if (struc.BinForm != null)
      {
        phdAdo.AddInputParameter<Byte[]>("inBinForm", struc.BinForm);
        sprocIndicator = (int)Stored_Procedures.UpsertModelCashFormula;
      }
      else
      {
        sprocIndicator = (int)Stored_Procedures.UpsertModelCashFormulaNoBin;
      }
      phdAdo.AddInputParameter<bool>("inAffectEcl", struc.AffectEcl);
      // outAutoId must stay the last parameter added, because UpsertTable reads it at index Count
      // - 1.
      phdAdo.AddOutputParameter<Int32>("outAutoId");

      return sprocIndicator;
    }
    private Int32 UpsertTable(ref ModelCashFormulaStruc struc, IPhdAdo phdAdo)
    {
      // Stays -1 if sprocType matches neither case.
      Int32 newModelCashFormulaId = -1;

      int sprocType = SetupUpdate(struc, phdAdo);

      switch (sprocType)
      {
        case (int)Stored_Procedures.UpsertModelCashFormula:
          // Count - 1 is the index of outAutoId: with BinForm there are 14 parameters, so index
          // 13; without it there are 13, so index 12.
          newModelCashFormulaId = phdAdo.ExecuteNonQueryOut("FiscalModels.Upsert_ModelCashFormula", 
                                                            System.Data.CommandType.StoredProcedure, 
                                                            phdAdo.Command.Parameters.Count - 1);
          break;
        case (int)Stored_Procedures.UpsertModelCashFormulaNoBin:
          newModelCashFormulaId = phdAdo.ExecuteNonQueryOut("FiscalModels.Upsert_ModelCashFormulaNoBin", System.Data.CommandType.StoredProcedure, phdAdo.Command.Parameters.Count - 1);
          break;
        default:
          break;
      }

      // Status becomes Clean only when the call returns without throwing.
      struc.Status = RecordStatus.Clean;
      return newModelCashFormulaId;
    }
    /// <summary>
    /// All three PrepRead variants select the same columns in the same order, and fillWorkStruct
    /// reads them by position; changing one select list means changing fillWorkStruct and the other
    /// two.
    /// </summary>
    private void PrepRead(Int32 id)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter("inTemplateId", id);
      PhdAdoClass.CmdType = CommandType.Text;
      // The inner joins drop formulas whose template row or Corp.product row does not exist.
      PhdAdoClass.CmdText =
       @"select mcf.ModelCashFormulaId, mcf.ModelCashTemplateId, 
                 mcf.CorpProductId,
                 mcf.IsDisabled, mcf.InterestType, 
                 mcf.ConvertCurrency, mcf.SumAcrossCases, mcf.AnnualSum,
                 mcf.ReportProduct, mcf.ReportStream,
                 cp.Label, 
                 mcf.Description, mcf.XMLForm, mcf.BinForm, mcf.AffectEcl
          from Model.CashFormula mcf
          inner join Model.CashTemplate mct on 
            mct.ModelCashTemplateId = mcf.ModelCashTemplateId
          inner join Corp.product cp on 
            cp.CorpProductId = mcf.CorpProductId  
          where mcf.ModelCashTemplateId = @inTemplateId  
          order by mcf.ModelCashTemplateId, mcf.CorpProductId";
    }
    /// <summary>
    /// Matches formulas whose template id appears in the comma separated list; the template table
    /// is not joined here.
    /// </summary>
    private void PrepRead(String ids)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter("inIdList", ids);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
       @"select mcf.ModelCashFormulaId, mcf.ModelCashTemplateId, 
                 mcf.CorpProductId,
                 mcf.IsDisabled, mcf.InterestType, 
                 mcf.ConvertCurrency, mcf.SumAcrossCases, mcf.AnnualSum,
                 mcf.ReportProduct, mcf.ReportStream,
                 cp.Label, mcf.Description, mcf.XMLForm, mcf.BinForm, mcf.AffectEcl
          from Model.CashFormula mcf
          inner join dbo.DelimitedSplit(@inIdList, ',') ds on 
            ds.Item = mcf.ModelCashTemplateId
          inner join Corp.product cp on 
            cp.CorpProductId = mcf.CorpProductId  
          order by mcf.ModelCashTemplateId, mcf.CorpProductId";
    }
    /// <summary>
    /// Reads every formula that has a matching Corp.product row, regardless of template.
    /// </summary>
    private void PrepRead()
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
       @"select mcf.ModelCashFormulaId, mcf.ModelCashTemplateId, 
                 mcf.CorpProductId,
                 mcf.IsDisabled, mcf.InterestType, 
                 mcf.ConvertCurrency, mcf.SumAcrossCases, mcf.AnnualSum,
                 mcf.ReportProduct, mcf.ReportStream,
                 cp.Label, mcf.Description,
                 mcf.XMLForm,
                 mcf.BinForm,
                 mcf.affectEcl    
          from Model.CashFormula mcf
          inner join Corp.product cp on 
            cp.CorpProductId = mcf.CorpProductId  
          order by mcf.ModelCashTemplateId, mcf.CorpProductId";
    }

    /// <summary>
    /// Appends each row to the shared workList; both callers clear it first.
    /// </summary>
    private void ReadRows()
    {
      PhdAdoClass.ExecuteReader();

      while (PhdAdoClass.Read())
      {
        fillWorkStruct();
        workList.AddFromRead(workStruct);
      }
    }

    private void ReadRowsOneList(ref phdBaseListCl<ModelCashFormulaStruc> formulaList)
    {
      PhdAdoClass.ExecuteReader();

      while (PhdAdoClass.Read())
      {
        fillWorkStruct();
        formulaList.AddFromRead(workStruct);
      }
    }
    /// <summary>
    /// Builds a new list on each call, so the caller owns the result and workList is left alone.
    /// </summary>
    private phdBaseListCl<ModelCashFormulaStruc> ReadRowsOneList()
    {
      phdBaseListCl<ModelCashFormulaStruc> formulaList = new phdBaseListCl<ModelCashFormulaStruc>();

      PhdAdoClass.ExecuteReader();

      while (PhdAdoClass.Read())
      {
        fillWorkStruct();
        formulaList.AddFromRead(workStruct);
      }
      return formulaList;
    }
    /// <summary>
    /// Builds a new struct for each row from positional columns: 0 id, 1 template, 2 product, 3 to
    /// 7 flags and interest type, 8 ReportProduct, 9 ReportStream, 10 product label, 11
    /// Description, 12 XMLForm, 14 AffectEcl. Column 13, BinForm, is not read here, and Formula is
    /// set to empty.
    /// </summary>
    protected override void fillWorkStruct()
    {
      workStruct = new ModelCashFormulaStruc();

      workStruct.ModelCashFormulaId = PhdAdoClass.GetInt32(0);
      workStruct.ModelCashTemplateId = PhdAdoClass.GetInt32(1);
      // Column 10, cp.Label, feeds both Label and ProdcutLabel.
      workStruct.Label = PhdAdoClass.GetString(10).Trim();
      workStruct.CorpProductId = PhdAdoClass.GetInt32(2);
      workStruct.Formula = "";
      workStruct.IsDisabled = PhdAdoClass.GetBoolean(3);
      workStruct.InterestType = PhdAdoClass.GetInt32(4);
      workStruct.ConvertCurrency = PhdAdoClass.GetBoolean(5);
      workStruct.SumAcrossCases = PhdAdoClass.GetBoolean(6);
      workStruct.AnnualSum = PhdAdoClass.GetBoolean(7);
      workStruct.ReportStream = PhdAdoClass.GetInt32(9);
      workStruct.ReportProduct = PhdAdoClass.GetInt32(8);
      workStruct.ProdcutLabel = PhdAdoClass.GetString(10).Trim();
      workStruct.Description = PhdAdoClass.GetString(11).Trim();
      workStruct.XMLForm = PhdAdoClass.GetString(12).Trim();
      workStruct.AffectEcl = PhdAdoClass.GetBoolean(14);
    }

    #region Private Methods

    private Boolean OpenConn()
    {
      bool weOpenedConn = false;
      if (PhdAdoClass.State != ConnectionState.Open)
      {
        PhdAdoClass.openConnection();
        weOpenedConn = true;
      }
      return weOpenedConn;
    }

    /// <summary>
    /// Closes only when this call opened the connection and it is still open.
    /// </summary>
    private void CloseConn(Boolean weOpenedIt)
    {
      if (weOpenedIt && (PhdAdoClass.State == System.Data.ConnectionState.Open)) { PhdAdoClass.closeConnection(); }
    }

    /// <summary>
    /// Sets the table id and name from the label Stream, builds the DataTable schema and creates
    /// the sequence generator; both constructors call it before lockObj is assigned.
    /// </summary>
    private void setupSqlStatements()
    {
      TableId = TableIdCl.TableId("Stream");

      TableName = "Stream";

      buildTableSchema();

      seqGenerator = new SequenceGenerator(-1, -1);        
    }

    #endregion

    /// <summary>
    /// Looks up idToFind in the loaded workList with IndexOf, so matching follows the struct's own
    /// equality; an empty list throws, and no match returns a new default ModelCashFormulaStruc
    /// rather than null.
    /// </summary>
    public override ModelCashFormulaStruc findByLabel(ModelCashFormulaStruc idToFind) 
    {
      ModelCashFormulaStruc ret;

      if (workList.Count <= 0)
      {
        throw new PhdDbException("Attempt to locate a record with an empty list. Reload the list and try again.");
      }
      Int32 workListIndex = workList.IndexOf(idToFind);
      if (workListIndex >= 0)
      {
        ret = workList[workListIndex];
      }
      else
      {
        ret = new ModelCashFormulaStruc();
      }
      return ret;
    }

    /// <summary>
    /// Each list handler raises the matching ModelCashFormula event with the row and the list name,
    /// then marks workList dirty.
    /// </summary>
    protected override void ListAddEventHandler(object sender, ModelCashFormulaStruc data)
    {
      PhdDbEventArgs<ModelCashFormulaStruc> args = new PhdDbEventArgs<ModelCashFormulaStruc>(data, "ModelCashFormulaList");

      evMgr.Fire<ModelCashFormulaEvEnum, PhdDbEventArgs<ModelCashFormulaStruc>>(ModelCashFormulaEvEnum.ModelCashFormulaListAdded, this, args);

      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(object sender, ModelCashFormulaStruc data)
    {
      PhdDbEventArgs<ModelCashFormulaStruc> args = new PhdDbEventArgs<ModelCashFormulaStruc>(data, "ModelCashFormulaList");

      evMgr.Fire<ModelCashFormulaEvEnum, PhdDbEventArgs<ModelCashFormulaStruc>>(ModelCashFormulaEvEnum.ModelCashFormulaListChanged, this, args);

      // A row changed to Delete status is saved to the deleted list, so the next setAll deletes it
      // before processing the live rows.
      if (data.Status == RecordStatus.Delete)
      {
        WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, ModelCashFormulaStruc data)
    {
      PhdDbEventArgs<ModelCashFormulaStruc> args = new PhdDbEventArgs<ModelCashFormulaStruc>(data, "ModelCashFormulaList");

      evMgr.Fire<ModelCashFormulaEvEnum, PhdDbEventArgs<ModelCashFormulaStruc>>(ModelCashFormulaEvEnum.ModelCashFormulaListDeleted, this, args);
      workList.ListDirty = true;
    }

    /// <summary>
    /// Defines the in-memory DataTable columns; only ModelCashFormulaId gets the extra true
    /// argument, and RowAction has no counterpart in the select lists.
    /// </summary>
    protected void buildTableSchema()
    {
        createDataTable("ModelCashFormula");
        buildTableSchema("ModelCashFormulaId", "int", true);
        buildTableSchema("ModelCashTemplateId", "int");
        buildTableSchema("CorpProductId", "int");
        buildTableSchema("XMLForm", "string");
        buildTableSchema("IsDisabled", "bit");
        buildTableSchema("InterestType", "int");
        buildTableSchema("ConvertCurrency", "bit");
        buildTableSchema("SumAcrossCases", "bit");
        buildTableSchema("AnnualSum", "bit");
        buildTableSchema("ReportStream", "int");
        buildTableSchema("ReportProduct", "int");
        buildTableSchema("RowAction", "int");        
    }
  }
}
