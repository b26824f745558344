/*
 * Reads and writes Corp.Zones rows through the base table's PhdAdoClass and collects them in a
 * work list. A PrepRead overload or inline setup loads the command, then doTheRead or getByLabel
 * clears the list and fills it from the reader through PrimeOrdinals and fillWorkStruct. SetRow
 * sends each record, according to its Status, to a merge upsert or to a delete. Zones link to
 * reservoirs by ReservoirId, and getByReservoir first resolves a reservoir label through the
 * ReservoirsClass singleton. One lock object per instance serializes reads and writes, and list
 * events raise ZonesEvEnum events and mark the list dirty.
 */
using System;
using System.Data;
using System.Text;

using EcoIface.EcoGlobalVariables;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp {
  public class ZonesClass : phdSqlBaseTable<ZonesStruc> {
    /// <summary>
    /// The parameterless constructor builds this shared instance; ZonesClassNewInstance returns a
    /// separate object that passes dalLabel to the base constructor.
    /// </summary>
    private static readonly ZonesClass instance = new ZonesClass();
    public static ZonesClass ZonesClassInstance {
      get { return instance; }
    }
    public static ZonesClass ZonesClassNewInstance(string dalLabel) {
      return new ZonesClass(dalLabel);
    } // ZonesClassNewInstance

    //--------------------------Local variables---------------------
    private object lockObj;
    public SequenceGenerator seqGenerator;

    // **********************************CTORs*******************
    internal ZonesClass() {
      setupSqlStatements();
      lockObj = new object();
    } // ZonesClass

    internal ZonesClass(string dalLabel) : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    } // ZonesClass

    // ***************************DB Actions*********************

    public override phdBaseListCl<ZonesStruc> getAll() {
      // Returns every zone, ordered by label only.
      PrepRead();
      doTheRead();
      return workList;
    } // getAll

    public override phdBaseListCl<ZonesStruc> getByPk(ZonesStruc struc) {
      // Filters on the record's ZonesId, so the list ends up with at most the rows for that id.
      PrepRead(struc.ZonesId);
      doTheRead();
      return workList;
    }

    public ZonesStruc primePkFields(int inZonesId) {
      ZonesStruc wStruct = new ZonesStruc();
      // Clear runs before the key is set, so only ZonesId differs from a freshly cleared struct.
      wStruct.Clear();
      wStruct.ZonesId = inZonesId;
      return wStruct;
    } // primePkFields

    public virtual phdBaseListCl<ZonesStruc> getByFk(ZonesStruc struc) {
      // This lock also covers the parameter setup; doTheRead then locks the same object again,
      // which a C# lock permits on the thread that already holds it.
      lock (lockObj) {
        PhdAdoClass.clearParameters();
        PhdAdoClass.AddInputParameter<int>("inResId", struc.ReservoirId);
        PhdAdoClass.CmdType = CommandType.Text;
        // Only the argument's ReservoirId is used, and zones come back ordered by label.
        PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + @" where (zon.ReservoirId = @inResId) order by zon.Label; ";
        doTheRead();
      }
      return workList;
    }

    public virtual phdBaseListCl<ZonesStruc> getByReservoir(string label) {
      ReservoirsClass wRC = ReservoirsClass.ReservoirsClassInstance;
      ZonesStruc wZon = new ZonesStruc();

      // This call refills the reservoir singleton's own work list as a side effect; when several
      // reservoirs share the label, only the first one's zones are read.
      wRC.getByLabel(label);
      if (wRC.Count > 0) { 
        wZon.ReservoirId = wRC.WorkList[0].ReservoirId;
        getByFk(wZon);
      }
      else { WorkList.Clear(); }

      return workList;
    } // getByReservoir

    public override phdBaseListCl<ZonesStruc> getByLabel(ZonesStruc struc) {
      return getByLabel(struc.Label);
    }

    public virtual phdBaseListCl<ZonesStruc> getByLabel(string inLabel) {
      bool ownConn = false;
      // The SQL uses an exact match on zon.Label, and the list is cleared before the lock is
      // taken.
      PrepRead(inLabel);

      WorkList.Clear();
      lock (lockObj) {
        try {
          // The flag from OpenConn goes back to CloseConn in finally, so the close step runs
          // whether or not ReadRows throws.
          ownConn = OpenConn(false);
          ReadRows();
        } catch (Exception exc) {
          throw new Exception("Unable to read the Corp.Zones table.", exc);
        } finally {
          CloseConn(ownConn, false);
        }
      } // lock

      return WorkList;
    } // getByLabel

    public override void setAll() {
      ZonesStruc ZonesS = new ZonesStruc();
      bool ownConn = false;

      lock (lockObj) {
        try {
          // All three passes share one OpenConn(true)/CloseConn(true) pair: every Delete record
          // first, then every Change record, then every Insert record.
          ownConn = OpenConn(true);

          for (int x = 0; x < workList.Count; x++) {
            ZonesS = workList[x];
            if (ZonesS.Status == RecordStatus.Delete) {
              SetRow(ref ZonesS);
            }
          }

          for (int x = 0; x < workList.Count; x++) {
            ZonesS = workList[x];
            if (ZonesS.Status == RecordStatus.Change) {
              SetRow(ref ZonesS);
            }
          }

          for (int x = 0; x < workList.Count; x++) {
            ZonesS = workList[x];
            if (ZonesS.Status == RecordStatus.Insert) {
              SetRow(ref ZonesS);
            }
          }
        } catch (Exception exc) {
          // Marks the ADO object before rethrowing, and CloseConn still runs with true.
          PhdAdoClass.TransactionError = true;
          throw new Exception(exc.Message);
        } finally {
          CloseConn(ownConn, true);
        }
      } // lock
    } // setAll

    /// <summary>
    /// Writes one record according to its Status and returns it, with the new id after an insert.
    /// </summary>
    public override ZonesStruc setById(ZonesStruc struc) {
      bool ownConn = false;

      lock (lockObj) {
        try {
          ownConn = OpenConn(true);
          SetRow(ref struc);
        } catch (Exception exc) {
          PhdAdoClass.TransactionError = true;
          throw new Exception(exc.Message);
        } finally {
          CloseConn(ownConn, true);
        }
      } // lock

      return struc;
    } // setById

    private void SetRow(ref ZonesStruc struc) {
      // Any other status falls through this switch without a database call.
      switch (struc.Status) {
        case RecordStatus.Insert:
          // Only inserts keep the returned identity, which is -1 when none was produced; a changed
          // record keeps its id.
          struc.ZonesId = UpsertTable(ref struc, PhdAdoClass);
          break;
        case RecordStatus.Change:
          UpsertTable(ref struc, PhdAdoClass);
          break;
        case RecordStatus.Delete:
          // A deleted record keeps its Delete status; only the upsert path sets the status to
          // Clean.
          deleteByPk(struc);
          break;
      }
    } // SetRow

    private void deleteByPk(ZonesStruc struc) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inZonesId", struc.ZonesId);
      PhdAdoClass.CmdType = CommandType.Text;
      // Removes only the row whose ZonesId equals the record's id.
      PhdAdoClass.CmdText = @"delete from Corp.Zones where (ZonesId = @inZonesId);";
      try {
        PhdAdoClass.ExecuteNonQuery();
      } catch (Exception exc) {
        throw new Exception(exc.Message);
      }
    } // deleteByPk

    private void SetupUpdate(ZonesStruc struc, IPhdAdo phdAdo) {
      phdAdo.clearParameters();

      phdAdo.AddInputParameter<int>("inZonesId", struc.ZonesId);
      phdAdo.AddInputParameter<int>("inReservoirId", struc.ReservoirId);
      phdAdo.AddInputParameter<string>("inLabel", struc.Label);
      // A null Abbr is replaced with "None" and written back onto the record itself, so the caller
      // sees "None" after the save.
      if (struc.Abbr == null) { struc.Abbr = "None"; }
      phdAdo.AddInputParameter<string>("inAbbr", struc.Abbr);
      phdAdo.AddInputParameter<string>("inDescription", struc.Description);

      // This parameter has to stay last, because UpsertTable reads the output at index
      // Parameters.Count - 1.
      phdAdo.AddOutputParameter<int>("outAutoId");
    } // SetupUpdate

    private int UpsertTable(ref ZonesStruc struc, IPhdAdo phdAdo) {
      // The merge matches on ZonesId and then either updates ReservoirId, Label, Abbr and
      // Description or inserts them as a new row that gets a table-assigned id. scope_identity()
      // gives the new id, and a null or non-positive result is returned as -1.
      string wSql = @"merge Corp.Zones as target using (select @inZonesId, @inReservoirId, @inLabel, @inAbbr, @inDescription) as source(ZonesId, ReservoirId, Label, Abbr, Description) on 
         target.ZonesId = source.ZonesId 
         when matched then update set target.ReservoirId = source.ReservoirId, target.Label = source.Label, target.Abbr = source.Abbr, 
         target.Description = source.Description
          when not matched then insert(ReservoirId, Label, Abbr, Description) 
           values(source.ReservoirId, source.Label, source.Abbr, source.Description); 
           set @outAutoId = scope_identity();
            if (@outAutoId is null) or(@outAutoId <= 0) begin 
              set @outAutoId = -1;
            end; ";

      SetupUpdate(struc, phdAdo);
      // The status becomes Clean only when the statement returns without throwing.
      int outId = phdAdo.ExecuteNonQueryOut(wSql, CommandType.Text, PhdAdoClass.Command.Parameters.Count - 1);
      struc.Status = RecordStatus.Clean;
      return outId;
    } // UpsertTable

    private void PrepRead() {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = PhdSqlCode.BaseSelect +
         @" order by zon.Label; ";
    } // PrepRead

    private void PrepRead(string inLabel) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = PhdSqlCode.BaseSelect +
         @" where (zon.Label = @inLabel)";
    } // PrepRead

    private void PrepRead(int inId) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inId", inId);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = PhdSqlCode.BaseSelect +
         @" where (zon.ZonesId = @inId)";
    } // PrepRead

    private void ReadRows() {
      // Column positions come from the open reader, so PrimeOrdinals has to follow ExecuteReader
      // and precede the first fillWorkStruct call.
      PhdAdoClass.ExecuteReader();
      PrimeOrdinals();

      while (PhdAdoClass.Read()) {
        fillWorkStruct();
        workList.AddFromRead(workStruct);
      }
    } // ReadRows

    protected override void fillWorkStruct() {
      workStruct = new ZonesStruc();
      workStruct.ZonesId = PhdAdoClass.GetInt32(ZonesConst.ZonesIdPos);
      workStruct.ReservoirId = PhdAdoClass.GetInt32(ZonesConst.ReservoirIdPos);
      // Label, Abbr and Description are all trimmed at both ends.
      workStruct.Label = PhdAdoClass.GetString(ZonesConst.LabelPos).Trim();
      workStruct.Abbr = PhdAdoClass.GetString(ZonesConst.AbbrPos).Trim();
      workStruct.Description = PhdAdoClass.GetString(ZonesConst.DescriptionPos).Trim();
    } // fillWorkStruct

    private void PrimeOrdinals() {
      // The positions are looked up by column name on every read rather than fixed once.
      ZonesConst.ZonesIdPos = PhdAdoClass.GetOrdinal("ZonesId");
      ZonesConst.ReservoirIdPos = PhdAdoClass.GetOrdinal("ReservoirId");
      ZonesConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
      ZonesConst.AbbrPos = PhdAdoClass.GetOrdinal("Abbr");
      ZonesConst.DescriptionPos = PhdAdoClass.GetOrdinal("Description");
    } // primeOrdinals

    private void doTheRead() {
      bool ownConn = false;

      lock (lockObj) {
        // The list is cleared inside the lock, before the connection opens, so a new read never
        // appends to an old result.
        WorkList.Clear();

        try {
          ownConn = OpenConn(false);
          ReadRows();
        } catch (Exception exc) {
          throw new Exception("Unable to read the Zones table.", exc);
        } finally {
          CloseConn(ownConn, false);
        }
      } // lock
    } // doTheRead

    private void setupSqlStatements() {
      // TableName has to be set before BuildSelectStatment; the alias "zon" passed here is the
      // prefix used by every where and order by fragment in this class.
      TableName = "Zones";
      try {
        PhdSqlCode.BuildSelectStatment(TableName, "Corp", "zon");
      } catch (Exception exc) {
        throw new Exception(exc.Message);
      }

      buildTableSchema();

      seqGenerator = new SequenceGenerator(-1, -1);
    } // setupSqlStatements

    // **********************************evnt******************
    protected override void ListAddEventHandler(object sender, ZonesStruc data) {
      // Each list handler raises the matching ZonesEvEnum event with the record and the
      // "ZonesList" name, then sets ListDirty.
      PhdDbEventArgs<ZonesStruc> evntArg = new PhdDbEventArgs<ZonesStruc>(data, "ZonesList");

      evMgr.Fire<ZonesEvEnum, PhdDbEventArgs<ZonesStruc>>(ZonesEvEnum.ZonesListAdded,
        this, evntArg);

      workList.ListDirty = true;
    } // ListAddEventHandler

    protected override void ListChangeEventHandler(object sender, ZonesStruc data) {
      PhdDbEventArgs<ZonesStruc> evntArg = new PhdDbEventArgs<ZonesStruc>(data, "ZonesList");

      evMgr.Fire(ZonesEvEnum.ZonesListChanged, this, evntArg);

      // A record changed to Delete is also copied into the list's deleted store through
      // saveToDeleted.
      if (data.Status == RecordStatus.Delete) {
        WorkList.saveToDeleted(data);
      } // RecordStatus.Delete
      workList.ListDirty = true;
    } // ListChangeEventHandler

    protected override void ListDeleteEventHandler(object sender, ZonesStruc data) {
      PhdDbEventArgs<ZonesStruc> evntArg = new PhdDbEventArgs<ZonesStruc>(data, "ZonesList");

      evMgr.Fire<ZonesEvEnum, PhdDbEventArgs<ZonesStruc>>(ZonesEvEnum.ZonesListDeleted, this, evntArg);

      workList.ListDirty = true;
    } // ListDeleteEventHandler

    protected void buildTableSchema() {
      createDataTable("Zones");
      // Only the id column passes true as the third argument.
      buildTableSchema("ZonesId", "int", true);
      buildTableSchema("ReservoirId", "int");
      buildTableSchema("Label", "string");
      buildTableSchema("Description", "string");
      buildTableSchema("RowAction", "int");
    }

  } // class
} // namespace PRIVARA.PhdSql.Tables.Corp
