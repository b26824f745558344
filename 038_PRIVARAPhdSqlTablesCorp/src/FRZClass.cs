/*
 * Loads and saves a three-level hierarchy of fields, their reservoirs and each reservoir's zones
 * held in the corp schema. Reads run one joined select, which is unfiltered or filtered by a field
 * label or a field id. ReadRows folds its label-ordered rows into nested FieldsStruc objects in
 * workList, and after a full read the three trailing result sets of in-use labels and zone ids set
 * the InUse flags. Writes copy records whose Status is not Clean into three DataTables passed as
 * table-valued parameters. These go either all at once to the corp.upsert_FRZ stored procedure or
 * one record at a time to merge statements whose RowAction column picks insert, update or delete.
 * Public reads and writes take lockObj around their database work on the shared PhdAdoClass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;

using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Corp {
    /// <summary>
    /// Kwicly mart an be rplaced witht eh SQL Schema Class Manager.
    /// </summary>
    public class FRZClass : phdSqlBaseTable<FieldsStruc> {
        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static readonly FRZClass instance = new FRZClass();

        /// <summary>
        /// Per-instance monitor, so calls on one instance that share PhdAdoClass run one at a time;
        /// the singleton and each instance from FRZClassNewInstance lock separately. getReservoirs
        /// and getZones take it again while setById already holds it, which works because a C# lock
        /// is re-entrant on the same thread.
        /// </summary>
        private object lockObj;

        /// <summary>
        /// Fairly generic sequence generator.
        /// </summary>
        public SequenceGenerator seqGenerator;

        /// <summary>
        /// Shared instance built at type initialisation through the parameterless constructor,
        /// which calls base() with no dalLabel; use FRZClassNewInstance to work against another
        /// dalLabel.
        /// </summary>
        public static FRZClass FRZClassInstance
        {
            get
            {
                return instance;
            }

        }

        /// <summary>
        /// New instance for the specified database.
        /// </summary>
        /// <param name="dalLabel"></param>
        /// <returns></returns>
        public static FRZClass FRZClassNewInstance(string dalLabel)
        {
            // Each call builds a fresh instance with its own staging DataTables and its own lock;
            // nothing is cached here.
            return new FRZClass(dalLabel);
        }

        /// <summary>
        /// Set to "Default Portfolio" by setupSqlStatements; only code in the same assembly can
        /// change it afterwards.
        /// </summary>
        public string PortfolioName
        {
            get;
            internal set;
        }

        private DataTable FieldTable;
        private DataTable ReservoirTable;
        private DataTable ZonesTable;

        /// <summary>
        /// Filled by ReadNextResults from the last three result sets of frzBaseSelect, in the SQL
        /// order by order, and searched by MarkInUse with BinarySearch, which needs sorted lists.
        /// Field and reservoir entries are trimmed labels; zone entries are ZonesId values.
        /// </summary>
        private List<string> FieldsInUseList;
        private List<string> ReservoirsInUseList;
        private List<int> ZonesInUseList;

        /// <summary>
        /// Reads the fields, reservoirs and zones, followed by the fields, reservoirs
        /// and zones that are in use by cases.
        /// </summary>
        private string frzBaseSelect = @"select f.FieldId, f.Label [f_Label], f.Description [f_Description], f.DefaultField [f_DefaultField],
               r.ReservoirId, r.Label [r_label], r.Description [r_description], 
               r.DefaultReservoir [r_DefaultReservoir], 
               z.ZonesId, z.Label [z_Label], z.Abbr [z_abbr], z.Description [z_description], 
               z.DefaultZone [z_DefaultZone]
        from corp.Fields f
        inner join corp.Reservoirs r on 
          r.FieldId = f.FieldId
        inner join corp.Zones z on 
          z.ReservoirId = r.ReservoirId
        #whereClause#
        order by f.Label, r.Label, z.Label; 

        select distinct cc.field
        from Cases.Cases cc
        order by cc.Field;
        
        select distinct cc.Reservoir
        from Cases.Cases cc
        order by cc.Reservoir;
        
        select distinct z.ZonesId
        from corp.zones z
        inner join Cases.Zones cz on 
          cz.CorpZoneId = z.ZonesId
        order by z.ZonesId; ";

        //-- FieldsMerge is TSql to insert or update records in the Fields table using a
        //-- merge.
        private string fieldsMerge = @"merge corp.Fields as target using
        (select FieldId, Label, Description, RowAction from @inTable) as source on
          target.FieldId = source.FieldId
        when matched and (source.rowAction = 2) then 
          update set 
            target.label = source.label,
            target.Description = source.description
        when not matched and (source.rowAction = 1) then
          insert (Label, Description, DefaultField)
          values(source.Label, source.Description, 0); ";

        /// <summary>
        /// Reservoir rows carry the owning field's label rather than its id; the inner join with
        /// corp.Fields turns FieldLabel into FieldId, so a row whose label names no field is
        /// dropped. AddReservoirRow writes (int)struc.Status into RowAction, so the branches fire
        /// only for values 1 (insert when unmatched), 2 (update) and 3 (delete).
        /// </summary>
        private string reservoirMerge = @"merge corp.Reservoirs as target using
       (select f.FieldId, r.ReservoirId, r.Label, r.Description, RowAction
        from @inTableReservoir r
        inner join corp.Fields f on 
          f.Label = r.FieldLabel) as source on
        target.FieldId = source.FieldId and 
        target.ReservoirId = source.ReservoirId
        when matched and (source.RowAction = 3) then 
          delete
        when matched and (source.RowAction = 2) then 
          update set
            target.Label = source.Label,
            target.Description = source.Description
        when not matched and (source.RowAction = 1) then 
          insert(FieldId, Label, Description)
          values(source.FieldId, source.Label, source.Description); ";

        /// <summary>
        /// Keep this (note the names of the label fields) in sync with the ZonesTable definition.
        /// </summary>
        private string zonesMerge = @"merge corp.Zones as target using
       (select zt.ReservoirLabel, zt.zonesId, r.ReservoirId, zt.Label, zt.Abbr, zt.Description, zt.RowAction
        from @inTableZone zt
        inner join corp.Reservoirs r on 
          r.Label = zt.ReservoirLabel) as source on 
       target.ReservoirId = source.ReservoirId and 
       target.ZonesId = source.ZonesId 
       when matched and (source.rowAction = 3) then 
         delete
       when matched and (source.RowAction = 2) then 
         update set
           target.Label = source.Label,
           target.Abbr = source.Abbr,
           target.Description = source.Description
       when not matched and (source.RowAction = 1) then 
         insert(ReservoirId, Label, Abbr, Description)
         values(source.ReservoirId, source.Label, source.Abbr, source.Description); ";

        private string scopeIdentity = " select @retv = scope_identity(); ";


        // A public constructor is not possible as the constructor is called
        // to magage the singleton instance.
        //
        internal FRZClass() : base()
        {
            // Builds the three staging DataTables and the defaults before any read or write can
            // use them.
            setupSqlStatements();
            lockObj = new object();
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but the base class receives dalLabel to
        /// select the database.
        /// </summary>
        internal FRZClass(string dalLabel) : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }

        /// <summary>
        /// Unfiltered read of every field with its reservoirs and zones; returns workList after
        /// doTheRead has rebuilt it and set the InUse flags.
        /// </summary>
        public override phdBaseListCl<FieldsStruc> getAll() {
            PrepRead();
            doTheRead();
            return this.workList;
        }

        /// <summary>
        /// Reads the field with the FieldId of the passed structure.
        /// </summary>
        public override phdBaseListCl<FieldsStruc> getByPk(FieldsStruc struc) {
            // Only FieldId of struc is used; the where clause narrows the joined select to that
            // one id, so ReadRows builds at most one field.
            PrepRead(struc.FieldId);
            doTheRead();
            return this.workList;
        }

        /// <summary>
        /// This method sets the primary keys in a new FieldsStruc.  In fact, it
        /// only initialises the FieldId.
        /// </summary>
        public FieldsStruc primePkFields(int inFieldId)
        {
            // Clear resets the rest of the structure before the key is set, so the result is a
            // blank record carrying only the given FieldId, ready for getByPk.
            FieldsStruc field = new FieldsStruc();
            field.Clear();
            field.FieldId = inFieldId;
            return field;
        }

        /// <summary>
        /// This method reads the FRZ with label.
        /// </summary>
        public override phdBaseListCl<FieldsStruc> getByLabel(FieldsStruc struc)
        {
            // Only the label of struc is used; the string overload does the work.
            return getByLabel(struc.Label);
        }

        /// <summary>
        /// Reads the field whose label equals inLabel as the database compares it. Unlike getAll
        /// and getByPk it does not run MarkInUse, so InUse flags are not set from the in-use lists,
        /// although ReadRows still refreshes those lists.
        /// </summary>
        public virtual phdBaseListCl<FieldsStruc> getByLabel(string inLabel) {
            bool newConn = false;
            this.PrepRead(inLabel);
            // Clearing first means a label with no rows returns an empty list rather than the
            // previous contents.
            this.WorkList.Clear();
            lock (lockObj) {
                try {
                    // newConn keeps what OpenConn returned and is handed to CloseConn in finally,
                    // pairing the open with its close even when ReadRows throws.
                    newConn = this.OpenConn(false);
                    this.ReadRows();
                } catch (Exception ex)  {
                    throw new Exception("Unable to read the Corp.Fields table.", ex);
                }
                finally {
                    this.CloseConn(newConn, false);
                }
            }
            return this.WorkList;
        }

        /// <summary>
        /// Rereads the field with the label of the passed structure, including its reservoirs.
        /// </summary>
        /// <param name="struc"></param>
        private void getReservoirs(ref FieldsStruc struc)
        {
            // Rereads struc's field by its Label and replaces struc with the freshly built
            // structure, including reservoirs and zones; ReadRows also appends that structure to
            // workList. setById uses it after an insert, when the Label is what identifies the new
            // row.
            bool newConn = false;
            this.PrepRead(struc.Label);
            lock (lockObj) {
                try
                {
                    newConn = this.OpenConn(false);
                    this.ReadRows(ref struc);
                    this.PhdAdoClass.CloseReader();
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to read the Corp.Fields table.", ex);
                }
                finally {
                    this.CloseConn(newConn, false);
                }
            }
        }

        private void getZones(string fldLabel, ref ReservoirsStruc struc)
        {
            bool newConn = false;
            // fld is a throwaway target for ReadRows, which replaces the reference with the reread
            // field. Only the zones of the reservoir whose ReservoirId matches struc are kept, and
            // struc's other values stay as the caller set them. If no reservoir matches,
            // struc.Zones is left unchanged.
            FieldsStruc fld = new FieldsStruc();
            // We use a tmp structure here because we are going to 
            // overwrite some of the data later.
            this.PrepRead(fldLabel);
            lock (lockObj) {
                try
                {
                    newConn = this.OpenConn(false);
                    this.ReadRows(ref fld);
                    this.PhdAdoClass.CloseReader();
                    // Takes the zones of the reservoir with the same ReservoirId, and
                    // drops the rest of the temporary read.
                    for (int k = 0; k < fld.Reservoirs.Count; k++)
                    {
                        if (fld.Reservoirs[k].ReservoirId == struc.ReservoirId)
                        {
                            struc.Zones = fld.Reservoirs[k].Zones;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to read the Corp.Fields table.", ex);
                }
                finally {
                    this.CloseConn(newConn, false);
                }
            }
        }

        /// <summary>
        /// When this.WorkList is updated from the GUI this method will persist changes into the
        /// data base.  This requires a little shuffling.
        /// </summary>
        public override void setAll() {
            // Sends every pending change in workList in one stored-procedure call: fillFieldTable
            // stages non-Clean fields, reservoirs and zones, and the three tables go in as typed
            // table parameters. Statuses in the work list are not reset here and no new ids are
            // read back.
            FieldsStruc struc = new FieldsStruc();
            bool newConn = false;
            lock (lockObj) {
                try {
                    newConn = this.OpenConn(false);
                    // Staging runs inside the try so that a failure while filling the tables still
                    // marks the error and closes the connection.
                    this.fillFieldTable();
                    this.PhdAdoClass.clearParameters();
                    // The second argument names the server-side table type; the DataTable's column
                    // order from buildTableSchema has to line up with that type's columns.
                    this.PhdAdoClass.AddTableParameterByType("@inTable", "Corp.FieldsType", FieldTable);
                    this.PhdAdoClass.AddTableParameterByType("@inTableReservoir", "Corp.ReservoirsType", ReservoirTable);
                    this.PhdAdoClass.AddTableParameterByType("@inTableZone", "Corp.ZonesType", ZonesTable);
                    // Switching to StoredProcedure replaces the Text command left by a previous
                    // read or merge; every other path sets or passes CommandType.Text itself.
                    this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
                    this.PhdAdoClass.CmdText = "corp.upsert_FRZ";
                    this.PhdAdoClass.ExecuteNonQuery();
                }
                catch (Exception ex) {
                    // The failure is recorded on PhdAdoClass before the wrapping exception is
                    // thrown.
                    this.PhdAdoClass.TransactionError = true;
                    throw new Exception("Update of the Fields failed.", ex);
                }
                finally {
                    this.CloseConn(newConn, false);
                }
            }
        }

        /// <summary>
        /// This method updates a field structure.
        /// </summary>
        public FieldsStruc setById(FieldsStruc struc) {
            // Saves one field according to its Status and returns the structure, which on insert
            // has been replaced by the row reread from the database. Insert and Change go through
            // fieldsMerge, Delete runs a plain delete by FieldId, and Clean or any other status
            // does nothing.
            bool newConn = false;
            lock (lockObj) {
                try {
                    newConn = this.OpenConn(false);
                    switch (struc.Status)
                    {
                        case RecordStatus.Insert:
                            // UpsertTable sets the new FieldId and marks struc Clean;
                            // getReservoirs then rebuilds struc from the database by its Label, so
                            // the caller gets database values and any reservoirs and zones that
                            // exist for it.
                            this.UpsertTable(ref struc, this.PhdAdoClass);
                            // This is explicitly different from the getByPk.
                            this.getReservoirs(ref struc);
                            break;
                        case RecordStatus.Change:
                            this.UpsertTable(ref struc, this.PhdAdoClass);
                            break;
                        // Note that I wonder if this combination is 
                        // useful.   You can't just delete all the records
                        // if they are in use by other tables!
                        case RecordStatus.Delete:
                            // Only the field row is deleted; the reservoirs and zones held in
                            // struc are not sent, and the database decides whether rows that refer
                            // to the field block the delete.
                            this.deleteByPk(struc);
                            break;
                        default:
                            // Nothing to do.
                            break;
                    }
                }
                catch (Exception ex) {
                    this.PhdAdoClass.TransactionError = true;
                    throw new Exception("Update of the Field record failed.", ex);
                }
                finally {
                    this.CloseConn(newConn, false);
                }
            }
            return struc;
        }

        /// <summary>
        /// Saves a single reservoir of the field named fieldLabel: fillReservoirTable stages just
        /// this record with its Status as RowAction, then reservoirMerge inserts, updates or
        /// deletes it. Insert and Change leave the structure Clean; Delete leaves its status as
        /// Delete.
        /// </summary>
        public ReservoirsStruc setById(string fieldLabel, ReservoirsStruc struc)
        {
            bool newConn = false;
            lock (lockObj)
            {
                this.fillReservoirTable(fieldLabel, struc);
                if (this.ReservoirTable.Rows.Count > 0)
                {
                    try
                    {
                        newConn = this.OpenConn(false);
                        switch (struc.Status)
                        {
                            case RecordStatus.Insert:
                                // UpsertReservoir stores the scope_identity value in
                                // struc.ReservoirId as well as returning it.
                                struc.ReservoirId = this.UpsertReservoir(this.PhdAdoClass, struc);
                                struc.Status = RecordStatus.Clean;
                                // getZones rereads the whole field and copies in whatever zones
                                // the database now holds for the reservoir with the id just
                                // assigned.
                                this.getZones(fieldLabel, ref struc);
                                // reset to 1.
                                if (struc.Zones != null && struc.Zones.Count > 1)
                                {
                                    // Walks down from the last index and removes each zone above
                                    // index 0, so only the first zone read stays; with 3 zones,
                                    // indices 2 and then 1 are removed.
                                    for (int j = struc.Zones.Count - 1; j > 0; j--)
                                    {
                                        struc.Zones.RemoveAt(j);
                                        if (j == struc.Zones.Count - 1)
                                            break;
                                    }
                                }
                                break;
                            case RecordStatus.Change:
                                this.UpsertReservoir(this.PhdAdoClass, struc);
                                struc.Status = RecordStatus.Clean;
                                break;
                            case RecordStatus.Delete:
                                // RowAction 3 sends the reservoir to the merge's delete branch;
                                // its zones are not staged by this overload.
                                this.UpsertReservoir(this.PhdAdoClass, struc);
                                break;
                            default:
                                // Nothing to do.
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        this.PhdAdoClass.TransactionError = true;
                        // Only the message is carried over; unlike the other setById overloads,
                        // the caught exception is not attached as the inner exception.
                        throw new Exception(ex.Message);
                    }
                    finally
                    {
                        this.CloseConn(newConn, false);
                    }
                }
            }
            return struc;
        }

        /// <summary>
        /// This method merges the reservoir table into the database and returns the
        /// ReservoirId of the structure, which is set for new records.
        /// </summary>
        /// <param name="phdAdo"></param>
        /// <param name="struc"></param>
        /// <returns></returns>
        private int UpsertReservoir(IPhdAdo phdAdo, ReservoirsStruc struc)
        {
            // Clearing first means only this table parameter, and on insert @retv, go with the
            // merge.
            phdAdo.clearParameters();
            phdAdo.AddTableParameterByType("@inTableReservoir", "Corp.ReservoirsType", this.ReservoirTable);
            phdAdo.CmdType = CommandType.Text;
            if (struc.Status == RecordStatus.Insert)
            {
                // Named retv to match @retv in scopeIdentity. The merge's insert branch fires only
                // when no reservoir matches both FieldId and ReservoirId, so a new record's
                // ReservoirId must not equal an existing one.
                phdAdo.AddOutputParameter<int>("retv");
                // pretty cool that we can make the call inside the query string we insert the scope_identity() function
                // to get the new id.
                struc.ReservoirId = phdAdo.ExecuteNonQueryOut(this.reservoirMerge + scopeIdentity, CommandType.Text, 1);
            } else {
                phdAdo.CmdText = this.reservoirMerge;
                phdAdo.ExecuteNonQuery();
            }
            // For updates and deletes this is simply the id that was passed in.
            return struc.ReservoirId;
        }

        /// <summary>
        /// This method will fill the DataTable typed ReservoirTable with the records contained
        /// in the passed structure that have been changed, deleted or added.  The records
        /// are added to the table and will subsequetly be submitted into the database and
        /// reconciled.
        /// <param name="struc"></param>
        /// </summary>
        private void fillReservoirTable(FieldsStruc struc)
        {
            // Appends to the existing rows and clears neither ReservoirTable nor ZonesTable;
            // fillFieldTable clears them before its loop.
            phdBaseListCl<ReservoirsStruc> reservoirs = struc.Reservoirs;
            for (int k = 0; k < reservoirs.Count; k++)
            {
                ReservoirsStruc res = reservoirs[k];
                if (res.Status != RecordStatus.Clean)
                {
                    this.AddReservoirRow(struc.Label, res);
                }
                // Zones are staged for every reservoir, Clean or not, so a changed zone under an
                // unchanged reservoir is still saved.
                this.FillZonesTable(res);
            }
        }

        /// <summary>
        /// This method adds a single reservoir record to the reservoir table.  This is a 
        /// little convoluted, in that the reservoir has no concept of owning field.  The
        /// FieldLabel, of course, takes on that purpose.
        /// </summary>
        /// <param name="fieldLabel"></param>
        /// <param name="struc"></param>
        private void fillReservoirTable(string fieldLabel, ReservoirsStruc struc)
        {
            // This is a single-record structure.
           ReservoirTable.Clear();
            // Clearing first keeps the merge to this one row; rows staged earlier for setAll are
            // discarded.
            AddReservoirRow(fieldLabel, struc);
        }

        /// <summary>
        /// Adds a single reservoir row to the ReservoirTable.
        /// </summary>
        /// <param name="fieldLabel"></param>
        /// <param name="struc"></param>
        private void AddReservoirRow(string fieldLabel, ReservoirsStruc struc)
        {
            // Indexes follow the column order in buildTableSchema: FieldLabel, ReservoirId, Label,
            // Description, DefaultReservoir, RowAction.
            DataRow row = this.ReservoirTable.NewRow();
            row[0] = fieldLabel;
            row[1] = struc.ReservoirId;
            // Only leading whitespace is removed; a null Label throws NullReferenceException here.
            row[2] = struc.Label.TrimStart();
            row[3] = struc.Description;
            // Always staged as false; reservoirMerge neither updates nor inserts DefaultReservoir.
            row[4] = false;
            // The merges act on 1 (insert), 2 (update) and 3 (delete) and ignore any other value.
            row[5] = (int)struc.Status;
            ReservoirTable.Rows.Add(row);
        }

        /// <summary>
        /// Saves one zone of the reservoir named reservoirLabel through zonesMerge, following the
        /// reservoir overload. Insert stores the new ZonesId and, like Change, leaves the zone
        /// Clean; Delete leaves its status as Delete.
        /// </summary>
        public ZonesStruc setById(string reservoirLabel, ZonesStruc struc)
        {
            bool newConn = false;
            lock (lockObj)
            {
                this.fillZonesTable(reservoirLabel, struc);
                if (this.ZonesTable.Rows.Count > 0)
                {
                    try
                    {
                        newConn = this.OpenConn(false);
                        switch (struc.Status)
                        {
                            case RecordStatus.Insert:
                                this.UpsertZone(this.PhdAdoClass, ref struc);
                                struc.Status = RecordStatus.Clean;
                                break;
                            case RecordStatus.Change:
                                this.UpsertZone(this.PhdAdoClass, ref struc);
                                // Arguably deleting this row is possible.
                                struc.Status = RecordStatus.Clean;
                                break;
                            case RecordStatus.Delete:
                                this.UpsertZone(this.PhdAdoClass, ref struc);
                                break;
                            default:
                                // Nothing to do.
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        this.PhdAdoClass.TransactionError = true;
                        throw new Exception("Update of the Zone failed.", ex);
                    }
                    finally
                    {
                        this.CloseConn(newConn, false);
                    }
                }
            }
            return struc;
        }

        /// <summary>
        /// This method will update, insert or delete the Zone record as determined in the struc.
        /// </summary>
        private void UpsertZone(IPhdAdo phdAdo, ref ZonesStruc struc)
        {
            phdAdo.clearParameters();
            phdAdo.AddTableParameterByType("@inTableZone", "Corp.ZonesType", this.ZonesTable);
            phdAdo.CmdType = CommandType.Text;
            if (struc.Status == RecordStatus.Insert)
            {
                phdAdo.AddOutputParameter<int>("retv");
                // The staged row carries a negative ZonesId from AddZonesRow, so the merge matches
                // nothing unless corp.Zones holds that negative id, the insert branch runs, and
                // scope_identity gives the stored id.
                struc.ZonesId = phdAdo.ExecuteNonQueryOut(zonesMerge + scopeIdentity, CommandType.Text, 1);
            }
            else
            {
                phdAdo.CmdText = zonesMerge;
                phdAdo.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// This method adds a single zone record to the zones table.  The zone is
        /// tied to its reservoir by the ReservoirLabel.
        /// </summary>
        /// <param name="reservoirLabel"></param>
        /// <param name="struc"></param>
        private void fillZonesTable(string reservoirLabel, ZonesStruc struc)
        {
            // This is a single-record structure.
            ZonesTable.Clear();
            AddZonesRow(reservoirLabel, struc);
        }

        /// <summary>
        /// Implemented on a reservoir basis.
        /// </summary>
        /// <param name="struc"></param>
        private void FillZonesTable(ReservoirsStruc struc)
        {
            // Stages only zones whose Status is not Clean, linking each to its reservoir by the
            // reservoir's Label, which zonesMerge resolves to a ReservoirId.
            phdBaseListCl<ZonesStruc> zones = struc.Zones;
            for (int j = 0; j < zones.Count; j++)
            {
                ZonesStruc zon = zones[j];
                if (zon.Status != RecordStatus.Clean)
                {
                    this.AddZonesRow(struc.Label, zon);
                }
            }
        }

        /// <summary>
        /// Adds a single zone row to the ZonesTable.
        /// </summary>
        /// <param name="reservoirLabel"></param>
        /// <param name="struc"></param>
        private void AddZonesRow(string reservoirLabel, ZonesStruc struc)
        {
            // Indexes follow buildTableSchema: ReservoirLabel, ZonesId, ReservoirId, Label, Abbr,
            // Description, DefaultZone, RowAction.
            DataRow row = this.ZonesTable.NewRow();
            row[0] = reservoirLabel;
            // Note that new records must be negative
            if (struc.Status == RecordStatus.Insert)
            {
                // Placeholder id from the row count before this row is added: the first row in an
                // empty table gets -1, and a new zone staged after two other rows gets -3, so new
                // zones in one batch get distinct negative ids.
                row[1] = (this.ZonesTable.Rows.Count  + 1) * -1;
            }
            else
            {
                row[1] = struc.ZonesId;
            }
            // Staged, but zonesMerge takes ReservoirId from the corp.Reservoirs row found by
            // ReservoirLabel instead.
            row[2] = struc.ReservoirId;
            row[3] = struc.Label.TrimStart();
            row[4] = struc.Abbr;
            row[5] = struc.Description;
            row[6] = false;
            row[7] = (int)struc.Status;
            ZonesTable.Rows.Add(row);
        }

        /// <summary>
        /// Builds a comma-separated list of FieldIds, first from DeletedList and then from
        /// work-list entries whose Status is Delete, removing those entries from workList.
        /// DeletedList [4] plus a deleted entry with id 7 gives "4, 7"; an empty string means
        /// nothing is pending.
        /// </summary>
        private string DeleteByPk()
        {
            StringBuilder retv = new StringBuilder();
            for (int j = 0; j < workList.DeletedList.Count; j++)
            {
                if (retv.Length > 0)
                    retv.Append(", ");
                retv.Append(workList.DeletedList[j].FieldId.ToString());
            }
            // Runs backwards so RemoveAt does not shift entries that are still to be checked.
            for (int j = this.workList.Count - 1; j >= 0; j--) {
                if (workList[j].Status == RecordStatus.Delete) {
                    if (retv.Length > 0)
                        retv.Append(", ");
                    retv.Append(workList[j].FieldId.ToString());
                    workList.RemoveAt(j);
                }
            }
            return retv.ToString();
        }

        /// <summary>
        /// Raw delete does not follow the planned procedural route.
        /// </summary>
        /// <param name="struc"></param>
        private void deleteByPk(FieldsStruc struc)
        {
            // The FieldId goes in as a typed parameter rather than being concatenated into the SQL
            // text.
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("inFieldId", struc.FieldId);
            this.PhdAdoClass.CmdType = CommandType.Text;
            this.PhdAdoClass.CmdText = "delete from Corp.Fields where (FieldId = @inFieldId);";
            try {
                this.PhdAdoClass.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Delete Field record failed.", ex);
            }
        }

        /// <summary>
        /// Fills the field, reservoir and zone tables with the changed records of the work list.
        /// </summary>
        private void fillFieldTable() {
            // All three tables are emptied so only the current batch is sent; the reservoir and
            // zone tables are then appended to field by field.
            this.FieldTable.Rows.Clear();
            this.ReservoirTable.Rows.Clear();
            this.ZonesTable.Rows.Clear();
            for (int j = 0; j < this.workList.Count; j++)
            {
                FieldsStruc fld = this.workList[j];
                if (fld.Status != RecordStatus.Clean)
                {
                    this.AddFieldRow(fld);
                }
                // Reservoirs are checked for every field, including Clean ones, because a child
                // can change while its field does not.
                this.fillReservoirTable(fld);
            }
        }

        /// <summary>
        /// Stages one field for UpsertTable; a Clean field leaves FieldTable empty, and the
        /// reservoir and zone tables are not touched.
        /// </summary>
        private void fillFieldTable(FieldsStruc struc)
        {
            this.FieldTable.Rows.Clear();
            if (struc.Status != RecordStatus.Clean)
            {
                this.AddFieldRow(struc);
            }
        }

        /// <summary>
        /// This method add la single record to the DataTable.
        /// </summary>
        private void AddFieldRow(FieldsStruc struc)
        {
            // Column indexes follow buildTableSchema: FieldId, Label, Description, DefaultField,
            // RowAction. DefaultField is staged as false, while fieldsMerge inserts 0 itself and
            // never updates it.
            DataTable fldTable = this.FieldTable;
            DataRow row = fldTable.NewRow();
            row[0] = struc.FieldId;
            row[1] = struc.Label.TrimStart();
            row[2] = struc.Description;
            row[3] = false;
            row[4] = (int)struc.Status;
            fldTable.Rows.Add(row);
        }

        /// <summary>
        /// Saves one field through fieldsMerge. fieldsMerge has no delete branch, so a Delete
        /// status runs the merge without effect; setById deletes fields through deleteByPk instead.
        /// On success the structure is marked Clean, on insert after FieldId has been set from
        /// scope_identity.
        /// </summary>
        private void UpsertTable(ref FieldsStruc struc, IPhdAdo phdAdo) {
            if (struc.Status == RecordStatus.Clean) {
                return;
            }
            this.fillFieldTable(struc);
            phdAdo.clearParameters();
            phdAdo.AddTableParameterByType("@inTable", "Corp.FieldsType", this.FieldTable);
            if (struc.Status == RecordStatus.Insert)
            {
                // CmdType is not set on this path; ExecuteNonQueryOut is given CommandType.Text
                // directly.
                phdAdo.AddOutputParameter<int>("retv");
                struc.FieldId = phdAdo.ExecuteNonQueryOut(this.fieldsMerge + scopeIdentity, CommandType.Text, 1);
            }
            else {
                phdAdo.CmdType = CommandType.Text;
                phdAdo.CmdText = this.fieldsMerge;
                phdAdo.ExecuteNonQuery();
            }
            struc.Status = RecordStatus.Clean;
        }

        #region Private Helper Methods
        /// <summary>
        /// This is used when the connection is set before getting into this routine.
        /// </summary>
        private void PrepRead() {
            // Removes the placeholder entirely, so the first result set covers every field.
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.CmdType = CommandType.Text;
            this.PhdAdoClass.CmdText = this.frzBaseSelect.Replace("#whereClause#", "");
        }

        /// <summary>
        /// This is used when the connection is set before getting into this routine.
        /// </summary>
        /// <param name="inLabel"></param>
        private void PrepRead(string inLabel) {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);
            this.PhdAdoClass.CmdType = CommandType.Text;
            // The label filter applies only to the first select; the three in-use result sets
            // still list every field, reservoir and zone used by cases.
            this.PhdAdoClass.CmdText = this.PhdAdoClass.CmdText = this.frzBaseSelect.Replace("#whereClause#",
                "where f.Label = @inLabel ");
        }

        private void PrepRead(int inId) {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("inId", inId);
            this.PhdAdoClass.CmdType = CommandType.Text;
            this.PhdAdoClass.CmdText = this.PhdAdoClass.CmdText = this.frzBaseSelect.Replace("#whereClause#",
                "where f.FieldId = @inId ");
        }

        /// <summary>
        /// Turns the joined rows into nested structures, starting a new field, reservoir or zone
        /// whenever FieldId, ReservoirId or ZonesId differs from the previous row. The grouping
        /// relies on rows of one field, and of one reservoir, arriving together, which the order by
        /// label provides. Rows (F1,R1,Z1), (F1,R1,Z2), (F1,R2,Z3) yield one field whose R1 holds
        /// Z1 and Z2 and whose R2 holds Z3.
        /// </summary>
        private void ReadRows() {
            ZonesStruc zon;
            phdBaseListCl<ZonesStruc> zones = null;
            ReservoirsStruc res;
            phdBaseListCl<ReservoirsStruc> reservoirs = null;

            bool retv = false;
            int fldId, fldIdPrev = 0;
            int resId, resIdPrev = -1;
            int zonId, zonIdPrev = -1;

            this.PhdAdoClass.ExecuteReader();
            // Column positions are looked up by alias after ExecuteReader, because the reader must
            // exist before GetOrdinal can be asked.
            this.PrimeOrdinals();
            retv = this.PhdAdoClass.Read();
            while (retv)
            {
                fldId = this.PhdAdoClass.GetInt32(FieldsConst.FieldIdPos);
                if (fldId != fldIdPrev)
                {
                    // fillWorkStruct creates a new workStruct, and its Reservoirs list receives
                    // the reservoirs of the following rows until FieldId changes.
                    this.fillWorkStruct();
                    reservoirs = this.workStruct.Reservoirs;
                    workList.AddFromRead(workStruct);
                    fldIdPrev = fldId;
                    resId = -1;
                }
                resId = this.PhdAdoClass.GetInt32(FRZConst.reservoirIdPos);
                // Only positive reservoir ids start a reservoir. Resetting zonIdPrev lets the
                // first zone of each reservoir be added even if its id equals the last zone id
                // seen.
                if (resId != resIdPrev && resId > 0)
                {
                    res = this.fillReservoirWorkStructure();
                    reservoirs.Add(res);
                    zones = res.Zones;
                    resIdPrev = resId;
                    zonIdPrev = -1;
                }
                zonId = this.PhdAdoClass.GetInt32(FRZConst.ZonesIdPos);
                if (zonId != zonIdPrev)
                {
                    zon = this.fillZonesWorkStructure();
                    // Zones with a ZonesId of zero or less are built but not added.
                    if (zon.ZonesId > 0)
                    {
                        zones.Add(zon);
                    }
                    zonIdPrev = zonId;
                }
                retv = this.PhdAdoClass.Read();
            }
            // Moves on to the three in-use result sets of the same batch; unlike the ref overload,
            // this method does not close the reader.
            this.ReadNextResults();
        }

        /// <summary>
        /// Very simple implmenation.
        /// </summary>
        /// <param name="struc"></param>
        private void ReadRows(ref FieldsStruc struc) {
            // Same grouping as ReadRows, but each new field is built with fillFieldtruct and
            // written to struc as well as appended to workList, so with several fields struc ends
            // up as the last one. It closes the reader instead of reading the in-use result sets,
            // so those lists keep their earlier contents.
            ZonesStruc zon;
            phdBaseListCl<ZonesStruc> zones = null;
            ReservoirsStruc res;
            phdBaseListCl<ReservoirsStruc> reservoirs = null;

            bool retv = false;
            int fldId, fldIdPrev = 0;
            int resId, resIdPrev = -1;
            int zonId, zonIdPrev = -1;

            this.PhdAdoClass.ExecuteReader();
            this.PrimeOrdinals();
            retv = this.PhdAdoClass.Read();
            while (retv)
            {
                fldId = this.PhdAdoClass.GetInt32(FieldsConst.FieldIdPos);
                if (fldId != fldIdPrev)
                {
                    struc = this.fillFieldtruct();
                    reservoirs = struc.Reservoirs;
                    // The rebuilt field goes into struc for the caller; the work list gets
                    // the same field.
                    workList.AddFromRead(struc);
                    fldIdPrev = fldId;
                    resId = -1;
                }
                resId = this.PhdAdoClass.GetInt32(FRZConst.reservoirIdPos);
                if (resId != resIdPrev && resId > 0)
                {
                    res = this.fillReservoirWorkStructure();
                    reservoirs.Add(res);
                    zones = res.Zones;
                    resIdPrev = resId;
                    zonIdPrev = -1;
                }
                zonId = this.PhdAdoClass.GetInt32(FRZConst.ZonesIdPos);
                if (zonId != zonIdPrev)
                {
                    zon = this.fillZonesWorkStructure();
                    if (zon.ZonesId > 0)
                    {
                        zones.Add(zon);
                    }
                    zonIdPrev = zonId;
                }
                retv = this.PhdAdoClass.Read();
            }
            this.PhdAdoClass.CloseReader();
        }


        /// <summary>
        /// Creates or empties the three in-use lists before filling them, so a read never mixes in
        /// entries from an earlier one, and a missing result set leaves its list empty. Each list
        /// keeps the SQL order by, which MarkInUse's BinarySearch depends on.
        /// </summary>
        private void ReadNextResults()
        {
            if (FieldsInUseList == null)
            {
                this.FieldsInUseList = new List<string>();
            }
            else
            {
                this.FieldsInUseList.Clear();
            }
            if (ReservoirsInUseList == null)
            {
                this.ReservoirsInUseList = new List<string>();
            }
            else
            {
                this.ReservoirsInUseList.Clear();
            }
            if (ZonesInUseList == null)
            {
                this.ZonesInUseList = new List<int>();
            }
            else
            {
                this.ZonesInUseList.Clear();
            }
            // The sets come in a fixed order: field names, reservoir names, then zone ids, one
            // NextResultSet call per set, so reordering the queries means reordering these blocks.
            if (this.PhdAdoClass.NextResultSet())
            {
                while (this.PhdAdoClass.Read())
                {
                    // Trimmed so entries compare equal to the trimmed labels set by the fill
                    // methods.
                    FieldsInUseList.Add(this.PhdAdoClass.GetString(0).Trim());
                }
            }
            if (this.PhdAdoClass.NextResultSet())
            {
                while (this.PhdAdoClass.Read())
                {
                    ReservoirsInUseList.Add(this.PhdAdoClass.GetString(0).Trim());
                }
            }
            if (this.PhdAdoClass.NextResultSet())
            {
                while (this.PhdAdoClass.Read())
                {
                    ZonesInUseList.Add(this.PhdAdoClass.GetInt32(0));
                }
            }
        }

        /// <summary>
        /// Reads the field columns of the current row into a new workStruct; strings are trimmed on
        /// both ends, while the write side only uses TrimStart on labels.
        /// </summary>
        protected override void fillWorkStruct()
        {
            this.workStruct = new FieldsStruc();
            this.workStruct.FieldId = this.PhdAdoClass.GetInt32(FRZConst.FieldIdPos);
            this.workStruct.Label = this.PhdAdoClass.GetString(FRZConst.LabelPos).Trim();
            this.workStruct.Description = this.PhdAdoClass.GetString(FRZConst.DescriptionPos).Trim();
            this.workStruct.DefaultField = this.PhdAdoClass.GetBoolean(FRZConst.DefaultFieldPos);
        }

        /// <summary>
        /// Same values as fillWorkStruct, but returned as a new object without touching workStruct.
        /// </summary>
        protected FieldsStruc fillFieldtruct()
        {
            FieldsStruc retv = new FieldsStruc();
            retv.FieldId = this.PhdAdoClass.GetInt32(FRZConst.FieldIdPos);
            retv.Label = this.PhdAdoClass.GetString(FRZConst.LabelPos).Trim();
            retv.Description = this.PhdAdoClass.GetString(FRZConst.DescriptionPos).Trim();
            retv.DefaultField = this.PhdAdoClass.GetBoolean(FRZConst.DefaultFieldPos);
            return retv;
        }
        /// <summary>
        /// Builds a reservoir from the current row using the positions PrimeOrdinals set for this
        /// reader.
        /// </summary>
        protected ReservoirsStruc fillReservoirWorkStructure()
        {
            ReservoirsStruc retv = new ReservoirsStruc();
            retv.FieldId = this.PhdAdoClass.GetInt32(FRZConst.FieldIdPos);
            retv.ReservoirId = this.PhdAdoClass.GetInt32(FRZConst.reservoirIdPos);
            retv.Label = this.PhdAdoClass.GetString(FRZConst.r_labelPos).Trim();
            retv.Description = this.PhdAdoClass.GetString(FRZConst.r_descriptionPos).Trim();
            retv.DefaultReservoir = this.PhdAdoClass.GetBoolean(FRZConst.r_DefaultReservoirPos);
            return retv;
        }

        /// <summary>
        /// Builds a zone from the current row; its ReservoirId comes from the reservoir column of
        /// the same joined row.
        /// </summary>
        protected ZonesStruc fillZonesWorkStructure()
        {
            ZonesStruc retv = new ZonesStruc();
            retv.ReservoirId = this.PhdAdoClass.GetInt32(FRZConst.reservoirIdPos);
            retv.ZonesId = this.PhdAdoClass.GetInt32(FRZConst.ZonesIdPos);
            retv.Label = this.PhdAdoClass.GetString(FRZConst.z_LabelPos).Trim();
            retv.Abbr = this.PhdAdoClass.GetString(FRZConst.z_abbrPos).Trim();
            retv.Description = this.PhdAdoClass.GetString(FRZConst.z_descriptionPos).Trim();
            retv.DefaultZone = this.PhdAdoClass.GetBoolean(FRZConst.z_defaultZonePos);
            return retv;
        }

        /// <summary>
        /// Stores each column position in FRZConst, which every fill method reads; it runs on each
        /// read after ExecuteReader.
        /// </summary>
        private void PrimeOrdinals() {
            FRZConst.FieldIdPos = this.PhdAdoClass.GetOrdinal("FieldId");
            FRZConst.LabelPos = this.PhdAdoClass.GetOrdinal("f_Label");
            FRZConst.DescriptionPos = this.PhdAdoClass.GetOrdinal("f_Description");
            FRZConst.DefaultFieldPos = this.PhdAdoClass.GetOrdinal("f_DefaultField");
            FRZConst.reservoirIdPos = this.PhdAdoClass.GetOrdinal("reservoirId");
            FRZConst.r_labelPos = this.PhdAdoClass.GetOrdinal("r_Label");
            FRZConst.r_descriptionPos = this.PhdAdoClass.GetOrdinal("r_description");
            FRZConst.r_DefaultReservoirPos = this.PhdAdoClass.GetOrdinal("r_DefaultReservoir");
            FRZConst.ZonesIdPos = this.PhdAdoClass.GetOrdinal("ZonesId");
            FRZConst.z_LabelPos = this.PhdAdoClass.GetOrdinal("z_Label");
            FRZConst.z_abbrPos = this.PhdAdoClass.GetOrdinal("z_abbr");
            FRZConst.z_descriptionPos = this.PhdAdoClass.GetOrdinal("z_description");
            FRZConst.z_defaultZonePos = this.PhdAdoClass.GetOrdinal("z_DefaultZone");
        }
        #endregion Private Methods

        /// <summary>
        /// Shared by getAll and getByPk after PrepRead has set the command: clears WorkList, reads
        /// rows and in-use lists, then sets InUse. MarkInUse must follow ReadRows because it needs
        /// the lists that ReadNextResults fills.
        /// </summary>
        private void doTheRead() {
            bool newConn = false;
            lock (lockObj) {
                this.WorkList.Clear();
                try {
                    newConn = this.OpenConn(false);
                    this.ReadRows();
                    this.MarkInUse();
                }
                catch (Exception ex) {
                    throw new Exception("Unable to read the Fields table.", ex);
                }
                finally {
                    this.CloseConn(newConn, false);
                }
            }
        }

        /// <summary>
        /// Marks each field, then its reservoirs and their zones, as in use when its label, or for
        /// zones its ZonesId, appears in the matching list. Anything not found is set to false, so
        /// no flag keeps a value from an earlier read.
        /// </summary>
        private void MarkInUse()
        {
            for (int j = 0; j < this.WorkList.Count; j++)
            {
                // BinarySearch returns a non-negative index only when the label is found.
                if (FieldsInUseList.BinarySearch(WorkList[j].Label) >= 0)
                {
                    WorkList[j].InUse = true;
                }
                else
                {
                    WorkList[j].InUse = false;
                }
                this.MarkInUse(WorkList[j]);
            }
        }

        private void MarkInUse(FieldsStruc struc)
        {
            phdBaseListCl<ReservoirsStruc> reservoirs = struc.Reservoirs;
            for (int j  = 0; j < reservoirs.Count; j++)
            {
                if (ReservoirsInUseList.BinarySearch(reservoirs[j].Label) >= 0)
                {
                    reservoirs[j].InUse = true;
                } else
                {
                    reservoirs[j].InUse = false;
                }
                this.MarkInUse(reservoirs[j]);
            }
        }

        private void MarkInUse(ReservoirsStruc struc)
        {
            phdBaseListCl<ZonesStruc> zones = struc.Zones;
            for (int j = 0; j < zones.Count; j++)
            {
                // Zones are matched by id, not by label, because the zone result set returns
                // ZonesId values.
                if (ZonesInUseList.BinarySearch(zones[j].ZonesId) >= 0)
                {
                    zones[j].InUse = true;
                }
                else
                {
                    zones[j].InUse = false;
                }
            }
        }



        // class methods
        #region Class Methods
        /// <summary>
        /// Sets the table name, builds the table schemas and initialises the defaults.
        /// </summary>
        private void setupSqlStatements() {
            // TableName is set before buildTableSchema; the staging tables are built once per
            // instance and reused by every save.
            this.TableName = "Fields";
            this.buildTableSchema();
            seqGenerator = new SequenceGenerator(-1, -1);
            this.PortfolioName = "Default Portfolio";
        }
        #endregion Class Methods

        #region OveridableMethods
        /// <summary>
        /// Raises FieldsListAdded with the record and marks the list dirty so the pending change
        /// can be saved.
        /// </summary>
        protected override void ListAddEventHandler(object sender, FieldsStruc data)
        {
            PhdDbEventArgs<FieldsStruc> evArgs = new PhdDbEventArgs<FieldsStruc>(data, "FieldsList");
            this.evMgr.Fire(FieldsEvEnum.FieldsListAdded, this, evArgs);
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, FieldsStruc data)
        {
            PhdDbEventArgs<FieldsStruc> evArgs = new PhdDbEventArgs<FieldsStruc>(data, "FieldsList");
            this.evMgr.Fire(FieldsEvEnum.FieldsListChanged, this, evArgs);
            // A record whose status became Delete is also kept in the deleted list, which
            // DeleteByPk reads along with the Delete entries still in the list.
            if (data.Status == RecordStatus.Delete)
            {
                this.WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        /// <summary>
        /// Raises FieldsListDeleted and marks the list dirty; unlike the change handler it does not
        /// call saveToDeleted.
        /// </summary>
        protected override void ListDeleteEventHandler(object sender, FieldsStruc data)
        {
            PhdDbEventArgs<FieldsStruc> evArgs = new PhdDbEventArgs<FieldsStruc>(data, "FieldsList");
            this.evMgr.Fire(FieldsEvEnum.FieldsListDeleted, this, evArgs);
            workList.ListDirty =  true;
        }
        #endregion OvridableMethods

        /// <summary>
        /// A few hard coded attempts here to come up with the correct schema.
        /// Note that we probably need to revisit this when the need arises.
        /// </summary>
        protected void buildTableSchema() {
            // Column order here fixes the indexes used by AddFieldRow, AddReservoirRow and
            // AddZonesRow and the names the merges select from the table parameters, so adding or
            // moving a column means updating both. Only the field table is given a table name.
            FieldTable = new DataTable("Fields");
            this.buildTableSchema("FieldId", "int", ref FieldTable);
            this.buildTableSchema("Label", "string", ref FieldTable);
            this.buildTableSchema("Description", "string", ref FieldTable);
            this.buildTableSchema("DefaultField", "bool", ref FieldTable);
            this.buildTableSchema("RowAction", "int", ref FieldTable);

            ReservoirTable = new DataTable();
            this.buildTableSchema("FieldLabel", "string", ref ReservoirTable);
            this.buildTableSchema("ReservoirId", "int", ref ReservoirTable);
            this.buildTableSchema("Label", "string", ref ReservoirTable);
            this.buildTableSchema("Description", "string", ref ReservoirTable);
            this.buildTableSchema("DefaultReservoir", "bool", ref ReservoirTable);
            this.buildTableSchema("RowAction", "int", ref ReservoirTable);

            // ZonesId is an int column so AddZonesRow can stage negative placeholder ids for new
            // zones.
            ZonesTable = new DataTable();
            this.buildTableSchema("ReservoirLabel", "string", ref ZonesTable);
            this.buildTableSchema("ZonesId", "int", ref ZonesTable);
            this.buildTableSchema("ReservoirId", "int", ref ZonesTable);
            this.buildTableSchema("Label", "string", ref ZonesTable);
            this.buildTableSchema("Abbr", "string", ref ZonesTable);
            this.buildTableSchema("Description", "string", ref ZonesTable);
            this.buildTableSchema("DefaultZone", "bool", ref ZonesTable);
            this.buildTableSchema("RowAction", "int", ref ZonesTable);
        }
    }
}
