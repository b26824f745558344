/*
 * Reads and writes report definitions in the RptMeta.ReportNames table, along with each report's
 * graph placements, its links to output tables and special tables, and the stored report
 * executable bytes. It also moves whole reports into and out of zipped package files. Reads run a
 * command on the shared PhdAdoClass, look up columns through ordinals that PrimeOrdinals stores in
 * ReportsConst, and fold the joined rows into one struct per report. The outTables and
 * specialTables lists those reads fill are the same lists setById writes back, so a report's links
 * must be read before it is saved. Export fills a temporary working folder and zips it; import
 * unzips into another working folder, parses the table definition files into OutputTable and
 * SpecialTable, saves the report in a transaction, and then runs the packaged SQL scripts.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Data;
using System.Collections.Generic;

using PRIVARA.Common.Zip;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.ReportOutTables;
using PRIVARA.PhdSql.Tables.Rpt.General.Srructures;
using PRIVARA.PhdSql.SmoAccess;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Rpt
{
    /// <summary>
    /// Inherits workList from phdSqlBaseTable; getAll, getByLabel and setAll all treat it as a
    /// cached, searchable list of report structs.
    /// </summary>
    public class ReportNamesClass : phdSqlBaseTable<ReportNamesStruc>
    {
        /// <summary>
        /// Shared instance built with the parameterless constructor; ReportNamesClassNewInstance
        /// returns separate objects bound to a named DAL instead.
        /// </summary>
        private static readonly ReportNamesClass instance = new ReportNamesClass();
        public static ReportNamesClass ReportNamesClassInstance { get { return instance; } }

        /// <summary>
        /// Rows for the graph table-valued parameter. SetupTableVariable creates it on first use
        /// and only clears its rows on later updates.
        /// </summary>
        private DataTable rptGraphs;
        /// <summary>
        /// Per-instance lock taken by setAll, setById, GetSpecialAndOutput and LoadTableDefinition.
        /// Separate instances, such as the one SaveReport creates, do not share it.
        /// </summary>
        private Object lockObj;
        /// <summary>
        /// Three-column link table (report id, link id, assigned flag) built in buildTableSchema.
        /// SetSpecialTables and SetOutputTables both reuse it and clear its rows before filling it.
        /// </summary>
        private System.Data.DataTable LinkUpdateTable;
        public PRIVARA.Common.SequenceGenerator seqGenerator;
        /// <summary>
        /// Holds whatever special-table list was read last. Each read replaces the contents.
        /// setById writes it back as links, and WriteSpecialTables exports it.
        /// </summary>
        private phdBaseListCl<ReportSpecialTablesStruc> specialTables;
        /// <summary>
        /// Holds whatever output-table list was read last. Each read replaces the contents. setById
        /// writes it back as links, and WriteOutputTables exports the entries marked assigned.
        /// </summary>
        private phdBaseListCl<OutputTablesStruc> outTables;
        private PRIVARA.Common.CurrentUserClass currentUser;
        /// <summary>
        /// Cached graph name and slot number lists, refilled by the NameNumbers getter when either
        /// list is empty.
        /// </summary>
        private nameNumberLists nameNumbers;
        /// <summary>
        /// Rows parsed from outputTables.rptDef during import. UpdateOutputTable must run before
        /// SaveReport reads this table.
        /// </summary>
        private DataTable OutputTable;
        /// <summary>
        /// Rows parsed from specialTables.rptDef during import. UpdateSpecialTable sets it before
        /// SaveReport, which also checks it for null.
        /// </summary>
        private DataTable SpecialTable;

        public phdBaseListCl<ReportSpecialTablesStruc> SpecialTables
        {
            // Reloads only when the list is null or empty. After a per-report read such as
            // getById, this returns that report's links, not the full list from LoadspecialTables.
            get { if (specialTables == null || specialTables.Count < 1) { LoadspecialTables(); } return specialTables; }
        }

        public phdBaseListCl<OutputTablesStruc> OutTables
        {
            // Same lazy rule as SpecialTables. An empty result triggers a new LoadOutputTales
            // query on every access.
            get { if (outTables == null || outTables.Count < 1) { LoadOutputTales(); } return outTables; }
        }

        /// <summary>
        /// This constructor does not create outTables or specialTables. The first read that needs
        /// them creates them.
        /// </summary>
        public static ReportNamesClass ReportNamesClassNewInstance(string dalLabel) { return new ReportNamesClass(dalLabel); }

        public nameNumberLists NameNumbers
        {
            get
            {
                // Either list being empty counts as unloaded. ClearNameNumbers relies on this to
                // force a refill on the next access.
                if (nameNumbers == null || nameNumbers.graphNames.Count <= 0 || nameNumbers.slotNumbers.Count <= 0)
                {
                    nameNumbers = new nameNumberLists();
                    // Replaces the cached object entirely, so a reference taken earlier keeps the
                    // old lists.
                    nameNumbers.fillLists(this.PhdAdoClass);

                }
                return nameNumbers;
            }
        }

        #region constructors

        public ReportNamesClass() : base()
        {
            // setupSqlStatements builds LinkUpdateTable through buildTableSchema, so it must run
            // before any save calls SetSpecialTables or SetOutputTables.
            setupSqlStatements();
            lockObj = new Object();
            currentUser = PRIVARA.Common.CurrentUserClass.Instance;
            // Starting with empty lists means a save before any read sends no link rows, because
            // SetSpecialTables and SetOutputTables skip an empty table.
            outTables = new phdBaseListCl<OutputTablesStruc>();
            specialTables = new phdBaseListCl<ReportSpecialTablesStruc>();
        }

        public ReportNamesClass(string dalLabel) : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new Object();
            currentUser = PRIVARA.Common.CurrentUserClass.Instance;

        }

        public ReportNamesClass(string dalLabel, string dbLabel) : this() { }

        ~ReportNamesClass()
        {
            // Runs when the garbage collector finalizes the object, not at a fixed point, and
            // detaches this instance's PhdAdoClass from TableIdCl.
            TableIdCl.removeFromList(this.PhdAdoClass);
        }

        #endregion


        #region phd.Read Routines

        /// <summary>
        /// Runs three reads on one connection: the report row with its graphs (including the
        /// executable bytes), then the output tables through the all-tables procedure, then the
        /// special tables. CloseReader between steps frees the shared command for the next
        /// ExecuteReader. If the id is not found, no row is read and the new struct comes back
        /// unfilled, which readCurrent uses to detect a missing report.
        /// </summary>
        public ReportNamesStruc getById(int reportId)
        {
            ReportNamesStruc struc = new ReportNamesStruc();

            bool openHere = false;

            PrepRead(reportId);
            try
            {
                // The flag OpenConn returns is handed to CloseConn in finally, so that call acts
                // on what this method opened.
                openHere = this.OpenConn(false);
                ReadOneRow(ref struc, true);
                this.PhdAdoClass.CloseReader();
                ReadOutput(struc.ReportNamesId, true);
                this.PhdAdoClass.CloseReader();
                ReadspecialTables(struc.ReportNamesId);
            }
            catch (Exception err)
            {
                // Any failure in the three steps is wrapped here with the original as the inner
                // exception.
                throw new Exception("Unable to read the RptMeta.ReportNames table.", err);
            }
            finally { this.CloseConn(openHere); }

            return struc;
        }

        /// <summary>
        /// PrepReadAllTables sets the same procedure and parameter as PrepRead(int), and the
        /// remaining steps match getById, so both methods read the same data.
        /// </summary>
        public ReportNamesStruc GetByIdWithAllTables(int reportId)
        {
            ReportNamesStruc struc = new ReportNamesStruc();

            bool openHere = false;

            PrepReadAllTables(reportId);
            try
            {
                openHere = this.OpenConn(false);
                ReadOneRow(ref struc, true);
                this.PhdAdoClass.CloseReader();
                ReadOutput(struc.ReportNamesId, true);
                this.PhdAdoClass.CloseReader();
                ReadspecialTables(struc.ReportNamesId);
            }
            catch (Exception err)
            {
                throw new Exception("Unable to read the RptMeta.ReportNames table.", err);
            }
            finally { this.CloseConn(openHere); }

            return struc;
        }

        /// <summary>
        /// assignedOnly selects both link queries. When true, output tables come from
        /// ReadOutputTablesAll and special tables from LoadRptSpecTablesForExport. When false,
        /// output tables come from ReadOutputTables and special tables from LoadRptSpecTablesIds.
        /// ExportFromPhd passes true to get the lists it writes into the package.
        /// </summary>
        public ReportNamesStruc getByIdWithCode(int reportId, bool assignedOnly = false, bool skipDefaultTables = false)
        {
            ReportNamesStruc struc = new ReportNamesStruc();

            bool openHere = false;

            PrepRead(reportId);
            try
            {
                openHere = this.OpenConn(false);
                ReadOneRow(ref struc, true);
                this.PhdAdoClass.CloseReader();
                ReadOutput(struc.ReportNamesId, assignedOnly, skipDefaultTables);
                this.PhdAdoClass.CloseReader();
                ReadspecialTables(struc.ReportNamesId, assignedOnly);
            }
            catch (Exception err)
            {
                throw new Exception("Unable to read the RptMeta.ReportNames table.", err);
            }
            finally { this.CloseConn(openHere); }

            return struc;
        }

        /// <summary>
        /// Empties the cached list first, then ReadRows appends one struct per report. The returned
        /// list is the cache that getByLabel searches later.
        /// </summary>
        public override phdBaseListCl<ReportNamesStruc> getAll()
        {
            bool openHere = false;

            PrepRead();
            this.Clear();
            try
            {
                openHere = this.OpenConn(false);
                ReadRows();
            }
            catch (Exception err)
            {
                throw new Exception(
                    "Unable to read the RptMeta.ReportNames table.", err);
            }
            finally { this.CloseConn(openHere); }

            return workList;
        }

        public ReportNamesStruc getByLabel(ReportNamesStruc struc)
        {
            return getByLabel(struc.GroupLabel, struc.Label);
        }

        /// <summary>
        /// Looks in the cached workList first with a probe holding only GroupLabel and Label, using
        /// ReportNamesStruc's own comparison. A hit returns the cached struct without touching the
        /// database, so it reflects the last read. On a miss, the rows loaded for the pair are
        /// appended, the list is re-sorted so BinarySearch stays valid, and the search is repeated.
        /// If it still misses, the probe is cleared and returned.
        /// </summary>
        public ReportNamesStruc getByLabel(string gLabel, string inLabel)
        {
            ReportNamesStruc struc = new ReportNamesStruc();
            bool openHere = false;

            struc.GroupLabel = gLabel;
            struc.Label = inLabel;
            // BinarySearch is only correct while workList stays sorted by that comparison. That is
            // why the list is sorted after every append below.
            int result = workList.BinarySearch(struc);
            if (result >= 0) { struc = workList[result]; }
            else
            {
                PrepRead(gLabel, inLabel);
                try
                {
                    openHere = this.OpenConn(false);
                    ReadRows();
                }
                catch (Exception err)
                {
                    throw new Exception(
                        "Unable to read the ReportNames table.", err);
                }
                finally { this.CloseConn(openHere); }

                workList.Sort();
                struc.Label = inLabel;
                result = workList.BinarySearch(struc);
                if (result >= 0) { struc = workList[result]; }
                else { struc.Clear(); }
            }

            return struc;
        }

        /// <summary>
        /// Returns 0 when no row matches. It opens and closes the connection directly rather than
        /// through OpenConn and CloseConn.
        /// </summary>
        public int getNumberMonths(int reportNamesId)
        {
            int numberMonths = 0;
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("inReportNamesId", reportNamesId);
            this.PhdAdoClass.CmdType = System.Data.CommandType.Text;
            this.PhdAdoClass.CmdText =
          @"select rn.NumberMonths
          from phdReports.RptMeta.ReportNames rn
          where rn.ReportNamesId = @inReportNamesId;";

            this.PhdAdoClass.openConnection();
            this.PhdAdoClass.ExecuteReader();
            if (this.PhdAdoClass.Read()) { numberMonths = this.PhdAdoClass.GetInt32(0); }
            this.PhdAdoClass.closeConnection();
            return numberMonths;
        }

        public void GetSpecialAndOutput(int ReportNamesId)
        {
            // Holding the lock keeps both lists filled for the same report id while other locked
            // methods on this instance wait.
            lock (lockObj)
            {
                this.ReadspecialTables(ReportNamesId);
                this.ReadOutput(ReportNamesId);
            }
        }

        /// <summary>
        /// Column order from both procedures: 0 link id, 1 label, 2 report id, 3 required flag.
        /// IsAssigned is derived from the report id; for example, a row whose column 2 is 0 becomes
        /// an unassigned entry, while a positive id marks it assigned.
        /// </summary>
        void ReadspecialTables(int reportNamesId, bool assignedOnly = false)
        {
            bool openHere = false;

            // The list is cleared rather than replaced, so references held by callers see the new
            // contents.
            if (specialTables == null) { specialTables = new phdBaseListCl<ReportSpecialTablesStruc>(); }
            else { specialTables.Clear(); }

            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("inRptNameId", reportNamesId);
            this.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            if (assignedOnly)
                this.PhdAdoClass.CmdText = "phdReports.RptMeta.LoadRptSpecTablesForExport";
            else
                this.PhdAdoClass.CmdText = "PhdReports.RptMeta.LoadRptSpecTablesIds";
            try
            {
                openHere = OpenConn(false);
                this.PhdAdoClass.ExecuteReader();
                while (this.PhdAdoClass.Read())
                {
                    ReportSpecialTablesStruc spStruc = new ReportSpecialTablesStruc();
                    spStruc.ReportSpecialTablesId = this.PhdAdoClass.GetInt32(0);
                    spStruc.Label = this.PhdAdoClass.GetString(1).Trim();
                    spStruc.ReportNamesId = this.PhdAdoClass.GetInt32(2);
                    spStruc.IsRequired = this.PhdAdoClass.GetBoolean(3);
                    if (spStruc.ReportNamesId > 0) { spStruc.IsAssigned = true; }
                    else { spStruc.IsAssigned = false; }
                    specialTables.Add(spStruc);
                }

            }
            catch (Exception err) { throw new Exception("Unable to load the report special features.", err); }
            finally { this.CloseConn(openHere); }
        }

        /// <summary>
        /// Loads the full special-table catalog with every entry unassigned and ReportNamesId 0.
        /// Unlike the OpenConn pattern, it opens the connection only if it is not open, and the
        /// finally closes any connection that is not closed, including one that was open before the
        /// call.
        /// </summary>
        phdBaseListCl<ReportSpecialTablesStruc> LoadspecialTables()
        {
            if (specialTables == null) { specialTables = new phdBaseListCl<ReportSpecialTablesStruc>(); }
            else { specialTables.Clear(); }

            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<string>("inLabel", ""); // Need to pass the empty string
            this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "PhdReports.RptMeta.LoadRptSpecTablesByLabel";
            try
            {
                if (this.PhdAdoClass.State != ConnectionState.Open) { this.PhdAdoClass.openConnection(); }
                this.PhdAdoClass.ExecuteReader();
                while (this.PhdAdoClass.Read())
                {
                    ReportSpecialTablesStruc spStruc = new ReportSpecialTablesStruc();
                    spStruc.ReportSpecialTablesId = this.PhdAdoClass.GetInt32(0);
                    spStruc.Label = this.PhdAdoClass.GetString(1).Trim();
                    spStruc.ReportNamesId = 0;
                    spStruc.IsAssigned = false;
                    specialTables.Add(spStruc);
                }

            }
            catch (Exception err) { throw new Exception("Unable to load the report special features.", err); }
            finally { if (this.PhdAdoClass.State != ConnectionState.Closed) { this.PhdAdoClass.closeConnection(); } }
            return specialTables;
        }

        /// <summary>
        /// Loads every output table visible to the current user, each marked unassigned. It opens
        /// the connection only when needed and, in finally, closes any connection that is not
        /// already closed.
        /// </summary>
        phdBaseListCl<OutputTablesStruc> LoadOutputTales()
        {
            if (outTables == null) { outTables = new phdBaseListCl<OutputTablesStruc>(); }
            else { outTables.Clear(); }

            this.PhdAdoClass.clearParameters();
            // The current user's id is passed so the procedure can apply protection per user; the
            // user id comes back in column 3.
            this.PhdAdoClass.AddInputParameter<int>("inUserId", currentUser.CurrentUserId);
            this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "PhdReports.RptMeta.LoadOutputTablesWithProtection";
            try
            {
                if (this.PhdAdoClass.State != ConnectionState.Open) { this.PhdAdoClass.openConnection(); }
                this.PhdAdoClass.ExecuteReader();
                while (this.PhdAdoClass.Read())
                {
                    OutputTablesStruc struc = new OutputTablesStruc();
                    struc.OutputTablesId = this.PhdAdoClass.GetInt32(0);
                    struc.Label = this.PhdAdoClass.GetString(1).Trim();
                    struc.Protection = (PRIVARA.Common.ProtectionLevels)this.PhdAdoClass.GetInt32(2);
                    struc.UserId = this.PhdAdoClass.GetInt32(3);
                    struc.IsAssigned = false;
                    outTables.Add(struc);
                }

            }
            catch (Exception err) { throw new Exception("Unable to load the report special features.", err); }
            finally { if (this.PhdAdoClass.State != ConnectionState.Closed) { this.PhdAdoClass.closeConnection(); } }
            return outTables;
        }

        /// <summary>
        /// Columns: 0 id, 1 label, 2 protection level, 3 user id, 4 link marker (positive means
        /// assigned), 6 required flag; column 5 is not read. allTables picks ReadOutputTablesAll
        /// over ReadOutputTables. The list is cleared and refilled, so earlier contents are lost.
        /// </summary>
        void ReadOutput(int reportNamesId, bool allTables = false, bool skipDefaults = false)
        {
            bool openHere = false;

            if (outTables == null) { outTables = new phdBaseListCl<OutputTablesStruc>(); }
            else { outTables.Clear(); }

            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("inReportNamesId", reportNamesId);
            this.PhdAdoClass.AddInputParameter<int>("inUserId", currentUser.CurrentUserId);
            this.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            if (!allTables) { this.PhdAdoClass.CmdText = "PhdReports.rptMeta.ReadOutputTables"; }
            else { this.PhdAdoClass.CmdText = "PhdReports.rptMeta.ReadOutputTablesAll"; }
            try
            {
                openHere = OpenConn(false);
                this.PhdAdoClass.ExecuteReader();
                while (this.PhdAdoClass.Read())
                {
                    OutputTablesStruc outStruc = new OutputTablesStruc();
                    outStruc.OutputTablesId = this.PhdAdoClass.GetInt32(0);
                    outStruc.Label = this.PhdAdoClass.GetString(1).Trim();
                    outStruc.Protection = (PRIVARA.Common.ProtectionLevels)this.PhdAdoClass.GetInt32(2);
                    outStruc.UserId = this.PhdAdoClass.GetInt32(3);
                    if (this.PhdAdoClass.GetInt32(4) > 0) { outStruc.IsAssigned = true; }
                    else { outStruc.IsAssigned = false; }
                    outStruc.IsRequired = this.PhdAdoClass.GetBoolean(6);
                    outTables.Add(outStruc);
                }

            }
            catch (Exception err) { throw new Exception("Unable to load the report special features.", err); }
            finally { this.CloseConn(openHere); }
        }

        /// <summary>
        /// Reads the next result set of the open reader and adds an output table for each row whose
        /// label in column 2 matches a report already in workList; column 3 supplies the table
        /// label. The probe struct carries only Label.
        /// </summary>
        void AddOutTables()
        {
            ReportNamesStruc temp = new ReportNamesStruc();
            if (this.PhdAdoClass.NextResultSet())
            {
                while (this.PhdAdoClass.Read())
                {
                    temp.Label = this.PhdAdoClass.GetString(2).Trim();
                    if (this.workList.BinarySearch(temp) >= 0)
                    {
                        OutputTablesStruc struc = new OutputTablesStruc();
                        struc.OutputTablesId = this.PhdAdoClass.GetInt32(0);
                        struc.Label = this.PhdAdoClass.GetString(3).Trim();
                        this.outTables.Add(struc);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the next result set and keeps rows whose column 1 equals this report's id,
        /// appending them to outTables without clearing it first.
        /// </summary>
        void AddOutTables(ref ReportNamesStruc struc)
        {
            if (this.PhdAdoClass.NextResultSet())
            {
                while (this.PhdAdoClass.Read())
                {
                    if (struc.ReportNamesId == this.PhdAdoClass.GetInt32(1))
                    {
                        OutputTablesStruc outStruc = new OutputTablesStruc();
                        outStruc.OutputTablesId = this.PhdAdoClass.GetInt32(0);
                        outStruc.Label = this.PhdAdoClass.GetString(3).Trim();
                        outTables.Add(outStruc);
                    }
                }
            }
        }

        #endregion

        #region phd.Write  Routines

        /// <summary>
        /// Saves the cached list in one transaction under the lock. Deleted entries go first,
        /// walking from last to first, then each live entry is handled by its Status: Insert
        /// upserts and stores the returned id, Change upserts, Delete removes. DeletedList is
        /// cleared only after every step succeeds, so a failure leaves it ready for a retry.
        /// </summary>
        public override void setAll()
        {
            ReportNamesStruc struc = new ReportNamesStruc();

            bool openHere = false;

            lock (lockObj)
            {
                try
                {
                    openHere = this.OpenConn(true);

                    for (int i = workList.DeletedList.Count - 1; i >= 0; i--)
                    {
                        struc = workList.DeletedList[i];
                        this.deleteByPk(struc);
                    }

                    for (int i = 0; i < this.workList.Count; i++)
                    {
                        struc = workList[i];
                        switch (struc.Status)
                        {
                            case PRIVARA.Common.RecordStatus.Insert:
                                struc.ReportNamesId = UpsertTable(ref struc);
                                break;
                            case PRIVARA.Common.RecordStatus.Change:
                                UpsertTable(ref struc);
                                break;
                            case PRIVARA.Common.RecordStatus.Delete:
                                this.deleteByPk(struc);
                                break;
                        }

                    }
                    workList.DeletedList.Clear();
                }
                catch (Exception err)
                {
                    // Sets TransactionError before rethrowing. CloseConn in finally receives both
                    // the openHere flag and true.
                    this.PhdAdoClass.TransactionError = true;
                    throw new Exception(err.Message);
                }
                finally { this.CloseConn(openHere, true); }
            }
        }

        /// <summary>
        /// Saves one report and its links in a transaction. It first looks the label pair up
        /// through getByLabel; if no row exists, the struct is forced to Insert with id -1 and
        /// DoNotDelete false, whatever Status the caller set. For example, a struct marked Change
        /// with a new label pair is inserted. Unless the status is Delete, the current
        /// specialTables and outTables are then written as this report's links, so they must hold
        /// this report's entries.
        /// </summary>
        public override ReportNamesStruc setById(ReportNamesStruc struc)
        {
            ReportNamesStruc duplicate = new ReportNamesStruc();
            bool openHere = false;

            lock (lockObj)
            {
                try
                {
                    openHere = this.OpenConn(true);
                    duplicate.GroupLabel = struc.GroupLabel;
                    duplicate.Label = struc.Label;
                    duplicate = getByLabel(duplicate);
                    // getByLabel may have run a reader on the shared command; it must be closed
                    // before the upsert executes.
                    this.PhdAdoClass.CloseReader();
                    if (duplicate.ReportNamesId <= 0)
                    {
                        struc.ReportNamesId = -1;
                        struc.DoNotDelete = false;
                        struc.Status = PRIVARA.Common.RecordStatus.Insert;
                    }

                    switch (struc.Status)
                    {
                        case PRIVARA.Common.RecordStatus.Insert:
                            // For an insert, the id from the procedure's output parameter replaces
                            // -1, and SetSpecialTables and SetOutputTables then use it for entries
                            // that carry no report id.
                            struc.ReportNamesId = UpsertTable(ref struc);
                            break;
                        case PRIVARA.Common.RecordStatus.Change:
                            UpsertTable(ref struc);
                            break;
                        case PRIVARA.Common.RecordStatus.Delete:
                            deleteByPk(struc);
                            break;
                    }

                    if (struc.Status != PRIVARA.Common.RecordStatus.Delete)
                    {
                        SetSpecialTables(struc);
                        SetOutputTables(struc);
                    }
                }
                catch (Exception err)
                {
                    this.PhdAdoClass.TransactionError = true;
                    throw new Exception(err.Message);
                }
                finally { this.CloseConn(openHere, true); }
            }
            return struc;
        }

        /// <summary>
        /// Builds one link row per special-table entry, including unassigned ones with a false
        /// flag, and sends them all in one table-valued call. An entry's own positive ReportNamesId
        /// wins; otherwise the saved report's id is used. For example, with report id 42, an entry
        /// with id 0, link 7 and assigned true becomes the row (42, 7, true). A null list returns
        /// at once, and an empty list sends nothing.
        /// </summary>
        void SetSpecialTables(ReportNamesStruc struc, int newId = 0)
        {
            if (specialTables == null) { return; }

            this.LinkUpdateTable.Rows.Clear();
            for (int i = 0; i < specialTables.Count; i++)
            {
                ReportSpecialTablesStruc spStruc = specialTables[i];
                DataRow row = LinkUpdateTable.NewRow();
                if (spStruc.ReportNamesId <= 0) { row.SetField<int>(0, struc.ReportNamesId); }
                else { row.SetField<int>(0, spStruc.ReportNamesId); }
                row.SetField<int>(1, spStruc.ReportSpecialTablesId);
                row.SetField<bool>(2, spStruc.IsAssigned);
                LinkUpdateTable.Rows.Add(row);
            }
            if (LinkUpdateTable.Rows.Count > 0)
            {
                this.PhdAdoClass.clearParameters();
                this.PhdAdoClass.IUD_Table("PhdReports.RptMeta.Upsert_MMRptToSpecial", "inTable", LinkUpdateTable,
                    false);
            }
        }

        /// <summary>
        /// Same row rule as SetSpecialTables, applied to output tables and sent to
        /// Upsert_MMRptToOutput. For example, a report id 42 entry with no id of its own, output
        /// table 9 and assigned false becomes (42, 9, false).
        /// </summary>
        void SetOutputTables(ReportNamesStruc struc, int newId = 0)
        {
            if (outTables == null) { return; }

            this.LinkUpdateTable.Rows.Clear();
            for (int i = 0; i < outTables.Count; i++)
            {
                OutputTablesStruc spStruc = outTables[i];
                DataRow row = LinkUpdateTable.NewRow();
                if (spStruc.ReportNamesId <= 0) { row.SetField<int>(0, struc.ReportNamesId); }
                else { row.SetField<int>(0, spStruc.ReportNamesId); }
                row.SetField<int>(1, spStruc.OutputTablesId);
                row.SetField<bool>(2, spStruc.IsAssigned);
                LinkUpdateTable.Rows.Add(row);
            }
            if (LinkUpdateTable.Rows.Count > 0)
            {
                this.PhdAdoClass.clearParameters();
                this.PhdAdoClass.IUD_Table("PhdReports.RptMeta.Upsert_MMRptToOutput", "inTable", LinkUpdateTable,
                    false);
            }
        }

        /// <summary>
        /// Deletes by special table id using whatever connection state the caller left; it neither
        /// opens nor closes one.
        /// </summary>
        void DeleteSpecialTable(ReportSpecialTablesStruc spStruc)
        {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("inSpTableId", spStruc.ReportSpecialTablesId);
            this.PhdAdoClass.CmdType = System.Data.CommandType.Text;
            this.PhdAdoClass.CmdText = "PhdReports.rptMeta.DeleteReportSpecTables";

            this.PhdAdoClass.ExecuteNonQuery();
        }

        /// <summary>
        /// Emptying both lists, rather than discarding the object, makes the NameNumbers getter
        /// refill on its next access.
        /// </summary>
        public void ClearNameNumbers()
        {
            if (nameNumbers != null)
            {
                nameNumbers.graphNames.Clear();
                nameNumbers.slotNumbers.Clear();
            }
            else { nameNumbers = new nameNumberLists(); }
        }
        #endregion

        #region phd.Delete Routines

        /// <summary>
        /// Deletes only the ReportNames row by id. It does not open a connection, so it runs inside
        /// the caller's connection or transaction.
        /// </summary>
        void deleteByPk(ReportNamesStruc struc)
        {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("inReportId", struc.ReportNamesId);
            this.PhdAdoClass.CmdType = System.Data.CommandType.Text;
            this.PhdAdoClass.CmdText =
              @"delete from PhdReports.RptMeta.ReportNames 
          where (ReportNamesId = @inReportId); ";
            try
            {
                this.PhdAdoClass.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                throw new Exception(err.Message);
            }
        }

        /// <summary>
        /// Adds the upsert parameters in a fixed order. outAutoId must be the last one added,
        /// because UpsertTable reads the output at index Count - 1. A null ReportsXml becomes a
        /// one-byte array before sending. NumberMonths may not exceed a positive NumberYears: years
        /// 3 with months 5 throws, while years 0 with months 5 passes.
        /// </summary>
        void SetupUpdate(ReportNamesStruc struc)
        {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("inReportNamesId", struc.ReportNamesId);
            this.PhdAdoClass.AddInputParameter<string>("inGroupLabel", struc.GroupLabel);
            this.PhdAdoClass.AddInputParameter<string>("inLabel", struc.Label);
            this.PhdAdoClass.AddInputParameter<string>("inReportName", struc.ReportName);
            this.PhdAdoClass.AddInputParameter<string>("inReportType", struc.ReportType);
            if (struc.ReportsXml == null) { struc.ReportsXml = new Byte[1]; }
            this.PhdAdoClass.AddInputParameter<byte[]>("inReportsXml", struc.ReportsXml);
            this.PhdAdoClass.AddInputParameter<bool>("inEcoOutput", struc.EcoOutput);
            if (struc.NumberYears > 0 && struc.NumberMonths > struc.NumberYears)
                throw new Exception("The number of years to print monthly cannot be greater than the number of years to print.");
            this.PhdAdoClass.AddInputParameter<int>("inNumberYears", struc.NumberYears);
            this.PhdAdoClass.AddInputParameter<int>("inNumberMonths", struc.NumberMonths);

            // The first type always sends a fixed placeholder hash. The next two share a branch
            // that substitutes placeholder text when the hash is empty and forces inEcoOutput to
            // true over the value added earlier. Any other type sends hashCode unchanged.
            switch (struc.ReportType)
            {
                case "PetroVisual":
                    this.PhdAdoClass.AddInputParameter<string>("inhashCode", "Not Used for Rosetta");
                    break;
                case "Excel":
                case "CSV":
                    this.PhdAdoClass.AddInputParameter<string>("inhashCode", struc.hashCode == "" ? "Currently Not Used for Excel" : struc.hashCode);
                    // We want to offset the squashing done by the check boxes
                    this.PhdAdoClass.SetInputParameter<bool>("inEcoOutput", true);
                    break;
                default:
                    this.PhdAdoClass.AddInputParameter<string>("inhashCode", struc.hashCode);
                    break;
            }

            this.PhdAdoClass.AddInputParameter<bool>("inDoNotDelete", struc.DoNotDelete);
            this.PhdAdoClass.AddInputParameter<bool>("InTestMode", struc.InTestMode);
            this.PhdAdoClass.AddInputParameter<bool>("InShowGraphs", struc.ShowGraphs);
            this.PhdAdoClass.AddInputParameter<bool>("inAllowGraphs", struc.AllowGraphs);
            this.PhdAdoClass.AddInputParameter<int>("inAllowMultiScenario", struc.AllowMultiScenario);
            // Graph rows must be built before the table parameter is added, because
            // AddTableParameterByType receives the rptGraphs table as it stands at this point.
            fillUpdateTable(struc);
            this.PhdAdoClass.AddTableParameterByType("@inRptGraphs", "rptMeta.ReportGraphsType", rptGraphs);

            //Add Out Param
            this.PhdAdoClass.AddOutputParameter<int>("outAutoId");

        }

        /// <summary>
        /// Writes a graph row for each entry not marked Delete. A graph is stored either by slot or
        /// by name: an empty or null name stores its slot number with an empty name, and a named
        /// graph stores the name with slot -1. For example, an unnamed graph in slot 4 becomes ("",
        /// 4), while a named one becomes (name, -1).
        /// </summary>
        void fillUpdateTable(ReportNamesStruc struc)
        {
            SetupTableVariable();

            for (int i = 0; i < struc.ReportGraphs.Count; i++)
            {
                if (struc.ReportGraphs[i].Status != Common.RecordStatus.Delete)
                {

                    DataRow row = this.rptGraphs.NewRow();
                    row[0] = struc.ReportNamesId;
                    row[1] = struc.ReportGraphs[i].reportPosition;
                    if (struc.ReportGraphs[i].GraphName == null || struc.ReportGraphs[i].GraphName == String.Empty)
                    {
                        row[3] = struc.ReportGraphs[i].SlotNumber;
                        row[2] = "";
                    }
                    else
                    {
                        row[3] = -1;
                        row[2] = struc.ReportGraphs[i].GraphName;
                    }
                    rptGraphs.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// The type checked here must carry a hash code, which only comes from importing a package;
        /// a null hash throws before any command runs. The procedure returns the row id through the
        /// last parameter, and the struct is marked Clean afterwards.
        /// </summary>
        int UpsertTable(ref ReportNamesStruc struc)
        {

            if (struc.ReportType == "Dev Express" && struc.hashCode == null)
            { throw new Exception("Missing Hash Code for Dev Express type of report.  You must import a report of this type from a package."); }

            SetupUpdate(struc);
            int retId = this.PhdAdoClass.ExecuteNonQueryOut("PhdReports.rptMeta.Upsert_ReportNames", System.Data.CommandType.StoredProcedure,
                this.PhdAdoClass.Command.Parameters.Count - 1);
            struc.Status = PRIVARA.Common.RecordStatus.Clean;

            return retId;
        }

        /// <summary>
        /// Single-row link upsert using scalar parameters; it returns the ExecuteNonQuery result
        /// and marks the entry Clean.
        /// </summary>
        int UpsertReportspecialTables(ReportSpecialTablesStruc struc)
        {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("inReportspecialTablesId", struc.ReportSpecialTablesId);
            this.PhdAdoClass.AddInputParameter<int>("inReportNamesId", struc.ReportNamesId);
            this.PhdAdoClass.AddInputParameter<bool>("inIsAssigned", struc.IsAssigned);

            int retVal = this.PhdAdoClass.ExecuteNonQuery("phdReports.rptMeta.Upsert_MMRptToSpecial");
            struc.Status = PRIVARA.Common.RecordStatus.Clean;

            return retVal;
        }

        /// <summary>
        /// Column order (id, position, name, slot) is relied on by fillUpdateTable, which writes by
        /// index 0 to 3. Later calls keep the columns and only drop rows.
        /// </summary>
        void SetupTableVariable()
        {
            if (this.rptGraphs == null)
            {
                rptGraphs = new DataTable();
                DataColumn col = new DataColumn("ReportNamesId", System.Type.GetType("System.Int32"));
                rptGraphs.Columns.Add(col);
                col = new DataColumn("ReportPosition", System.Type.GetType("System.Int32"));
                rptGraphs.Columns.Add(col);
                col = new DataColumn("graphName", System.Type.GetType("System.String"));
                rptGraphs.Columns.Add(col);
                col = new DataColumn("slotNumber", System.Type.GetType("System.Int32"));
                rptGraphs.Columns.Add(col);
            }
            else { rptGraphs.Rows.Clear(); }
        }
        #endregion

        #region phd.Rpt.Read Private Procedures

        /// <summary>
        /// Asks RosettaReportCl whether IsRosettaInstalled holds and passes the answer as
        /// inRosettaInstalled to LoadReportNames.
        /// </summary>
        void PrepRead()
        {
            RosettaReportCl rosettaReport = new RosettaReportCl(0);

            bool rosetta = rosettaReport.IsRosettaInstalled();

            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<bool>("inRosettaInstalled", rosetta);
            this.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "PhdReports.RptMeta.LoadReportNames";
        }

        /// <summary>
        /// getByLabel uses this command to fetch the rows for one group and label pair after a
        /// cache miss.
        /// </summary>
        void PrepRead(string gLabel, string inLabel)
        {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<string>("inGrpLabel", gLabel);
            this.PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);
            this.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "PhdReports.RptMeta.LoadReportNamesByLabels";
        }

        void PrepRead(int reportId)
        {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("inRptNameId", reportId);
            this.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "PhdReports.RptMeta.LoadReportNamesById";
        }

        void PrepReadAllTables(int reportId)
        {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("inRptNameId", reportId);
            this.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "PhdReports.RptMeta.LoadReportNamesById";
        }


        void setUpRead(string spLabel)
        {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.CmdType = System.Data.CommandType.Text;
            this.PhdAdoClass.CmdText = spLabel;
        }

        /// <summary>
        /// The reader returns one row per report and graph pair. A new struct starts whenever the
        /// report id in column 0 changes, so rows for one report must be adjacent. For example, ids
        /// 5, 5, 7 give two structs, the first with two graph entries. A row whose rg_ReportNamesId
        /// is not positive adds no graph, so a report with no graphs still yields one struct.
        /// </summary>
        void ReadRows()
        {
            int currentId;
            int oldId = -1;
            List<ReportStructGraphs> graphs = null;

            this.PhdAdoClass.ExecuteReader();
            // GetOrdinal needs an open reader, so the positions are set right after ExecuteReader
            // and before the first field read.
            PrimeOrdinals();
            while (this.PhdAdoClass.Read())
            {
                currentId = this.PhdAdoClass.GetInt32(0);
                if (currentId != oldId)
                {
                    this.fillWorkStruct();
                    workList.AddFromRead(workStruct);
                    graphs = workStruct.ReportGraphs;
                    oldId = currentId;
                }

                AddRptGraphStruc(graphs);

            }
        }

        /// <summary>
        /// Same grouping as ReadRows but fills the caller's struct. If the reader held rows for
        /// more than one id, later rows would overwrite the header fields. The ref fillWorkStruct
        /// does not reset ReportGraphs, so graphs are appended to whatever list the struct already
        /// had.
        /// </summary>
        void ReadOneRow(ref ReportNamesStruc struc, bool withBinary = false)
        {
            int currentId;
            int oldId = -1;
            List<ReportStructGraphs> graphs = null;

            this.PhdAdoClass.ExecuteReader();
            PrimeOrdinals();
            while (this.PhdAdoClass.Read())
            {
                currentId = this.PhdAdoClass.GetInt32(0);
                if (currentId != oldId)
                {
                    this.fillWorkStruct(ref struc, withBinary);
                    graphs = struc.ReportGraphs;
                    oldId = currentId;
                }

                AddRptGraphStruc(graphs);

            }
        }
        /// <summary>
        /// Adds a graph only when rg_ReportNamesId is positive; it reads position, slot and name
        /// from the rg_ ordinals that PrimeOrdinals set.
        /// </summary>
        protected void AddRptGraphStruc(List<ReportStructGraphs> grps)
        {

            int graphId = this.PhdAdoClass.GetInt32(ReportsConst.rg_ReportNamesIdPos);
            if (graphId > 0)
            {
                ReportStructGraphs struc = new ReportStructGraphs();
                struc.ReportNamesId = graphId;
                struc.reportPosition = this.PhdAdoClass.GetInt32(ReportsConst.rg_ReportPositionPos);
                struc.SlotNumber = this.PhdAdoClass.GetInt32(ReportsConst.rg_SlotNumberPos);
                struc.GraphName = this.PhdAdoClass.GetString(ReportsConst.rg_GraphNamePos).Trim();
                grps.Add(struc);
            }
        }

        /// <summary>
        /// Used for list reads. It never loads executable bytes (ReportsXml is set to null), and it
        /// does not read InTestMode, which only the ref overload below sets.
        /// </summary>
        protected override void fillWorkStruct()
        {
            workStruct = new ReportNamesStruc();
            workStruct.ReportNamesId = this.PhdAdoClass.GetInt32(ReportsConst.ReportNamesIdPos);
            workStruct.GroupLabel = this.PhdAdoClass.GetString(
                ReportsConst.GroupLabelPos).Trim();
            workStruct.Label = this.PhdAdoClass.GetString(ReportsConst.LabelPos).Trim();
            workStruct.ReportName = this.PhdAdoClass.GetString(ReportsConst.ReportNamePos).Trim();
            workStruct.ReportType = this.PhdAdoClass.GetString(ReportsConst.ReportTypePos).Trim();
            workStruct.ReportsXml = null;
            workStruct.NumberYears = this.PhdAdoClass.GetInt32(ReportsConst.numberYearsPos);
            workStruct.NumberMonths = this.PhdAdoClass.GetInt32(ReportsConst.numberMonthsPos);
            workStruct.hashCode = this.PhdAdoClass.GetString(ReportsConst.hashCodePos).Trim();
            workStruct.EcoOutput = this.PhdAdoClass.GetBoolean(ReportsConst.ecoOutputPos);
            workStruct.DoNotDelete = this.PhdAdoClass.GetBoolean(ReportsConst.DoNotDeletePos);
            workStruct.ShowGraphs = this.PhdAdoClass.GetBoolean(ReportsConst.ShowGraphsPos);
            workStruct.AllowGraphs = this.PhdAdoClass.GetBoolean(ReportsConst.AllowGraphsPos);
            workStruct.AllowMultiScenario = this.PhdAdoClass.GetInt32(ReportsConst.AllowMultiScenarioPos);
        }

        /// <summary>
        /// withBinary controls whether the executable is copied. The one-argument GetBytes call
        /// supplies the length, a buffer of that size is allocated, and the bytes are copied into
        /// it. A zero length leaves ReportsXml null.
        /// </summary>
        private void fillWorkStruct(ref ReportNamesStruc struc, bool withBinary = false)
        {
            struc.ReportNamesId = this.PhdAdoClass.GetInt32(ReportsConst.ReportNamesIdPos);
            struc.GroupLabel = this.PhdAdoClass.GetString(ReportsConst.GroupLabelPos).Trim();
            struc.Label = this.PhdAdoClass.GetString(ReportsConst.LabelPos).Trim();
            struc.ReportName = this.PhdAdoClass.GetString(ReportsConst.ReportNamePos).Trim();
            if(withBinary)
            {
                int len = this.PhdAdoClass.GetBytes(ReportsConst.ReportsXmlPos);
                if (len > 0)
                {
                    struc.ReportsXml = new byte[len];
                    this.PhdAdoClass.GetBytes(ReportsConst.ReportsXmlPos, 0, struc.ReportsXml, 0, len);
                }
                else
                    struc.ReportsXml = null;
            }
            else
                struc.ReportsXml = null;
            struc.ReportType = this.PhdAdoClass.GetString(ReportsConst.ReportTypePos).Trim();
            struc.EcoOutput = this.PhdAdoClass.GetBoolean(ReportsConst.ecoOutputPos);
            struc.DoNotDelete = this.PhdAdoClass.GetBoolean(ReportsConst.DoNotDeletePos);
            struc.NumberYears = this.PhdAdoClass.GetInt32(ReportsConst.numberYearsPos);
            struc.NumberMonths = this.PhdAdoClass.GetInt32(ReportsConst.numberMonthsPos);
            struc.hashCode = this.PhdAdoClass.GetString(ReportsConst.hashCodePos).Trim();
            struc.InTestMode = this.PhdAdoClass.GetBoolean(ReportsConst.InTestModePos);
            struc.ShowGraphs = this.PhdAdoClass.GetBoolean(ReportsConst.ShowGraphsPos);
            struc.AllowGraphs = this.PhdAdoClass.GetBoolean(ReportsConst.AllowGraphsPos);
            struc.AllowMultiScenario = this.PhdAdoClass.GetInt32(ReportsConst.AllowMultiScenarioPos);
        }


        /// <summary>
        /// Builds a special-table entry from the ReportsConst special-table positions and trims the
        /// label.
        /// </summary>
        private ReportSpecialTablesStruc FillspecialTables()
        {
            return new ReportSpecialTablesStruc()
            {
                ReportSpecialTablesId = this.PhdAdoClass.GetInt32(ReportsConst.ReportSpecialNamesIdPos),
                ReportNamesId = this.PhdAdoClass.GetInt32(ReportsConst.RptSpecialNamesIdPos),
                Label = this.PhdAdoClass.GetString(ReportsConst.RptSpecialLabelPos).Trim()
            };
        }

        /// <summary>
        /// Stores the positions in ReportsConst rather than on this instance, so any reader must
        /// call this after its own ExecuteReader before using them. Note that the graph name
        /// position is taken from the column named rg_Name.
        /// </summary>
        private void PrimeOrdinals()
        {
            ReportsConst.ReportNamesIdPos = this.PhdAdoClass.GetOrdinal("ReportNamesId");
            ReportsConst.GroupLabelPos = this.PhdAdoClass.GetOrdinal("GroupLabel");
            ReportsConst.LabelPos = this.PhdAdoClass.GetOrdinal("Label");
            ReportsConst.ReportNamePos = this.PhdAdoClass.GetOrdinal("ReportName");
            ReportsConst.ecoOutputPos = this.PhdAdoClass.GetOrdinal("EcoOutput");
            ReportsConst.numberYearsPos = this.PhdAdoClass.GetOrdinal("NumberYears");
            ReportsConst.numberMonthsPos = this.PhdAdoClass.GetOrdinal("NumberMonths");
            ReportsConst.hashCodePos = this.PhdAdoClass.GetOrdinal("hashCode");
            ReportsConst.DoNotDeletePos = this.PhdAdoClass.GetOrdinal("DoNotDelete");
            ReportsConst.ReportsXmlPos = this.PhdAdoClass.GetOrdinal("ReportsXml");
            ReportsConst.ReportTypePos = this.PhdAdoClass.GetOrdinal("ReportType");
            ReportsConst.InTestModePos = this.PhdAdoClass.GetOrdinal("InTestMode");
            ReportsConst.ShowGraphsPos = this.PhdAdoClass.GetOrdinal("ShowGraphs");
            ReportsConst.AllowGraphsPos = this.PhdAdoClass.GetOrdinal("AllowGraphs");
            ReportsConst.AllowMultiScenarioPos = this.PhdAdoClass.GetOrdinal("AllowMultiScenario");
            ReportsConst.rg_ReportNamesIdPos = this.PhdAdoClass.GetOrdinal("rg_ReportNamesId");
            ReportsConst.rg_ReportPositionPos = this.PhdAdoClass.GetOrdinal("rg_ReportPosition");
            ReportsConst.rg_GraphNamePos = this.PhdAdoClass.GetOrdinal("rg_Name");
            ReportsConst.rg_SlotNumberPos = this.PhdAdoClass.GetOrdinal("rg_slotNumber");
        }
        #endregion

        /// <summary>
        /// Sets the table identity and schema; buildTableSchema also creates LinkUpdateTable, which
        /// the link writers need.
        /// </summary>
        private void setupSqlStatements()
        {
            TableId = TableIdCl.TableId("RptMeta.ReportNames");
            TableName = "RptMeta.ReportNames";
            buildTableSchema();
            // Both arguments are passed as they stand; the generator is public and not used
            // elsewhere in this class.
            seqGenerator = new PRIVARA.Common.SequenceGenerator(-1, -1);
        }

        /// <summary>
        /// Fires the added event for list subscribers, then marks the list dirty.
        /// </summary>
        protected override void ListAddEventHandler(object sender, ReportNamesStruc data)
        {
            PhdDbEventArgs<ReportNamesStruc> args = new PhdDbEventArgs<ReportNamesStruc>(
                data, "ReportNamesList");
            evMgr.Fire<ReportNamesEvEnum, PhdDbEventArgs<ReportNamesStruc>>(ReportNamesEvEnum.ReportNamesListAdded, this, args);
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, ReportNamesStruc data)
        {
            PhdDbEventArgs<ReportNamesStruc> args = new PhdDbEventArgs<ReportNamesStruc>(
                data, "ReportNamesList");
            evMgr.Fire<ReportNamesEvEnum, PhdDbEventArgs<ReportNamesStruc>>(ReportNamesEvEnum.ReportNamesListChanged, this, args);
            // A change to Delete moves the struct into the deleted list, which is how setAll finds
            // rows to remove before it walks the live list.
            if (data.Status == PRIVARA.Common.RecordStatus.Delete) { this.WorkList.saveToDeleted(data); }
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, ReportNamesStruc data)
        {
            PhdDbEventArgs<ReportNamesStruc> args = new PhdDbEventArgs<ReportNamesStruc>(
                data, "ReportNamesList");
            evMgr.Fire<ReportNamesEvEnum, PhdDbEventArgs<ReportNamesStruc>>(ReportNamesEvEnum.ReportNamesListDeleted, this, args);
            workList.ListDirty = true;
        }

        /// <summary>
        /// The ReportNames schema goes into the base data table. The link table's three columns
        /// must match the indices 0 to 2 that SetSpecialTables and SetOutputTables write.
        /// </summary>
        protected void buildTableSchema()
        {
            this.createDataTable("ReportNames");
            this.buildTableSchema("ReportNameId", "int", true);
            this.buildTableSchema("Label", "string");
            this.buildTableSchema("ReportName", "string");
            this.buildTableSchema("ReportXml", "byte[]");
            this.buildTableSchema("FunctionLabel", "string");
            this.buildTableSchema("EcoOutput", "bool");
            this.buildTableSchema("DoNotDelete", "bool");
            this.buildTableSchema("RowAction", "int");

            LinkUpdateTable = new DataTable("LinkTable");
            this.buildTableSchema("ReportNamesId", "int", ref LinkUpdateTable);
            this.buildTableSchema("LinkId", "int", ref LinkUpdateTable);
            this.buildTableSchema("IsAssigned", "bool", ref LinkUpdateTable);

        }


        /// <summary>
        /// An id of zero or less forces Insert. With no file names this is one plain save. With
        /// file names, UpdateReportName saves first, and setById runs again with the status that
        /// save left. UpsertTable sets that status to Clean, so unless getByLabel then fails to
        /// find the row, the second pass makes no upsert and only rewrites the link tables.
        /// </summary>
        public ReportNamesStruc setById(ReportNamesStruc rptStruc, string[] fileNames)
        {
            ReportNamesStruc retVal;
            if (rptStruc.ReportNamesId <= 0) { rptStruc.Status = Common.RecordStatus.Insert; }
            if (fileNames == null || fileNames.Length == 0) { retVal = setById(rptStruc); }
            else
            {
                UpdateReportName(ref rptStruc);
                // Guarantees a non-null payload for the second save, matching the one-byte default
                // SetupUpdate would use.
                if (rptStruc.ReportsXml == null) { rptStruc.ReportsXml = new Byte[1]; }
                retVal = setById(rptStruc);
            }

            return retVal;
        }

        /// <summary>
        /// Removes one ReportCodes row that matches both the code id and the file name, inside a
        /// transaction. A failure sets TransactionError and wraps the error.
        /// </summary>
        public void DeleteSourceFile(int rptCodeId, string fName)
        {
            bool openHere = false;

            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inCodeId", rptCodeId);
            PhdAdoClass.AddInputParameter<string>("inFileName", fName);
            PhdAdoClass.CmdType = System.Data.CommandType.Text;
            PhdAdoClass.CmdText =
       @"delete from PhdReports.RptMeta.ReportCodes
          where ReportCodesId = @inCodeId and 
                FileName = @inFileName";
            try
            {
                openHere = OpenConn(true);
                PhdAdoClass.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                PhdAdoClass.TransactionError = true;
                throw new Exception("Delete for source file failed.", err);
            }
            finally { CloseConn(openHere, true); }
        }

        /// <summary>
        /// Insert replaces the caller's struct with the saved result, including the new id. Change
        /// saves and then rereads through readCurrent, which also reloads specialTables and
        /// outTables for that report. Delete removes the row without opening a connection here. Any
        /// other status does nothing.
        /// </summary>
        void UpdateReportName(ref ReportNamesStruc rptStruc)
        {
            switch (rptStruc.Status)
            {
                case PRIVARA.Common.RecordStatus.Insert:
                    rptStruc = setById(rptStruc);
                    break;
                case PRIVARA.Common.RecordStatus.Change:
                    setById(rptStruc);
                    rptStruc = readCurrent(rptStruc.ReportNamesId);
                    break;
                case PRIVARA.Common.RecordStatus.Delete:
                    deleteByPk(rptStruc);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// getByIdWithCode returns an unfilled struct when the id is missing, so the id comparison
        /// is the not-found check.
        /// </summary>
        ReportNamesStruc readCurrent(int reportNamesId)
        {
            ReportNamesStruc curRpt = getByIdWithCode(reportNamesId);
            if (curRpt.ReportNamesId != reportNamesId)
            { throw new Exception("Unable to locate the requested Report."); }
            return curRpt;
        }

        /// <summary>
        /// Writes the stored executable bytes to the given path. Any exception, including a null
        /// ReportsXml, is swallowed and reported as false.
        /// </summary>
        public bool WriteFileToDisk(ReportNamesStruc struc, string fPath)
        {
            bool retVal = true;
            try
            {
                BinaryWriter outFile = new BinaryWriter(File.OpenWrite(fPath));
                outFile.Write(struc.ReportsXml);
                outFile.Close();
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Matches processes by the path's file name without extension; for example, a path ending
        /// in Rpt.exe looks for processes named Rpt.
        /// </summary>
        bool checkForProcess(string rptPath)
        {
            bool retVal = false;

            Process[] procs = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(rptPath));
            if (procs.Length != 0) { retVal = true; }

            return retVal;
        }

        /// <summary>
        /// Saves a report executable under the caller's label pair. An existing row makes this a
        /// Change, otherwise an Insert. InTestMode is forced false, DoNotDelete and EcoOutput true.
        /// Signing runs before hashing, so the stored hash is of the signed file. A failed signing
        /// throws because it sits outside the try; a failed save returns false. On success, the id
        /// and status go back into inStruc.
        /// </summary>
        public bool CopyExeIntoDatabase(string fPath, ref ReportNamesStruc inStruc)
        {
            bool retVal = true;

            ReportNamesStruc outStruc = new ReportNamesStruc();
            FileStream fs = null;

            outStruc.GroupLabel = inStruc.GroupLabel;
            outStruc.ReportName = inStruc.ReportName;
            outStruc.Label = inStruc.Label;
            // getByLabel uses only GroupLabel and Label; ReportName set above is overwritten again
            // below either way.
            outStruc = getByLabel(outStruc);
            if (outStruc.ReportNamesId <= 0)
            {
                outStruc.GroupLabel = inStruc.GroupLabel;
                outStruc.ReportName = inStruc.ReportName;
                outStruc.Label = inStruc.Label;
                outStruc.Status = Common.RecordStatus.Insert;
            }
            else { outStruc.Status = Common.RecordStatus.Change; }
            outStruc.ReportName = inStruc.ReportName;
            outStruc.ReportType = inStruc.ReportType;
            outStruc.NumberYears = inStruc.NumberYears;
            outStruc.NumberMonths = inStruc.NumberMonths;
            outStruc.InTestMode = false;

            if (!signRptOnCopyExe(fPath))
            { throw new SystemException("Signing the report executable failed."); }

            outStruc.hashCode = Common.ReportsOnDisk.GetHashId(fPath);
            outStruc.DoNotDelete = true;
            outStruc.EcoOutput = true;
            outStruc.ShowGraphs = inStruc.ShowGraphs;
            outStruc.AllowGraphs = inStruc.AllowGraphs;
            outStruc.AllowMultiScenario = inStruc.AllowMultiScenario;
            // The whole file is read into ReportsXml, which the upsert sends as the inReportsXml
            // binary parameter.
            fs = new FileStream(fPath, FileMode.Open, FileAccess.Read);
            outStruc.ReportsXml = new byte[fs.Length];
            fs.Read(outStruc.ReportsXml, 0, (int)fs.Length);
            fs.Close();
            try
            {
                setById(outStruc);
                inStruc.ReportNamesId = outStruc.ReportNamesId;
                inStruc.Status = outStruc.Status;
            }
            catch (Exception)
            { retVal = false; }
            return retVal;
        }

        /// <summary>
        /// Runs signRptExe.exe from the current working directory with the quoted path and waits
        /// for it to exit; a non-zero exit code returns false. If the tool is not there, nothing
        /// runs and true is returned.
        /// </summary>
        bool signRptOnCopyExe(string filePath)
        {
            bool retVal = true;
            Process p = new Process();
            ProcessStartInfo pi = new ProcessStartInfo();

            if (File.Exists(Directory.GetCurrentDirectory() + "\\signRptExe.exe"))
            {
                Process m = new Process();
                pi = new ProcessStartInfo();
                pi.FileName = Directory.GetCurrentDirectory() + @"\signRptExe.exe";
                pi.Arguments = "\"" + filePath.Trim() + "\"";
                m.StartInfo = pi;
                m.Start();
                m.WaitForExit();

                if (m.ExitCode != 0) { retVal = false; }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the output type labels in alphabetical order, trimmed; it opens and closes the
        /// connection itself.
        /// </summary>
        public List<string> readRptTypes()
        {
            List<string> rptTypes = new List<string>();

            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.CmdType = System.Data.CommandType.Text;
            this.PhdAdoClass.CmdText =
          @"select ro.Label
          from PhdDefaults.labels.ReportOut ro
          order by ro.Label";

            this.PhdAdoClass.openConnection();
            this.PhdAdoClass.ExecuteReader();
            while (this.PhdAdoClass.Read())
            {
                rptTypes.Add(this.PhdAdoClass.GetString(0).Trim());
            }
            this.PhdAdoClass.closeConnection();
            return rptTypes;
        }

        /// <summary>
        /// Same query as readRptTypes but keeps each ReportOutId with its label.
        /// </summary>
        public List<ReportOutputType> LoadReportTypes()
        {
            List<ReportOutputType> rptTypes = new List<ReportOutputType>();

            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("id", 0);
            this.PhdAdoClass.CmdType = System.Data.CommandType.Text;
            this.PhdAdoClass.CmdText =
          @"select ro.ReportOutId, ro.Label
          from PhdDefaults.labels.ReportOut ro
          order by ro.Label";

            this.PhdAdoClass.openConnection();
            this.PhdAdoClass.ExecuteReader();
            while (this.PhdAdoClass.Read())
            {
                ReportOutputType temp = new ReportOutputType();
                temp.ReportOutId = this.PhdAdoClass.GetInt32(0);
                temp.Label = this.PhdAdoClass.GetString(1).Trim();
                rptTypes.Add(temp);
            }
            this.PhdAdoClass.closeConnection();
            return rptTypes;
        }


        #region Exporting  Code
        /// <summary>
        /// Packages a report from a development folder. An existing label pair replaces the passed
        /// struct with the database copy, marked Change; a new pair keeps the passed struct, marked
        /// Insert. WriteRptNamesData writes ReportsXml as the executable, so the struct used must
        /// carry those bytes. Sources, property files, resources and scripted procedures go into
        /// the working folder, which is zipped and then emptied and removed.
        /// </summary>
        public void packageFromDesigner(ReportNamesStruc struc, string rptPath, string packagePath)
        {
            ReportNamesStruc dbStruc;
            List<PhdSmoObjects> ReportSp;
            List<string> saveFiles = new List<string>();


            dbStruc = getByLabel(struc.GroupLabel, struc.Label);
            if (dbStruc.ReportNamesId <= 0) { struc.Status = Common.RecordStatus.Insert; }
            else
            {
                struc = dbStruc;
                struc.Status = Common.RecordStatus.Change;
            }
            string tempPath = CreatePackageDirectory(packagePath);
            ReadCsFiles(rptPath, saveFiles);
            ReadPropertyFiles(rptPath, saveFiles);
            ReadResourceFile(struc.GroupLabel, struc.Label, rptPath, saveFiles, struc);
            ReportSp = ReadStoredProcedures(struc.GroupLabel, struc.Label);
            CopyFiles(saveFiles, ReportSp, tempPath);
            WriteRptNamesData(struc, tempPath);
            ZipReport(struc.GroupLabel, struc.Label, tempPath, packagePath);
            cleanWorkingDirectory(tempPath);
        }

        /// <summary>
        /// The archive is named group_label; for example, group "Fin " and label "Q1" give Fin_Q1
        /// with the .package extension. ReportNameInUse splits this name back at the first
        /// underscore.
        /// </summary>
        protected void ZipReport(string rptGroup, string rptLabel, string rptPath, string packagePath)
        {
            PRIVARA.Common.Zip.PhdZipFiles packFile = new PRIVARA.Common.Zip.PhdZipFiles();
            packFile.ZipDirectory(packagePath, rptPath, rptGroup.Trim() + "_" + rptLabel.Trim(), packageExtension);
        }

        /// <summary>
        /// Writes thirteen lines in the fixed order ReadReportDefinition reads back, so adding or
        /// reordering fields breaks import. Booleans and the status enum are written as text, which
        /// Convert.ToBoolean and the "Insert" comparison parse. The executable is then written as
        /// ReportName.exe beside it.
        /// </summary>
        protected void WriteRptNamesData(ReportNamesStruc struc, string packagePath)
        {
            StreamWriter sw = new StreamWriter(packagePath + "\\reportDefinition.rptDef");
            try
            {
                sw.WriteLine(struc.GroupLabel);
                sw.WriteLine(struc.Label);
                sw.WriteLine(struc.EcoOutput);
                sw.WriteLine(struc.InTestMode);
                sw.WriteLine(struc.NumberMonths);
                sw.WriteLine(struc.NumberYears);
                sw.WriteLine(struc.ReportName);
                sw.WriteLine(struc.ReportNamesId);
                sw.WriteLine(struc.ReportType);
                sw.WriteLine(struc.ShowGraphs);
                sw.WriteLine(struc.AllowGraphs);
                sw.WriteLine(struc.AllowMultiScenario);
                sw.WriteLine(struc.Status);

                // Create the exe File
                FileStream fs = new FileStream(packagePath + "\\" + struc.ReportName.Trim() + ".exe",
                    FileMode.Create, FileAccess.Write);
                int xxx = struc.ReportsXml.Length;
                fs.Write(struc.ReportsXml, 0, xxx);
                fs.Close();

            }
            catch (Exception err) { throw new Exception("Unable to write the report definition to the package directory.", err); }
            finally { sw.Close(); }
        }

        /// <summary>
        /// Empties the target folder's files first, then copies each source by file name without
        /// overwrite. Two sources with the same file name, such as one at the top level and one
        /// under obj, make File.Copy throw, which is wrapped here.
        /// </summary>
        protected void CopyFiles(List<string> saveFiles, List<PhdSmoObjects> reportSp, string filePath)
        {
            cleanWorkingFiles(filePath);
            try
            {
                for (int i = 0; i < saveFiles.Count; i++)
                {
                    FileInfo tempSave = new FileInfo(saveFiles[i]);
                    File.Copy(saveFiles[i], Path.Combine(filePath, tempSave.Name));
                }

                ScriptSp(reportSp, filePath);
            }
            catch (Exception err)
            {
                throw new Exception("Unable to copy the required files for the report package.", err);
            }
        }

        /// <summary>
        /// Fails early if the export destination is missing. The working folder is a fixed
        /// ExportWorking folder under the temp path; if it already exists, only its files are
        /// deleted, and subfolders stay.
        /// </summary>
        private string CreatePackageDirectory(string exportPath)
        {
            if (!Directory.Exists(exportPath)) { throw new Exception("The Export path does not exist."); }

            string tempPath = Path.GetTempPath() + "\\ExportWorking";

            if (!Directory.Exists(tempPath))
            {
                try { Directory.CreateDirectory(tempPath); }
                catch (Exception err)
                {
                    throw new Exception(
                        "The Export working path does not exists and cannot be created.", err);
                }
            }
            else { cleanWorkingFiles(tempPath); }
            return tempPath;
        }

        /// <summary>
        /// Finds the report's stored procedures by the extended property Report with the value
        /// "group, label". Only the group is trimmed, so group "Fin " with label "Q1" gives "Fin,
        /// Q1". Each row gives schema, name and type for scripting.
        /// </summary>
        public List<PhdSmoObjects> ReadStoredProcedures(string rptGroup, string rptLabel)
        {
            List<PhdSmoObjects> rptSaveSp = new List<PhdSmoObjects>();
            bool openHere = false;
            PhdSmoObjects tempSp;
            string propValue = rptGroup.Trim() + ", " + rptLabel;
            string propName = "Report";

            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "PhdReports.RptMeta.ReadSpNames";
            this.PhdAdoClass.AddInputParameter<string>("propName", propName);
            this.PhdAdoClass.AddInputParameter<string>("propValue", propValue);
            try
            {
                openHere = this.OpenConn(false);
                this.PhdAdoClass.ExecuteReader();
                while (this.PhdAdoClass.Read())
                {
                    tempSp = new PhdSmoObjects();
                    tempSp.schemaName = this.PhdAdoClass.GetString(0).Trim();
                    tempSp.ObjectName = this.PhdAdoClass.GetString(1).Trim();
                    tempSp.ObjectType = this.PhdAdoClass.GetString(2).Trim();
                    rptSaveSp.Add(tempSp);
                }
            }
            catch (Exception err)
            {
                throw new Exception("Unable to load Extended properties, the report definition " +
                    "will not be loaded or saved", err);
            }
            finally { this.CloseConn(openHere, false); }

            return rptSaveSp;
        }

        /// <summary>
        /// Collects the top-level .cs files, the .cs files anywhere under obj, and the top-level
        /// .xaml files. Each test is on the lower-cased full path, so a path containing "app" or
        /// "mainwindow" anywhere, including a folder name, is skipped. If no top-level source
        /// survives, it throws. Directory.GetFiles throws when the obj folder does not exist.
        /// </summary>
        public void ReadCsFiles(string rptPath, List<string> saveFiles)
        {
            string[] csFiles = Directory.GetFiles(rptPath, csExtention, SearchOption.TopDirectoryOnly);
            if (csFiles.Length == 0)
            { throw new Exception("Invalid directory was selected, no source files were found."); }
            for (int i = 0; i < csFiles.Length; i++)
            {
                if (!csFiles[i].ToLower().Contains("mainwindow") && !csFiles[i].ToLower().Contains("app"))
                { saveFiles.Add(csFiles[i]); }
            }
            if (saveFiles.Count <= 0) { throw new Exception("Invalid directory was selected, no source files were found."); }
            csFiles = Directory.GetFiles(rptPath.Trim() + "\\obj", csExtention, SearchOption.AllDirectories);
            for (int i = 0; i < csFiles.Length; i++)
            {
                if (!csFiles[i].ToLower().Contains("mainwindow") && !csFiles[i].ToLower().Contains("app"))
                { saveFiles.Add(csFiles[i]); }
            }
            csFiles = Directory.GetFiles(rptPath.Trim(), "*.xaml", SearchOption.TopDirectoryOnly);
            for (int i = 0; i < csFiles.Length; i++)
            {
                if (!csFiles[i].ToLower().Contains("mainwindow") && !csFiles[i].ToLower().Contains("app"))
                { saveFiles.Add(csFiles[i]); }
            }
        }

        /// <summary>
        /// Takes the .cs files from Properties except any whose path contains AssemblyInfo
        /// (case-sensitive). It throws only when the folder has no .cs files at all.
        /// </summary>
        public void ReadPropertyFiles(string rptPath, List<string> saveFiles)
        {
            string[] cFiles = Directory.GetFiles(rptPath.Trim() + "\\Properties",
                csExtention, SearchOption.TopDirectoryOnly);
            if (cFiles.Length == 0)
            { throw new Exception("Invalid directory was selected, no Resource or settings files were found."); }
            for (int i = 0; i < cFiles.Length; i++)
            { if (!cFiles[i].Contains("AssemblyInfo")) { saveFiles.Add(cFiles[i]); } }
        }

        /// <summary>
        /// Adds every .resources file anywhere under rptPath and throws if there are none.
        /// </summary>
        public void ReadResourceFile(string rptGroup, string rptLabel, string rptPath, List<string> saveFiles, ReportNamesStruc struc)
        {
            string[] rFiles = Directory.GetFiles(rptPath, resourceExtention, SearchOption.AllDirectories);
            if (rFiles.Length == 0)
            { throw new Exception("Invalid directory was selected, no Resource file was found."); }
            for (int i = 0; i < rFiles.Length; i++) { saveFiles.Add(rFiles[i]); }

        }

        /// <summary>
        /// Scripts against the PhdReports database on the server of the default connection, copying
        /// that connection's security mode and, for SQL logins, its user name and password. Drop
        /// statements are written first, then the create statements, into two separate files.
        /// </summary>
        protected void ScriptSp(List<PhdSmoObjects> rptSp, string savePath)
        {
            PhdSqlConnStrCl connStr = phdSqlDalCl.GetDefaultConnStr();  // Take the DB the Corp Defaults are connected to
            PhdSqlConnStrCl exportConnStr = new PhdSqlConnStrCl();
            exportConnStr.SrvLabel = connStr.SrvLabel;
            exportConnStr.DataBaseLabel = "PhdReports";
            if (!connStr.IntegratedSecurity)
            {
                exportConnStr.IntegratedSecurity = false;
                exportConnStr.UserName = connStr.UserName;
                exportConnStr.PassW = connStr.PassW;
            }
            else { exportConnStr.IntegratedSecurity = true; }


            PhdDbScripter script = new PhdDbScripter(exportConnStr, true);
            try
            {
                ScriptDropCalls(script, rptSp, savePath);
                ScriptSpCalls(script, rptSp, savePath);
            }
            catch (Exception err) { throw new Exception("Database scripting process failed.", err); }

        }

        /// <summary>
        /// ScriptBatchTerminator set here is not reset in ScriptSpCalls, so both files use the same
        /// options object and the create script keeps the terminator. processSqlFile later splits
        /// batches on lines equal to GO.
        /// </summary>
        void ScriptDropCalls(PhdDbScripter scripts, List<PhdSmoObjects> rptSp, string savePath)
        {
            scripts.ScriptOptions.ScriptBatchTerminator = true;
            scripts.ScriptOptions.ScriptData = false;
            scripts.ScriptOptions.ScriptDrops = true;
            scripts.ScriptOptions.ToFileOnly = false;
            scripts.ScriptOptions.AppendToFile = true;
            scripts.ScriptOptions.IncludeIfNotExists = true;
            scripts.ScriptObjectsStatements(rptSp, Path.Combine(savePath, dropFileName));
        }

        /// <summary>
        /// Writes creates with extended properties, appending to stored_Proc.sql. The Report
        /// extended property is what ReadStoredProcedures searches by.
        /// </summary>
        void ScriptSpCalls(PhdDbScripter scripts, List<PhdSmoObjects> rptSp, string savePath)
        {
            scripts.ScriptOptions.ExtendedProperties = true;
            scripts.ScriptOptions.ScriptDrops = false;
            scripts.ScriptOptions.ToFileOnly = true;
            scripts.ScriptOptions.AppendToFile = true;
            scripts.ScriptOptions.IncludeIfNotExists = false;
            scripts.ScriptObjectsStatements(rptSp, Path.Combine(savePath, spFileName));
        }

        /// <summary>
        /// Directory.Delete without recursion throws if the folder still holds a subfolder, because
        /// cleanWorkingFiles deletes only top-level files.
        /// </summary>
        private void cleanWorkingDirectory(string packPath)
        {
            cleanWorkingFiles(packPath);
            Directory.Delete(packPath);
        }

        private void cleanWorkingFiles(string packPath)
        {
            if (Directory.Exists(packPath))
            {
                string[] existingFiles = Directory.GetFiles(packPath);
                for (int i = 0; i < existingFiles.Length; i++)
                {
                    // Resetting attributes first lets read-only copies be deleted.
                    File.SetAttributes(existingFiles[i], FileAttributes.Normal);
                    File.Delete(existingFiles[i]);
                }
            }
        }

        /// <summary>
        /// Public because the package name built by ZipReport depends on it.
        /// </summary>
        public const string packageExtension = ".package";
        const string dropFileName = "drop_Proc.sql";
        const string spFileName = "stored_Proc.sql";

        const string resourceExtention = "*.resources";
        const string csExtention = "*.cs";
        const string sqlExtension = "*.sql";
        #endregion
        #region Import Code

        /// <summary>
        /// Import steps in required order: copy the package into the working folder (overwriting),
        /// unzip it, parse the output and special definitions into OutputTable and SpecialTable,
        /// read the report definition, then save. SaveReport depends on those two tables being
        /// filled. After cleanup, the report is looked up by labels to return its id.
        /// </summary>
        public int ImportPackage(string fullPath)
        {
            string packagePath;
            List<string> sqlCodeFiles = new List<string>();

            packagePath = CheckForImportDir();

            ReportNamesStruc rptDef;
            string packFileName = Path.GetFileName(fullPath);
            File.Copy(fullPath, packagePath + "\\" + packFileName, true);
            unzipPackage(packagePath, packFileName);
            UpdateOutputTable(packagePath);
            UpdateSpecialTable(packagePath);
            rptDef = ReadReportDefinition(packagePath);

            sqlCodeFiles = ReadSql(packagePath);
            SaveReport(ref rptDef, sqlCodeFiles, packagePath);
            cleanWorkingDirectory(packagePath);
            rptDef = getByLabel(rptDef);  // Get the complete structure
            return rptDef.ReportNamesId;
        }

        /// <summary>
        /// Same import, but the caller's group and report name replace the packaged ones, and the
        /// id and status are reset so the report is always inserted. The Label still comes from the
        /// package.
        /// </summary>
        public int ImportPackage(string fullPath, string grpLabel, string rptName)
        {
            string packagePath;
            List<string> sqlCodeFiles = new List<string>();

            packagePath = CheckForImportDir();

            ReportNamesStruc rptDef;
            string packFileName = Path.GetFileName(fullPath);
            File.Copy(fullPath, packagePath + "\\" + packFileName, true);
            unzipPackage(packagePath, packFileName);
            UpdateOutputTable(packagePath);
            UpdateSpecialTable(packagePath);
            rptDef = ReadReportDefinition(packagePath);
            rptDef.GroupLabel = grpLabel;   // Set these values to the users input values
            rptDef.ReportName = rptName;
            rptDef.ReportNamesId = -1;      // Change to a new report no matter what type of status
            rptDef.Status = PRIVARA.Common.RecordStatus.Insert;

            sqlCodeFiles = ReadSql(packagePath);
            SaveReport(ref rptDef, sqlCodeFiles, packagePath);
            cleanWorkingDirectory(packagePath);
            rptDef = getByLabel(rptDef);  // Get the complete structure
            return rptDef.ReportNamesId;
        }

        /// <summary>
        /// Splits the file name at its first underscore into group and label; for example,
        /// Fin_Q1.package gives Fin and Q1, and A_B_C gives A and B_C. A name with no underscore,
        /// or one starting with it (index 0), is InvalidName. Otherwise it is InUse unless
        /// getByLabel finds no row.
        /// </summary>
        public PRIVARA.Common.ReportNameUse ReportNameInUse(string fullPath)
        {
            PRIVARA.Common.ReportNameUse retVal = PRIVARA.Common.ReportNameUse.InUse;
            int idx;
            ReportNamesStruc temp = new ReportNamesStruc();
            string tempName = Path.GetFileNameWithoutExtension(fullPath);
            idx = tempName.IndexOf('_');
            if (idx > 0)
            {
                temp.GroupLabel = tempName.Substring(0, idx);
                temp.Label = tempName.Substring(idx + 1);
                temp = this.getByLabel(temp);
                if (temp.ReportNamesId <= 0) { retVal = PRIVARA.Common.ReportNameUse.NotInUse; }
            }
            else { retVal = Common.ReportNameUse.InvalidName; }
            return retVal;
        }

        /// <summary>
        /// Uses a new instance with its own transaction. A Change import deletes the existing row
        /// and reinserts it as new with id -1. The package must hold exactly one .exe, which
        /// CopyExeIntoDatabase stores and whose new id links the imported output and special
        /// tables. The transaction is closed before WriteSql, so the SQL scripts run on a separate
        /// connection after the report is saved.
        /// </summary>
        void SaveReport(ref ReportNamesStruc struc, List<string> sqlPaths, string exePath)
        {
            ReportNamesClass db;
            string[] fileNames;

            bool openHere = false;
            db = new ReportNamesClass();
            try
            {
                openHere = db.OpenConn(true);
                if (struc.Status == PRIVARA.Common.RecordStatus.Change)
                {
                    ReportNamesStruc dbStruc = db.getByLabel(struc.GroupLabel, struc.Label);
                    // Loading with code before the delete reads the existing row's full data
                    // through the new instance.
                    dbStruc = db.getByIdWithCode(dbStruc.ReportNamesId, false, true);
                    db.PhdAdoClass.CloseReader();
                    db.deleteByPk(dbStruc);
                    struc.ReportNamesId = -1;
                    struc.Status = PRIVARA.Common.RecordStatus.Insert;
                }
                fileNames = Directory.GetFiles(exePath, "*.exe");
                if (fileNames.Length != 1) throw new Exception(
                  "Invalid report definition.  The report package is missing one " +
                  "or more required files and cannot be imported.");

                db.CopyExeIntoDatabase(exePath + "\\" + Path.GetFileName(fileNames[0]), ref struc);

                // Save the Output Table
                if (OutputTable.Rows.Count > 0)
                {
                    string storedProcName = ReportDbNameCl.replaceDbName(@"#dbName#.RptMeta.OutputTableImport");
                    // Imports the table definitions first; the second call below then links them
                    // to the new report id by table-valued parameter.
                    db.PhdAdoClass.IUD_Table(storedProcName, "inTable", OutputTable, false);
                    db.PhdAdoClass.CloseReader();

                    db.PhdAdoClass.clearParameters();
                    db.PhdAdoClass.AddInputParameter<int>("inRptId", struc.ReportNamesId);
                    db.PhdAdoClass.AddTableParameterByType("inTable", "RptMeta.OutputColumnsImportType",
                        OutputTable);
                    db.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
                    storedProcName = ReportDbNameCl.replaceDbName(@"#dbName#.RptMeta.LinkOutTableImport");
                    db.PhdAdoClass.CmdText = storedProcName;
                    db.PhdAdoClass.ExecuteNonQuery();

                }

                // Save the Special Table
                if (SpecialTable != null && SpecialTable.Rows.Count > 0)
                {
                    string storedProcName = ReportDbNameCl.replaceDbName(@"#dbName#.RptMeta.SpecialTableImport");
                    db.PhdAdoClass.IUD_Table(storedProcName, "inTable", SpecialTable, false);
                    db.PhdAdoClass.CloseReader();

                    db.PhdAdoClass.clearParameters();
                    db.PhdAdoClass.AddInputParameter<int>("inRptId", struc.ReportNamesId);
                    db.PhdAdoClass.AddTableParameterByType("inTable", "RptMeta.SpecialTableImportType",
                        SpecialTable);
                    db.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
                    storedProcName = ReportDbNameCl.replaceDbName(@"#dbName#.RptMeta.LinkSpecTableImport");
                    db.PhdAdoClass.CmdText = storedProcName;
                    db.PhdAdoClass.ExecuteNonQuery();
                }

                db.CloseConn(openHere, true);
                WriteSql(sqlPaths);
                return;
            }
            catch (Exception err)
            {
                db.PhdAdoClass.TransactionError = true;
                throw new Exception("Unable to save report definition or SQL code.", err);
            }
            finally { db.CloseConn(openHere, true); }
        }

        /// <summary>
        /// Reads the .cs files, then the .resources files, from the import folder through
        /// ReadTheFiles.
        /// </summary>
        void ReadCs_Resource(ref ReportNamesStruc struc, string importPath)
        {
            string[] rFiles = Directory.GetFiles(importPath, csExtention);
            ReadTheFiles(struc, rFiles);
            rFiles = Directory.GetFiles(importPath, resourceExtention);
            ReadTheFiles(struc, rFiles);
        }

        /// <summary>
        /// For each file, clears its attributes, reads all its bytes and builds a ReportCodesStruc
        /// with the file name and the report id.
        /// </summary>
        void ReadTheFiles(ReportNamesStruc struc, string[] files)
        {
            for (int i = 0; i < files.Length; i++)
            {
                ReportCodesStruc codeStruc = new ReportCodesStruc();
                codeStruc.DevelopmentPath = string.Empty;
                codeStruc.fileName = Path.GetFileName(files[i]);
                codeStruc.ReportNamesId = struc.ReportNamesId;
                File.SetAttributes(files[i], System.IO.FileAttributes.Normal);
                BinaryReader inFile = new BinaryReader(File.Open(files[i], System.IO.FileMode.Open));
                codeStruc.reportCode = inFile.ReadBytes((int)inFile.BaseStream.Length);
                inFile.Close();
            }
        }


        /// <summary>
        /// Returns the .sql file paths in the order Directory.GetFiles gives them; WriteSql
        /// executes them in that order.
        /// </summary>
        List<string> ReadSql(string importPath)
        {
            string[] sqlFiles = Directory.GetFiles(importPath, sqlExtension);

            List<string> sqlPaths = new List<string>();
            for (int i = 0; i < sqlFiles.Length; i++) { sqlPaths.Add(sqlFiles[i]); }
            return sqlPaths;
        }

        /// <summary>
        /// Counts lines first to tell the format apart, then reopens the file to parse it. A
        /// current file has thirteen lines; an eleven-line file lacks the two graph fields, which
        /// default to false and 0. The last line "Insert" gives Insert; anything else, including a
        /// missing line, gives Change.
        /// </summary>
        ReportNamesStruc ReadReportDefinition(string packagePath)
        {
            ReportNamesStruc struc = new ReportNamesStruc();
            StreamReader sr = new StreamReader(packagePath + "\\reportDefinition.rptDef");

            int count = 0;
            while (sr.ReadLine() != null)
            {
                count++;
            }
            sr.Close();
            sr = new StreamReader(packagePath + "\\reportDefinition.rptDef");
            try
            {
                struc.GroupLabel = sr.ReadLine();
                struc.Label = sr.ReadLine();
                struc.EcoOutput = Convert.ToBoolean(sr.ReadLine());
                struc.InTestMode = Convert.ToBoolean(sr.ReadLine());
                struc.NumberMonths = Convert.ToInt32(sr.ReadLine());
                struc.NumberYears = Convert.ToInt32(sr.ReadLine());
                struc.ReportName = sr.ReadLine();
                struc.ReportNamesId = Convert.ToInt32(sr.ReadLine());
                struc.ReportType = sr.ReadLine();
                struc.ShowGraphs = Convert.ToBoolean(sr.ReadLine());
                if (count <= 11) // Older definitions do not hold AllowGraphs and AllowMultiScenario
                {
                    struc.AllowGraphs = false;
                    struc.AllowMultiScenario = 0;
                }
                else
                {
                    struc.AllowGraphs = Convert.ToBoolean(sr.ReadLine());
                    struc.AllowMultiScenario = Convert.ToInt32(sr.ReadLine());
                }
                if (sr.ReadLine() == "Insert") { struc.Status = PRIVARA.Common.RecordStatus.Insert; }
                else  // this is for deletes as we really should not get a report with this value
                { struc.Status = PRIVARA.Common.RecordStatus.Change; }

            }
            catch (Exception err) { throw new Exception("Unable to read the report definition from the package directory.", err); }
            finally { sr.Close(); }
            return struc;
        }

        /// <summary>
        /// Extracts the named package inside the working folder, passing true to UnZipFiles.
        /// </summary>
        void unzipPackage(string packPath, string fName)
        {

            PRIVARA.Common.Zip.PhdZipFiles importFiles = new PRIVARA.Common.Zip.PhdZipFiles();
            importFiles.UnZipFiles(packPath, fName, true);
        }

        /// <summary>
        /// Runs the scripts against ReportDbNameCl.RptDbName, falling back to PhdReports when it is
        /// null or empty, on the default server with the same security mode. All files share one
        /// connection; a failure sets TransactionError and wraps the error.
        /// </summary>
        void WriteSql(List<string> sqlCodeFiles)
        {
            PhdSqlConnStrCl connStr = phdSqlDalCl.GetDefaultConnStr();
            PhdSqlConnStrCl reportConnStr = new PhdSqlConnStrCl();
            reportConnStr.SrvLabel = connStr.SrvLabel;
            if (ReportDbNameCl.RptDbName == null || ReportDbNameCl.RptDbName == String.Empty)
            { reportConnStr.DataBaseLabel = "PhdReports"; }
            else { reportConnStr.DataBaseLabel = ReportDbNameCl.RptDbName; }
            reportConnStr.IntegratedSecurity = connStr.IntegratedSecurity;
            if (!reportConnStr.IntegratedSecurity)
            {
                reportConnStr.UserName = connStr.UserName;
                reportConnStr.PassW = connStr.PassW;
            }

            IPhdAdo adoClass = phdSqlDalCl.CreatePhdSqlDal("sqlWrite", reportConnStr);
            adoClass.clearParameters();
            adoClass.CmdType = System.Data.CommandType.Text;
            try
            {
                adoClass.openConnection();
                for (int i = 0; i < sqlCodeFiles.Count; i++)
                {
                    processSqlFile(sqlCodeFiles[i], adoClass);
                }
            }
            catch (Exception err)
            {
                adoClass.TransactionError = true;
                throw new Exception("Unable to save the Stored procedures for the imported report.", err);
            }
            finally { adoClass.closeConnection(); }
        }

        /// <summary>
        /// Splits the file into batches. Blank lines and lines starting with -- are dropped, a line
        /// exactly "GO" executes the gathered text and empties the buffer, and other lines are
        /// appended with CRLF. Any text left at the end runs as a final batch. For example, three
        /// create lines followed by GO give one execution; a line "go" or "GO " is appended as
        /// text, not treated as a separator.
        /// </summary>
        void processSqlFile(string fileName, IPhdAdo ado)
        {
            StringBuilder sqlCmd = new StringBuilder();

            StreamReader sr = new StreamReader(fileName);
            bool readFlag = true;
            while (readFlag)
            {
                string rLine = sr.ReadLine();
                if (rLine == null) { readFlag = false; }
                else
                {
                    if (rLine != String.Empty)
                    {
                        if (rLine.Length > 1 && rLine.Substring(0, 2) == "--") { continue; }
                        else if (rLine == "GO")
                        {
                            ado.CmdText = sqlCmd.ToString();
                            ado.ExecuteNonQuery();
                            sqlCmd.Remove(0, sqlCmd.Length);
                        }
                        else { sqlCmd.Append(rLine + "\r\n"); }
                    }
                }
            }
            if (sqlCmd.ToString().Trim().Length > 0)
            {
                ado.CmdText = sqlCmd.ToString();
                ado.ExecuteNonQuery();
            }
            sr.Close();
        }

        void UpdateOutputTable(string fPath)
        {
            // A fresh empty table is made before the file check, so a package without
            // outputTables.rptDef leaves zero rows and SaveReport skips that import.
            OutputTable = MakeOutputTable();
            StreamReader sr;
            if (File.Exists(fPath + "\\outputTables.rptDef"))
            { sr = new StreamReader(fPath + "\\outputTables.rptDef"); }
            else { return; }
            string rLine = sr.ReadLine();

            while (rLine != null)
            {
                // Fields are split on every comma, matching WriteOutputTables, which joins them
                // without escaping. A value containing a comma shifts the columns, and a line with
                // fewer than seven fields makes AddOutTableRow throw.
                string[] cols = rLine.Split(',');
                AddOutTableRow(cols);
                rLine = sr.ReadLine();
            }
            sr.Close();

        }

        /// <summary>
        /// Assigns the split text into typed columns; DataRow converts it, so "3" becomes an Int32
        /// and "True" a Boolean. Text that does not convert throws.
        /// </summary>
        void AddOutTableRow(string[] cols)
        {
            DataRow row = OutputTable.NewRow();
            row[0] = cols[0];
            string input = Convert.ToString(cols[1]);
            row[1] = input.Trim();
            row[1] = cols[1];
            row[2] = cols[2];
            row[3] = cols[3];
            row[4] = cols[4];
            row[5] = cols[5];
            row[6] = cols[6];
            OutputTable.Rows.Add(row);
        }

        /// <summary>
        /// Column order matches each line WriteOutputTables writes: table label, column label,
        /// product, stream, interest type, running total, order. String values longer than
        /// MaxLength 60 throw when assigned. SaveReport sends this table as
        /// RptMeta.OutputColumnsImportType.
        /// </summary>
        DataTable MakeOutputTable()
        {
            DataTable dt = new DataTable("impOutput");
            DataColumn dcol = new DataColumn("TableName", System.Type.GetType("System.String"));
            dcol.MaxLength = 60;
            dt.Columns.Add(dcol);
            dcol = new DataColumn("ColLabel", System.Type.GetType("System.String"));
            dcol.MaxLength = 60;
            dt.Columns.Add(dcol);
            dcol = new DataColumn("ProductLabel", System.Type.GetType("System.String"));
            dcol.MaxLength = 60;
            dt.Columns.Add(dcol);
            dcol = new DataColumn("StreamLabel", System.Type.GetType("System.String"));
            dcol.MaxLength = 60;
            dt.Columns.Add(dcol);
            dcol = new DataColumn("InterestType", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dcol);
            dcol = new DataColumn("RunningTotal", System.Type.GetType("System.Boolean"));
            dt.Columns.Add(dcol);
            dcol = new DataColumn("ColOrder", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dcol);
            return dt;
        }

        void UpdateSpecialTable(string fPath)
        {
            // Same pattern as UpdateOutputTable: an empty table is made first, so a missing
            // specialTables.rptDef imports nothing.
            SpecialTable = MakeSpecialTable();
            StreamReader sr;
            if (File.Exists(fPath + "\\specialTables.rptDef"))
            { sr = new StreamReader(fPath + "\\specialTables.rptDef"); }
            else { return; }
            string rLine = sr.ReadLine();
            while (rLine != null)
            {
                string[] cols = rLine.Split(',');
                AddSpecialTableRow(cols);
                rLine = sr.ReadLine();
            }
            sr.Close();

        }

        /// <summary>
        /// Expects the six fields WriteSpecialDefinition writes; text is converted into the Boolean
        /// and Int32 columns, and a short line throws.
        /// </summary>
        void AddSpecialTableRow(string[] cols)
        {
            DataRow row = SpecialTable.NewRow();
            row[0] = cols[0];
            string input = Convert.ToString(cols[1]);
            row[1] = input.Trim();
            row[2] = cols[2];
            row[3] = cols[3];
            row[4] = cols[4];
            row[5] = cols[5];
            SpecialTable.Rows.Add(row);
        }

        /// <summary>
        /// Column order matches WriteSpecialDefinition: table label, column label, type, key flag,
        /// sequence, maximum size. SaveReport sends it as RptMeta.SpecialTableImportType.
        /// </summary>
        DataTable MakeSpecialTable()
        {
            DataTable dt = new DataTable("impOutput");
            DataColumn dcol = new DataColumn("TableName", System.Type.GetType("System.String"));
            dcol.MaxLength = 60;
            dt.Columns.Add(dcol);
            dcol = new DataColumn("ColLabel", System.Type.GetType("System.String"));
            dcol.MaxLength = 60;
            dt.Columns.Add(dcol);
            dcol = new DataColumn("ColType", System.Type.GetType("System.String"));
            dcol.MaxLength = 60;
            dt.Columns.Add(dcol);
            dcol = new DataColumn("PkCol", System.Type.GetType("System.Boolean"));
            dt.Columns.Add(dcol);
            dcol = new DataColumn("ColumnSequence", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dcol);
            dcol = new DataColumn("MaxSize", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dcol);
            return dt;
        }

        /// <summary>
        /// Uses a fixed ImportWorking folder under the temp path, creating it or deleting its
        /// existing files so that files from an earlier import are not picked up.
        /// </summary>
        string CheckForImportDir()
        {
            string tempPath = Path.GetTempPath() + "\\ImportWorking";
            if (!Directory.Exists(tempPath))
            {
                try { Directory.CreateDirectory(tempPath); }
                catch (Exception err)
                {
                    throw new Exception(@"Path to the working directory for Report Packages does not exist and could not be created.", err);
                }
            }
            else { cleanWorkingFiles(tempPath); }
            return tempPath;
        }


        #endregion

        #region WriteDefinition

        /// <summary>
        /// Exports a stored report without source files. getByIdWithCode with assignedOnly true
        /// fills specialTables and outTables with the export lists, and reads the executable bytes,
        /// so it must run before the writers below. An unknown id throws.
        /// </summary>
        public void ExportFromPhd(ReportNamesStruc struc, string packagePath)
        {
            List<string> saveFiles = new List<string>();
            ReportNamesStruc rptStruc;
            List<PhdSmoObjects> ReportSp;

            rptStruc = getByIdWithCode(struc.ReportNamesId, true, true);
            if (rptStruc.ReportNamesId <= 0)
            {
                throw new Exception("Invalid Report Group, Label combination used.");
            }

            string tempPath = CreatePackageDirectory(packagePath);
            WriteRptNamesData(rptStruc, tempPath);
            ReportSp = ReadStoredProcedures(rptStruc.GroupLabel, rptStruc.Label);
            ScriptSp(ReportSp, tempPath);
            WriteSpecialTables(tempPath);
            WriteOutputTables(tempPath);
            ZipReport(rptStruc.GroupLabel, rptStruc.Label, tempPath, packagePath);
            cleanWorkingDirectory(tempPath);
        }

        /// <summary>
        /// Writes every entry in specialTables, unlike WriteOutputTables, which keeps only assigned
        /// entries. Each label's column definitions are looked up and written as lines.
        /// </summary>
        void WriteSpecialTables(string savePath)
        {
            StreamWriter sw = new StreamWriter(savePath + "\\specialTables.rptDef");
            StringBuilder sb = new StringBuilder();
            try
            {
                ReportSpecialTablesStruc spTableStruc;
                for (int i = 0; i < specialTables.Count; i++)
                {
                    spTableStruc = specialTables[i];
                    WriteSpecialDefinition(sw, spTableStruc.Label);
                }
            }
            catch (Exception err) { throw new Exception(
                "Unable to write the special tables report definition to the package directory.", err); }
            finally { sw.Close(); }
        }

        /// <summary>
        /// One comma-joined line per column in the order AddSpecialTableRow reads back: label,
        /// column, type, key flag, sequence, size.
        /// </summary>
        void WriteSpecialDefinition(StreamWriter sw, string label)
        {
            StringBuilder sb = new StringBuilder();

            List<RptTableElement> eleList = LoadTableDefinition(label);
            RptTableElement ele;
            for (int j = 0; j < eleList.Count; j++)
            {
                ele = eleList[j];
                sb.Append(ele.Label + "," + ele.colLabel + "," + ele.colType + "," +
                    ele.PkCol.ToString() + "," + ele.Sequence.ToString() + "," + ele.MaxSize.ToString());
                sw.WriteLine(sb.ToString()); sb.Remove(0, sb.Length);
            }
        }

        /// <summary>
        /// Returns the table's columns ordered by sequence; columns 0 to 5 feed the RptTableElement
        /// constructor as label, sequence, column label, type, size and key flag. The finally
        /// closes any connection not already closed.
        /// </summary>
        List<RptTableElement> LoadTableDefinition(string label)
        {
            List<RptTableElement> headers = new List<RptTableElement>();

            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<string>("inLabel", label);
            this.PhdAdoClass.CmdType = System.Data.CommandType.Text;
            this.PhdAdoClass.CmdText =
          @"select rd.Label, rd.ColumnSequence, rd.ColumnLabel, rd.ColumnType, rd.MaxSize, rd.IsPkField
          from phdReports.rptMeta.ReportDefinitions rd
          where rd.Label = @inLabel
          order by rd.ColumnSequence; ";

            lock (lockObj)
            {
                try
                {
                    this.PhdAdoClass.openConnection();
                    this.PhdAdoClass.ExecuteReader();
                    while (this.PhdAdoClass.Read())
                    {
                        RptTableElement temp = new RptTableElement(this.PhdAdoClass.GetString(0).Trim(),
                            this.PhdAdoClass.GetInt32(1), this.PhdAdoClass.GetString(2).Trim(), this.PhdAdoClass.GetString(3).Trim(),
                            this.PhdAdoClass.GetInt32(4), this.PhdAdoClass.GetBoolean(5));
                        headers.Add(temp);
                    }

                }
                catch (Exception err) { throw new Exception("Unable to load the report definitions.", err); }
                finally
                {
                    if (this.PhdAdoClass.State != ConnectionState.Closed) { this.PhdAdoClass.closeConnection(); }
                }
            }
            return headers;
        }

        /// <summary>
        /// Only assigned output tables are exported, each followed by its columns from loadColumns,
        /// one comma-joined line per column. A table with no columns writes nothing.
        /// </summary>
        void WriteOutputTables(string savePath)
        {
            StreamWriter sw = new StreamWriter(savePath + "\\outputTables.rptDef");
            StringBuilder sb = new StringBuilder();

            OutputTablesStruc struc;
            try
            {

                for (int i = 0; i < outTables.Count; i++)
                {
                    struc = outTables[i];
                    if (struc.IsAssigned)
                    {
                        phdBaseListCl<OutputColsStruc> cols = loadColumns(struc.OutputTablesId);
                        for (int j = 0; j < cols.Count; j++)
                        {
                            OutputColsStruc colStruc = cols[j];
                            sb.Append(struc.Label + "," + colStruc.Label + "," + colStruc.ProductLabel + "," +
                                colStruc.StreamLabel + "," + colStruc.InterestType + "," + colStruc.RunningTotal + "," + colStruc.ColumnOrder);
                            sw.WriteLine(sb.ToString());
                            sb.Remove(0, sb.Length);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                throw new Exception("Unable to write the special tables report definition"
                    + " to the package directory.", err);
            }
            finally { sw.Close(); }
        }

        /// <summary>
        /// Opens and closes the connection on each call and returns the columns by ColumnOrder.
        /// Column 3 is read as a boolean into ProtectionBool, while Protection is always set to the
        /// same fixed ProtectionLevels member.
        /// </summary>
        phdBaseListCl<OutputColsStruc> loadColumns(int tablesId)
        {
            OutputColsStruc temp;
            phdBaseListCl<OutputColsStruc> cols = new phdBaseListCl<OutputColsStruc>();

            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("inId", tablesId);
            this.PhdAdoClass.CmdType = System.Data.CommandType.Text;
            this.PhdAdoClass.CmdText =
          @"select oc.ColumnOrder, oc.Label, oc.InterestType,
                 oc.Protection, oc.RunningTotal, 
                 oc.StreamLabel, oc.ProductLabel
          from PhdReports.RptMeta.OutputCols oc
          where oc.OutputTablesId = @inId
          order by oc.ColumnOrder; ";

            this.PhdAdoClass.openConnection();
            this.PhdAdoClass.ExecuteReader();
            while (this.PhdAdoClass.Read())
            {
                temp = new OutputColsStruc();
                temp.ColumnOrder = this.PhdAdoClass.GetInt32(0);
                temp.Label = this.PhdAdoClass.GetString(1).Trim();
                temp.InterestType = this.PhdAdoClass.GetInt32(2);
                temp.ProtectionBool = this.PhdAdoClass.GetBoolean(3);
                temp.Protection = PRIVARA.Common.ProtectionLevels.PRIVARA;
                temp.RunningTotal = this.PhdAdoClass.GetBoolean(4);
                temp.StreamLabel = this.PhdAdoClass.GetString(5).Trim();
                temp.ProductLabel = this.PhdAdoClass.GetString(6).Trim();
                cols.Add(temp);
            }
            this.PhdAdoClass.closeConnection();
            return cols;
        }

        #endregion
    }
}
