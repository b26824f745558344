/*
 * Reads and saves the static-variable links of model cash templates. A template row is read first,
 * then each linked static variable and its model deck are loaded into the template's
 * StaticVariableList. Add, InsertAt, AddCaseSpecific and RemoveAt change that list in memory and
 * set record statuses. setById, setAll and setByModel then save each deck through
 * ModelDeckEditorClass and write or delete the link rows. Every command runs on the one
 * PhdAdoClass object, so each is built and run in turn: clear parameters, set the command,
 * execute. Column positions are cached in static MCTConst fields by PrimeOrdinals before any row
 * is filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Threading;

using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables
{

  /// <summary>
  /// Table class for template static variables, built on phdSqlBaseTable; workStruct, workList,
  /// PhdAdoClass, OpenConn and CloseConn used below are inherited members.
  /// </summary>
  public class MCTStaticVariablesClass : phdSqlBaseTable<MCTemplateStaticVarStruc>
  {
    /// <summary>
    /// Shared instance built with the parameterless constructor when the type is initialised;
    /// MCTStaticVariablesClassNewInstance creates separate instances tied to a DAL label instead.
    /// </summary>
    static readonly MCTStaticVariablesClass instance =
      new MCTStaticVariablesClass();

    /// <summary>
    /// Shared by all instances; the first constructor to run assigns it and later instances keep
    /// that same object.
    /// </summary>
    private static object lockObj;

    /// <summary>
    /// Set in setupSqlStatements to the shared CorpStaticVarClass and ModelDeckEditorClass
    /// instances; the Read*StaicVars methods use them to load each linked variable and deck on this
    /// class's PhdAdoClass.
    /// </summary>
    private CorpStaticVarClass staticVars;
    private ModelDeckEditorClass modelDeck;

    public static MCTStaticVariablesClass MCTStaticVariablesClassInstance
    {
      get { return instance; }
    }

    public SequenceGenerator seqGenerator;

    /// <summary>
    /// The object is captured at construction, but its ProjectId, ScenarioId and CurrentCaseId are
    /// read each time a case read or case-override write runs.
    /// </summary>
    private CurrentUserClass currentUser = CurrentUserClass.Instance;

    /// <summary>
    /// Unlike the shared instance, each call returns a new object whose base is built with the
    /// given dalLabel.
    /// </summary>
    public static MCTStaticVariablesClass MCTStaticVariablesClassNewInstance(string dalLabel)
    {
      return new MCTStaticVariablesClass(dalLabel);
    }
    public bool WithFormulas { get; set; }

    /// <summary>
    /// Both constructors run setupSqlStatements first, then the same lockObj setup, and leave
    /// WithFormulas set to true.
    /// </summary>
    internal MCTStaticVariablesClass()
    {
      setupSqlStatements();
      // CompareExchange stores the new object only while lockObj is still null, so concurrent
      // constructors cannot replace it; objects from later calls are simply discarded.
      Interlocked.CompareExchange(ref lockObj, new object(), null);
      WithFormulas = true;
    }

    internal MCTStaticVariablesClass(string dalLabel)
      : base(dalLabel)
    {
      setupSqlStatements();
      Interlocked.CompareExchange(ref lockObj, new object(), null);
      WithFormulas = true;
    }

    /// <summary>
    /// Reads by the template id held in the struct, ignoring the rest of its contents.
    /// </summary>
    public MCTemplateStaticVarStruc getBySingleId(MCTemplateStaticVarStruc struc)
    {
      return getBySingleId(struc.ModelCashTemplate.ModelCashTemplateId);
    }

    /// <summary>
    /// Reads one template by id with a parameterized query. A hit fills workStruct and loads its
    /// static variables; a miss returns a new cleared struct rather than null. The query returns an
    /// empty mctf_Label column so PrimeOrdinals can find that name. Any failure is wrapped in a
    /// general Exception with the original as inner exception.
    /// </summary>
    public MCTemplateStaticVarStruc getBySingleId(int id)
    {
      bool lclOpnConn = false;

      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter("inId", id);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = "select mct.ModelCashTemplateId [mct_ModelCashTemplateId], \r\n                 mct.parentId [mct_ParentId], \r\n                 mct.Label [mct_Label], \r\n                 mct.DoNotDelete [mct_DoNotDelete], mct.Notes [mct_Notes],\r\n                 '' [mctf_Label]\r\n          from Model.CashTemplate mct\r\n          where mct.ModelCashTemplateId = @inId;";
      try
      {
        // The flag returned here is handed back to CloseConn in the finally block.
        lclOpnConn = OpenConn(false);
        PhdAdoClass.ExecuteReader();
        if (PhdAdoClass.Read())
        {
          // fillWorkStruct reads columns by the positions cached here, so this call must come
          // first.
          PrimeOrdinals();
          fillWorkStruct();
          // This runs more commands on PhdAdoClass, and LoadTemplateStaticVar closes the current
          // reader first, so the template row must already be copied into workStruct.
          ReadTemplateStaicVars(workStruct);
        }
        else
        {
          workStruct = new MCTemplateStaticVarStruc();
          workStruct.Clear();
        }
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to read the requested Model Cash Template.", ex);
      }
      finally
      {
        if (PhdAdoClass.State != ConnectionState.Closed)
          CloseConn(lclOpnConn, false);
      }
      return workStruct;
    }

    /// <summary>
    /// Reads using the current user's current case.
    /// </summary>
    public virtual phdBaseListCl<MCTemplateStaticVarStruc> getByCase( int qualifierId = 0)
    {
      return getByCase(currentUser.CurrentCaseId, qualifierId);
    }

    /// <summary>
    /// The stored procedure takes the scenario from currentUser and the given case; qualifierId
    /// defaults to 0. Parameters are set before Clear(), and the filled workList is returned.
    /// </summary>
    public virtual phdBaseListCl<MCTemplateStaticVarStruc> getByCase(int caseId, int qualifierId = 0)
    {
      bool lclOpnConn = false;

      PrepRead(currentUser.ScenarioId, caseId, qualifierId);
      Clear();

      try
      {
        lclOpnConn = OpenConn(false);
        ReadRowsByCase();
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to read the Model.CashTemplate table.", ex);
      }
      finally
      {
        CloseConn(lclOpnConn, false);
      }
      return workList;
    }

    /// <summary>
    /// Index 0 makes InsertAt append, so Add puts the new variable at the end, not the front.
    /// </summary>
    public StaticVarDeckStruc Add(MCTemplateStaticVarStruc tempVar, CorpStaticVariableStruc staticVariable)
    {
      return InsertAt(0, tempVar, staticVariable);
    }

    /// <summary>
    /// Builds a new entry from the corporate variable's id, flags, label and type, with an empty
    /// cleared deck. Variable, deck and template are all marked Change. Any ndx of 0 or below
    /// appends; for example, ndx 2 inserts at position 2 and ndx -1 appends.
    /// </summary>
    public StaticVarDeckStruc InsertAt(int ndx, MCTemplateStaticVarStruc tempVar, CorpStaticVariableStruc staticVariable)
    {
      phdBaseListCl<StaticVarDeckStruc> svSetList = tempVar.StaticVariableList;

      StaticVarDeckStruc svdStruc = new StaticVarDeckStruc();
      svdStruc.CorpStaticVariable.CorpStaticVariableId = staticVariable.CorpStaticVariableId;
      svdStruc.CorpStaticVariable.IsCaseOverride = staticVariable.IsCaseOverride;
      svdStruc.CorpStaticVariable.IsCashFormula = staticVariable.IsCashFormula;
      svdStruc.CorpStaticVariable.Label = staticVariable.Label;
      svdStruc.CorpStaticVariable.TypeOf = staticVariable.TypeOf;
      svdStruc.CorpStaticVariable.Status = RecordStatus.Change;

      svdStruc.ModelDeck = new ModelDeckEditorStruc();
      svdStruc.ModelDeck.Clear();
      svdStruc.ModelDeck.Status = RecordStatus.Change;

      tempVar.Status = RecordStatus.Change;

      if (ndx <= 0)
        svSetList.Add(svdStruc);
      else
        svSetList.Insert(ndx, svdStruc);

      return svdStruc;
    }

    /// <summary>
    /// Like Add, index 0 appends the copy to the end of the list.
    /// </summary>
    public StaticVarDeckStruc AddCaseSpecific(MCTemplateStaticVarStruc tempVar, StaticVarDeckStruc staticVariable)
    {
      return AddCaseSpecific(0, tempVar, staticVariable);
    }

    /// <summary>
    /// Copies an existing entry as a case override. IsCaseOverride is forced true so that
    /// ProcessTemlpateLinks sends it to the case-override procedure. The deck and its segments are
    /// copied with their ids reset. ndx follows the same rule as InsertAt.
    /// </summary>
    public StaticVarDeckStruc AddCaseSpecific(int ndx, MCTemplateStaticVarStruc tempVar, StaticVarDeckStruc staticVariable)
    {
      phdBaseListCl<StaticVarDeckStruc> svSetList = tempVar.StaticVariableList;

      StaticVarDeckStruc svdStruc = MakeNewDeckStruc(staticVariable);
      svdStruc.CorpStaticVariable.IsCaseOverride = true;

      CopyDeckAndSegments(staticVariable.ModelDeck, svdStruc.ModelDeck);

      tempVar.Status = RecordStatus.Change;

      if (ndx <= 0)
        svSetList.Add(svdStruc);
      else
        svSetList.Insert(ndx, svdStruc);

      return svdStruc;
    }
    
    /// <summary>
    /// The nested CorpStaticVariable initializer has no new, so it sets properties on the object
    /// created by StaticVarDeckStruc's constructor rather than replacing it. That object must
    /// therefore exist. ModelDeck, by contrast, is replaced with a new struct.
    /// </summary>
    private StaticVarDeckStruc MakeNewDeckStruc(StaticVarDeckStruc staticVariable)
    {
      CorpStaticVariableStruc staticVariableStruc = staticVariable.CorpStaticVariable;
      StaticVarDeckStruc svdStruc = new StaticVarDeckStruc()
        {
          CorpStaticVariable =
            {
              CorpStaticVariableId = staticVariableStruc.CorpStaticVariableId, 
              IsCaseOverride = staticVariableStruc.IsCaseOverride, 
              IsCashFormula = staticVariableStruc.IsCashFormula, 
              Label = staticVariableStruc.Label,
              TypeOf = staticVariableStruc.TypeOf,
              Status = RecordStatus.Change
            },
          ModelDeck = new ModelDeckEditorStruc()
        };
      svdStruc.ModelDeck.Clear();
      svdStruc.ModelDeck.Status = RecordStatus.Change;
      return svdStruc;
    }

    /// <summary>
    /// Copies the deck's fields into newStruc but sets ModelDeckId and LinkDateId to -1, so the
    /// copy carries none of the original's keys. Every copied part is marked Change. For example,
    /// an original with three segments yields three new segments with the same Length, SegmentValue
    /// and Sequence and both ids at -1.
    /// </summary>
    private void CopyDeckAndSegments(ModelDeckEditorStruc origStruc, ModelDeckEditorStruc newStruc)
    {
      newStruc.Action = origStruc.Action;
      newStruc.CapValue = origStruc.CapValue;
      newStruc.CorpProductId = origStruc.CorpProductId;
      newStruc.CorpQualifierTypeId = origStruc.CorpQualifierTypeId;
      newStruc.DeckTypeLabel = origStruc.DeckTypeLabel;
      newStruc.DoNotApplyCap = origStruc.DoNotApplyCap;
      newStruc.IsPublished = origStruc.IsPublished;
      newStruc.Label = origStruc.Label;
      newStruc.LinkDateId = -1;
      newStruc.ModelDeckId = -1;
      newStruc.ProductLabel = origStruc.ProductLabel;
      newStruc.QualifierTypeLabel = origStruc.QualifierTypeLabel;

      // A new StartDate object is created so the copy does not share the original's link date; its
      // LinkDateId is also reset to -1.
      newStruc.StartDate = new CorpLinkDateStruc();
      newStruc.StartDate.CaseCaseId = origStruc.StartDate.CaseCaseId;
      newStruc.StartDate.CumVal = origStruc.StartDate.CumVal;
      newStruc.StartDate.LinkDate = origStruc.StartDate.LinkDate;
      newStruc.StartDate.LinkDateId = -1;
      newStruc.StartDate.LinkSegment = origStruc.StartDate.LinkSegment;
      newStruc.StartDate.LinkType = origStruc.StartDate.LinkType;
      newStruc.StartDate.Offset = origStruc.StartDate.Offset;
      newStruc.StartDate.ProductId = origStruc.StartDate.ProductId;
      newStruc.StartDate.ProductLabel = origStruc.StartDate.ProductLabel;
      newStruc.StartDate.Status = RecordStatus.Change;
      newStruc.StartDate.TypeLabel = origStruc.StartDate.TypeLabel;

      newStruc.Status = RecordStatus.Change;
      // If Segments already holds items, the copied segments are appended after them.
      if (newStruc.Segments == null)
        newStruc.Segments = new phdBaseListCl<ModelDeckSegmentEditorStruc>();
      for (int i = 0; i < origStruc.Segments.Count; i++)
      {
        ModelDeckSegmentEditorStruc segStruc = new ModelDeckSegmentEditorStruc();
        segStruc.Length = origStruc.Segments[i].Length;
        segStruc.ModelDeckId = -1;
        segStruc.ModelDeckSegmentId = -1;
        segStruc.SegmentValue = origStruc.Segments[i].SegmentValue;
        segStruc.Sequence = origStruc.Segments[i].Sequence;
        segStruc.Status = RecordStatus.Change;
        newStruc.Segments.Add(segStruc);
      }
    }

    /// <summary>
    /// Only marks the deck Delete; the entry stays in the list until setById or setByModel saves
    /// the deck and removes its link rows. An out-of-range ndx fails at the indexer.
    /// </summary>
    public void RemoveAt(int ndx, MCTemplateStaticVarStruc tempVar)
    {
      phdBaseListCl<StaticVarDeckStruc> svSetList2 = tempVar.StaticVariableList;

      svSetList2[ndx].ModelDeck.Status = RecordStatus.Delete;
    }

    /// <summary>
    /// Does nothing for a null or empty workList. Otherwise it saves each template through setById
    /// inside one OpenConn(true) / CloseConn(..., true) pair, and setById opens and closes its own
    /// pair inside it. Any failure sets TransactionError before the wrapped exception is thrown.
    /// </summary>
    public override void setAll()
    {
      bool lclOpnConn = false;

      if (workList == null || workList.Count < 1)
        return;

      PhdAdoClass.clearParameters();

      try
      {
        lclOpnConn = OpenConn(true);
        for (int i = 0; i < workList.Count; i++)
          setById(workList[i]);
      }
      catch (Exception ex)
      {
        PhdAdoClass.TransactionError = true;
        throw new Exception("Update of Static Variables failed.", ex);
      }
      finally
      {
        CloseConn(lclOpnConn, true);
      }
    }
    
    /// <summary>
    /// Saves every entry of one template. Each deck is sent to ProcessModelDeck whether its status
    /// is Clean, Change or Delete. Deleted decks then lose their link rows; all others get their
    /// links written against the template id. Any other status skips the deck save but still
    /// reaches ProcessTemlpateLinks. On success the same struc object is returned.
    /// </summary>
    public override MCTemplateStaticVarStruc setById(MCTemplateStaticVarStruc struc)
    {
      bool lclOpnConn = false;
      MCTemplateStaticVarStruc retStruc = new MCTemplateStaticVarStruc();
        
      PhdAdoClass.clearParameters();

      try
      {
        lclOpnConn = OpenConn(true);
        for(int i=0; i< struc.StaticVariableList.Count; i++)
        {
          StaticVarDeckStruc svdStruc = struc.StaticVariableList[i];
          // The deck type is set before the deck is saved, so every deck written from here is
          // typed as a static-variable deck.
          svdStruc.ModelDeck.DeckType = DeckTypesEnum.Deck_StaticVariable;
          switch (svdStruc.ModelDeck.Status)
          {
            case RecordStatus.Clean:
              // ProcessModelDeck passes this class's PhdAdoClass, so deck writes run on the same
              // connection as the link writes; its return value is not used.
              ProcessModelDeck(svdStruc.ModelDeck);
              break;
            case RecordStatus.Change:
              ProcessModelDeck(svdStruc.ModelDeck);
              break;
            case RecordStatus.Delete:
              ProcessModelDeck(svdStruc.ModelDeck);
              // Runs after the deck has been processed, using that deck's ModelDeckId to find the
              // link rows.
              DeleteTemplateLinks(svdStruc);
              break;
          }
          // ProcessTemlpateLinks reads ModelDeckId after ProcessModelDeck has run.
          if (svdStruc.ModelDeck.Status != RecordStatus.Delete)
            ProcessTemlpateLinks(struc.StaticVariableList[i], struc.ModelCashTemplate.ModelCashTemplateId);
        }
        retStruc = struc;
      }
      catch (Exception ex)
      {
        PhdAdoClass.TransactionError = true;
        throw new Exception("Update of Static Variables failed.", ex);
      }
      finally
      {
        CloseConn(lclOpnConn, true);
      }
      return retStruc;
    }

    /// <summary>
    /// Same loop as setById, but it neither opens nor closes a connection and catches nothing. Its
    /// commands therefore run on whatever connection state PhdAdoClass already has, and errors
    /// reach the caller unwrapped.
    /// </summary>
    public MCTemplateStaticVarStruc setByModel(MCTemplateStaticVarStruc struc)
    {
      MCTemplateStaticVarStruc retStruc = new MCTemplateStaticVarStruc();

      PhdAdoClass.clearParameters();

      for (int i = 0; i < struc.StaticVariableList.Count; i++)
      {
        StaticVarDeckStruc svdStruc = struc.StaticVariableList[i];
        svdStruc.ModelDeck.DeckType = DeckTypesEnum.Deck_StaticVariable;
        switch (svdStruc.ModelDeck.Status)
        {
          case RecordStatus.Clean:
            ProcessModelDeck(svdStruc.ModelDeck);
            break;
          case RecordStatus.Change:
            ProcessModelDeck(svdStruc.ModelDeck);
            break;
          case RecordStatus.Delete:
            ProcessModelDeck(svdStruc.ModelDeck);
            DeleteTemplateLinks(svdStruc);
            break;
        }
        if (svdStruc.ModelDeck.Status != RecordStatus.Delete)
          ProcessTemlpateLinks(struc.StaticVariableList[i], struc.ModelCashTemplate.ModelCashTemplateId);
      }
      retStruc = struc;
      return retStruc;
    }

    /// <summary>
    /// One text batch removes the deck's rows from both the template link table and the
    /// case-override link table.
    /// </summary>
    private void DeleteTemplateLinks(StaticVarDeckStruc svdStruc)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter("inModelDeckId", svdStruc.ModelDeck.ModelDeckId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
        "delete from Cases.MM_TemplateStatVar where ModelDeckId = @inModelDeckId;\r\n          delete from cases.OverrideStaticVar where ModelDeckId = @inModelDeckId;";
      PhdAdoClass.ExecuteNonQuery();
    }

    /// <summary>
    /// Case-override entries are written only when the variable's status is not Clean, with
    /// project, scenario and case from currentUser and the variable's status. Other entries are
    /// written when the variable is not Clean or FromImport is set, and that call passes
    /// svdStruc.Status. After a write, svdStruc.Status becomes Clean; CorpStaticVariable.Status is
    /// left unchanged.
    /// </summary>
    private void ProcessTemlpateLinks(StaticVarDeckStruc svdStruc, int mctId)
    {
      // lockObj is static, so this lock serializes link writes across every instance of this
      // class, not just this one. Monitor.Exit runs in a finally block, so the lock is released
      // even if ExecuteNonQuery throws.
      Monitor.Enter(lockObj);
      try
      {
      // Parameters are cleared inside the lock so another instance's link write cannot mix its
      // parameters into this command.
      PhdAdoClass.clearParameters();

      // case Over
      if (svdStruc.CorpStaticVariable.IsCaseOverride)
      {
        if (svdStruc.CorpStaticVariable.Status != RecordStatus.Clean)
        {
          PhdAdoClass.AddInputParameter("inProjId", currentUser.ProjectId);
          PhdAdoClass.AddInputParameter("inScenId", currentUser.ScenarioId);
          PhdAdoClass.AddInputParameter("inCaseId", currentUser.CurrentCaseId);
          PhdAdoClass.AddInputParameter("inMctId", mctId);
          PhdAdoClass.AddInputParameter("inStaticVarId", svdStruc.CorpStaticVariable.CorpStaticVariableId);
          PhdAdoClass.AddInputParameter("inModelDeckId", svdStruc.ModelDeck.ModelDeckId);
          // This procedure receives the corporate variable's status, cast to int.
          PhdAdoClass.AddInputParameter("inStatus", (int)svdStruc.CorpStaticVariable.Status);
          PhdAdoClass.CmdType = CommandType.StoredProcedure;
          PhdAdoClass.CmdText = "dbo.Upd_CaseOverTemplateStaticVar";
          PhdAdoClass.ExecuteNonQuery();
          svdStruc.Status = RecordStatus.Clean;
        }
      }
      // clean Over
      else
      {
        if (svdStruc.CorpStaticVariable.Status != RecordStatus.Clean || svdStruc.FromImport)
        {
          PhdAdoClass.AddInputParameter("inMctId", mctId);
          PhdAdoClass.AddInputParameter("inStaticVarId", svdStruc.CorpStaticVariable.CorpStaticVariableId);
          PhdAdoClass.AddInputParameter("inModelDeckId", svdStruc.ModelDeck.ModelDeckId);
          // This procedure receives the entry's own status, not the corporate variable's.
          PhdAdoClass.AddInputParameter("inStatus", (int)svdStruc.Status);
          PhdAdoClass.CmdType = CommandType.StoredProcedure;
          PhdAdoClass.CmdText = "fiscalModels.upsert_TemplateStatVar";
          PhdAdoClass.ExecuteNonQuery();
          svdStruc.Status = RecordStatus.Clean;
        }
      }
      }
      finally
      {
        Monitor.Exit(lockObj);
      }
    }

    /// <summary>
    /// Saves the deck through the shared ModelDeckEditorClass on this class's PhdAdoClass.
    /// </summary>
    private ModelDeckEditorStruc ProcessModelDeck(ModelDeckEditorStruc struc)
    {
      struc = ModelDeckEditorClass.ModelDeckEditorClassInstance.setById(struc, PhdAdoClass);
      return struc;
    }

    /// <summary>
    /// Only prepares the case stored procedure call; ReadRowsByCase executes it after the
    /// connection is opened.
    /// </summary>
    private void PrepRead(int scenId, int caseId, int qualifierId)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter("inScenId", scenId);
      PhdAdoClass.AddInputParameter("inCaseId", caseId);
      PhdAdoClass.AddInputParameter("inqualifierId", qualifierId);
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "cases.FiscalModelsByCase";
    }
    
    /// <summary>
    /// Works in two passes. All template rows are read first; static variables are then loaded for
    /// each template. ReadTemplateStaicVars closes the reader and runs new commands, which would
    /// end a read still in progress.
    /// </summary>
    private void ReadRowsByCase()
    {
      PhdAdoClass.ExecuteReader();
      // Ordinals are taken from the reader's schema before the first Read, so they hold even if no
      // rows return.
      PrimeOrdinals();
      while (PhdAdoClass.Read())
      {
        fillWorkStruct();
        workList.AddFromRead(workStruct);
      }
      for (int i = 0; i < workList.Count; i++ )
      {
        MCTemplateStaticVarStruc tmpStruc = workList[i];
        ReadTemplateStaicVars(tmpStruc);
      }
    }

    /// <summary>
    /// Loads the case-override links of the current case and flags each loaded variable
    /// IsCaseOverride. The reader is closed after each lookup so the next command can run.
    /// </summary>
    private void ReadCaseOverrideStaicVars(MCTemplateStaticVarStruc struc)
    {
      List<holderClass> csvIdList =
        LoadCaseOverTemplateStaticVar(struc.ModelCashTemplate.ModelCashTemplateId, currentUser.CurrentCaseId);
      for (int i = 0; i < csvIdList.Count; i++)
      {
        StaticVarDeckStruc svdStruc = new StaticVarDeckStruc();
        svdStruc.CorpStaticVariable = staticVars.GetByPkValue(csvIdList[i].CorpStaticVarId, PhdAdoClass);
        svdStruc.CorpStaticVariable.IsCaseOverride = true;
        PhdAdoClass.CloseReader();
        svdStruc.ModelDeck = modelDeck.getByPkValue(csvIdList[i].ModelDeckId, PhdAdoClass);
        PhdAdoClass.CloseReader();
        struc.StaticVariableList.Add(svdStruc);
      }
    }

    /// <summary>
    /// Gets the full id list first, since that call closes its reader. Each variable and deck is
    /// then fetched in turn, closing the reader after each lookup. Results are appended to the list
    /// that fillWorkStruct created.
    /// </summary>
    private void ReadTemplateStaicVars(MCTemplateStaticVarStruc struc)
    {
      List<holderClass> csvIdList = LoadTemplateStaticVar(struc.ModelCashTemplate.ModelCashTemplateId);
      for (int i = 0; i < csvIdList.Count; i++)
      {
        StaticVarDeckStruc svdStruc = new StaticVarDeckStruc();
        svdStruc.CorpStaticVariable = staticVars.GetByPkValue(csvIdList[i].CorpStaticVarId, PhdAdoClass);
        PhdAdoClass.CloseReader();
        svdStruc.ModelDeck = modelDeck.getByPkValue(csvIdList[i].ModelDeckId, PhdAdoClass);
        PhdAdoClass.CloseReader();
        struc.StaticVariableList.Add(svdStruc);
      }
    }

    /// <summary>
    /// A new struct is built for each row so list entries do not share objects; mctf_Label is not
    /// read. Label and Notes are trimmed, and the static-variable and formula lists start empty.
    /// </summary>
    override protected void fillWorkStruct()
    {
      workStruct = new MCTemplateStaticVarStruc();
      workStruct.ModelCashTemplate = new ModelCashTemplateStruc();
      workStruct.ModelCashTemplate.ModelCashTemplateId = PhdAdoClass.GetInt32(MCTConst.mct_ModelCashTemplateIdPos);
      workStruct.ModelCashTemplate.parentId = PhdAdoClass.GetInt32(MCTConst.mct_ParentIdPos);
      workStruct.ModelCashTemplate.Label = PhdAdoClass.GetString(MCTConst.mct_LabelPos).Trim();
      workStruct.ModelCashTemplate.DoNotDelete = PhdAdoClass.GetBoolean(MCTConst.mct_DoNotDeletePos);
      workStruct.ModelCashTemplate.Notes = PhdAdoClass.GetString(MCTConst.mct_NotesPos).Trim();
      workStruct.StaticVariableList = new phdBaseListCl<StaticVarDeckStruc>();
      workStruct.ModelCashTemplate.FormulaList = new phdBaseListCl<ModelCashFormulaStruc>();
    }

    /// <summary>
    /// Columns 0, 1 and 2 map to template, static variable and deck ids in holderClass's
    /// constructor order. This query has no scenario column, so caseScenarioId is set to -1.
    /// </summary>
    private List<holderClass> LoadTemplateStaticVar(int modelCashTemplateId)
    {
      List<holderClass> retList = new List<holderClass>();

      PhdAdoClass.CloseReader();
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter("inModelCashTemplateId", modelCashTemplateId);
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "cases.readTemplateStaticVar";
      PhdAdoClass.ExecuteReader();
      while (PhdAdoClass.Read())
      {
        holderClass item = new holderClass(PhdAdoClass.GetInt32(0), PhdAdoClass.GetInt32(1), PhdAdoClass.GetInt32(2));
        item.caseScenarioId = -1;
        retList.Add(item);
      }
      PhdAdoClass.CloseReader();
      return retList;
    }

    /// <summary>
    /// The join limits rows to the current project and scenario with the given case, skipping
    /// scenario rows marked deleted; column 3 supplies caseScenarioId.
    /// </summary>
    private List<holderClass> LoadCaseOverTemplateStaticVar(int modelCashTemplateId, int caseId)
    {
      List<holderClass> retList = new List<holderClass>();
      
      PhdAdoClass.CloseReader();
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter("inProjId", currentUser.ProjectId);
      PhdAdoClass.AddInputParameter("inScenId", currentUser.ScenarioId);
      PhdAdoClass.AddInputParameter("inCaseId", caseId);
      PhdAdoClass.AddInputParameter("inTempId", modelCashTemplateId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = "select mtsv.ModelCashTemplateId, mtsv.CorpStaticVariableId, mtsv.ModelDeckId, \r\n                 mtsv.caseScenarioId\r\n          from  dbo.MM_CaseOverTemplateStatVar mtsv \r\n          inner join Cases.Scenario cs on \r\n            cs.ProjProjectId = @inProjId and \r\n            cs.CorpScenarioId = @inScenId and \r\n            cs.CaseCaseId = @inCaseId and \r\n            cs.deleted = 0             \r\n          where mtsv.CaseScenarioId = cs.CaseScenarioId and  mtsv.ModelCashTemplateId = @inTempId; ";
      PhdAdoClass.ExecuteReader();
      while (PhdAdoClass.Read())
      {
        holderClass item = new holderClass(PhdAdoClass.GetInt32(0), PhdAdoClass.GetInt32(1), PhdAdoClass.GetInt32(2));
        item.caseScenarioId = PhdAdoClass.GetInt32(3);
        retList.Add(item);
      }
      PhdAdoClass.CloseReader();
      return retList;
    }

    /// <summary>
    /// The positions are static MCTConst fields shared by every instance and are overwritten from
    /// the current reader each call. Both readers that use them therefore have to return these
    /// column names.
    /// </summary>
    private void PrimeOrdinals()
    {
      MCTConst.mct_ModelCashTemplateIdPos = PhdAdoClass.GetOrdinal("mct_ModelCashTemplateId");
      MCTConst.mct_LabelPos = PhdAdoClass.GetOrdinal("mct_Label");
      MCTConst.mct_DoNotDeletePos = PhdAdoClass.GetOrdinal("mct_DoNotDelete");
      MCTConst.mct_NotesPos = PhdAdoClass.GetOrdinal("mct_Notes");
      MCTConst.mctf_LabelPos = PhdAdoClass.GetOrdinal("mctf_Label");
      MCTConst.mct_ParentIdPos = PhdAdoClass.GetOrdinal("mct_ParentId");
    }

    /// <summary>
    /// Runs first in both constructors, wiring the shared helper instances that the read methods
    /// depend on.
    /// </summary>
    private void setupSqlStatements()
    {
      TableName = "MCT";
      seqGenerator = new SequenceGenerator(-1, -1);
      staticVars = CorpStaticVarClass.CorpStaticVarClassInstance;
      modelDeck = ModelDeckEditorClass.ModelDeckEditorClassInstance;
    }

    /// <summary>
    /// Each list handler fires its event with the changed struct and marks the list dirty.
    /// </summary>
    override protected void ListAddEventHandler(object sender, MCTemplateStaticVarStruc data)
    {
      PhdDbEventArgs<MCTemplateStaticVarStruc> args = new PhdDbEventArgs<MCTemplateStaticVarStruc>(data, "MCTemplateStaticVarList");
      evMgr.Fire<MCTStaticVariablesEvEnum, PhdDbEventArgs<MCTemplateStaticVarStruc>>(MCTStaticVariablesEvEnum.MCTStaticVariablesListAdded, this, args);
      workList.ListDirty = true;
    }

    override protected void ListChangeEventHandler(object sender, MCTemplateStaticVarStruc data)
    {
      PhdDbEventArgs<MCTemplateStaticVarStruc> args = new PhdDbEventArgs<MCTemplateStaticVarStruc>(data, "ModelCashTemplateList");
      evMgr.Fire<MCTStaticVariablesEvEnum, PhdDbEventArgs<MCTemplateStaticVarStruc>>(MCTStaticVariablesEvEnum.MCTStaticVariablesListChanged, this, args);
      // Items changed to Delete are also saved to the list's deleted set.
      if (data.Status == RecordStatus.Delete)
        WorkList.saveToDeleted(data);
      workList.ListDirty = true;
    }

    override protected void ListDeleteEventHandler(object sender, MCTemplateStaticVarStruc data)
    {
      PhdDbEventArgs<MCTemplateStaticVarStruc> args = new PhdDbEventArgs<MCTemplateStaticVarStruc>(data, "ModelCashTemplateList");
      evMgr.Fire<MCTStaticVariablesEvEnum, PhdDbEventArgs<MCTemplateStaticVarStruc>>(MCTStaticVariablesEvEnum.MCTStaticVariablesListDeleted, this, args);

      workList.ListDirty = true;
    }

    /// <summary>
    /// Defines the columns in order; only ModelCashTemplateId passes the third argument as true.
    /// </summary>
    protected void buildTableSchema()
    {
      createDataTable("ModelCashTemplate");
      buildTableSchema("ModelCashTemplateId", "int", true);
      buildTableSchema("Label", "string");
      buildTableSchema("Abbr", "string");
      buildTableSchema("Protection", "bit");
      buildTableSchema("DoNotDelete", "bit");
      buildTableSchema("Notes", "string");
      buildTableSchema("RowAction", "int");
    }
  }

  /// <summary>
  /// Holds the ids of one link row between reading it and fetching the variable and deck it names.
  /// </summary>
  internal class holderClass
  {
    internal int ModelCashTemplateId;
    internal int CorpStaticVarId;
    internal int ModelDeckId;
    internal int caseScenarioId;

    internal holderClass(int mctId, int csvId, int mdId)
    {
      ModelCashTemplateId = mctId;
      CorpStaticVarId = csvId;
      ModelDeckId = mdId;
    }
  }

  /// <summary>
  /// Column labels, plus static positions for the six columns that PrimeOrdinals sets; the other
  /// labels have no position field.
  /// </summary>
  class MCTConst
  {

    // Column Names
    public const string mct_ModelCashTemplateIdLbl = "mct_ModelCashTemplateId";
    public static int mct_ModelCashTemplateIdPos;

    public const string mct_ModelCashTemplateFolderIdLbl = "mct_ModelCashTemplateFolderId";

    public const string mct_LabelLbl = "mct_Label";
    public static int mct_LabelPos;

    public const string mct_AbbrLbl = "mct_Abbr";

    public const string mct_IsPublishedLbl = "mct_IsPublished";

    public const string mct_DoNotDeleteLbl = "mct_DoNotDelete";
    public static int mct_DoNotDeletePos;

    public const string mct_NotesLbl = "mct_Notes";
    public static int mct_NotesPos;

    public const string mctf_LabelLbl = "mctf_Label";
    public static int mctf_LabelPos;

    public const string mct_ParentLbl = "mct_ParentId";
    public static int mct_ParentIdPos;

    public const string mtsv_CorpStaticVariableIdLbl = "mtsv_CorpStaticVariableId";
    public const string mtsv_ModelDeckIdLbl = "mtsv_ModelDeckId";

    public const string mcotsv_CaseScenarioIdLbl = "mcotsv_CaseScenarioId";
    public const string mcotsv_CorpStaticVariableIdLbl = "mcotsv_CorpStaticVariableId";
    public const string mcotsv_ModelDeckIdLbl = "mcotsv_ModelDeckId";
  }
}
