/*
 * Loads and saves cash template rows of the Model.CashTemplate table through the inherited
 * PhdAdoClass, keeping them in the base class's workList. Each read sets up a command with one of
 * the PrepRead overloads, clears the list and opens the connection. ReadRows or ReadRowsByCase
 * then turns each row into a struct with fillWorkStruct and adds it to workList, attaching that
 * template's formulas from ModelCashFormulaClass where asked. Writes go through setAll or setById,
 * which under a per-instance lock upsert or delete each template by its RecordStatus and pass its
 * formula list to ModelCashFormulaClass.setAll on the same ado object. List events fire matching
 * ModelCashTemplate events and mark the list dirty, and a change to Delete status queues the
 * record for setAll to delete first.
 */
using System;
using System.Collections.Generic;
using System.Data;

using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;


namespace PRIVARA.PhdSql.Tables
{
  public class ModelCashTemplateClass : phdSqlBaseTable<ModelCashTemplateStruc>
  {
    /// <summary>
    /// Created once when the type initialises, using the parameterless constructor;
    /// ModelCashTemplateClassNewInstance gives separate instances bound to a DAL label instead.
    /// </summary>
    private static readonly ModelCashTemplateClass instance = new ModelCashTemplateClass();

    public static ModelCashTemplateClass ModelCashTemplateClassInstance => instance;

    /// <summary>
    /// Each call builds a new instance that passes the label to the base constructor and has its
    /// own lock object.
    /// </summary>
    public static ModelCashTemplateClass ModelCashTemplateClassNewInstance(string dalLabel)
    {
      return new ModelCashTemplateClass(dalLabel);
    }


    /// <summary>
    /// Guards setAll and setById. Because it is an instance field, it only serialises writes made
    /// through the same instance, not writes from other instances made by
    /// ModelCashTemplateClassNewInstance.
    /// </summary>
    private object lockObj;
    public SequenceGenerator seqGenerator;
    private phdBaseListCl<CorpStaticVariableStruc> corpStaticVariables;
    /// <summary>
    /// getAll passes this to ReadRows as the flag that decides whether each template's formulas are
    /// fetched. Both constructors set it to true.
    /// </summary>
    public bool WithFormulas { get; set; }

    /// <summary>
    /// Captured at construction; getByCase and SetupUpdate read its project, scenario and case ids
    /// each time they run.
    /// </summary>
    CurrentUserClass currentUser = CurrentUserClass.Instance;

    /// <summary>
    /// Both constructors do the same setup: table registration and schema, sequence generator,
    /// lock, and formula loading turned on.
    /// </summary>
    public ModelCashTemplateClass()
    {
      this.setupSqlStatements();
      this.lockObj = new object();
      WithFormulas = true;
    }

    internal ModelCashTemplateClass(string dalLabel) : base(dalLabel)
    {
      this.setupSqlStatements();
      this.lockObj = new object();
      WithFormulas = true;
    }

    public phdBaseListCl<CorpStaticVariableStruc> CorpStaticVariables(int modelCashTemplateId)
    {
      this.corpStaticVariables = null;
      return this.corpStaticVariables;
    }


    /// <summary>
    /// Reads the published templates linked to the current user's project, scenario and case,
    /// always with their formulas. A supplied ado replaces PhdAdoClass before the command is
    /// prepared, so the parameters and reader belong to it, and the previous one is put back after
    /// a successful read. Clear empties workList first, so the result holds only this read.
    /// </summary>
    public virtual phdBaseListCl<ModelCashTemplateStruc> getByCase(IPhdAdo ado = null)
    {


      bool conOpen = false;
      IPhdAdo holdAdo = PhdAdoClass;
      if (ado != null)
      {
        PhdAdoClass = ado;
      }
     PrepRead(currentUser.ProjectId, currentUser.ScenarioId, currentUser.CurrentCaseId);
     this.Clear();

      try
      {
        conOpen = this.OpenConn();

        this.ReadRowsByCase();
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to read the Model.CashTemplate table.", ex);
      }
      finally
      {
        this.CloseConn(conOpen);
      }
      if (ado != null)
      {
        PhdAdoClass = holdAdo;
      }
      return workList;
    }

    /// <summary>
    /// Reads every template ordered by label. WithFormulas decides whether each template gets its
    /// formulas from the database or an empty list.
    /// </summary>
    public override phdBaseListCl<ModelCashTemplateStruc> getAll()
    {
      bool conOpen = false;
      PrepRead(); 

      Clear();
      try
      {
        conOpen = OpenConn();
        ReadRows(false, this.WithFormulas);
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to read the Model.CashTemplate table.", ex);
      }
      finally
      {
        CloseConn(conOpen);
      }

      return workList;
    }

    /// <summary>
    /// Reads every template without formulas and then sorts workList with the struct's own
    /// ordering, the same ordering that the BinarySearch in getByLabel uses.
    /// </summary>
    public phdBaseListCl<ModelCashTemplateStruc> getAllForDepr()
    {
      bool conOpen = false;
      PrepRead();

      Clear();
      try
      {
        conOpen = OpenConn();
        ReadRows(true,false);
        this.workList.Sort();
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to read the Model.CashTemplate table.", ex);
      }
      finally
      {
        CloseConn(conOpen);
      }

      return workList;
    }

    /// <summary>
    /// Runs the loadModelsById stored procedure for one id, without formulas. workStruct is
    /// replaced first so a struct left over from an earlier read cannot be returned.
    /// </summary>
    public ModelCashTemplateStruc GetSingleById(int id)
    {
      bool conOpen = false;
      PrepRead(id);

      Clear();
      this.workStruct = new ModelCashTemplateStruc();
      try
      {
        conOpen = OpenConn();
        // Returns workStruct, the last row read; if no row comes back, the result is an empty
        // struct.
        ReadRows(false, false);
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to read the Model.CashTemplate table.", ex);
      }
      finally
      {
        CloseConn(conOpen);
      }

      return workStruct;
    }

    /// <summary>
    /// Looks in the cached workList first and queries the table only on a miss. BinarySearch needs
    /// workList sorted by the struct's comparison. On a miss, the rows for this folder id and label
    /// are read with formulas and appended without clearing the list. The list is then re-sorted
    /// and searched again with the same probe, and a second miss returns the probe after Clear.
    /// </summary>
    public ModelCashTemplateStruc getByLabel(int id, string inLabel, bool isPub=false)
    {
      ModelCashTemplateStruc inStruc = new ModelCashTemplateStruc();
      bool conOpen = false;

      inStruc.Label = inLabel;
      inStruc.IsPublished = isPub;
      int idx = this.workList.BinarySearch(inStruc);
      if (idx >= 0)
      {
        inStruc = this.workList[idx];
      }
      else
      {
        PrepRead(inLabel, id);
        try
        {
          conOpen = OpenConn();
          ReadRows(false, true);
        }
        catch (Exception ex)
        {
          throw new Exception("Unable to read the Model Cash Template table.", ex);
        }
        finally
        {
          CloseConn(conOpen);
        }
        this.workList.Sort();
        inStruc.Label = inLabel;
        idx = this.workList.BinarySearch(inStruc);
        if (idx >= 0)
        {
          inStruc = this.workList[idx];
        }
        else
        {
          inStruc.Clear();
        }
      }
      return inStruc;
    }
     
    /// <summary>
    /// Uses only the given struct's Label and IsPublished; its id and other fields play no part in
    /// the lookup.
    /// </summary>
    public ModelCashTemplateStruc getByLabel(ModelCashTemplateStruc struc)
    {
        ModelCashTemplateStruc lclStruc = new ModelCashTemplateStruc();
        // Passes 0 as the folder id, matching the folder id written by saves.
        lclStruc = getByLabel(0, struc.Label, struc.IsPublished);
        return lclStruc;
    }



    /// <summary>
    /// Saves an external list through a given ado by swapping both into this instance for the
    /// duration of setAll. After a successful save the cached workList and PhdAdoClass are put back
    /// as they were.
    /// </summary>
    internal void setAll(phdBaseListCl<ModelCashTemplateStruc> templateList,  IPhdAdo ado)
    {
      IPhdAdo holdAdo = this.PhdAdoClass;
      this.PhdAdoClass = ado;
      phdBaseListCl<ModelCashTemplateStruc> holdWorkList = this.workList;
      this.workList = templateList;
      this.setAll();
      this.PhdAdoClass = holdAdo;
      this.workList = holdWorkList;
    }

    /// <summary>
    /// Same swap for the list only; the save runs on this instance's own PhdAdoClass.
    /// </summary>
    internal void setAll(phdBaseListCl<ModelCashTemplateStruc> templateList)
    {
      phdBaseListCl<ModelCashTemplateStruc> holdWorkList = this.workList;
      this.workList = templateList;
      this.setAll();
      this.workList = holdWorkList;
    }

    /// <summary>
    /// Saves workList under lockObj. Records in DeletedList are deleted first. Each listed record
    /// is then handled by its Status: Insert upserts and takes the returned id, Change upserts and
    /// keeps its id, Delete removes the row, and any other status only saves the formulas. The
    /// upsert statement is built once and reused for every row. On failure, TransactionError is set
    /// on PhdAdoClass and the exception is rethrown wrapped.
    /// </summary>
    public override void setAll()
    {
      ModelCashFormulaClass fclass = ModelCashFormulaClass.ModelCashFormulaClassInstance;
      ModelCashTemplateStruc tempStruc = new ModelCashTemplateStruc();

      bool conOpen = false;
      string sqlStmnt = PhdSqlCode.BuildUpsertStatment("ModelCashTemplate", "dbo", "mct");

      lock (lockObj)
        {
        try
        {
          conOpen = OpenConn(true);

          for (int i = 0; i < this.workList.DeletedList.Count; i++)
          {
            tempStruc = this.workList.DeletedList[i];
            this.DeleteTemplate( ref tempStruc);
          }

          for (int i = 0; i < this.workList.Count; i++)
          {
            tempStruc = this.workList[i];

            switch (tempStruc.Status)
            {
              case RecordStatus.Insert:
                
                // The id from the upsert's output parameter is stored before the copy is written
                // back, so the list entry holds the database id and the Clean status that
                // UpsertTable set.
                tempStruc.ModelCashTemplateId = this.UpsertTable(ref tempStruc, PhdAdoClass, sqlStmnt);
                workList[i] = tempStruc;
                if (workList[i].FormulaList != null)
                {
                  // New formulas must carry the parent's new id before they are saved; otherwise
                  // they keep whatever template id they held before the insert.
                  for (int k = 0; k < workList[i].FormulaList.Count; k++)
                  {
                    workList[i].FormulaList[k].ModelCashTemplateId = tempStruc.ModelCashTemplateId;
                  }
                  fclass.setAll(workList[i].FormulaList, PhdAdoClass);
                }

                break;
              case RecordStatus.Change:
                this.UpsertTable(ref tempStruc, PhdAdoClass, sqlStmnt);
                workList[i] = tempStruc;
                if (workList[i].FormulaList != null)
                {
                  fclass.setAll(workList[i].FormulaList, PhdAdoClass);
                }
                break;
              case RecordStatus.Delete:
                DeleteTemplate( ref tempStruc);
                break;
              // Records with no change of their own still pass their formula lists to
              // ModelCashFormulaClass.setAll, so formula edits under an unchanged template are
              // handled too.
              default:
                if (workList[i].FormulaList != null)
                {
                  fclass.setAll(workList[i].FormulaList, PhdAdoClass);
                }
                break;
            }
          }
        }
        catch (Exception ex)
        {
          PhdAdoClass.TransactionError = true;
          throw new Exception("Update of Model Cash Templates Failed.", ex);
        }
        finally
        {
          CloseConn(conOpen, true);
        }
      }
    }

    private void UpdateTemplateFolder()
    {
    }

    /// <summary>
    /// Single-record form of setAll with the same handling for each status. After an insert or
    /// change, the returned struct carries its id and Clean status. A failure is rethrown as a new
    /// Exception that carries only the message.
    /// </summary>
    public override ModelCashTemplateStruc setById(ModelCashTemplateStruc struc)
    {
      ModelCashFormulaClass fclass = ModelCashFormulaClass.ModelCashFormulaClassInstance;

      string sqlStmnt = PhdSqlCode.BuildUpsertStatment("ModelCashTemplate", "dbo", "mct");
      bool conOpen = false;

      lock (lockObj)
      {
        try
        {
          conOpen = OpenConn(true);
          UpdateTemplateFolder();

          switch (struc.Status)
          {
            case RecordStatus.Insert:
              struc.ModelCashTemplateId = this.UpsertTable(ref struc, PhdAdoClass, sqlStmnt);
              if (struc.FormulaList != null)
              {

                for (int i = 0; i < struc.FormulaList.Count; i++)
                {
                  struc.FormulaList[i].ModelCashTemplateId = struc.ModelCashTemplateId;
                }
                fclass.setAll(struc.FormulaList, PhdAdoClass);
              }
              break;
            case RecordStatus.Change:
              this.UpsertTable(ref struc, PhdAdoClass, sqlStmnt);
              if (struc.FormulaList != null)
              {
                fclass.setAll(struc.FormulaList, PhdAdoClass);
              }
              break;
            case RecordStatus.Delete:
              this.DeleteTemplate(ref struc);
              break;
            default:
              if (struc.FormulaList != null)
              {
                fclass.setAll(struc.FormulaList, PhdAdoClass);
              }
              break;
          }
        }
        catch (Exception ex)
        {
          PhdAdoClass.TransactionError = true;
          throw new Exception(ex.Message);
        }
        finally
        {
          CloseConn(conOpen, true);
        }
      }
      return struc;
    }

    /// <summary>
    /// Deletes the one Model.CashTemplate row with the struct's id. This command touches no formula
    /// rows, and the struct itself is not modified.
    /// </summary>
    private void DeleteTemplate(ref ModelCashTemplateStruc struc)
    {
      this.PhdAdoClass.clearParameters();
      this.PhdAdoClass.AddInputParameter("InTemplateId", struc.ModelCashTemplateId);
      this.PhdAdoClass.CmdType = CommandType.Text;
      this.PhdAdoClass.CmdText = @"delete from Model.CashTemplate 
            where (ModelCashTemplateId = @inTemplateId);";
      this.PhdAdoClass.ExecuteNonQuery();
    }

    /// <summary>
    /// Saves one formula through ModelCashFormulaClass.setById and keeps the caller's formulaList
    /// in step. It throws before any database work unless both the template id and the product id
    /// are positive. Insert adds the returned formula and re-sorts the list; Change returns the
    /// saved formula and leaves the list alone; Delete removes the passed struct from the list. For
    /// Delete or any other status the returned struct is a new empty one.
    /// </summary>
    public ModelCashFormulaStruc UpdateCashFormula(ref ModelCashFormulaStruc formulaStruc, phdBaseListCl<ModelCashFormulaStruc> formulaList)
    {
      ModelCashFormulaStruc outFormula = new ModelCashFormulaStruc();
      ModelCashFormulaClass formulaClass = ModelCashFormulaClass.ModelCashFormulaClassInstance;
      if (formulaStruc.ModelCashTemplateId <= 0)
      {
        throw new Exception("Attempt to add a Formula with a missing Template Id.");
      }
      if (formulaStruc.CorpProductId <= 0)
      {
        throw new Exception("Attempt to add a Formula with a missing Product Id.");
      }
      switch (formulaStruc.Status)
      {
        case RecordStatus.Insert:
          outFormula = formulaClass.setById(formulaStruc);
          formulaList.Add(outFormula);
          formulaList.Sort(); 
          break;
        case RecordStatus.Change:
          outFormula = formulaClass.setById(formulaStruc);
          break;
        case RecordStatus.Delete:
          formulaClass.setById(formulaStruc);
          formulaList.Remove(formulaStruc);
          break;
        default:
          // nothing to do
          break;
      }
      return outFormula;
    }

    /// <summary>
    /// Parameter order matters: outAutoId is added last because UpsertTable reads the output from
    /// the final parameter index. The folder id is always 0, and the case scenario id comes from
    /// the current user, not from the struct.
    /// </summary>
    private void SetupUpdate(ModelCashTemplateStruc struc, IPhdAdo phdAdo)
    {
      phdAdo.clearParameters();
     
      phdAdo.AddInputParameter("inModelCashTemplateId", struc.ModelCashTemplateId);
      phdAdo.AddInputParameter("inModelCashTemplateFolderId", 0);
      phdAdo.AddInputParameter("inparentId", struc.parentId);
      phdAdo.AddInputParameter("inLabel", struc.Label);
      phdAdo.AddInputParameter("inAbbr", struc.Abbr);
      phdAdo.AddInputParameter("inIsPublished", struc.IsPublished);
      phdAdo.AddInputParameter("inDoNotDelete", struc.DoNotDelete);
      phdAdo.AddInputParameter("inNotes", struc.Notes);
      phdAdo.AddInputParameter("inCaseScenarioId", this.currentUser.ScenarioId); 
      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    /// <summary>
    /// Count - 1 points at outAutoId: nine input parameters plus the output give a count of 10 and
    /// index 9. Setting Clean on the caller's struct through ref sends it to the default branch on
    /// a later setAll, so it is not upserted again.
    /// </summary>
    private int UpsertTable(ref ModelCashTemplateStruc struc, IPhdAdo phdAdo, string upsertStatement)
    {
      SetupUpdate(struc, phdAdo);
      int outId = phdAdo.ExecuteNonQueryOut(upsertStatement, CommandType.Text, PhdAdoClass.Command.Parameters.Count - 1);
      struc.Status = RecordStatus.Clean;
      return outId;
    }

    private void DeleteByPk(int id)
    {
      base.PhdAdoClass.clearParameters();
      this.PhdAdoClass.AddInputParameter("inId", id);
      this.PhdAdoClass.CmdType = CommandType.Text;
      this.PhdAdoClass.CmdText = "delete from Model.CashTemplate where ModelCashTemplateId = @inId";
      this.PhdAdoClass.ExecuteNonQuery();
    }

    /// <summary>
    /// Inner joins keep only templates linked through MM_CaseCashTemplate to a non-deleted scenario
    /// row matching the project, scenario and case ids, and unpublished templates are dropped.
    /// Column 5 is the constant 1, which fillWorkStruct stores as NodeLevel.
    /// </summary>
    private void PrepRead(int projId, int scenId, int caseId)
    {
      base.PhdAdoClass.clearParameters();
      this.PhdAdoClass.AddInputParameter("inProjectId", projId);
      this.PhdAdoClass.AddInputParameter("inScenarioId", scenId);
      this.PhdAdoClass.AddInputParameter("inCaseId", caseId);
      this.PhdAdoClass.CmdType = CommandType.Text;
      this.PhdAdoClass.CmdText = @"    select mct.ModelCashTemplateId, mct.parentId, 
                  mct.Label, mct.Abbr, mct.IsPublished, 1, 
                  mct.DoNotDelete, mct.Notes
              from  Model.CashTemplate mct
              inner join Cases.Scenario cs on 
                cs.ProjProjectId = @inProjectId and 
                cs.CorpScenarioId = @inScenarioId and 
                cs.CaseCaseId = @inCaseId and 
          	  cs.Deleted = 0
              inner join dbo.MM_CaseCashTemplate cct on 
                cct.CaseScenarioId = cs.CaseScenarioId
              where mct.ModelCashTemplateId = cct.ModelCashtemplateId and mct.IsPublished = 1
              order by mct.Label;";
    }

    /// <summary>
    /// Filters on both id and parent id. Column 3 is an empty string, so Abbr reads as empty.
    /// </summary>
    private void PrepRead(ModelCashTemplateStruc struc)
    {

      base.PhdAdoClass.clearParameters();
      this.PhdAdoClass.CmdType = CommandType.Text;
      this.PhdAdoClass.CmdText = @"select mct.ModelCashTemplateId, mct.parentId, 
                 mct.Label, '', 1, 1,
                 mct.DoNotDelete, mct.Notes
          from Model.CashTemplate mct
          where (mct.ModelCashTemplateId = @inModelCashTemplateId and 
                 mct.ParentId = @inParntId); ";
      this.PhdAdoClass.AddInputParameter("inModelCashTemplateId", struc.ModelCashTemplateId);
      this.PhdAdoClass.AddInputParameter("inParntId", struc.parentId);
     }

    private void PrepRead()
    {

      base.PhdAdoClass.clearParameters();
      this.PhdAdoClass.CmdType = CommandType.Text;
      // Reads every template ordered by label. Column 3 is the Abbr, and columns 4 and 5 are
      // constant 1.
      this.PhdAdoClass.CmdText = @"select mct.ModelCashTemplateId, mct.parentId, 
                 mct.Label, mct.Abbr, 1, 1,
                 --mct.IsPublished, 
                 mct.DoNotDelete, mct.Notes
          from Model.CashTemplate mct
          order by mct.Label";
        }
    /// <summary>
    /// Uses a stored procedure rather than inline SQL. Its result must follow the same column
    /// order, ordinals 0 to 7, that fillWorkStruct reads.
    /// </summary>
    private void PrepRead(int id)
    {
      base.PhdAdoClass.clearParameters();
      this.PhdAdoClass.AddInputParameter("inModelTempId", id);
      this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
      this.PhdAdoClass.CmdText = "fiscalModels.loadModelsById";
    }

    /// <summary>
    /// Matches on folder id and exact label. Column 5 is 0 here, so templates read this way get
    /// NodeLevel 0, unlike the 1 from the other queries.
    /// </summary>
    private void PrepRead(string label, int id)
    {
      base.PhdAdoClass.clearParameters();
      this.PhdAdoClass.AddInputParameter("inId", id);
      this.PhdAdoClass.AddInputParameter("inLabel", label);
      this.PhdAdoClass.CmdType = CommandType.Text;
      this.PhdAdoClass.CmdText = @"select mct.ModelCashTemplateId, mct.ParentId, 
                 mct.Label, mct.Abbr, mct.IsPublished, 0, mct.DoNotDelete, mct.Notes
          from  Model.CashTemplate mct
          where mct.ModelCashTemplateFolderId = @inId and mct.Label = @inLabel; ";
    }
  
    /// <summary>
    /// Adds each row to workList through AddFromRead. addToList decides whether formulas are
    /// fetched, with one getByTemplate call per row, or set to an empty list.
    /// </summary>
    private void ReadRows(bool formatLabel, bool addToList = true)
    {
      ModelCashFormulaClass formulaClass = ModelCashFormulaClass.ModelCashFormulaClassInstance;
      this.PhdAdoClass.ExecuteReader();
      while (this.PhdAdoClass.Read())
      {
        fillWorkStruct();

        if (addToList)
        {
          this.workStruct.FormulaList = formulaClass.getByTemplate(this.workStruct.ModelCashTemplateId);
        }
        else
        {
          this.workStruct.FormulaList = new phdBaseListCl<ModelCashFormulaStruc>();
        }

        workList.AddFromRead(this.workStruct);
      }
    }

    /// <summary>
    /// Same loop as ReadRows, with formulas always fetched for each template.
    /// </summary>
    private void ReadRowsByCase()
    {
      ModelCashFormulaClass formulaClass = ModelCashFormulaClass.ModelCashFormulaClassInstance;
      this.PhdAdoClass.ExecuteReader();
      while (this.PhdAdoClass.Read())
      {
        fillWorkStruct();
        this.workStruct.FormulaList = formulaClass.getByTemplate(this.workStruct.ModelCashTemplateId);
        workList.AddFromRead(this.workStruct);
      }
    }

    /// <summary>
    /// Builds a fresh struct for each row so list entries do not share one instance. Label and Abbr
    /// are trimmed but Notes is not. Ordinal 4 is not read, and IsPublished is set to true for
    /// every row. NodeLevel comes from column 5.
    /// </summary>
    protected override void fillWorkStruct()
    {
      this.workStruct = new ModelCashTemplateStruc();
      this.workStruct.ModelCashTemplateId = this.PhdAdoClass.GetInt32(0);
      this.workStruct.parentId = this.PhdAdoClass.GetInt32(1);
      this.workStruct.Label = this.PhdAdoClass.GetString(2).Trim();
      this.workStruct.Abbr = this.PhdAdoClass.GetString(3).Trim();
      this.workStruct.IsPublished = true ;

      this.workStruct.NodeLevel = this.PhdAdoClass.GetInt32(5);
      this.workStruct.DoNotDelete = this.PhdAdoClass.GetBoolean(6);
      this.workStruct.Notes = this.PhdAdoClass.GetString(7);
      this.workStruct.FormulaList = new phdBaseListCl<ModelCashFormulaStruc>();
    }
    
    /// <summary>
    /// Registers the table id and name as "Stream" and builds the column schema before any read or
    /// write.
    /// </summary>
    private void setupSqlStatements()
    {
      base.TableId = TableIdCl.TableId("Stream");
      base.TableName = "Stream";
      this.buildTableSchema();
      this.seqGenerator = new SequenceGenerator(-1, -1);
    }

    /// <summary>
    /// Linear, case-insensitive search of the cached list. Unlike getByLabel, it ignores
    /// IsPublished and never queries the table. An empty list throws, no match returns a new empty
    /// struct, and among duplicates the first in list order wins.
    /// </summary>
    public override ModelCashTemplateStruc findByLabel(ModelCashTemplateStruc idToFind)
    {
      ModelCashTemplateStruc outStruc = new ModelCashTemplateStruc();
      if (workList.Count <= 0)
      {
        throw new Exception("Attempt to locate a record with an empty list. Reload the list and try again.");
      }
      for (int lst = 0; lst < workList.Count; lst++)
      {
        if (string.Compare(workList[lst].Label, idToFind.Label, true) == 0)
        {
          outStruc = workList[lst];
          break;
        }
      }
      return outStruc;
    }

    /// <summary>
    /// Each list event is forwarded through evMgr under the list name ModelCashTemplateList and
    /// marks the list dirty so callers know a save is pending.
    /// </summary>
    protected override void ListAddEventHandler(object sender, ModelCashTemplateStruc data)
    {
      PhdDbEventArgs<ModelCashTemplateStruc> args = new PhdDbEventArgs<ModelCashTemplateStruc>(data, "ModelCashTemplateList");
      evMgr.Fire(ModelCashTemplateEvEnum.ModelCashTemplateListAdded, this, args);
      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(object sender, ModelCashTemplateStruc data)
    {
      PhdDbEventArgs<ModelCashTemplateStruc> args = new PhdDbEventArgs<ModelCashTemplateStruc>(data, "ModelCashTemplateList");
      evMgr.Fire(ModelCashTemplateEvEnum.ModelCashTemplateListChanged, this, args);
      // A record moved to Delete status is copied into the deleted list, which setAll deletes from
      // the table before it walks the list.
      if (data.Status == RecordStatus.Delete)
      {
        this.WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, ModelCashTemplateStruc data)
    {
      PhdDbEventArgs<ModelCashTemplateStruc> args = new PhdDbEventArgs<ModelCashTemplateStruc>(data, "ModelCashTemplateList");
      evMgr.Fire(ModelCashTemplateEvEnum.ModelCashTemplateListDeleted, this, args);
      workList.ListDirty = true;
    }

    /// <summary>
    /// Column definitions for the in-memory DataTable; only the id column is passed true as the
    /// third argument. Protection and RowAction are schema columns that none of the reads in this
    /// class select.
    /// </summary>
    protected void buildTableSchema()
    {
      base.createDataTable("ModelCashTemplate");
      base.buildTableSchema("ModelCashTemplateId", "int", true);
      base.buildTableSchema("ParentId", "int");
      base.buildTableSchema("Label", "string");
      base.buildTableSchema("Abbr", "string");
      base.buildTableSchema("Protection", "bit");
      base.buildTableSchema("DoNotDelete", "bit");
      base.buildTableSchema("Notes", "string");
      base.buildTableSchema("RowAction", "int");
    }
  }
}
