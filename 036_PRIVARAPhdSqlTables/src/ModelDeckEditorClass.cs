/*
 * Loads and saves model decks in Model.Deck together with their Model.DeckSegment rows and
 * start-date link data. Each read method first sets a SQL command on the shared adapter through
 * one of the PrepRead variants. ReadRows then runs that command, looks up column positions and
 * folds consecutive rows that share a deck id into one deck holding a segment list, all collected
 * in workList. Writes go through setAll or setById, which take the instance lock, upsert the deck
 * through a stored procedure, then upsert or delete its segments under the deck's id. Decks marked
 * deleted by the list change handler are removed by DeleteByPk before setAll's upserts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables
 {
 /// <summary>
 /// Offers one shared instance plus any number built per DAL label. Every read and write method
 /// works on the inherited workList, workStruct and PhdAdoClass, so calls on one instance share and
 /// overwrite that state.
 /// </summary>
 public class ModelDeckEditorClass : phdSqlBaseTable<ModelDeckEditorStruc> {

  /// <summary>
  /// Column ordinals in the current result set, set by PrimeOrdinals after each ExecuteReader and
  /// used by fillWorkStruct and FillSegmentStruc; they are valid only for the query just run.
  /// </summary>
  private int modelDeckIdPos, isPublishedPos, labelPos,
              corpProductIdPos, actionPos, startDatePos, capValuePos,
              doNotApplyCapPos, corpQualifierTypeIdPos, ProductLabelPos, 
              QualifierTypeLabelPos, ModelDeckSegmentIdPos, SequencePos,
              LengthPos, SegmentValuePos, CumValPos, CaseCaseIdPos, 
              LinkSegmentPos, LinkTypePos, OffsetPos, ProductIdPos ;
  /// <summary>
  /// Column names or aliases that PrimeOrdinals looks up; each must match a column in the select
  /// list being read, e.g. md_Label is the alias given to md.label.
  /// </summary>
  private const string modelDeckIdLbl = "modelDeckId"; 
  private const string isPublishedLbl = "isPublished"; 
  private const string labelLbl = "md_Label";       
  private const string corpProductIdLbl = "corpProductId";  
  private const string actionLbl = "action"; 
  private const string startDateLbl = "StartDate";
  private const string capValueLbl = "capValue"; 
  private const string doNotApplyCapLbl = "doNotApplyCap";
  private const string corpQualifierTypeIdLbl = "corpQualifierTypeId";
  private const string ProductLabelLbl = "productLabel"; 
  private const string QualifierTypeLabelLbl = "QualifierTypeLabel";
  private const string ModelDeckSegmentIdLbl = "ModelDeckSegmentId";
  private const string SequenceLbl = "Sequence";
  private const string LengthLbl = "Length";
  private const string SegmentValueLbl = "SegmentValue";
  private const string CumValLbl = "CumVal";
  private const string CaseCaseIdLbl = "CaseCaseId";
  private const string LinkSegmentLbl = "LinkSegment";
  private const string LinkTypeLbl = "LinkType";
  private const string OffsetLbl = "Offset";
  private const string ProductIdLbl = "ProductId";
  
  /// <summary>
  /// Filled on the first call of the enum overload of getByQualifierType with the shared
  /// CorpDeckTypesClass instance, then cleared and reloaded on each later call.
  /// </summary>
  private CorpDeckTypesClass deckTypes = null; 

  private static readonly ModelDeckEditorClass instance = new ModelDeckEditorClass();

  /// <summary>
  /// Per-instance lock held by setAll and both setById overloads, so writes are serialized only
  /// among callers of the same instance, not between the shared instance and ones made by
  /// ModelDeckEditorClassNewInstance.
  /// </summary>
  private Object lockObj;

  public SequenceGenerator seqGenerator;

  /// <summary>
  /// Returns the single static instance, built once with the parameterless constructor.
  /// </summary>
  public static ModelDeckEditorClass ModelDeckEditorClassInstance {
   get {
    return instance;
   }
  }

  /// <summary>
  /// Returns a new, unshared instance bound to dalLabel, with its own lock, workList and adapter
  /// state.
  /// </summary>
  public static ModelDeckEditorClass ModelDeckEditorClassNewInstance(String dalLabel) {
   return new ModelDeckEditorClass(dalLabel);
 }

  #region constructors

  /// <summary>
  /// Both constructors set the table id, name and schema and create the write lock before any read
  /// or write can run.
  /// </summary>
  internal ModelDeckEditorClass() {
   setupSqlStatements();
   lockObj = new Object();
 }

  internal ModelDeckEditorClass(String dalLabel) : base(dalLabel) {
   setupSqlStatements();
    lockObj = new Object();
  }

  #endregion

  /// <summary>
  /// Reads decks of one qualifier type into workList, replacing its contents; eUnknown instead
  /// reads all published decks through the label-less PrepRead. The type-specific query has no
  /// published filter, so unpublished decks of that type are included. While the connection is open
  /// it also reloads the shared deck-types table.
  /// </summary>
  public virtual phdBaseListCl<ModelDeckEditorStruc> getByQualifierType(CorpQualifierTypeEnum qualType) {
   bool flag = false;
   if (qualType == CorpQualifierTypeEnum.eUnknown) {
    PrepRead();
   }
   else {
    PrepRead(qualType);
   }
   Clear();
   try {
    flag = OpenConn(false);
    // On the first call the shared instance is taken; on later calls it is cleared first so getAll
    // does not add to the old rows.
    if (deckTypes == null) {
     deckTypes = CorpDeckTypesClass.CorpDeckTypesClassInstance;
    }
    else {
     deckTypes.ClearAll();
    }
    deckTypes.getAll();

    ReadRows();
   }
   catch (Exception exc) {
    throw new Exception("Unable to read the Model.Deck table.", exc);
   }
   finally {
    CloseConn(flag);
   }
   return workList;
  }

   /// <summary>
   /// Reads published decks whose qualifier type is in qualTypes. An empty list returns a fresh
   /// empty list and leaves workList untouched; otherwise workList is cleared, refilled and
   /// returned itself.
   /// </summary>
   public virtual phdBaseListCl<ModelDeckEditorStruc> getByQualifierType(List<CorpQualifierTypeEnum> qualTypes) {
   bool flag = false;
   if (qualTypes.Count <= 0) {
    return new phdBaseListCl<ModelDeckEditorStruc>();
   }
   PrepRead(qualTypes);
   Clear();
   try {
    flag = OpenConn(false);
     ReadRows();
   }
   catch (Exception exc) {
    throw new Exception("Unable to read the Model.Deck table.", exc);
   }
   finally {
    CloseConn(flag);
   }
   return workList;
  }

  /// <summary>
  /// Reads every published deck with its segments into workList, replacing what it held.
  /// </summary>
  public override phdBaseListCl<ModelDeckEditorStruc> getAll() {
   bool flag = false;
   PrepRead();
   Clear();
   try {
    flag = OpenConn(false);
    ReadRows();
   }
   catch (Exception exc) {
    throw new Exception("Unable to read the Model.Deck table.", exc);
   }
   finally {
    CloseConn(flag);
   }
   return workList;
  }

  /// <summary>
  /// Reads one deck by id on the caller's adapter. It opens the connection only when it is not
  /// already open and closes it afterwards only in that case, so a caller's open connection stays
  /// open. workList is cleared and refilled; the first deck is returned, or an empty struc when no
  /// row matches the id.
  /// </summary>
  public ModelDeckEditorStruc getByPkValue(int id, IPhdAdo ado) {
   ModelDeckEditorStruc struc;
   bool doClose = false;

   PrepReadForTemp(ado, id);
   Clear();
   try {

    if (ado.State != ConnectionState.Open) {
     ado.openConnection();
     doClose = true;
    }

    ReadRows(ado);
   }
   catch (Exception exc) {
    throw new Exception("Unable to read the Model.Deck table.", exc);
   }
   finally {
    if (doClose) {
     if (ado.State != ConnectionState.Closed) {
      ado.closeConnection();
     }
    }
   }

   if (workList.Count > 0) {
    struc = workList[0];
   }
   else {
    struc = new ModelDeckEditorStruc();
   }

   return struc;
  }

  /// <summary>
  /// Returns the published deck labelled inLabel, searching workList first. BinarySearch assumes
  /// workList is sorted by the struc's own comparison, probing with a struc that has only Label
  /// set. On a miss the deck is read without clearing workList, so the new rows are appended, the
  /// list is re-sorted and searched again; a second miss returns a cleared struc.
  /// </summary>
  public ModelDeckEditorStruc getByLabel(string inLabel) {
   ModelDeckEditorStruc RDstruc = new ModelDeckEditorStruc();
   bool flag = false;
   RDstruc.Label = inLabel;
   int num = workList.BinarySearch(RDstruc);
   if (num >= 0) {
    RDstruc = workList[num];
   }
   else {
    PrepRead(inLabel);
    try {
     flag = OpenConn(false);
      ReadRows();
    }
    catch (Exception exc) {
     throw new Exception("Unable to read the ModelDeck table.", exc);
    }
    finally {
     CloseConn(flag);
    }
    workList.Sort();
    RDstruc.Label = inLabel;
    num = workList.BinarySearch(RDstruc);
    if (num >= 0) {
     RDstruc = workList[num];
    }
    else {
     RDstruc.Clear();
    }
   }
   return RDstruc;
  }

  /// <summary>
  /// Saves all of workList. It first removes deleted decks, then upserts inserted and changed decks
  /// and writes each deck's segments, including those of clean decks. A failure sets the adapter's
  /// TransactionError before the exception is wrapped, and CloseConn(flag, true) runs in every
  /// case.
  /// </summary>
  public override void setAll() {
   ModelDeckEditorStruc struc = new ModelDeckEditorStruc();
   bool flag = false;

   lock (lockObj) {
    try {
     flag = OpenConn(true);

     DeleteByPk();

     for (int i = 0; i < workList.Count; i++) {
      struc = workList[i];
      switch (struc.Status) {
       case RecordStatus.Clean:
        setAllSegments(struc);
        break;
       case RecordStatus.Insert:
        // An insert takes the id returned by the upsert, so the segments written next link to the
        // new deck; the copy is put back so workList holds the id and Clean status.
        struc.ModelDeckId = UpsertTable(ref struc, PhdAdoClass);
        setAllSegments(struc);
        workList[i] = struc;
        break;

       case RecordStatus.Change:
        // A changed deck keeps its existing id, so the returned value is not kept.
        UpsertTable(ref struc, PhdAdoClass);
        setAllSegments(struc);
        workList[i] = struc;
        break;
      }
     }
    }
    catch (Exception exc) {
     PhdAdoClass.TransactionError = true;
     throw new Exception("Unable to update Model Decks.", exc);
    }
    finally {
     CloseConn(flag, true);
    }
   }
  }

  /// <summary>
  /// Deletes, in one statement, every deck in DeletedList and every deck still in workList with
  /// Delete status, passing their ids as a comma-joined string for dbo.DelimitedSplit. For example,
  /// DeletedList ids 4 and 8 plus a Delete-marked deck 12 give "4, 8, 12". When there are no ids,
  /// no statement runs.
  /// </summary>
  void DeleteByPk(  
   ) {
   StringBuilder idStr1 = new StringBuilder();

   for (int i = 0; i < workList.DeletedList.Count; i++) {
    if (idStr1.Length > 0) {
     idStr1.Append(", ");
    }
    idStr1.Append(workList.DeletedList[i].ModelDeckId.ToString());
   }
   // Walks backwards so RemoveAt does not shift items not yet checked.
   for (int i = workList.Count - 1; i >= 0; i--) {
    if (workList[i].Status == RecordStatus.Delete) {
     if (idStr1.Length > 0) {
      idStr1.Append(", ");
     }
     idStr1.Append(workList[i].ModelDeckId.ToString());
     workList.RemoveAt(i);
    }
   }
   if (idStr1.Length > 0) {

    PhdAdoClass.clearParameters();

    PhdAdoClass.CmdType = CommandType.Text;
    PhdAdoClass.AddInputParameter<string>("idStr", idStr1.ToString());

    PhdAdoClass.CmdText = @"delete from Model.Deck
          from Model.Deck t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.ModelDeckId; ";
    PhdAdoClass.ExecuteNonQuery();
   }
  }

  /// <summary>
  /// Writes a deck's segment changes: inserts and changes are upserted under the deck's id, deletes
  /// are removed by segment id and clean segments are skipped. A null or empty Segments list does
  /// nothing.
  /// </summary>
  void setAllSegments(ModelDeckEditorStruc struc) {
   if ((struc.Segments != null) && (struc.Segments.Count > 0)) {

    try {
     phdBaseListCl<ModelDeckSegmentEditorStruc> structList = struc.Segments;
     ModelDeckSegmentEditorStruc seStruc;
     for (int j = 0; j < structList.Count; j++) {
      seStruc = structList[j];
      switch (seStruc.Status) {
       case RecordStatus.Insert:
        seStruc.ModelDeckId = struc.ModelDeckId;
        // The segment in the last list position is saved with Length -1 whatever length it had; in
        // a list of three, only the third gets -1.
        if (j == structList.Count - 1) {
         seStruc.Length = -1;
        }
        seStruc.ModelDeckSegmentId = UpsertModelDeckSegment(seStruc);
        structList[j] = seStruc;
        break;
       case RecordStatus.Change:
        // A changed segment keeps its own ModelDeckId unless it has none yet (zero or less).
        if (seStruc.ModelDeckId <= 0) {
         seStruc.ModelDeckId = struc.ModelDeckId;
        }
        if (j == structList.Count - 1) {
         seStruc.Length = -1;
        }
        UpsertModelDeckSegment(seStruc);
        structList[j] = seStruc;
        break;
       case RecordStatus.Delete:
        DeleteSegmentsbyPk(seStruc);
        break;
      }
     }
    }
    catch (Exception exc) {
     // Marks the transaction as failed and rethrows with the message only, not the original
     // exception.
     PhdAdoClass.TransactionError = true;
     throw new Exception(exc.Message);
    }

   }
  }

  /// <summary>
  /// Saves one deck. A Clean deck is upserted only when its StartDate is marked changed, and then
  /// its segments are written. Insert and Change upsert the deck and then its segments; Delete
  /// removes the deck row by id and does not touch segments here. Returns struc with any new id.
  /// </summary>
  public override ModelDeckEditorStruc setById(ModelDeckEditorStruc struc) {
   bool flag = false;

   lock (lockObj) {
    try {
     flag = OpenConn(true);
     switch (struc.Status) {
      case RecordStatus.Clean:
       CheckDates(struc);
       setAllSegments(struc);
       break;
      case RecordStatus.Insert:
       struc.ModelDeckId = UpsertTable(ref struc, PhdAdoClass);
       setAllSegments(struc);
       break;
      case RecordStatus.Change:
       UpsertTable(ref struc, PhdAdoClass);
       setAllSegments(struc);
       break;
      case RecordStatus.Delete:
       deleteByPk(struc);
       break;
     }
    }
    catch (Exception exc) {
     PhdAdoClass.TransactionError = true;
     throw new Exception(exc.Message);
    }
    finally {
     CloseConn(flag, true);
    }
   }

   return struc;
  }

  /// <summary>
  /// Works like setById(struc) but runs on the caller's adapter, swapping it into PhdAdoClass for
  /// the call and restoring the previous one in finally. CorpStaticVarId reaches the upsert only
  /// for inserts, where a positive value selects the CorpStaticVariable deck type.
  /// </summary>
  public ModelDeckEditorStruc setById(int CorpStaticVarId, ModelDeckEditorStruc struc, IPhdAdo ado) {
   bool flag = false;
   IPhdAdo phdAdo = PhdAdoClass;
   PhdAdoClass = ado;

   lock (lockObj) {
    try {
     flag = OpenConn(true);
     switch (struc.Status) {
      case RecordStatus.Clean:
       CheckDates(struc);
       setAllSegments(struc);
       break;
      case RecordStatus.Insert:
       struc.ModelDeckId = UpsertTable(ref struc, PhdAdoClass, CorpStaticVarId);
       setAllSegments(struc);
       break;
      case RecordStatus.Change:
       UpsertTable(ref struc, PhdAdoClass);
       setAllSegments(struc);
       break;
      case RecordStatus.Delete:
       deleteByPk(struc);
       break;
     }
    }
    catch (Exception exc) {
     PhdAdoClass.TransactionError = true;
     throw new Exception("Unable to update the Model Deck record.", exc);
    }
    finally {
     CloseConn(flag, true);
     PhdAdoClass = phdAdo;
    }
   }
   return struc;
  }

  /// <summary>
  /// Upserts a clean deck when its StartDate link is marked changed, setting the deck's status to
  /// Change first; a null StartDate skips this.
  /// </summary>
  void CheckDates(ModelDeckEditorStruc struc) {
   if ((struc.StartDate != null) && (struc.StartDate.Status == RecordStatus.Change)) {
    struc.Status = RecordStatus.Change;
    UpsertTable(ref struc, PhdAdoClass);
   }
  }

  /// <summary>
  /// Removes only the Model.Deck row with this deck's id.
  /// </summary>
  void deleteByPk(ModelDeckEditorStruc struc) {
   PhdAdoClass.clearParameters();

   PhdAdoClass.AddInputParameter<int>("inModelDeckId", struc.ModelDeckId);

   PhdAdoClass.CmdType = CommandType.Text;
   PhdAdoClass.CmdText = @"delete from Model.Deck where (ModelDeckId = @inModelDeckId);";

   try {
    PhdAdoClass.ExecuteNonQuery();
   }
   catch (Exception exc) {
    throw new Exception(exc.Message);
   }
  }

  /// <summary>
  /// Removes the single Model.DeckSegment row with this segment's id.
  /// </summary>
  void DeleteSegmentsbyPk(ModelDeckSegmentEditorStruc struc) {
   PhdAdoClass.clearParameters();

   PhdAdoClass.AddInputParameter<int>("inModelSegmentDeckId", struc.ModelDeckSegmentId);

   PhdAdoClass.CmdType = CommandType.Text;
   PhdAdoClass.CmdText = @"delete from Model.DeckSegment where (ModelDeckSegmentId = @inModelSegmentDeckId);";

   try {
    PhdAdoClass.ExecuteNonQuery();
   }
   catch (Exception exc) {
    throw new Exception(exc.Message);
   }
  }

  /// <summary>
  /// Loads the deck upsert parameters on phdAdo after clearing the old ones. StartDate must not be
  /// null, because its link fields are read. The output parameter outAutoId is added last, which
  /// UpsertTable relies on when it passes the last parameter index.
  /// </summary>
  private void SetupUpdate(ModelDeckEditorStruc struc, IPhdAdo phdAdo, ModelDeckTypeEnum fromId = ModelDeckTypeEnum.None, int corpStaticVarId = 0) {
   phdAdo.clearParameters();

   phdAdo.AddInputParameter<int>("inModelDeckId", struc.ModelDeckId);
   phdAdo.AddInputParameter<bool>("inIsPublished", struc.IsPublished);
   if (struc.Action == Deck_ActionsEnum.None) {
    struc.Action = Deck_ActionsEnum.None;
   }
   phdAdo.AddInputParameter<int>("inAction", (int)struc.Action);
   phdAdo.AddInputParameter<double>("inCapValue", struc.CapValue);
   phdAdo.AddInputParameter<bool>("inDoNotApplyCap", struc.DoNotApplyCap);
   phdAdo.AddInputParameter<int>("inCorpQualifierTypeId", struc.CorpQualifierTypeId);

    phdAdo.AddInputParameter<int>("inLinkDateId", struc.StartDate.LinkDateId);
   phdAdo.AddInputParameter<int>("inCaseCaseId", struc.StartDate.CaseCaseId);
   phdAdo.AddInputParameter<DateTime>("inLinkDate", struc.StartDate.LinkDate);
   // A link type of None is stored as Link_Hard.
   if (struc.StartDate.LinkType == Link_DatesEnum.None) {
    phdAdo.AddInputParameter<int>("inLinkType", (int)Link_DatesEnum.Link_Hard);
   }
   else {
    phdAdo.AddInputParameter<int>("inLinkType", (int)struc.StartDate.LinkType);
   }
   phdAdo.AddInputParameter<int>("inOffset", struc.StartDate.Offset);
   phdAdo.AddInputParameter<int>("inProductId", struc.StartDate.ProductId);
   phdAdo.AddInputParameter<int>("inLinkSegment", struc.StartDate.LinkSegment);
   phdAdo.AddInputParameter<double>("inCumVal", struc.StartDate.CumVal);

   phdAdo.AddOutputParameter<int>("outAutoId");
  }

  /// <summary>
  /// Upserts one segment through dbo.Upsert_ModelDeckSegment and returns the id from outAutoId, the
  /// last parameter added; the Clean status is set on this method's own parameter.
  /// </summary>
  int UpsertModelDeckSegment(ModelDeckSegmentEditorStruc struc) {
   PhdAdoClass.clearParameters();

   PhdAdoClass.AddInputParameter<int>("inModelDeckSegmentId", struc.ModelDeckSegmentId);
   PhdAdoClass.AddInputParameter<int>("inModelDeckId", struc.ModelDeckId);
   PhdAdoClass.AddInputParameter<int>("inSequence", struc.Sequence);
   PhdAdoClass.AddInputParameter<int>("inLength", struc.Length);
   PhdAdoClass.AddInputParameter<double>("inSegmentValue", struc.SegmentValue);
   
   PhdAdoClass.AddOutputParameter<int>("outAutoId");
   int autoId = PhdAdoClass.ExecuteNonQueryOut("dbo.Upsert_ModelDeckSegment", CommandType.StoredProcedure, PhdAdoClass.Command.Parameters.Count - 1);

   struc.Status = RecordStatus.Clean;
   return autoId;
  }

  /// <summary>
  /// A positive staticVarId selects CorpStaticVariable for SetupUpdate. Zero or a negative value selects
  /// None.
  /// </summary>
  int UpsertTable(ref ModelDeckEditorStruc struc, IPhdAdo phdAdo, Int32 staticVarId = 0) {
   // Runs dbo.Upsert_ModelDeckEditor on phdAdo, taking the output index from PhdAdoClass's
   // parameter count, which is the same adapter in every call here. It returns the id from
   // outAutoId and marks struc Clean through ref.
   if (staticVarId <= 0) {
    SetupUpdate(struc, phdAdo, ModelDeckTypeEnum.None, staticVarId);
   }
   else {
    SetupUpdate(struc, phdAdo, ModelDeckTypeEnum.CorpStaticVariable, staticVarId);
   }
   int autoId = phdAdo.ExecuteNonQueryOut("dbo.Upsert_ModelDeckEditor", CommandType.StoredProcedure, PhdAdoClass.Command.Parameters.Count - 1);

   struc.Status = RecordStatus.Clean;
   return autoId;
  }

  /// <summary>
  /// Builds the query for published decks in a set of qualifier types by joining their values as
  /// text; types with values 2 and 5 become "2, 5" for dbo.DelimitedSplit. Ordering by label and
  /// then Sequence lists each deck's segments in order.
  /// </summary>
  void PrepRead(List<CorpQualifierTypeEnum> qualTypes) {
   StringBuilder type1 = new StringBuilder();
   PhdAdoClass.clearParameters();
   PhdAdoClass.CmdType = CommandType.Text;
   for (int i = 0; i < qualTypes.Count; i++) {
    if (type1.Length > 0) {
     type1.Append(", ");
    }
    type1.Append(Convert.ToInt32(qualTypes[i]).ToString());
   }
   PhdAdoClass.AddInputParameter<string>("inQualTypes", type1.ToString());
   PhdAdoClass.CmdText = @"select md.modelDeckId, md.isPublished, md.label [md_label], md.corpProductId,
                 md.action, ld.LinkDate [StartDate], md.capValue, md.doNotApplyCap,
                 md.corpQualifierTypeId,
                 ld.LinkDateId, ld.CumVal, ld.CaseCaseId, ld.LinkSegment,
                 ld.LinkType, ld.Offset, ld.ProductId,
                 cp.label [productLabel], qt.label [QualifierTypeLabel],
                 mds.ModelDeckSegmentId, mds.Sequence, mds.Length, 
                 mds.SegmentValue, mds.CustomInterest
          from Model.Deck md
          left outer join Model.DeckSegment mds on 
            mds.ModelDeckId = md.ModelDeckId
          inner join corp.LinkDate ld on 
            ld.LinkDateId = md.LinkDateId  
          inner join Corp.product cp on 
            cp.CorpProductId = md.CorpProductId
          inner join Corp.QualifierType qt on 
            qt.CorpQualifierTypeId = md.CorpQualifierTypeId
          inner join dbo.DelimitedSplit(@inQualTypes, ',') ds on 
            ds.Item = md.CorpQualifierTypeId  
          where (md.IsPublished = 1) 
          order by md.IsPublished, md.CorpQualifierTypeId, md.Label, mds.Sequence";

  }

  /// <summary>
  /// Builds the query for all decks, published or not, whose qualifier type equals qualType; the
  /// left join keeps decks that have no segments.
  /// </summary>
  void PrepRead(CorpQualifierTypeEnum qualType) {
   PhdAdoClass.clearParameters();

   PhdAdoClass.CmdType = CommandType.Text;
   PhdAdoClass.AddInputParameter<int>("inQualType", (int)qualType);

   PhdAdoClass.CmdText = @"select md.modelDeckId, md.isPublished, md.label [md_label], md.corpProductId,
                 md.action, ld.LinkDate [StartDate], md.capValue, md.doNotApplyCap,
                 md.corpQualifierTypeId,
                 ld.LinkDateId, ld.CumVal, ld.CaseCaseId, ld.LinkSegment,
                 ld.LinkType, ld.Offset, ld.ProductId,
                 cp.label [productLabel], qt.label [QualifierTypeLabel],
                 mds.ModelDeckSegmentId, mds.Sequence, mds.Length, 
                 mds.SegmentValue, mds.CustomInterest
          from Model.Deck md
          left outer join Model.DeckSegment mds on 
            mds.ModelDeckId = md.ModelDeckId
          inner join corp.LinkDate ld on 
            ld.LinkDateId = md.LinkDateId  
          inner join Corp.product cp on 
            cp.CorpProductId = md.CorpProductId
          inner join Corp.QualifierType qt on 
            qt.CorpQualifierTypeId = @inQualType
          where (md.CorpQualifierTypeId = @inQualType)
          order by md.IsPublished, md.CorpQualifierTypeId, md.Label, mds.Sequence";
  }

   /// <summary>
   /// Sets the published-deck query on ado or, when none is given, on PhdAdoClass; a non-empty
   /// label narrows it to that label. Unlike the other reads it has no ORDER BY and adds the
   /// IsEnergy column.
   /// </summary>
   void PrepRead(string inLabel = "", IPhdAdo ado = null) {

    IPhdAdo lAdo = PhdAdoClass;
    if (ado != null) {
     lAdo = ado;
    }

    string aLabel = @"select md.modelDeckId, md.isPublished, md.label [md_Label], md.corpProductId,
                 md.action, ld.LinkDate [StartDate], md.capValue, md.doNotApplyCap,
                 md.corpQualifierTypeId,
                 ld.LinkDateId, ld.CumVal, ld.CaseCaseId, ld.LinkSegment,
                 ld.LinkType, ld.Offset, ld.ProductId,
                 cp.label [productLabel], qt.label [QualifierTypeLabel],
                 mds.ModelDeckSegmentId, mds.Sequence, mds.Length, 
                 mds.SegmentValue, mds.CustomInterest,
                 md.IsEnergy
          from Model.Deck md
          inner join corp.LinkDate ld on 
            ld.LinkDateId = md.LinkDateId
          left outer join Model.DeckSegment mds on 
            mds.ModelDeckId = md.ModelDeckId
          inner join Corp.product cp on 
            cp.CorpProductId = md.CorpProductId
          inner join Corp.QualifierType qt on 
            qt.CorpQualifierTypeId = md.CorpQualifierTypeId ";

    lAdo.clearParameters();

    lAdo.CmdType = CommandType.Text;
    // An empty label, the default, reads every published deck.
    if (inLabel != string.Empty) {
     lAdo.CmdText = aLabel + @" where (md.IsPublished = 1 and md.Label = @inLabel);";
     lAdo.AddInputParameter<Boolean>("inIsPublished", true);
     lAdo.AddInputParameter<string>("inLabel", inLabel);

    }
    else {
     lAdo.CmdText = aLabel + @" where (md.IsPublished = 1);";
    }
   }

   /// <summary>
   /// Sets on ado a query for one deck by id. It takes the label from Model.Attributes ('' when
   /// there is none), uses 0 as product id and has no product or qualifier-type label columns.
   /// Because corp.LinkDate is inner-joined, a deck without a link-date row returns nothing.
   /// </summary>
   void PrepReadForTemp(IPhdAdo ado, int id) {

    string tmp = @"select md.modelDeckId, md.isPublished, ISNULL(ma.Label,'') [md_label], 0 [corpProductId],
                 md.action, ld.LinkDate [StartDate], md.capValue, md.doNotApplyCap,
                 md.corpQualifierTypeId,
                 ld.LinkDateId, ld.CumVal, ld.CaseCaseId, ld.LinkSegment,
                 ld.LinkType, ld.Offset, ld.ProductId,
                 mds.ModelDeckSegmentId, mds.Sequence, mds.Length, 
                 mds.SegmentValue
          from Model.Deck md
          inner join corp.LinkDate ld on 
            ld.LinkDateId = md.LinkDateId		
		  left outer join Model.Attributes ma on
			ma.ModelDeckId = md.ModelDeckId
          left outer join Model.DeckSegment mds on 
            mds.ModelDeckId = md.ModelDeckId
          where md.ModelDeckId = @inId; ";
    ado.clearParameters();

    ado.CmdType = CommandType.Text;
    ado.AddInputParameter<int>("inId", id);

    ado.CmdText = tmp;
   }

   /// <summary>
   /// Runs the prepared command on ado or PhdAdoClass and turns its rows into decks in workList. A
   /// new deck starts whenever modelDeckId differs from the previous row's, and each row with a
   /// positive segment id adds a segment to the current deck. Rows (deck 7, seg 1), (7, seg 2), (9,
   /// seg 3) give deck 7 with two segments and deck 9 with one.
   /// </summary>
   void ReadRows(  
    IPhdAdo ado = null) {
    IPhdAdo a;
    int prevId = 0, odId;
    Boolean doRead = false;
    phdBaseListCl<ModelDeckSegmentEditorStruc> pdsList = null;

    if (ado == null) {
     a = PhdAdoClass;
    }
    else {
     a = ado;
    }

    a.ExecuteReader();
    // Ordinals are looked up after ExecuteReader because each query has its own column layout.
    PrimeOrdinals(a);
    doRead = a.Read();
    while (doRead) {
     odId = a.GetInt32(modelDeckIdPos);

     if (odId != prevId) {

      fillWorkStruct(a);
      workList.AddFromRead(workStruct);
      prevId = odId;
      // pdsList keeps the Segments list of the deck just started, so later rows for that deck add
      // to it.
      pdsList = workStruct.Segments;
     }

     int segId = a.GetInt32(ModelDeckSegmentIdPos);
     // Only positive segment ids become segments, so a deck whose rows give no such id keeps an
     // empty list.
     if (segId > 0) {
      ModelDeckSegmentEditorStruc mdes = FillSegmentStruc(segId, workStruct.ModelDeckId, a);
      pdsList.Add(mdes);
     }

     doRead = a.Read();
    }
   }

   /// <summary>
   /// Builds a new workStruct from the current row. When ado is given, it is swapped into
   /// PhdAdoClass for the reads, and the old adapter is put back at the end.
   /// </summary>
   protected void fillWorkStruct(
    IPhdAdo ado = null) {
    IPhdAdo a = PhdAdoClass;
    if (ado != null) {
     PhdAdoClass = ado;
    }

    workStruct = new ModelDeckEditorStruc();

    workStruct.ModelDeckId = PhdAdoClass.GetInt32(modelDeckIdPos);
    workStruct.IsPublished = PhdAdoClass.GetBoolean(isPublishedPos);
    workStruct.Label = PhdAdoClass.GetString(labelPos).Trim();
    workStruct.CorpProductId = PhdAdoClass.GetInt32(corpProductIdPos);
    workStruct.Action = (Deck_ActionsEnum)PhdAdoClass.GetInt32(actionPos);
    workStruct.CapValue = PhdAdoClass.GetDouble(capValuePos);
    workStruct.DoNotApplyCap = PhdAdoClass.GetBoolean(doNotApplyCapPos);
    workStruct.CorpQualifierTypeId = PhdAdoClass.GetInt32(corpQualifierTypeIdPos);
    workStruct.DeckTypeLabel = string.Empty;
    workStruct.Segments = new phdBaseListCl<ModelDeckSegmentEditorStruc>();
    workStruct.StartDate = new CorpLinkDateStruc();
    // LinkDateId has no ordinal of its own and is read one column after corpQualifierTypeId; every
    // select list here puts ld.LinkDateId right after md.corpQualifierTypeId.
    workStruct.StartDate.LinkDateId = PhdAdoClass.GetInt32(corpQualifierTypeIdPos + 1);
    workStruct.StartDate.LinkDate = PhdAdoClass.GetDateTime(startDatePos);
    workStruct.StartDate.CumVal = PhdAdoClass.GetDouble(CumValPos);
    workStruct.StartDate.CaseCaseId = PhdAdoClass.GetInt32(CaseCaseIdPos);
    workStruct.StartDate.LinkSegment = PhdAdoClass.GetInt32(LinkSegmentPos);
    workStruct.StartDate.LinkType = (Link_DatesEnum)PhdAdoClass.GetInt32(LinkTypePos);
    workStruct.StartDate.Offset = PhdAdoClass.GetInt32(OffsetPos);
    workStruct.StartDate.ProductId = PhdAdoClass.GetInt32(ProductIdPos);
 
    PhdAdoClass = a;
   }

   /// <summary>
   /// Builds one segment for deck mdId from the current row, using the same temporary adapter swap
   /// as fillWorkStruct.
   /// </summary>
   ModelDeckSegmentEditorStruc FillSegmentStruc( 
    int id, int mdId,
    IPhdAdo ado = null) {
    IPhdAdo a = PhdAdoClass;
    ModelDeckSegmentEditorStruc mdes = new ModelDeckSegmentEditorStruc();

    if (ado != null) {
     PhdAdoClass = ado;
    }
    mdes = new ModelDeckSegmentEditorStruc();
    mdes.ModelDeckSegmentId = id;
    mdes.ModelDeckId = mdId;
    mdes.Sequence = PhdAdoClass.GetInt32(SequencePos);
    mdes.Length = PhdAdoClass.GetInt32(LengthPos);
    mdes.SegmentValue = PhdAdoClass.GetDouble(SegmentValuePos);

    PhdAdoClass = a;
    return mdes;
   }

   /// <summary>
   /// Sets the table id and name, builds the DataTable schema and creates seqGenerator with -1, -1;
   /// both constructors call it.
   /// </summary>
   void setupSqlStatements() {
    TableId = TableIdCl.TableId("Model.Deck");
    TableName = "Model.Deck";
    
    buildTableSchema();

    seqGenerator = new SequenceGenerator(-1, -1);
   }

   /// <summary>
   /// Each list add, change or delete notification is fired as a ModelDeckEditor event and marks
   /// workList dirty.
   /// </summary>
   protected override void ListAddEventHandler(Object sender, ModelDeckEditorStruc data) {
    PhdDbEventArgs<ModelDeckEditorStruc> e = new PhdDbEventArgs<ModelDeckEditorStruc>(data, "ModelDeckEditorList");
    evMgr.Fire<ModelDeckEditorEvEnum, PhdDbEventArgs<ModelDeckEditorStruc>>(ModelDeckEditorEvEnum.ModelDeckEditorListAdded, this, e);
    workList.ListDirty = true;
   }

   protected override void ListChangeEventHandler(Object sender, ModelDeckEditorStruc data) {
    PhdDbEventArgs<ModelDeckEditorStruc> e = new PhdDbEventArgs<ModelDeckEditorStruc>(data, "ModelDeckEditorList");
    evMgr.Fire<ModelDeckEditorEvEnum, PhdDbEventArgs<ModelDeckEditorStruc>>(ModelDeckEditorEvEnum.ModelDeckEditorListChanged, this, e);
    // A deck changed to Delete is copied to the deleted list, which DeleteByPk reads on the next
    // setAll.
    if (data.Status == RecordStatus.Delete) {
     WorkList.saveToDeleted(data);
    }
    workList.ListDirty = true;
   }

   protected override void ListDeleteEventHandler(Object sender, ModelDeckEditorStruc data) {
    PhdDbEventArgs<ModelDeckEditorStruc> e = new PhdDbEventArgs<ModelDeckEditorStruc>(data, "ModelDeckEditorList");
    evMgr.Fire<ModelDeckEditorEvEnum, PhdDbEventArgs<ModelDeckEditorStruc>>(ModelDeckEditorEvEnum.ModelDeckEditorListDeleted, this, e);
    workList.ListDirty = true;
   }

   /// <summary>
   /// Defines the ModelDeck DataTable columns; only ModelDeckId gets true as the third argument.
   /// </summary>
   protected void buildTableSchema() {

    createDataTable("ModelDeck"           );
    buildTableSchema("ModelDeckId", "int", true);
    buildTableSchema("Protection", "bool");
    buildTableSchema("Label", "string");
    buildTableSchema("CorpProductId", "int");
    buildTableSchema("Action", "int");
    buildTableSchema(startDateLbl, "DateTime");
    buildTableSchema("CapValue", "double");
    buildTableSchema("DoNotApplyCap", "bool");
    buildTableSchema("CorpQualifierTypeId", "int");
    buildTableSchema("RowAction", "int");
   }

   /// <summary>
   /// Looks up every column ordinal on ado or, when it is null, on PhdAdoClass. The product and
   /// qualifier-type label ordinals are looked up only when no adapter is passed; those two columns
   /// are absent from the query PrepReadForTemp builds.
   /// </summary>
   void PrimeOrdinals(IPhdAdo ado = null) {
    IPhdAdo a;
    if (ado != null) {
     a = ado;
    }
    else {
     a = PhdAdoClass;
    }

    modelDeckIdPos = a.GetOrdinal(modelDeckIdLbl);
    isPublishedPos = a.GetOrdinal(isPublishedLbl);
    labelPos = a.GetOrdinal(labelLbl);
    corpProductIdPos = a.GetOrdinal(corpProductIdLbl);
    actionPos = a.GetOrdinal(actionLbl);
    startDatePos = a.GetOrdinal(startDateLbl);
    capValuePos = a.GetOrdinal(capValueLbl);
    doNotApplyCapPos = a.GetOrdinal(doNotApplyCapLbl);
    corpQualifierTypeIdPos = a.GetOrdinal(corpQualifierTypeIdLbl);
    if (ado == null) {
     ProductLabelPos = a.GetOrdinal(ProductLabelLbl);
     QualifierTypeLabelPos = a.GetOrdinal(QualifierTypeLabelLbl);
    }
    ModelDeckSegmentIdPos = a.GetOrdinal(ModelDeckSegmentIdLbl);
    SequencePos = a.GetOrdinal(SequenceLbl);
    LengthPos = a.GetOrdinal(LengthLbl);
    SegmentValuePos = a.GetOrdinal(SegmentValueLbl);
    CumValPos = a.GetOrdinal(CumValLbl);
    CaseCaseIdPos = a.GetOrdinal(CaseCaseIdLbl);
    LinkSegmentPos = a.GetOrdinal(LinkSegmentLbl);
    LinkTypePos = a.GetOrdinal(LinkTypeLbl);
    OffsetPos = a.GetOrdinal(OffsetLbl);
    ProductIdPos = a.GetOrdinal(ProductIdLbl);
   }

  }
 }
