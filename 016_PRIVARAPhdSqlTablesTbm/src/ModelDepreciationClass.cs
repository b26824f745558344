/*
 * Reads and writes depreciation models, each a parent row with a list of year/value segments,
 * between the database and an in-memory work list. Reads run a stored procedure whose rows repeat
 * the parent columns beside one segment each, and these rows are folded back into one struct per
 * parent. Saves copy a model and its changed segments into two DataTables and pass both as table
 * parameters to one upsert procedure, then mark what was sent as Clean. AddModel picks the next
 * free "New Model" label inside a transaction and saves through the same path, under a lock on the
 * shared instance. Read methods share PhdAdoClass, so each one sets its parameters and command
 * text just before it opens the connection and executes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
namespace PRIVARA.PhdSql.Tables.Tbm {

  /// <summary>
  /// Shared table accessor for the Model.Depreciation data, built on the generic base table that
  /// holds workList, workStruct and the ADO wrapper used by every method here.
  /// </summary>
  public class ModelDepreciationClass : phdSqlBaseTable<ModelDepreciationStruc> {
    //**********************************************************************
    //* Singleton instance setup and methods
    //**********************************************************************
    static readonly ModelDepreciationClass instance = new ModelDepreciationClass();
    /// <summary>
    /// Process-wide instance built by the internal parameterless constructor, so it uses the base
    /// class's default DAL label.
    /// </summary>
    public static ModelDepreciationClass ModelDepreciationClassInstance => instance;
    /// <summary>
    /// Builds a separate instance bound to the given DAL label, with its own work list and lock
    /// rather than the shared singleton's.
    /// </summary>
    public static ModelDepreciationClass ModelDepreciationClassNewInstance (string dalLabel) => new ModelDepreciationClass (dalLabel);

    /// <summary>
    /// Reused between saves: CreateTables builds the columns once and afterwards only clears the
    /// rows, so each save sends just the rows of the current model.
    /// </summary>
    DataTable deprTable;
    DataTable segmentsTable;
    /// <summary>
    /// Lazily filled cache of convention id/label pairs, loaded through the DeprConventions getter.
    /// </summary>
    List<LabelDeprConvention> deprConventions;
    public List<LabelDeprConvention> DeprConventions {
      get {
        if (deprConventions == null) { deprConventions = new List<LabelDeprConvention>(); }
        // An empty list triggers the load, so if the query returns no conventions, every later get
        // queries the database again.
        if (deprConventions.Count <= 0) { LoadDeprLabels(); }
        return deprConventions;
      }
    }
    //**********************************************************************

    // Use of objLock replaces the Monitor.Enter/Exit with more explicit code.
    //  SetById is the only place where locking is needed...
    object lockObj;

    /// <summary>
    /// Created in setupSqlStatements with (-1, -1) as its constructor arguments.
    /// </summary>
    public SequenceGenerator seqGenerator; //Used to generate new ID values for new records to be saved

    public ModelDepreciationClass (int iVal) {
    }
    // internal to force use of the singleton instance
    internal ModelDepreciationClass () {
      setupSqlStatements ();
      lockObj = new object ();
    }
    internal ModelDepreciationClass (string dalLabel) : base (dalLabel) {
      setupSqlStatements ();
      lockObj = new object();
    }

    //**********************************************************************
    //* Public Read Methods
    //**********************************************************************
    public override phdBaseListCl<ModelDepreciationStruc> getAll () {
      bool closeConn = false;
      PrepRead ();
      // Clear runs before the read so the list holds only this query's rows; PrepRead has already
      // set up the command, and ReadRows appends the grouped results.
      Clear();
      try {
       closeConn = OpenConn (withTrans: false);
        ReadRows ();
      }
      catch (Exception ex) {
        throw new Exception ("Unable to read the Model.Depreciation table.", ex);
      }
      finally {
        CloseConn (closeConn, false);
      }
      return workList;
    }
    /// <summary>
    /// Same flow as getAll, but the read passes the method id as inId, so the list is replaced with
    /// the models for that depreciation method.
    /// </summary>
    public phdBaseListCl<ModelDepreciationStruc> getByFk (int mdMethodsId) {
      bool closeConn = false;
      PrepRead (mdMethodsId);
      Clear();
      try {
       closeConn = OpenConn (withTrans: false);
        ReadRows ();
      }
      catch (Exception ex) {
        throw new Exception ("Unable to read the Model.Depreciation table.", ex);
      }
      finally {
         CloseConn(closeConn, false);
      }
      return workList;
    }
    /// <summary>
    /// Convenience overload that reads by the foreign key taken from a methods struct.
    /// </summary>
    public phdBaseListCl<ModelDepreciationStruc> getByFk (ModelDepreciationMethodsStruc pStruc) => getByFk (pStruc.ModelDepreciationMethodsId);

    public ModelDepreciationStruc getByLabel (ModelDepreciationStruc struc) => getByLabel (struc.Label);
    /// <summary>
    /// Looks in the cached list first and reads the database only on a miss; a label that is still
    /// missing after the read returns a cleared struct, not null.
    /// </summary>
    public ModelDepreciationStruc getByLabel (string inLabel) {
      ModelDepreciationStruc retval = new ModelDepreciationStruc ();
      bool closeConn = false;
      retval.Label = inLabel;
      // BinarySearch compares through the struct's own ordering with only Label filled in, so the
      // list has to be sorted in that order already for the cached lookup to work.
      int idx = workList.BinarySearch (retval);
      if (idx >= 0) {
        retval = workList[idx];
      }
      else {
        // Unlike getAll, the list is not cleared here, so the rows read for this label are
        // appended to what is already cached.
        PrepRead (inLabel);
        try {
         closeConn = OpenConn (withTrans: false);
          ReadRows ();
        }
        catch (Exception ex) {
          throw new Exception ("Unable to read the ModelDepreciation table.", ex);
        }
        finally {
          CloseConn (closeConn, false);
        }
        // The appended rows break the sort order, so the list is re-sorted before the second
        // search; Label is set again because retval is the same probe struct.
        workList.Sort ();
        retval.Label = inLabel;
        idx = workList.BinarySearch (retval);
        if (idx >= 0) {
          retval = workList[idx];
        }
        else {
          // Not found after the database read either: the probe is cleared and returned as an
          // empty struct.
          retval.Clear ();
        }
      }
      return retval;
    }

    /// <summary>
    /// Creates and saves a blank model with a unique "New Model" label, then adds it to the cached
    /// list.
    /// </summary>
    public ModelDepreciationStruc AddModel () {
      bool closeConn = false;
      List<string> existingNewList = new List<string> ();
      // The new model starts with an empty segment list, which setById walks when it saves.
      ModelDepreciationStruc retVal = new ModelDepreciationStruc { segmentList = new phdBaseListCl<ModelDepreciationSegmentStruc> () };
      int newCnt = 0;
      PhdAdoClass.clearParameters ();
      PhdAdoClass.CmdType = CommandType.Text;
      // Collects every existing label that starts with "New Model" so the numeric suffix of the
      // new one can be chosen above all of them.
      PhdAdoClass.CmdText = @"  select md.Label
            from Model.Depreciation md
            where md.Label like 'New Model%'
            order by md.ModelDepreciationId; ";
      try {
         closeConn = OpenConn(withTrans: true);
        PhdAdoClass.ExecuteReader ();
        while (PhdAdoClass.Read ()) {
          existingNewList.Add (PhdAdoClass.GetString (0).Trim ());
        }
        PhdAdoClass.CloseReader ();
        int tempNum;
        // A bare "New Model" (9 characters) forces at least 1; a longer label is parsed from
        // position 9 onward, and the count moves one past the highest number found. For example,
        // labels "New Model" and "New Model 2" give 1, then 3, so the result is "New Model 3".
        for (int i = 0; i < existingNewList.Count; i++) {
          if (existingNewList[i].Length <= 9) {
            if (newCnt < 1) { newCnt = 1; }
          }
          else {
            // Substring(9) keeps the space before the number, which int.TryParse accepts as
            // leading white space; a suffix such as "ing" fails to parse and is ignored.
            if (int.TryParse (existingNewList[i].Substring(9), out tempNum)) {
              if (tempNum >= newCnt) { newCnt = tempNum + 1; }
            }
          }
        }
        // With no matching labels the count stays 0 and the plain label "New Model" is used.
        if (newCnt > 0) retVal.Label = "New Model " + newCnt.ToString ();
        else retVal.Label = "New Model";
        retVal.ModelDepreciationMethodsId = 1;
        retVal.ModelsDepreciationId = -1; // Forces Save method to update the records autoId field
        retVal.Status = RecordStatus.Insert;
        // setById opens its own connection call while this transaction is open, sends the Insert
        // row, and stores the returned identity in ModelsDepreciationId when it is positive.
        retVal = setById (retVal);
        retVal.Status = RecordStatus.Clean;
        workList.Add (retVal);
      }
      catch (Exception ex) {
        // Flags the error on the shared ADO object before rethrowing, so the finally block closes
        // the transaction connection with the failure already recorded.
        PhdAdoClass.TransactionError = true;
        throw new Exception("Unable to add a New Model.", ex);
      }
      finally {
        CloseConn(closeConn, true);
      }
      return retVal;
    }

    //***********************************************************************
    // Generic updating support.
    //***********************************************************************
    public override void setAll () {
      // Saves each cached model in list order; each call takes the lock and connection itself, and
      // a model with nothing changed sends no rows.
      for (int idx = 0; idx < workList.Count; idx++) {
        setById (workList[idx]);
      }
    }

    /// <summary>
    /// Runs the merge procedure with whatever parameters are still on PhdAdoClass and returns the
    /// ExecuteNonQuery result.
    /// </summary>
    public int Add_CorpModelDepreciation() {
      OpenConn (withTrans: false);
      PhdAdoClass.CmdText = "PhdMerge.Corp_UpsertModelDepreciation";
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      return PhdAdoClass.ExecuteNonQuery ();
    }

    //***********************************************************************
    // Regular Record specific updating support.
    //***********************************************************************
    public override ModelDepreciationStruc setById(ModelDepreciationStruc struc) {
      bool closeConn = false;
      int modelsDepreciationId = -5;
      // The whole save runs under lockObj, so concurrent saves on the shared instance cannot
      // interleave their use of the reused DataTables and the shared ADO command.
      lock (lockObj) {
        try {
          closeConn = OpenConn(withTrans: false);
          PhdAdoClass.CmdType = CommandType.StoredProcedure;
          PhdAdoClass.CmdText = "Model.upsert_depreciation";
          // Fills deprTable with the parent row and segmentsTable with only the changed segments,
          // replacing any rows left from an earlier save.
          FillTables (struc);
          int id = deprTable.Columns.IndexOf("ModelDepreciationId");
          int act = deprTable.Columns.IndexOf("RowAction");
          // No parent row means neither the model nor any segment changed, so the procedure is not
          // called and the struct's status is left as it was.
          if (deprTable.Rows.Count > 0) {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddTableParameterByType("inTable", "Model.DepreciationType", deprTable);
            PhdAdoClass.AddTableParameterByType ("inSegTable", "Model.DepreciationSegmentType", segmentsTable);
            // outAutoId is the third parameter added, which is why both calls below ask for the
            // output at index 2.
            PhdAdoClass.AddInOutputParameter<int> ("outAutoId", modelsDepreciationId);
            if (struc.Status == RecordStatus.Insert) {
              // Only an insert takes the returned id, and only a positive one; for updates the
              // output is ignored and the existing id is kept.
              modelsDepreciationId = PhdAdoClass.ExecuteNonQueryOut ("Model.upsert_depreciation", CommandType.StoredProcedure, 2);
              if (modelsDepreciationId > 0) {
                struc.ModelsDepreciationId = modelsDepreciationId;
              }
            } else {
              PhdAdoClass.ExecuteNonQueryOut ("Model.upsert_depreciation", CommandType.StoredProcedure, 2);
            }
            // The segments sent were saved too: deleted ones leave the list and the rest are Clean,
            // so a later save does not send them again.
            if (struc.Status != RecordStatus.Delete) {
              // Walks backwards so that removing a deleted segment does not shift the indices of
              // segments not yet visited.
              for (int i = struc.segmentList.Count - 1; i >= 0; i--) {
                if (struc.segmentList[i].Status == RecordStatus.Delete) { struc.segmentList.deleteElement(struc.segmentList[i]); }
                else { struc.segmentList[i].Status = RecordStatus.Clean; }
              }
            }
            struc.Status = RecordStatus.Clean;
          }
        }
        catch (Exception ex) {
          PhdAdoClass.TransactionError = true;
          throw new Exception(ex.Message);
        }
        finally {
          CloseConn(closeConn, false);
        }
      }
      return struc;
    }

    /// <summary>
    /// Builds the rows for one save: the parent row when the model itself changed, plus every
    /// changed segment.
    /// </summary>
    void FillTables (ModelDepreciationStruc struc) {
      CreateTables ();
      // A Clean model adds no parent row here, but the step below may still add one if segments
      // changed.
      if (struc.Status != RecordStatus.Clean) {
        AddDepreciationRow (struc);
      }
      // Only get the rows that have changed...
      if (struc.Status != RecordStatus.Delete) {
        // When only segments changed, a parent row carrying the Clean status as its RowAction is
        // still added, so the procedure always receives the parent with its segments. A model
        // marked Delete sends no segments.
        if ((fillSegementTable(struc)) && (deprTable.Rows.Count <= 0)) { AddDepreciationRow(struc); }
      }
    }

    /// <summary>
    /// Adds one row per non-Clean segment and returns true when at least one was added.
    /// </summary>
    bool fillSegementTable(ModelDepreciationStruc struc) {
      bool retVal = false;
      DataRow addRow;
      for (int i = 0; i<struc.segmentList.Count; i++) {
        if (struc.segmentList[i].Status != RecordStatus.Clean) {
          addRow = segmentsTable.NewRow();
          // New segments get a temporary negative id from their list position: index 0 becomes -1
          // and index 2 becomes -3, so each new row in one save has a distinct key.
          if (struc.segmentList[i].Status == RecordStatus.Insert) { addRow[0] = (i + 1) * -1; }
          else { addRow[0] = struc.segmentList[i].ModelDepreciationSegmentId; }
          // Links each segment to the parent's current id, which for a model not yet inserted is
          // still the -1 that AddModel sets.
          addRow[1] = struc.ModelsDepreciationId;
          addRow[2] = struc.segmentList[i].Year;
          addRow[3] = struc.segmentList[i].Value;
          addRow[4] = (int)struc.segmentList[i].Status;
          segmentsTable.Rows.Add(addRow);
          retVal = true;
        }
      }
      return retVal;
    }

    /// <summary>
    /// Column positions follow the order set in CreateTables; DoNotDelete is always sent as false,
    /// and the struct's status goes into RowAction as an int.
    /// </summary>
    void AddDepreciationRow (ModelDepreciationStruc struc) {
      DataRow dRow = deprTable.NewRow();
      dRow[0] = struc.ModelsDepreciationId;
      dRow[1] = struc.ModelDepreciationMethodsId;
      dRow[2] = struc.Label;
      dRow[3] = struc.Convention;
      dRow[4] = struc.RecoveryPeriod;
      dRow[5] = struc.AnnualPercent;
      dRow[6] = false;
      dRow[7] = struc.ConvertToStraightLine;
      dRow[8] = (int)struc.Status;
      deprTable.Rows.Add(dRow);
    }

    /// <summary>
    /// Column names, order and types have to match the columns the upsert procedure expects from
    /// its table parameters, because rows are filled by position.
    /// </summary>
    void CreateTables () {
      DataColumn dCol;
      if (deprTable == null) {
        deprTable = new DataTable();
        dCol = new DataColumn("ModelDepreciationId", Type.GetType("System.Int32"));
        deprTable.Columns.Add(dCol);
        dCol = new DataColumn("ModelDepreciationMethodsId", Type.GetType("System.Int32"));
        deprTable.Columns.Add(dCol);
        dCol = new DataColumn("Label", Type.GetType("System.String"));
        deprTable.Columns.Add(dCol);
        dCol = new DataColumn("Convention", Type.GetType("System.Int32"));
        deprTable.Columns.Add(dCol);
        dCol = new DataColumn("RecoveryPeriod", Type.GetType("System.Int32"));
        deprTable.Columns.Add(dCol);
        dCol = new DataColumn("AnnualPercent", Type.GetType("System.Double"));
        deprTable.Columns.Add(dCol);
        dCol = new DataColumn("DoNotDelete", Type.GetType("System.Boolean"));
        deprTable.Columns.Add(dCol);
        dCol = new DataColumn("ConvertToStraightLine", Type.GetType("System.Boolean"));
        deprTable.Columns.Add(dCol);
        dCol = new DataColumn("RowAction", Type.GetType("System.Int32"));
        deprTable.Columns.Add(dCol);
      }
      else {
        // Existing tables keep their columns and only lose their rows, so the columns are built
        // once per instance.
        deprTable.Rows.Clear();
      }
      if (segmentsTable == null) {
        segmentsTable = new DataTable();
        dCol = new DataColumn("ModelDepreciationSegmentId", Type.GetType("System.Int32"));
        segmentsTable.Columns.Add(dCol);
        dCol = new DataColumn("ModelDepreciationId", Type.GetType("System.Int32"));
        segmentsTable.Columns.Add(dCol);
        dCol = new DataColumn("year", Type.GetType("System.Int32"));
        segmentsTable.Columns.Add(dCol);
        dCol = new DataColumn("value", Type.GetType("System.Double"));
        segmentsTable.Columns.Add(dCol);
        dCol = new DataColumn("RowAction", Type.GetType("System.Int32"));
        segmentsTable.Columns.Add(dCol);
      } else { segmentsTable.Rows.Clear (); }
    }

    /// <summary>
    /// Deletes in one statement the models held in the deleted list and those still in the work
    /// list with Delete status, removing the latter from the cache as well.
    /// </summary>
    private void DeleteByPk() {
      StringBuilder IdList = new StringBuilder();
      // Ids are joined with ", ": a deleted-list id 5 and a work-list id 7 give "5, 7", which the
      // split function turns back into rows to join against.
      for (int i = 0; i < workList.DeletedList.Count; i++) {
        if (IdList.Length > 0) IdList.Append(", ");
        IdList.Append(workList.DeletedList[i].ModelsDepreciationId.ToString());
      }
      // Walks backwards so RemoveAt does not skip the item after each one removed.
      for (int i = workList.Count - 1; i >= 0; i--) {
        if (workList[i].Status == RecordStatus.Delete) {
          if (IdList.Length > 0) IdList.Append(", ");
          IdList.Append(workList[i].ModelsDepreciationId.ToString());
          workList.RemoveAt(i);
        }
      }
      // Nothing marked for deletion means no statement is run.
      if (IdList.Length > 0) {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.AddInputParameter<string>("idStr", IdList.ToString());
        PhdAdoClass.CmdText = @"delete from Model.Depreciation
          from Model.Depreciation t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.ModelDepreciationId; ";
        PhdAdoClass.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Binds every model field by name for the merge text in PhdSqlCode.UpsertStatement; outAutoId
    /// is added last.
    /// </summary>
    void SetupUpdate(ModelDepreciationStruc struc, IPhdAdo phdAdo) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int> ("inModelDepreciationId", struc.ModelsDepreciationId);
      phdAdo.AddInputParameter<int> ("inModelDepreciationMethodsId", struc.ModelDepreciationMethodsId);
      phdAdo.AddInputParameter<string> ("inLabel", struc.Label);
      phdAdo.AddInputParameter<int> ("inConvention", struc.Convention);
      phdAdo.AddInputParameter<int> ("inRecoveryPeriod", struc.RecoveryPeriod);
      phdAdo.AddInputParameter<double> ("inAnnualPercent", struc.AnnualPercent);
      phdAdo.AddInputParameter<bool> ("inDoNotDelete", struc.DoNotDelete);
      phdAdo.AddInputParameter<bool> ("inConvertToStraightLine", struc.ConvertToStraightLine);
      phdAdo.AddOutputParameter<int> ("outAutoId");
    }
    /// <summary>
    /// Runs the single-row merge on the given ADO object and marks the struct Clean once the call
    /// returns.
    /// </summary>
    int UpsertTable(ref ModelDepreciationStruc struc, IPhdAdo phdAdo) {
      int ans;
      SetupUpdate(struc, phdAdo);
      // Count - 1 is the index of outAutoId, the last parameter SetupUpdate adds; the merge sets
      // it to the new identity, or to -1 when no positive identity comes back, as on an update.
      ans = phdAdo.ExecuteNonQueryOut(PhdSqlCode.UpsertStatement, CommandType.Text, phdAdo.Command.Parameters.Count - 1);
      struc.Status = RecordStatus.Clean;
      return ans;
    }
    //**********************************************************************
    // SQL materials 
    //**********************************************************************
    void PrepRead (int pId) {
      // Foreign-key read: inId carries the method id and the label filter is empty.
      PhdAdoClass.clearParameters ();
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.AddInputParameter<int> ("inId", pId);
      PhdAdoClass.AddInputParameter<string> ("inLabel", "");
      PhdAdoClass.CmdText = "model.readModelDepreciation";
    }
    /// <summary>
    /// Read used by getAll, with -6 as inId and an empty label.
    /// </summary>
    void PrepRead () {
      PhdAdoClass.clearParameters ();
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.AddInputParameter<int> ("inId", -6);
      PhdAdoClass.AddInputParameter<string> ("inLabel", "");
      PhdAdoClass.CmdText = "model.readModelDepreciation";
    }
    /// <summary>
    /// Label read keeps the same -6 inId and passes the label to the procedure.
    /// </summary>
    void PrepRead (string inLabel) {
      PhdAdoClass.clearParameters ();
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.AddInputParameter<int> ("inId", -6);
      PhdAdoClass.AddInputParameter<string> ("inLabel", inLabel);
      PhdAdoClass.CmdText = "model.readModelDepreciation";
    }
    /// <summary>
    /// Folds the joined result set into models: a change in column 0 starts a new model, and each
    /// row's segment columns go into that model's segment list.
    /// </summary>
    void ReadRows() {
      int tempkey;
      // -5 is the starting key, so the first row always opens a model; rows for one model have to
      // arrive together, or the same model is created twice.
      int oldkey = -5;
      ModelDepreciationSegmentStruc tempsegment;
      phdBaseListCl<ModelDepreciationSegmentStruc> calclist = null;
      PhdAdoClass.ExecuteReader ();
      while (PhdAdoClass.Read ()) {
        tempkey = PhdAdoClass.GetInt32 (0);
        // For example, rows (3, segment 10), (3, segment 11), (4, segment 0) give model 3 with two
        // segments and model 4 with none.
        if (tempkey != oldkey) {
          fillWorkStruct ();
          workList.AddFromRead (workStruct);
          calclist = workStruct.segmentList;
          oldkey = tempkey;
        }
        tempsegment = fillSegmentStruc ();
        // Only rows whose segment id is positive become segments, so a row with a zero segment id
        // adds the model with no segment.
        if (tempsegment.ModelDepreciationSegmentId > 0) {
          calclist.AddFromRead (tempsegment);
        }
      }
    }

    //***************************************************************
    // fillers / reader support
    //***************************************************************
    protected override void fillWorkStruct () {
      // Reads parent columns 0–8 of the current row; the label is trimmed and a fresh empty
      // segment list is attached for ReadRows to fill.
      workStruct = new ModelDepreciationStruc();
      workStruct.ModelsDepreciationId = PhdAdoClass.GetInt32 (0);
      workStruct.ModelDepreciationMethodsId = PhdAdoClass.GetInt32 (1);
      workStruct.Label = PhdAdoClass.GetString (2).Trim ();
      workStruct.Convention = PhdAdoClass.GetInt32 (3);
      workStruct.RecoveryPeriod = PhdAdoClass.GetInt32 (4);
      workStruct.AnnualPercent = PhdAdoClass.GetDouble (5);
      workStruct.DoNotDelete = PhdAdoClass.GetBoolean (6);
      workStruct.ModelDepreciationMethodsLabel = PhdAdoClass.GetString (7);
      workStruct.ConvertToStraightLine = PhdAdoClass.GetBoolean (8);
      workStruct.segmentList = new phdBaseListCl<ModelDepreciationSegmentStruc> ();
    }
    /// <summary>
    /// Reads the segment columns 9–12 of the same row that fillWorkStruct reads.
    /// </summary>
    ModelDepreciationSegmentStruc fillSegmentStruc () {
      ModelDepreciationSegmentStruc ans = new ModelDepreciationSegmentStruc ();
      ans.ModelDepreciationSegmentId = PhdAdoClass.GetInt32 (9);
      ans.ModelDepreciationId = PhdAdoClass.GetInt32 (10);
      ans.Year = PhdAdoClass.GetInt32 (11);
      ans.Value = PhdAdoClass.GetDouble (12);
      return ans;
    }

    //**********************************************************************
    // setupSqlStatements - setups the basic CRUD statements and builds the
    //  DataTable structure to be used by the insert/update routines...
    //***********************************************************************
    void setupSqlStatements () {
      // Sets the table name, schema columns, id generator and the single-row merge statement used
      // by UpsertTable.
      TableName = "Depreciation";
      buildTableSchema ();
      seqGenerator = new SequenceGenerator (-1, -1);
      // Merges on the id: a matching row is updated in place, otherwise a row is inserted with its
      // identity assigned by the database, and that identity is returned in @outAutoId.
      PhdSqlCode.UpsertStatement = @"merge Model.Depreciation as target using 
          (select @inModelDepreciationId, @inModelDepreciationMethodsId, @inLabel, @inConvention, @inRecoveryPeriod, @inAnnualPercent, @inDoNotDelete, @inConvertToStraightLine) as 
          source(ModelDepreciationId, ModelDepreciationMethodsId, Label, Convention, RecoveryPeriod, AnnualPercent, DoNotDelete, ConvertToStraightLine) on 
          target.ModelDepreciationId = source.ModelDepreciationId 
          when matched then 
            update set 
              target.ModelDepreciationMethodsId = source.ModelDepreciationMethodsId, 
              target.Label = source.Label, 
              target.Convention = source.Convention, 
              target.RecoveryPeriod = source.RecoveryPeriod, 
              target.AnnualPercent = source.AnnualPercent, 
              target.DoNotDelete = source.DoNotDelete, 
              target.ConvertToStraightLine = source.ConvertToStraightLine 
          when not matched then 
           insert(ModelDepreciationMethodsId, Label, Convention, RecoveryPeriod, AnnualPercent, DoNotDelete, ConvertToStraightLine) 
           values(source.ModelDepreciationMethodsId, source.Label, source.Convention, source.RecoveryPeriod, source.AnnualPercent, source.DoNotDelete, source.ConvertToStraightLine); 
           set @outAutoId = scope_identity();
           if (@outAutoId is null) or(@outAutoId <= 0) begin 
             set @outAutoId = -1;
           end";
    }
    //**********************************************************************
    // this method is needed since the sub record classes can't do this...
    // Event Management
    //**********************************************************************
    protected override void ListAddEventHandler(object sender, ModelDepreciationStruc data) {
      // Each list event fires the matching typed event under the list name "ModelDepreciationList"
      // and marks the list dirty.
      PhdDbEventArgs<ModelDepreciationStruc> ev = new PhdDbEventArgs<ModelDepreciationStruc> (data, "ModelDepreciationList");
      evMgr.Fire<ModelDepreciationEvEnum, PhdDbEventArgs<ModelDepreciationStruc>>(ModelDepreciationEvEnum.ModelDepreciationListAdded, this, ev);
      workList.ListDirty = true;
    }
    protected override void ListChangeEventHandler(object sender, ModelDepreciationStruc data) {
      PhdDbEventArgs<ModelDepreciationStruc> ev = new PhdDbEventArgs<ModelDepreciationStruc> (data, "ModelDepreciationList");
      evMgr.Fire<ModelDepreciationEvEnum, PhdDbEventArgs<ModelDepreciationStruc>>(ModelDepreciationEvEnum.ModelDepreciationListChanged, this, ev);
      // A change to Delete status also copies the struct into the deleted list, which DeleteByPk
      // later reads for ids.
      if (data.Status == RecordStatus.Delete) {
        WorkList.saveToDeleted (data);
      }
      workList.ListDirty = true;
    }
    /// <summary>
    /// Removal from the list fires the Deleted event and marks the list dirty.
    /// </summary>
    protected override void ListDeleteEventHandler(object sender, ModelDepreciationStruc data) {
      PhdDbEventArgs<ModelDepreciationStruc> ev = new PhdDbEventArgs<ModelDepreciationStruc> (data, "ModelDepreciationList");
      evMgr.Fire<ModelDepreciationEvEnum, PhdDbEventArgs<ModelDepreciationStruc>>(ModelDepreciationEvEnum.ModelDepreciationListDeleted, this, ev);
      workList.ListDirty = true;
    }

    //**********************************************************************
    // buildTableSchema - I had to write the DataTable.Columns for the update 
    //  manually.  I couldn't seem to load the Schema.
    //***********************************************************************
    protected void buildTableSchema () {
      // Declares the columns of the base class's "ModelDepreciation" table; the third argument,
      // true, is given only for ModelsDepreciationId.
      createDataTable ("ModelDepreciation");
      buildTableSchema ("ModelsDepreciationId", "int", true);
      buildTableSchema ("ModelDepreciationMethodsId", "int");
      buildTableSchema ("Label", "string");
      buildTableSchema ("Convention", "int");
      buildTableSchema ("RecoveryPeriod", "int");
      buildTableSchema ("AnnualPercent", "double");
      buildTableSchema ("DoNotDelete", "bool");
      buildTableSchema ("RowAction", "int");
    }

    //********************************************************************
    //** Loads up the Depreciation Conventions - Shouldn't really change
    //**  per instantiation...
    //********************************************************************
    public void LoadDeprLabels() {
      // Appends every convention from the defaults database, ordered by label, with each label
      // trimmed.
      bool closeConn = false;
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = @"select ldc.ConventionId, ldc.label
          from PhdDefaults.Labels.DeprConvention ldc
          order by ldc.label";
      try {
        closeConn = OpenConn(withTrans: false);
        PhdAdoClass.ExecuteReader ();
        while (PhdAdoClass.Read ()) {
          LabelDeprConvention temp = new LabelDeprConvention (PhdAdoClass.GetInt32 (0), PhdAdoClass.GetString (1).Trim ());
          // Adds into the field directly, so the list has to exist first, as the DeprConventions
          // getter ensures before it calls this method.
          deprConventions.Add (temp);
        }
      }
      catch (Exception ex) {
        throw new Exception("Unable to load Depreciation Conventions.", ex);
      }
      finally {
        CloseConn(closeConn, false);
      }
    }
  }
}
