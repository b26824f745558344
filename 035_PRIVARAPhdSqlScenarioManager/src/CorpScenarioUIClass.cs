/*
 * Acts as one shared front end over the scenario, qualifier, linked-scenario,
 * scenario-qualifier-link, hurdle and scenario-case collections, all built in the constructor
 * around one data-access object. GetAll loads every collection from the database within one opened
 * connection. SetAll writes them back in a fixed order inside a transaction, which it opens only
 * when the connection is not already open. Scenario and qualifier renames arrive as events from
 * the shared event manager and are pushed into links, hurdles and pending copies. Scenario copies
 * are queued in a label-to-source-id dictionary and run as one table-valued stored procedure call
 * at the end of SetAll.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.Linq;

using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.CaseList.ReportGroups;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.EventManager;
using PRIVARA.Constants;

/// <summary>
/// This is the main object to work with scenarios
/// </summary>
namespace PRIVARA.PhdSql.ScenarioManager
{
    // ------------------------------------------------------------
    // Used to pass data to UI. This class could be changed to 
    // delegate the passing of data for particular UI Objects.
    // ------------------------------------------------------------
    public class CorpScenarioUIClass
    {
        /// <summary>
        /// Created by the static initializer, so every caller of CorpScenarioUIClassInstance shares
        /// this one object and its data-access connection.
        /// </summary>
        private static readonly CorpScenarioUIClass instance = new CorpScenarioUIClass();
        /// <summary>
        /// Maps a negative (not yet saved) source scenario id to that scenario's label. The label
        /// is captured before the save so the scenario's real id can be found by label afterwards.
        /// </summary>
        private Dictionary<int, string> _copiedScenLabels = new Dictionary<int, string>();
        /// <summary>
        /// Returns instance of this Singleton class
        /// </summary>
        public static CorpScenarioUIClass CorpScenarioUIClassInstance
        {
            get
            {
                // Writes a trace line with the calling thread id on every access, not just the
                // first; the returned instance is always the same one.
                System.Diagnostics.Trace.WriteLine("Scenario UI object initialize, thread Id " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
                return instance;
            }
        }

        /// <summary>
        /// Returns the case count of the scenario cases.
        /// </summary>
        /// <param name="scenId">Scenario ID</param>           
        public int CaseCount(int scenId)
        {
            return scenarioCases.CaseCount;
        }

        /// <summary>
        /// Copied Scenario labels list
        /// </summary>
        public Dictionary<string, int> CopiedScenarios
        {
            // Keys are labels of scenario copies and values are the id of the scenario each was
            // copied from, negative when that source has not been saved yet. SetAll empties it
            // after the copies run.
            get { return this._copiedScenarios; }
        }

        /// <summary>
        /// Get PhdAdo (internally used only)
        /// </summary>
        internal IPhdAdo PhdAdo
        {
            get { return phdAdo; }
        }

        private List<HurdlesOption> hurdleOptionsList;

        /// <summary>
        /// Get Hurdles List. Populate if not done so already
        /// </summary>
        public List<HurdlesOption> HurdleOptionsList
        {
            get 
            {
                // Loads lazily on first read by running the hurdle-options stored procedure;
                // GetAll also reloads it.
                if (hurdleOptionsList == null)
                {
                    LoadOptions(); 
                }
                return hurdleOptionsList;
            }
        }

        // -------------------------------------------------
        // Command for all objects
        // -------------------------------------------------
        internal CorpScenarioUIClass()
        {

            // The DAL must exist before CreateObjects, which hands it to the table classes.
            var ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true, "CorpScenarioUIClass");
            phdAdo = ado;
            lockObj = new object();
            CreateObjects();
            // The delegates are kept in fields so the finalizer can pass the same instances to
            // removeEventListener.
            updateSenarios += new UpdateScenarioLabels(UpdateScenarioLabels);
            updateQualifiers += new UpdateQualifierLabels(UpdateQualifierLabels);
            evMgr = PhdEventMgrCl.EventManager;
            evMgr.addEventListner("ScenarioLabelChanged", updateSenarios);
            evMgr.addEventListner("QualifierLabelChanged", updateQualifiers);
            _copiedScenarios = new Dictionary<string, int>();
        }
        /// <summary>
        /// Unregisters the two label-change handlers from the shared event manager.
        /// </summary>
        ~CorpScenarioUIClass()
        {
            evMgr.removeEventListener("ScenarioLabelChanged", updateSenarios);
            evMgr.removeEventListener("QualifierLabelChanged", updateQualifiers);
        }

        /// <summary>
        /// Returns ScenarioClass.WorkList of type phdBaseListCl&lt;ScenarioStruc&gt;
        /// </summary>
        public phdBaseListCl<ScenarioStruc> ScenariosList
        {
            get
            {
                return this.scenarios.WorkList;
            }
        }

        /// <summary>
        /// Returns CorpQualifierClass.WorkList of type phdBaseListCl&lt;CorpQualifierStruc&gt;
        /// </summary>
        public phdBaseListCl<CorpQualifierStruc> QualifiersList
        {
            get
            {
                return this.qualifiers.WorkList;
            }
        }

        /// <summary>
        /// Returns LinkedScenariosClass.WorkList of type phdBaseListCl&lt;LinkedScenarioStruc&gt;
        /// </summary>
        public phdBaseListCl<LinkedScenarioStruc> LinkedScenariosList
        {
            get
            {
                return this.linkedScenarios.WorkList;
            }
        }

        /// <summary>
        /// Returns ScenarioQualifierClass.WorkList of type phdBaseListCl&lt;ScenarioQualifierStruc&gt;
        /// </summary>
        public phdBaseListCl<ScenarioQualifierStruc> ScenarioQualifierLinksList
        {
            get
            {
                return this.scenarioQualifierLinks.WorkList;
            }
        }

        /// <summary>
        /// Returns HurdlesClass.WorkList of type phdBaseListCl&lt;HurdleScenarioStruc&gt;
        /// </summary>
        public phdBaseListCl<HurdleScenarioStruc> HurdlesList
        {
            get
            {
                return this.hurdles.WorkList;
            }
        }

        /// <summary>
        /// Load a Test Case from the DB
        /// </summary>
        /// <param name="projId"></param>
        /// <param name="scenId"></param>
        /// <returns></returns>
        public DataTable LoadCase(int projId, int scenId)
        {
            return scenarioCases.LoadCase(projId, scenId);
        }

        /// <summary>
        /// Retrieves Qualifiers, Scenarios, Linked Scenarios, and ScenarioQualifierLinks
        /// </summary>
        public void GetAll()
        {
            // Only the scenario cases are reset here; the other collections are refilled by their
            // getAll calls.
            Clear();
            try
            {
                // All loads, including the hurdle options, share this one connection. The finally
                // block closes it whether or not a load failed.
                phdAdo.openConnection();
                qualifiers.getAll();
                scenarios.getAll();
                linkedScenarios.getAll();
                scenarioQualifierLinks.getAll();
                this.LoadOptions();
                hurdles.loadHurdles(this.PhdAdo);
            }

            catch (System.Exception ex)
            {
                // Any load failure is rethrown with one message, with the original kept as the
                // inner exception.
                throw new System.Exception("Unable to load the Scenarios and Qualifiers.", ex);
            }
            finally
            {
                if (PhdAdo.State != ConnectionState.Closed)
                {
                    PhdAdo.closeConnection();
                }
            }

        } // end of GetAll


        // -------------------------------------------------
        // Support Functions for Scenario Case
        // -------------------------------------------------
        private DataTable makeTable()
        {
            // Builds an empty table of four integer columns: project id, scenario id, case id and
            // row action.
            DataTable dtCases = new DataTable();
            DataColumn col;

            col = new DataColumn("ProjProjectId", System.Type.GetType("System.Int32"));
            dtCases.Columns.Add(col);
            col = new DataColumn("CorpScenarioId", System.Type.GetType("System.Int32"));
            dtCases.Columns.Add(col);
            col = new DataColumn("CaseId", System.Type.GetType("System.Int32"));
            dtCases.Columns.Add(col);
            col = new DataColumn("RowAction", System.Type.GetType("System.Int32"));
            dtCases.Columns.Add(col);

            return dtCases;
        }

        // -------------------------------------------------
        // Support Functions
        // -------------------------------------------------
        void LoadOptions()
        {
            // A new list is built on every call, so repeated loads replace the options rather than
            // append to them. Each row supplies the hurdle type id in column 0, a label trimmed of
            // padding in column 1 and the default flag in column 2.
            hurdleOptionsList = new List<HurdlesOption>();
            hurdleOptionsList.Clear();
            this.PhdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inDummy", 0);
            PhdAdo.CmdType = CommandType.StoredProcedure;
            PhdAdo.CmdText = "corp.loadHurdleOptions";
            PhdAdo.ExecuteReader();
            while (PhdAdo.Read())
            {
                HurdlesOption op = new HurdlesOption();
                op.TypeId = (HurdleTypeEnum) PhdAdo.GetInt32(0);
                op.Label = PhdAdo.GetString(1).Trim();
                op.IsDefault = PhdAdo.GetBoolean(2);
                hurdleOptionsList.Add(op);
            }
        }

        /// <summary>
        /// Retrieves ScenarioQualifierLinks
        /// </summary>
        public void GetScenarioQualifierLinksList()
        {
            try
            {
                // Same open/close pattern as GetAll, but only the scenario-qualifier links are
                // reloaded.
                PhdAdo.openConnection();
                scenarioQualifierLinks.getAll();
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Unable to load the ScenarioQualifierLinksList.", ex);
            }
            finally
            {
                if (PhdAdo.State != ConnectionState.Closed)
                {
                    PhdAdo.closeConnection();
                }
            }

        } // end of GetScenarioQualifierLinksList

        // -------------------------------------------------
        // Public Functions for Test Cases
        // -------------------------------------------------
        /// <summary>
        /// Adds cases to a scenario.
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="scenId"></param>
        public void AddCases(DataRow[] rows, int scenId, string scenLabel="")
        {
            scenarioCases.AddCases(rows, scenId, scenLabel);
        }

        /// <summary>
        /// Deletes cases from a scenario.
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="scenId"></param>
        public void DeleteCases(DataRow[] rows, int scenId, string scenLabel="")
        {
            scenarioCases.DeleteCases(rows, 1, scenId, scenLabel);
        }


        /// <summary>
        /// SaveScenario. Save Scenario. Handles New/Edit Scenarios.
        /// </summary>
        /// <param name="scenario">The Scenario object to save.</param>
        public ScenarioStruc SaveScenario(ScenarioStruc scenario)
        {
            try
            {
                // setById returns the stored scenario. Its settings get the same id and are marked
                // Clean so they are not treated as pending changes.
                var received = this.scenarios.setById(scenario);
                received.settings.CorpScenarioId = received.CorpScenarioId;
                received.settings.Status = RecordStatus.Clean;

                return received;
            }
            catch (Exception ex)
            {
                // The caller's object gets id -1 before the rethrow, so a failed save can be seen
                // on it.
                scenario.CorpScenarioId = -1;
                throw new Exception("Attempt to save a scenario failed.", ex);
            }

        }

        /// <summary>
        /// This is the update all function.
        /// Handles deleteAlls, insert, updates, deletes.
        /// </summary>
        public void SetAll()
        {
            // Set only when this call opened the connection. If a caller already had it open, that
            // caller also owns the transaction and its closing.
            bool isTransactionStarted = false;
            try
            {
                if (PhdAdo.State != ConnectionState.Open)
                {
                    PhdAdo.openConnection();
                    isTransactionStarted = true;
                    PhdAdo.BeginTransaction();
                }

                // Links and qualifiers are deleted first and then re-inserted further down from
                // the in-memory lists.
                scenarioQualifierLinks.DeleteAll();
                qualifiers.DeleteAll();

                // Must run before scenarios.setAll. New scenarios have negative ids until they are
                // saved, and their recorded labels are what let the copy steps find the ids they
                // receive.
                UpdateIdAndLabelForCopiedScenarios();
                scenarios.setAll();
                // Cases are saved after scenarios so they can refer to saved scenario ids. The
                // copy-case table is then rewritten with those ids before it is saved.
                scenarioCases.SetCases(phdAdo);
                UpdateCopyCasesTableWithNewIds();
                scenarioCases.SetCopyCases(phdAdo);
                qualifiers.insertUpdateAll();
                linkedScenarios.setAll();
                scenarioQualifierLinks.SetAllLinks();
                hurdles.setAll(PhdAdo);
                // Copies run last, once source and target scenarios exist with real ids. The queue
                // is emptied only after the procedure succeeds, so a failure leaves it in place.
                if(_copiedScenarios.Count > 0)
                {
                    ExecuteCopyScenarios();
                    CopiedScenarios.Clear();
                }
                
        }
            catch (System.Exception ex)
            {
                // Marks the transaction as failed before the finally block calls EndTransaction.
                PhdAdo.TransactionError = true;
                throw new System.Exception("Unable to update Scenario and Qualifier changes.", ex);
            }
            finally
            {
                // Ends the transaction and closes the connection only when this call opened them.
                if (isTransactionStarted)
                {
                    PhdAdo.EndTransaction();
                    PhdAdo.closeConnection();
                }
            }
        }

        private void ExecuteCopyScenarios()
        {
            // The queued copies are sent as one table-valued parameter of type
            // Corp.CopyScenariosType, one row per source/target pair.
            var copyScenTable = CreateCopyScenarioTable();
            phdAdo.clearParameters();
            phdAdo.AddTableParameterByType("inCopyScenariosTable", "Corp.CopyScenariosType", copyScenTable);
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "Corp.SaveCopyScenarios";
            try
            {
                phdAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The error flag is set here too, because this runs inside SetAll's transaction.
                PhdAdo.TransactionError = true;
                throw new Exception("Unable to copy the scenarios.", ex);
            }
            
        }

        private void UpdateIdAndLabelForCopiedScenarios()
        {
            // All the scenarios to be copied would have negative ids at this point since these are new scenarios;
            // After the SetAll(), the scenarios are created and the copy scenarios operation would require positive ids.
            // So take all the labels of copied scenarios which have negative ids and put it in a dictionary - _copiedScenLabels
            if (_copiedScenarios.Any(cs => cs.Value < 0))
            {
                // Example: if copy 'B' came from unsaved scenario id -3 labelled 'A', this stores
                // -3 → 'A'. An id with no matching scenario in the list is skipped.
                foreach (var id in _copiedScenarios.Where(cs => cs.Value < 0).Select(cs => cs.Value).ToList())
                {
                    var matchingScenerio = ScenariosList.FirstOrDefault(s => s.CorpScenarioId == id);
                    if (matchingScenerio != null)
                        _copiedScenLabels[id] = matchingScenerio.label;
                }
            }
        }

        private void UpdateCopyCasesTableWithNewIds()
        {
            // Only rows whose source id is still negative are rewritten. Continuing the example,
            // the row with SrcScenarioId -3 looks up 'A', finds it now saved with, say, id 57, and
            // stores 57. A negative id missing from _copiedScenLabels makes the indexer throw, and
            // SetAll wraps that exception.
            foreach (DataRow row in scenarioCases.CasesCopyTable.Select("SrcScenarioId < 0"))
            {
                var scenarioId = (int)row["SrcScenarioId"];
                var label = _copiedScenLabels[scenarioId];
                var scenario = ScenariosList.FirstOrDefault(s => s.label == label);
                if (scenario != null)
                {
                    row["SrcScenarioId"] = scenario.CorpScenarioId;
                }
            }
            // Commits the rewritten ids as the rows' current values and clears their modified
            // state before the copy cases are saved.
            scenarioCases.CasesCopyTable.AcceptChanges();
        }

        private DataTable CreateCopyScenarioTable()
        {
            var copyScenariosTable = new DataTable();
            var col = new DataColumn("SrcScenarioId", System.Type.GetType("System.Int32"));
            copyScenariosTable.Columns.Add(col);
            col = new DataColumn("TrgScenarioId", System.Type.GetType("System.Int32"));
            copyScenariosTable.Columns.Add(col);

            // Each copy label is looked up among the now-saved scenarios to get the target id. A
            // copy whose label is not found produces no row.
            foreach(var keyValPair in _copiedScenarios)
            {
                var scenarioItem = ScenariosList.FirstOrDefault(s => s.Label == keyValPair.Key);
                if(scenarioItem != null)
                {
                    var newRow = copyScenariosTable.NewRow();
                    var srcScenId = keyValPair.Value;
                    // An unsaved source is resolved through its recorded label, as in
                    // UpdateCopyCasesTableWithNewIds. If that label is not found, the negative id
                    // is written unchanged.
                    if (srcScenId < 0)
                    {
                        var srclabel = _copiedScenLabels[srcScenId];
                        var srcScenItem = ScenariosList.FirstOrDefault(s => s.Label == srclabel);
                        if (srcScenItem != null)
                            srcScenId = srcScenItem.CorpScenarioId;
                    }
                    newRow[0] = srcScenId;
                    newRow[1] = scenarioItem.CorpScenarioId;
                    copyScenariosTable.Rows.Add(newRow);
                }
            }

            return copyScenariosTable;
        }

        private void updateChildScenarios()
        {
            // For every parent link, each child link marked SyncRecompletions triggers
            // writeChildCases with the parent and child labels.
            for (int i = 0; i < LinkedScenariosList.Count; i++)
            {
                for (int j = 0; j < LinkedScenariosList[i].linkedScenarios.Count; j++)
                {
                    if (LinkedScenariosList[i].linkedScenarios[j].SyncRecompletions == true)
                    {
                        writeChildCases(LinkedScenariosList[i].linkedScenarios[j].ScenarioLabel,
                            LinkedScenariosList[i].linkedScenarios[j].LinkedScenarioLabel);
                    }
                }
            }
        }

        private void writeChildCases(string pLabel, string cLabel)
        {
            // Runs corp.addCasesAfterLink with the recompletion group type and the two labels,
            // using whatever connection state phdAdo currently has.
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inGrptype", (int)Incr_RecomEnum.Recompletion);
            phdAdo.AddInputParameter<string>("inParentLabel", pLabel);
            phdAdo.AddInputParameter<string>("inChildLabel", cLabel);
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "corp.addCasesAfterLink";
            phdAdo.ExecuteNonQuery();
            phdAdo.CloseReader();
        }

        public void SetScenarioQualifierLinksList()
        {
        }

        private void UpdateScenarioLabels(object sender,PhdDbEventArgs<ScenarioStruc> data)
        {
            ScenarioStruc scenario = data.DbData;
            // A scenario seen for the first time has no original label. It records its current
            // label and stops, since there is nothing to rename yet.
            if(scenario.OriginalLabel == null || scenario.OriginalLabel == "")
            {
                scenario.OriginalLabel = scenario.label;
                return;
            }
            scenarioQualifierLinks.UpdateScenarioLinkLabels(sender, data);
            // The comparison ignores case, so a case-only rename such as 'abc' to 'ABC' is not
            // propagated, and OriginalLabel keeps the old casing.
            for(int i=0;i<ScenariosList.Count;i++)
            {
                if(String.Compare(ScenariosList[i].label,ScenariosList[i].OriginalLabel, true)!=0)
                {
                    UpdateFromScenarios(ScenariosList[i].OriginalLabel, ScenariosList[i].Label);
                    ScenariosList[i].OriginalLabel = ScenariosList[i].Label;
                }

            }
        }
        /// <summary>
        /// Replaces oldLabel with newLabel, ignoring case, in parent and child linked-scenario
        /// labels and marks those records as changed. It also replaces the label in hurdles and in
        /// the pending-copy keys.
        /// </summary>
        private void UpdateFromScenarios(string oldLabel, string newLabel)
        {
            for (int i = 0; i < LinkedScenariosList.Count; i++)
            {
                LinkedScenarioStruc ls = LinkedScenariosList[i];
                if (String.Compare(ls.Label, oldLabel, true) == 0)
                {
                    ls.Label = newLabel;
                    ls.Status = RecordStatus.Change;
                }
                for (int j = 0; j < ls.linkedScenarios.Count; j++)
                {
                    ChildLinkedScenariosStruc ch = ls.linkedScenarios[j];
                    if (String.Compare(ch.ScenarioLabel, oldLabel, true) == 0)
                    {
                        ch.ScenarioLabel = newLabel;
                        ch.Status = RecordStatus.Change;
                    }
                    if (String.Compare(ch.LinkedScenarioLabel, oldLabel, true) == 0)
                    {
                        ch.LinkedScenarioLabel = newLabel;
                        ch.Status = RecordStatus.Change;
                    }
                }
            }
            // Hurdles are saved by scenario label.
            foreach (HurdleScenarioStruc hurdle in HurdlesList.Where(h => String.Compare(h.Label, oldLabel, true) == 0))
            {
                hurdle.Label = newLabel;
            }
            // A copy not yet saved is keyed by its label.
            if (_copiedScenarios.TryGetValue(oldLabel, out int sourceId))
            {
                _copiedScenarios.Remove(oldLabel);
                _copiedScenarios[newLabel] = sourceId;
            }
        }

        private void UpdateQualifierLabels(object sender, PhdDbEventArgs<CorpQualifierStruc> data)
        {
            CorpQualifierStruc qualifier = data.DbData;
            // Same first-sighting rule as UpdateScenarioLabels. After the link labels are updated,
            // only the stored original labels are brought up to date.
            if(qualifier.OriginalLabel == null || qualifier.OriginalLabel == "")
            {
                qualifier.OriginalLabel = qualifier.label;
                return;
            }
            scenarioQualifierLinks.UpdateLinkLabels(sender, data);
            for (int i = 0; i < QualifiersList.Count; i++)
            {
                if (String.Compare(QualifiersList[i].label, QualifiersList[i].OriginalLabel, true) != 0)
                {
                    QualifiersList[i].OriginalLabel = QualifiersList[i].Label;
                }

            }
        }

        private void SetSingleUser()
        {
            // Switches the default connection's database to single-user mode through PSUMode;
            // SetMultiUser below switches it back.
            PRIVARA.PhdSql.Framework.Dal.PSUMode.SetSingleUser(PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr().DataBaseLabel);
        }

        private void SetMultiUser()
        {
            PRIVARA.PhdSql.Framework.Dal.PSUMode.SetMultiUser(PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr().DataBaseLabel);
        }

        // -------------------------------------------------
        // Support Functions
        // -------------------------------------------------
        private void CreateObjects()
        {
            // The four table classes share the one phdAdo. Hurdles and cases are created without
            // it, and hurdles receive it on each load or save call.
            scenarios = new ScenarioClass(phdAdo);
            qualifiers = new CorpQualifierClass(phdAdo);
            linkedScenarios = new LinkedScenariosClass(phdAdo);
            scenarioQualifierLinks = new ScenarioQualifierClass(phdAdo);
            hurdles = new HurdlesClass();
            scenarioCases = new ScenarioMembership();
        }

        /// <summary>
        /// Clears all local objects
        /// </summary>
        public void Clear()
        {
            this.scenarioCases.Clear();
        }

        // Class Variables
        public ScenarioMembership scenarioCases;
        // -------------------------------------------------
        // Class Variables, Included for completion
        // -------------------------------------------------
        private Dictionary<string, int> _copiedScenarios;
        private PhdEventMgrCl evMgr;
        private UpdateScenarioLabels updateSenarios;
        private UpdateQualifierLabels updateQualifiers;
        private IPhdAdo phdAdo;
        private object lockObj;
        public SequenceGenerator seqGenerator;
        CorpQualifierClass qualifiers;
        ScenarioClass scenarios;
        LinkedScenariosClass linkedScenarios;
        ScenarioQualifierClass scenarioQualifierLinks;
        HurdlesClass hurdles;
    }
}
