/*
 * Imports model cash templates and everything hanging off them from a file into the current case's
 * model data. The file is first loaded into database work tables, and each one is wrapped as an
 * ImportTable whose type is taken from its name. Each template row then gets a resolved parent and
 * a unique label, is stored, and has its original id mapped to the new one in Ids. Balance pools,
 * tranches, static variables with their model decks, and cash formulas that point at the original
 * id are re-pointed at the new id. Forms are imported last, with their XAML rewritten from the
 * mappings, and the work tables are dropped at the end whether or not the import succeeded.
 */
namespace PRIVARA.ViewModels.Classes
{
    using System.Data;
    using System;
    using PRIVARA.EventManager;
    using System.Collections.Generic;
    using System.Linq;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Xml;
    using System.Globalization;
    using System.IO;
    using PRIVARA.Constants;
    using PRIVARA.Common;
    using PRIVARA.Common.Interfaces;
    using PRIVARA.PhdSql.Tables.Base;
    using PRIVARA.PhdSql.ManageDatabase;
    using PRIVARA.PhdSql.Tables;
    using PRIVARA.PhdSql.Tables.Corp;
    using PRIVARA.PhdSql.Tables.Rpt;
    using PRIVARA.PhdSql.Tables.Tbm;
    using PRIVARA.PhdSql.Tables.Users;
    using PRIVARA.PHD.EcoEngine;
    using PRIVARA.Common.Events;
    using PRIVARA.Utilities;
    using PRIVARA.Utilities.Extensions;
    using static System.String;

    /// <summary>
    /// Every member is static, so Tables, Ids, _models and _statVariableId are shared by all calls.
    /// The import helpers read Tables directly instead of taking it as a parameter, so Tables must
    /// be set before ReadTables runs and must not be replaced while it runs.
    /// </summary>
    public class Import
    {
        #region Private Fields

        /// <summary>
        /// Maps a CorpStaticVariableId as written in the import file to the id it has in the
        /// current data. FillStaticVariableList recreates it for each template, and ImportForm
        /// later uses it to rewrite static-variable ids inside form XAML.
        /// </summary>
        private static Dictionary<int, int> _statVariableId = new Dictionary<int, int>();

        #endregion

        #region Private Properties

        /// <summary>
        /// Every work table of the current import, sorted by TableType. It is read by the
        /// row-lookup helpers (formulas, static variables, decks, segments, link dates) that have
        /// no tables argument.
        /// </summary>
        private static IEnumerable<ImportTable> Tables { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Loads the file's tables on the calling thread, then does the actual import on a
        /// BackgroundWorker. Completion is reported through OnTaskCompleted.
        /// </summary>
        public static void ImportTemplate(string pFile)
        {
            // startImport yields the names of the work tables the file was loaded into. InitTables
            // reads each one completely before the worker starts.
            Tables = InitTables(new InExpCashFormulas(pFile).startImport());
            _worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _worker.DoWork += OnTaskDoWork;
            _worker.RunWorkerCompleted += OnTaskCompleted;
            // The table list is passed as the worker argument, and OnTaskDoWork type-checks it
            // before use.
            _worker.RunWorkerAsync(Tables);
        }

        /// <summary>
        /// Synchronous variant used for merges. It imports into existing data and lets parents be
        /// resolved through the PhdMerge.TempMerge_ModelFiscal table.
        /// </summary>
        public static void ImportTemplateForMerge(string pFile, bool newModels)
        {
            // Kept so OnMergeCompleted can delete the file once the merge finishes.
            ImportFile = pFile;
            Tables = InitTables(new InExpCashFormulas(pFile).startImport());
            Ids?.Clear();
            // fromMerge is true here, so a parent id not found in Ids is looked up in the merge
            // table before the import gives up on it.
            ReadTables(Tables, newModels, true);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs after the worker finishes, successful or not. Any exception is logged first, and
        /// the completion events are raised either way.
        /// </summary>
        private static void OnTaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // OnTaskDoWork stores failures in e.Result instead of throwing, so this is the only
            // place where they surface.
            if (e.Result is Exception ex) LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error);
            // Posts the notifications to the WPF dispatcher so that the view-model refresh and the
            // event handlers run on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The payload is the new id of the first mapped template, or 0 when Ids is empty,
                // because FirstOrDefault returns a default pair.
                PhdEventMgrCl.EventManager.Fire(EventList.CashTemplates.ImportCompleted, CurrentUserClass.Instance,
                    new PhdEventArgs<string>("ImportCompleted", Ids.FirstOrDefault().Value));
                FiscalModelsClassViewModel.Instance.Refresh();
                // Listeners to the model-import event receive the whole original-to-new id
                // mapping, not just one id.
                CurrentCaseCl.Instance.EventMgr.Fire(EventList.ModelImport.Completed, CurrentCaseCl.Instance,
                    new PhdEventArgs<string>("Import Completed", Ids));
            }), null);
        }

        /// <summary>
        /// Removes the merge source file if it still exists, then runs the usual completion
        /// handling.
        /// </summary>
        private static void OnMergeCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (File.Exists(ImportFile)) File.Delete(ImportFile);
            OnTaskCompleted(sender, e);
        }

        /// <summary>
        /// Worker body. An exception thrown by the import is caught and handed over in e.Result, so
        /// the worker always completes normally.
        /// </summary>
        private static void OnTaskDoWork(object sender, DoWorkEventArgs e)
        {
            if (e.Argument is IEnumerable<ImportTable> tables)
                try
                {
                    // newModels is true, so every form row is imported even when its template has
                    // no mapping in Ids.
                    ReadTables(tables, true);
                }
                catch (Exception ex)
                {
                    e.Result = ex;
                }
        }

        /// <summary>
        /// Turns "schema.table" names into loaded ImportTable entries. A null name list gives an
        /// empty result, not an exception.
        /// </summary>
        private static IEnumerable<ImportTable> InitTables(IEnumerable<string> tableNames)
        {
            var retVal = new List<ImportTable>();
            if (tableNames == null) return retVal;

            foreach (var s in tableNames)
            {
                // Splits at the first dot: the text after it is the table name and the text before
                // it is the schema. A name without a dot makes Substring(0, -1) throw.
                var l = s.IndexOf(".", StringComparison.Ordinal);
                var base1 = new WorkTableCl(s.Substring(l + 1), s.Substring(0, l));
                // Loads the table's rows into memory now, so later lookups work on DataTable
                // contents rather than querying again.
                base1.ReadWorkTable();
                retVal.Add(new ImportTable
                { TableName = base1.TableName, WorkTable = base1, TableType = GetTableType(base1.TableName) });
            }

            // Orders the entries by the numeric value of TableType. Callers filter by type anyway,
            // so the order only affects iteration within the same type.
            retVal.Sort((x, y) => x.TableType.CompareTo(y.TableType));
            return retVal;
        }

        /// <summary>
        /// Turn the table name to a type
        /// </summary>
        private static TableType GetTableType(string tableName)
        {
            // The checks run in sequence and the last match wins, with CashFormula as the default
            // when nothing matches. Example: "ModelDeckSegment" first matches "ModelDeck" and is
            // then overwritten by the later "ModelDeckSegment" test.
            var retVal = TableType.CashFormula;
            if (tableName.Contains("CashFormula")) retVal = TableType.CashFormula;
            if (tableName.Contains("ModelCashTemplate")) retVal = TableType.ModelCashTemplate;
            if (tableName.Contains("TemplateStaticVariable")) retVal = TableType.TemplateStaticVariable;
            if (tableName.Contains("ModelDeck")) retVal = TableType.ModelDeck;
            if (tableName.Contains("ModelDeckSegment")) retVal = TableType.ModelDeckSegment;
            if (tableName.Contains("LinkDate")) retVal = TableType.LinkDate;
            if (tableName.Contains("BalancePool")) retVal = TableType.BalancePool;
            if (tableName.Contains("Forms")) retVal = TableType.Form;
            // "TrancheSegment" is tested before "Tranche" because every tranche-segment name also
            // contains "Tranche".
            if (tableName.Contains("TrancheSegment"))
                retVal = TableType.TrancheSegment;
            else if (tableName.Contains("Tranche"))
                retVal = TableType.Tranche;
            // Depreciation and DepreciationSegment tables are both classified as BalancePool, so
            // they are processed together with the balance pool tables.
            if (tableName.Contains("DepreciationSegment"))
                retVal = TableType.BalancePool;
            else if (tableName.Contains("Depreciation"))
                retVal = TableType.BalancePool;
            return retVal;
        }

        /// <summary>
        /// Drives the import. Only ModelCashTemplate tables start work; all other tables are
        /// reached through the lookups each template triggers.
        /// </summary>
        private static void ReadTables(IEnumerable<ImportTable> tables, bool newModels, bool fromMerge = false)
        {
            if (tables == null) return;
            List<ImportTable> lit = tables.ToList();
            try
            {
                foreach (var it in lit.Where(x => x.TableType == TableType.ModelCashTemplate))
                {
                    ImportModelCashTemplate(it.WorkTable, lit, newModels, fromMerge);
                    // Forms are imported after the templates of the same table, because matching
                    // them needs the mappings that ImportModelCashTemplate just placed in Ids.
                    ImportForms(it.WorkTable, lit, newModels);
                }
            }
            finally
            {
                // The work tables are dropped even when an import step throws, so a failed import
                // does not leave them behind.
                DropTables(lit);
            }
        }

        /// <summary>
        /// Drops each loaded work table and detaches it from its entry. Only the local copy of the
        /// list is shortened; the caller's sequence is not changed.
        /// </summary>
        private static void DropTables(IEnumerable<ImportTable> tables)
        {
            if (tables == null) return;
            var lit = tables.ToList();
            // The loop walks backwards so that Remove does not shift entries that have not been
            // visited yet.
            for (var i = lit.Count - 1; i >= 0; i--)
            {
                var it = lit[i];
                if (it.WorkTable != null)
                {
                    it.WorkTable.DropTable();
                    it.WorkTable = null;
                    lit.Remove(it);
                }
            }
        }

        /// <summary>
        /// Renames mcs so its label differs from its siblings and returns the same object. A child
        /// is compared against the other children of its parent; a top-level model is compared
        /// against the other level-1 models. If the parent cannot be found, the label is left
        /// unchanged.
        /// </summary>
        public static FiscalModelsStruc GetUniquelabel(FiscalModelsStruc mcs)
        {
            var newLabel = mcs.Label;
            if (mcs.ParentId > 0)
            {
                var parent = FiscalModelsClass.FiscalModelsClassInstance.WorkList.FirstOrDefault(x => x.ModelCashTemplateId == mcs.ParentId);
                if (parent != null)
                {
                    // When the parent's childModels list is filled it is used, leaving out mcs
                    // itself. Otherwise siblings are found by scanning WorkList for the same
                    // ParentId. Both paths use the "_{0}" suffix format with the limit 60.
                    if (parent.childModels.Count > 0) newLabel = StringExtensions.GetUniqueLabel(newLabel, parent.childModels.Where(x => x.ModelCashTemplateId != mcs.ModelCashTemplateId).Select(m => m.Label), "_{0}", 60);
                    else newLabel = StringExtensions.GetUniqueLabel(newLabel, FiscalModelsClass.FiscalModelsClassInstance.WorkList.Where(x => x.ParentId == parent.ModelCashTemplateId).Select(m => m.Label), "_{0}", 60);
                }

            }
            else
            {
                // Top-level models are compared only with NodeLevel 1 entries, and the model's own
                // id is excluded so it does not collide with itself.
                newLabel = StringExtensions.GetUniqueLabel(newLabel, FiscalModelsClass.FiscalModelsClassInstance.WorkList.Where(x => x.NodeLevel == 1 && x.ModelCashTemplateId != mcs.ModelCashTemplateId).Select(cm => cm.Label), "_{0}", 60);
            }
            mcs.Label = newLabel;
            return mcs;
        }

        /// <summary>
        /// Pairs from the original template id in the file (a positive value) to the template id
        /// assigned in this import, or to an existing template reused by label. Example: file id 5
        /// saved as 42 gives the pair (5, 42).
        /// </summary>
        private static ObservableCollection<KeyValuePair<int, int>> Ids;

        /// <summary>
        /// Returns the Ids pairs as two-element arrays of {original, new}. The list is empty when
        /// no import has filled Ids.
        /// </summary>
        public static List<int[]> MappedIds()
        {
            List<int[]> retVal = new List<int[]>();
            if (Ids != null && Ids.Count > 0)
            {
                foreach (KeyValuePair<int, int> knv in Ids)
                {
                    retVal.Add(new int[] { knv.Key, knv.Value });
                }
            }
            return retVal;
        }

        /// <summary>
        /// Maps an original template id to its new one. When Ids is null or empty the input comes
        /// back unchanged. If Ids has entries but none for the id, the default pair makes the
        /// result 0; for example, MergedId(7) with only (5, 42) present returns 0.
        /// </summary>
        public static int MergedId(int pOldId)
        {
            if (Ids == null || Ids.Count <= 0) return pOldId;
            // FirstOrDefault on KeyValuePair never returns null, so a missing key shows up as
            // Value 0 rather than as an exception.
            return Ids.Where(x => x.Key == pOldId).FirstOrDefault().Value;
        }

        /// <summary>
        /// Templates saved during the current ImportModelCashTemplate call; their formulas are
        /// validated once every row has been processed.
        /// </summary>
        private static ObservableCollection<ModelCashTemplateStruc> _models;
        /// <summary>
        /// Runs formula validation on each collected template in the order they were saved.
        /// </summary>
        private static void ValidateCashFormulas(ObservableCollection<ModelCashTemplateStruc> models)
        {
            for (int i = 0; i < models.Count; i++) ValidateFormulas(models[i]);
        }

        /// <summary>
        /// Copies a fiscal model into a template record. The formula list is shared by reference,
        /// not copied.
        /// </summary>
        private static ModelCashTemplateStruc ModelCashTemplateFromFiscalModelsStruc(FiscalModelsStruc mcs)
        {
            var retval =
                new ModelCashTemplateStruc
                {
                    Abbr = mcs.Abbr,
                    DoNotDelete = mcs.DoNotDelete,
                    Label = mcs.Label,
                    ModelCashTemplateId = mcs.ModelCashTemplateId,
                    NodeLevel = mcs.NodeLevel,
                    Notes = mcs.Notes,
                    Status = mcs.Status,
                    parentId = mcs.ParentId,
                    FormulaList = mcs.FormulaList
                };
            // Looks for a pair whose key is the negated template id and uses its value as the new
            // id when one exists. The key comparison tells a real match apart from the default
            // pair that FirstOrDefault returns.
            var temp = Ids.FirstOrDefault(x =>
                x.Key
                == (retval.ModelCashTemplateId *
                    -1));
            if (temp.Key == retval.ModelCashTemplateId * -1)
                retval.ModelCashTemplateId = temp.Value;
            // The parent id gets the same lookup and replacement as the template id above.
            temp = Ids.FirstOrDefault(x => x.Key == (retval.parentId * -1));
            if (temp.Key == retval.parentId * -1)
                retval.parentId = temp.Value;
            return retval;
        }

        /// <summary>
        /// Imports every template row of wt. For each new template it saves the model, records the
        /// id mapping, and then pulls in the pools, tranches, static variables, decks, formulas and
        /// products that refer to the original id. Any failure is passed on to the caller.
        /// </summary>
        private static void ImportModelCashTemplate(WorkTableCl wt, IEnumerable<ImportTable> tables, bool newModels, bool fromMerge = false)

        {
            if (tables == null) return;
            // Copies the tables into a list once, so the per-template helpers do not enumerate the
            // caller's sequence again.
            List<ImportTable> lit = (tables as ImportTable[] ?? tables.ToArray()).ToList();
            // Ids and _models are recreated on every call. With more than one ModelCashTemplate
            // table, only the mappings of the last table remain after ReadTables.
            _models = new ObservableCollection<ModelCashTemplateStruc>();
            Ids = new ObservableCollection<KeyValuePair<int, int>>();
            try
            {
                for (var j = 0; j < wt.workTable.Rows.Count; j++)
                {
                    var row = wt.workTable.Rows[j];
                    var mcs = ModelCashTemplatefromRow(row);
                    // FirstLevel is optional; when the column is missing, idx is -1 and the reuse
                    // check below is skipped.
                    var idx = row.Table.Columns.IndexOf(row.Table.Columns["FirstLevel"]);
                    // All existing fiscal models are fetched again for every row, so models saved
                    // for earlier rows are visible to the label check.
                    var bl = FiscalModelsClass.FiscalModelsClassInstance.getAll();
                    // A first-level row whose label matches an existing model (trimmed,
                    // case-insensitive) with a positive id is not created again. Its original id
                    // is mapped to the existing model, and nothing else is imported for that row.
                    if (idx > -1 && (bool)row.ItemArray[idx])
                    {
                        var fms = bl.FirstOrDefault(x => x.Label.Trim().ToUpper() == mcs.Label.Trim().ToUpper());
                        if (fms != null && fms.ModelCashTemplateId > 0)
                        {
                            Ids.Add(new KeyValuePair<int, int>(mcs.ModelCashTemplateId * -1, fms.ModelCashTemplateId));
                            continue;
                        }

                    }
                    // oldId is the negated file id. It is the key used to find this template's
                    // rows in the other work tables, whose ids are negated in the same way.
                    var oldId = mcs.ModelCashTemplateId;
                    // After negation, a parent of 0 or 1 is treated as "no parent", so the model
                    // is stored at top level with ParentId 0.
                    if (mcs.ParentId == 0 || mcs.ParentId == 1)
                    {
                        mcs.ParentId = 0;
                        mcs = GetUniquelabel(mcs);
                    }
                    else
                    {

                        // A parent that appeared earlier in the file is resolved through Ids. This
                        // works only when the parent row comes before the child row in the table.
                        var tempIds = Ids.FirstOrDefault(x => x.Key == (mcs.ParentId * -1));
                        if (tempIds.Key == mcs.ParentId * -1)
                        {
                            mcs.ParentId = tempIds.Value;
                            mcs = GetUniquelabel(mcs);
                        }
                        else
                        {
                            var mctId = 0;
                            if (fromMerge)
                            {
                                // In a merge, a parent not yet in Ids is searched in the merge
                                // table: column 1 holds the file parent id and column 0 holds the
                                // id to use. If no row matches, mctId stays 0.
                                WorkTableCl merge = new WorkTableCl("PhdMerge.TempMerge_ModelFiscal");
                                merge.ReadWorkTable();
                                mctId = merge.workTable.Rows.Cast<DataRow>().Where(drm => (Int32)drm[1] == Math.Abs(mcs.ParentId)).Select(drm => (Int32)drm[0]).FirstOrDefault();
                                if (mctId > 0)
                                {
                                    mcs.ParentId = mctId;
                                    mcs = Import.GetUniquelabel(mcs);
                                }
                            }
                            // A model whose parent cannot be resolved stops the whole import.
                            // ReadTables still drops the work tables afterwards.
                            if (mctId <= 0)
                                throw new ApplicationException("New Parent Id wasn't found for Model " + mcs.Label);
                        }
                    }
                    FiscalModelsClass.FiscalModelsClassInstance.WorkList.Add(mcs);
                    // The record returned by setById supplies the new id that the mapping and all
                    // dependent records use from here on.
                    mcs = FiscalModelsClass.FiscalModelsClassInstance.setById(mcs);
                    var tempId = mcs.ModelCashTemplateId;
                    Ids.Add(new KeyValuePair<int, int>(oldId * -1, tempId));
                    // The template copy is built after the model is saved, so it carries the new
                    // id and the resolved parent.
                    var template = ModelCashTemplateFromFiscalModelsStruc(mcs);
                    // Pools and tranches are matched on the negated file id and re-pointed at the
                    // new template id.
                    AddBalancePools(oldId, tempId, lit);
                    AddTranches(oldId, tempId, lit);
                    var mcts = new MCTemplateStaticVarStruc { ModelCashTemplate = template, Status = RecordStatus.Clean };
                    // Collects this template's static variables and model decks and rebuilds
                    // _statVariableId for them. The corp static-variable data is refreshed right
                    // after.
                    FillStaticVariableList(mcts, oldId);
                    CaseEco.Instance.UpdateCorpStaticVariable();
                    // Formulas are attached to template.FormulaList before the template is saved,
                    // and are reattached to the saved record below.
                    FillFormulaList(template, oldId);
                    // A static-variable set is stored only when at least one variable was found
                    // for this template.
                    if (mcts.StaticVariableList.Any())
                    {
                        MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList.Add(mcts);
                        MCTStaticVariablesClass.MCTStaticVariablesClassInstance.setById(mcts);
                    }

                    CaseEco.Instance.UpdateCorpProduct();
                    // setById returns a separate record, so the freshly built formula list is
                    // copied onto it before it is queued for validation.
                    mcts.ModelCashTemplate = ModelCashTemplateClass.ModelCashTemplateClassInstance.setById(template);
                    mcts.ModelCashTemplate.FormulaList = template.FormulaList;
                    _models.Add(mcts.ModelCashTemplate);
                    CaseEco.Instance.UpdateCashTemplate(template, ActionType.Add);
                }
                // Validation runs only after every row has been saved, so formulas are checked
                // against the complete set of imported templates and products.
                ValidateCashFormulas(_models);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Imports the forms of every template row in wt. It has to run after
        /// ImportModelCashTemplate so that Ids holds the new ids.
        /// </summary>
        private static void ImportForms(WorkTableCl wt, IEnumerable<ImportTable> tables, bool newModels)
        {
            if (tables == null) return;
            List<ImportTable> lit = (tables as ImportTable[] ?? tables.ToArray()).ToList();
            try
            {
                for (var j = 0; j < wt.workTable.Rows.Count; j++)
                {
                    var row = wt.workTable.Rows[j];
                    var mcs = ModelCashTemplatefromRow(row);
                    var oldId = mcs.ModelCashTemplateId;
                    // When no mapping exists, temp is the default pair and temp.Value is 0.
                    var temp = Ids.FirstOrDefault(x => x.Key == oldId * -1);
                    // With newModels set, forms are imported for every row, and an unmapped
                    // template passes 0 as its new id.
                    if (newModels || temp.Key == (oldId * -1))
                        AddForms(oldId, temp.Value, lit);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Imports every tranche row of every Tranche table that belongs to oldId.
        /// </summary>
        private static void AddTranches(int oldId, int newId, IEnumerable<ImportTable> tables)
        {
            if (tables == null) return;
            foreach (ImportTable it in tables.ToList().Where(x => x.TableType == TableType.Tranche))
                ImportTranche(oldId, newId, it.WorkTable);
        }

        /// <summary>
        /// Imports balance pool rows from every BalancePool table, which includes the depreciation
        /// tables because of GetTableType. Unlike its siblings this method does not check tables
        /// for null.
        /// </summary>
        private static void AddBalancePools(int oldId, int newId, IEnumerable<ImportTable> tables)
        {
            foreach (ImportTable it in tables.Where(x => x.TableType == TableType.BalancePool))
                ImportBalancePool(oldId, newId, it.WorkTable);
        }

        /// <summary>
        /// Imports the form rows that belong to oldId from every Form table.
        /// </summary>
        private static void AddForms(int oldId, int newId, IEnumerable<ImportTable> tables)
        {
            if (tables == null) return;
            foreach (ImportTable it in tables.ToList().Where(x => x.TableType == TableType.Form))
                ImportForm(oldId, newId, it.WorkTable);
        }

        /// <summary>
        /// Copies the matching tranches, including their segments built by ModelTranchefromRow,
        /// onto the new template. Rows for other templates are skipped.
        /// </summary>
        private static void ImportTranche(int oldId, int newId, WorkTableCl workTable)
        {
            foreach (var row in workTable.workTable.Rows)
            {
                var tr = ModelTranchefromRow((DataRow)row);
                if (tr.ModelCashTemplateId != oldId) continue;
                tr.ModelCashTemplateId = newId;
                ModelTrancheClass.ModelTrancheClassInstance.WorkList.Add(tr);
                CaseEco.Instance.UpdateTemplateTranches(tr, ActionType.Add);
            }

            // setAll runs once after the loop, so all tranches added to WorkList are stored
            // together.
            ModelTrancheClass.ModelTrancheClassInstance.setAll();
        }

        /// <summary>
        /// Moves each form that belongs to oldId onto newId. Matching uses the Description column,
        /// which holds the original template id as text. Imported rows are removed so that later
        /// templates do not see them again.
        /// </summary>
        private static void ImportForm(int oldId, int newId, WorkTableCl workTable)
        {
            for (int i = 0; i <= workTable.workTable.Rows.Count - 1; i++)
            {
                // Repeats the loop bounds, so a row index outside the table after a removal ends
                // the loop.
                if (i < 0 || i > workTable.workTable.Rows.Count - 1)
                    break;
                DataRow row = workTable.workTable.Rows[i];

                var tr = FormfromRow(row);
                // A Description that is not a number parses as 0. After negation it is compared
                // with oldId; for example "5" becomes -5 and matches template oldId -5.
                int.TryParse(tr.Description, out var id);
                id *= -1;
                if (id != oldId)
                    continue;
                // Rewrites the template ids inside the form XAML before the static-variable ids
                // are remapped.
                UpdateTemplateId(oldId, newId, tr);
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(tr.FormXaml);
                // Each entry in _statVariableId replaces the first XAML element that holds its
                // original static-variable id. At this point the dictionary holds the mappings
                // filled for the last template that ImportModelCashTemplate processed.
                foreach (var pair in _statVariableId.Keys)
                {
                    int temp = 0;
                    if (_statVariableId.TryGetValue(pair, out temp))
                    {
                        XmlElement xel = StaticVariableIdElement(xdoc.ChildNodes, pair);
                        if (xel != null)
                            xel.InnerText = temp.ToString(CultureInfo.InvariantCulture);
                    }
                }
                // The rewritten XAML, the new template id and a Description set to the new id are
                // stored, and the form is saved at once with setAll.
                tr.FormXaml = xdoc.OuterXml;
                tr.Description = newId.ToString(CultureInfo.InvariantCulture);
                tr.ModelCashTemplateId = newId;
                ViewFormsClass.ViewFormsClassInstance.WorkList.Add(tr);
                ViewFormsClass.ViewFormsClassInstance.setAll();
                // Removing the row shifts the following rows up, so i is stepped back to visit the
                // row that moved into this position.
                workTable.workTable.Rows.Remove(row);
                i--;
            }
        }

        /// <summary>
        /// Replaces every FiscalFormEx.ModelTemplateId value equal to the original id with newId.
        /// Example: oldId -5 and newId 42 turn each "5" into "42".
        /// </summary>
        private static void UpdateTemplateId(int oldId, int newId, ViewFormsStruc tr)
        {
            XmlDocument xdoc = new XmlDocument();
            XmlElement curNode = null;
            xdoc.LoadXml(tr.FormXaml);
            XmlElement xel;
            do
            {
                xel = GetTemplateIdElement(xdoc.ChildNodes, oldId);
                // The search restarts from the root after each replacement. Stopping when the
                // first replaced element is found again ends the loop even if newId writes back
                // the same text.
                if (xel == null || xel == curNode)
                    break;
                xel.InnerText = newId.ToString(CultureInfo.InvariantCulture);
                if (curNode == null)
                    curNode = xel;
            } while (true);
            tr.FormXaml = xdoc.OuterXml;
        }

        /// <summary>
        /// Depth-first search for the first StaticVarEx.CorpStaticVariableId child element whose
        /// text equals id. Returns null when none exists.
        /// </summary>
        private static XmlElement StaticVariableIdElement(XmlNodeList childNodes, int id)
        {
            XmlElement retVal = null;
            foreach (var item in childNodes)
            {
                if (item is not XmlElement root) continue;
                // The indexer returns only the first child element with this qualified name.
                var xType = root["privara:StaticVarEx.CorpStaticVariableId"];
                if (xType != null && xType.InnerText != id.ToString(CultureInfo.InvariantCulture))
                    xType = null;
                if (xType == null && root.HasChildNodes)
                    xType = StaticVariableIdElement(root.ChildNodes, id);
                if (xType == null) continue;
                retVal = xType;
                break;
            }

            return retVal;
        }

        /// <summary>
        /// Depth-first search for the first FiscalFormEx.ModelTemplateId element whose text equals
        /// the negated id, which is the original positive template id.
        /// </summary>
        private static XmlElement GetTemplateIdElement(XmlNodeList childNodes, int id)
        {
            XmlElement retVal = null;
            foreach (var item in childNodes)
            {
                if (item is not XmlElement root) continue;
                var xType = root["privara:FiscalFormEx.ModelTemplateId"];
                // A child element whose text does not match is ignored, and the search continues
                // in this element's descendants.
                if (xType != null)
                    if (xType.InnerText != (id * (-1)).ToString(CultureInfo.InvariantCulture))
                        xType = null;
         
                if (xType == null && root.HasChildNodes)
                    xType = GetTemplateIdElement(root.ChildNodes, id);
                if (xType == null) continue;
                retVal = xType;
                break;
            }

            return retVal;
        }

        /// <summary>
        /// Re-points the balance pools of oldId to newId, queues them and reports each one to
        /// CaseEco. All of them are stored in one setAll call after the loop.
        /// </summary>
        private static void ImportBalancePool(int oldId, int newId, WorkTableCl workTable)
        {
            foreach (var row in workTable.workTable.Rows)
            {
                var bp = BalancePoolfromRow((DataRow)row);
                if (bp.ModelCashTemplateId != oldId) continue;
                bp.ModelCashTemplateId = newId;
                ModelBalancePoolClass.ModelBalancePoolClassInstance.WorkList.Add(bp);
                CaseEco.Instance.UpdateTemplatePools(bp, ActionType.Add);
            }

            ModelBalancePoolClass.ModelBalancePoolClassInstance.setAll();
        }

        /// <summary>
        /// Adds to mcs.FormulaList every cash formula row whose negated template id equals oldId.
        /// It reads the static Tables, not the ImportModelCashTemplate argument.
        /// </summary>
        private static void FillFormulaList(ModelCashTemplateStruc mcs, int oldId)
        {
            foreach (var it in Tables.ToList().Where(x => x.TableType == TableType.CashFormula))
            {
                foreach (var row in it.WorkTable.workTable.Rows)
                {
                    var cff = ModelCashFormulafromRow((DataRow)row);
                    if (cff.ModelCashTemplateId != oldId) continue;
                    cff.ModelCashTemplateId = mcs.ModelCashTemplateId;
                    // The formula text is kept aside because setById returns a different record.
                    // The imported text is put back on that record, and it is marked Change for
                    // validation.
                    var tempFormula = cff.Formula;
                    cff = ModelCashFormulaClass.ModelCashFormulaClassInstance.setById(cff);
                    cff.Formula = tempFormula;
                    cff.Status = RecordStatus.Change;
                    mcs.FormulaList.Add(cff);
                }
            }
        }

        /// <summary>
        /// Builds the template's static-variable list from every TemplateStaticVariable table. Each
        /// matching row is removed after it is read, so it is used only once.
        /// </summary>
        private static void FillStaticVariableList(MCTemplateStaticVarStruc mcs, int oldId)
        {
            var tables = Tables.ToList().Where(x => x.TableType == TableType.TemplateStaticVariable).ToList();
            if (mcs.StaticVariableList == null)
                mcs.StaticVariableList = new phdBaseListCl<StaticVarDeckStruc>();
            // A new dictionary per template, so only this template's static-variable id mappings
            // are kept.
            _statVariableId = new Dictionary<int, int>();
            foreach (var it in tables)
            {
                // Column 7 holds the template id of the row and is compared after negation.
                // Select() returns a copy of the rows, which is why removing rows inside the loop
                // is allowed.
                foreach (DataRow row in it.WorkTable.workTable.Select().Where(x => ((int)x.ItemArray[7] * -1) == oldId))
                {
                    if (((int)row.ItemArray[7] * -1) != oldId)
                        continue;
                    var svds = StaticVariablefromRow(row);
                    // A variable whose label is already in the list is not added again, but its
                    // row is still consumed and its id mapping was already recorded.
                    if (!mcs.StaticVariableList.Any(x => x.CorpStaticVariable.Label == svds.CorpStaticVariable.Label))
                        mcs.StaticVariableList.Add(svds);
                    it.WorkTable.workTable.Rows.Remove(row);
                }
            }
        }

        /// <summary>
        /// Builds a static variable entry whose corp variable is resolved or created in the current
        /// data. Its model deck is taken from the ModelDeck tables when the row has a ModelDeckId
        /// column.
        /// </summary>
        private static StaticVarDeckStruc StaticVariablefromRow(DataRow x)
        {
            if (x == null) throw new InvalidOperationException();
            var retVal = new StaticVarDeckStruc
            {
                Status = RecordStatus.Clean,
                CorpStaticVariable = GetCorpStaticVariablefromRow(x),
                FromImport = true

            };
            for (var i = 0; i < x.Table.Columns.Count; i++)
            {
                var c = x.Table.Columns[i];
                var o = x.ItemArray[i];
                if (CompareOrdinal(c.ColumnName, "ModelDeckId") != 0) continue;
                // The deck id is negated before the lookup to follow the same convention as the
                // other parsed ids; GetModelDeck negates it back to match the raw row value.
                retVal.ModelDeck = GetModelDeck((int)o * -1);
                break;
            }
            return retVal;
        }

        /// <summary>
        /// Reads a corp static variable from a row, then reuses an existing variable with the same
        /// label or creates a new one. The cells must hold non-null values of the cast types, since
        /// a DBNull makes the cast throw.
        /// </summary>
        private static CorpStaticVariableStruc GetCorpStaticVariablefromRow(DataRow x)
        {
            if (x == null) throw new InvalidOperationException();
            var origId = 0;
            var retVal = new CorpStaticVariableStruc
            {
                Status = RecordStatus.Clean,
                CorpStaticVariableId = -1
            };
            for (var i = 0; i < x.Table.Columns.Count; i++)
            {
                var c = x.Table.Columns[i];
                var o = x.ItemArray[i];
                if (CompareOrdinal(c.ColumnName, "CorpStaticVariableId") == 0)
                    origId = (int)o;
                if (CompareOrdinal(c.ColumnName, "IsCaseOverride") == 0)
                    retVal.IsCaseOverride = (bool)o;
                if (CompareOrdinal(c.ColumnName, "IsCashFormula") == 0)
                    retVal.IsCashFormula = (bool)o;
                if (CompareOrdinal(c.ColumnName, "Label") == 0)
                    retVal.Label = ((string)o).Trim();
                if (CompareOrdinal(c.ColumnName, "TypeOf") == 0)
                    retVal.TypeOf = (StaticVarTypeEnum)o;
                if (CompareOrdinal(c.ColumnName, "CanOverride") == 0)
                    retVal.CanOverride = (bool)o;
            }
            // An existing variable keeps its stored id. The mapping from the file id is recorded
            // only when the two ids differ.
            var list = CorpStaticVarClass.CorpStaticVarClassInstance.getByLabel(retVal);
            if (list.Any())
            {
                retVal.CorpStaticVariableId = list.First().CorpStaticVariableId;
                retVal.Status = RecordStatus.Insert;
                if(origId != retVal.CorpStaticVariableId)
                    _statVariableId.Add(origId, retVal.CorpStaticVariableId);
            }
            else
            {
                // A new variable starts with id -1 and gets its real id from setById. That id is
                // always recorded so forms can be rewritten to use it.
                CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.Add(retVal);
                retVal = CorpStaticVarClass.CorpStaticVarClassInstance.setById(retVal);
                _statVariableId.Add(origId, retVal.CorpStaticVariableId);
            }
            return retVal;
        }

        /// <summary>
        /// Finds the deck whose negated ModelDeckId equals i, removes its row and returns it, so a
        /// deck is handed out only once. Returns null when no ModelDeck table has a match.
        /// </summary>
        private static ModelDeckEditorStruc GetModelDeck(int i)
        {
            foreach(var item in Tables.Where(x => x.TableType == TableType.ModelDeck).ToList())
            {
                var ModelDeckIdColumn = -1;
                for (var j = 0; j < item.WorkTable.workTable.Columns.Count; j++)
                {
                    if(CompareOrdinal(item.WorkTable.workTable.Columns[j].ColumnName, "ModelDeckId") == 0)
                    {
                        ModelDeckIdColumn = j;
                        break;
                    }
                }
                var svds = item.WorkTable.workTable.Select();
                IEnumerable<DataRow> rows;
                // Without a ModelDeckId column every row is parsed, and the id comparison below
                // decides which row matches.
                if (ModelDeckIdColumn > -1)
                    rows = svds.Where(x => ((int)x.ItemArray[ModelDeckIdColumn] == (i * -1)));
                else
                    rows = svds;
                foreach (DataRow row in rows)
                {
                    ModelDeckEditorStruc retVal = ModelDeckfromRow(row);
                    // The match is confirmed on the parsed, negated id, which also covers tables
                    // read without the column filter.
                    if (retVal.ModelDeckId == i)
                    {
                        item.WorkTable.workTable.Rows.Remove(row);
                        return retVal;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first link date whose negated id equals i. When none is found the result has
        /// LinkType None, which is also the default start date of a deck.
        /// </summary>
        private static CorpLinkDateStruc GetLinkDate(int i)
        {
            foreach (var item in Tables.Where(x => x.TableType == TableType.LinkDate).ToList())
            {
                foreach (var row in item.WorkTable.workTable.Rows)
                {
                    CorpLinkDateCl retVal = LinkDatefromRow((DataRow)row);
                    if(retVal.LinkDateId == i)
                        return (CorpLinkDateStruc)retVal;
                    
                }

            }
            return new CorpLinkDateStruc(){LinkType = Link_DatesEnum.None};
        }

        /// <summary>
        /// Builds a link date from a row, negating its id like the other parsed ids and trimming
        /// the label texts.
        /// </summary>
        private static CorpLinkDateCl LinkDatefromRow(DataRow x)
        {
            if (x == null) throw new InvalidOperationException();
            CorpLinkDateStruc retVal = new()
            {
                Status = RecordStatus.Clean,
            };
            for (var i = 0; i < x.Table.Columns.Count; i++)
            {
                var c = x.Table.Columns[i];
                var o = x.ItemArray[i];
                if (CompareOrdinal(c.ColumnName, "LinkDateId") == 0)
                    retVal.LinkDateId = (int)o * -1;
                if (CompareOrdinal(c.ColumnName, "CaseCaseId") == 0)
                    retVal.CaseCaseId = (int)o;
                if (CompareOrdinal(c.ColumnName, "CumVal") == 0)
                    retVal.CumVal = (double)o;
                if (CompareOrdinal(c.ColumnName, "LinkDateTime") == 0)
                    retVal.LinkDate = (DateTime)o;
                if (CompareOrdinal(c.ColumnName, "LinkSegment") == 0)
                    retVal.LinkSegment = (int)o;
                if (CompareOrdinal(c.ColumnName, "Offset") == 0)
                    retVal.Offset = (int)o;
                if (CompareOrdinal(c.ColumnName, "LinkType") == 0)
                    retVal.LinkType = (Link_DatesEnum)o;
                if (CompareOrdinal(c.ColumnName, "ProductId") == 0)
                    retVal.ProductId = (int)o;
                if (CompareOrdinal(c.ColumnName, "ProductLabel") == 0)
                    retVal.ProductLabel = ((string)o).Trim(); 
                if (CompareOrdinal(c.ColumnName, "TypeLabel") == 0)
                    retVal.TypeLabel = ((string)o).Trim();
            }
            return (CorpLinkDateCl)retVal;
        }

        /// <summary>
        /// Builds a cash formula from a row. It creates any product named by the row that does not
        /// exist yet, so parsing can add products. Columns are applied in table order, so a later
        /// column can overwrite values set by an earlier one.
        /// </summary>
        private static ModelCashFormulaStruc ModelCashFormulafromRow(DataRow x)
        {
            if (x == null) throw new InvalidOperationException();
            var retVal = new ModelCashFormulaStruc
            {
                Status = RecordStatus.Clean,
                XMLForm = Empty,
                BinForm = new byte[0]
            };
            for (var i = 0; i < x.Table.Columns.Count; i++)
            {
                var c = x.Table.Columns[i];
                var o = x.ItemArray[i];

                // The formula label doubles as a product label. An unknown product is created as
                // Non_Gas and its new id becomes CorpProductId.
                if (CompareOrdinal(c.ColumnName, "Label") == 0)
                {
                    retVal.Label = ((string)o).Trim();
                    retVal.ProdcutLabel = retVal.Label;
                    var idx = ProductsFunc.ProductId(retVal.ProdcutLabel);
                    if (idx < 0)
                    {
                        var prd = new CorpProductStruc
                        {
                            CorpProductId = -1,
                            Note = Empty,
                            Label = retVal.ProdcutLabel,
                            TypeOf = Product_TypesEnum.Non_Gas,
                            Status = RecordStatus.Clean,
                            TypeOfLabel = Empty
                        };
                        // setById runs before the product is added to WorkList, and the returned
                        // record supplies the id.
                        prd = CorpProductClass.CorpProductClassInstance.setById(prd);
                        CorpProductClass.CorpProductClassInstance.WorkList.Add(prd);
                        idx = prd.CorpProductId;
                    }

                    retVal.CorpProductId = idx;
                }
                if (CompareOrdinal(c.ColumnName, "ModelCashTemplateId") == 0)
                    retVal.ModelCashTemplateId = (int)o * -1;
                if (CompareOrdinal(c.ColumnName, "ModelCashFormulaId") == 0)
                    retVal.ModelCashFormulaId = (int)o * -1;
                if (CompareOrdinal(c.ColumnName, "AffectEcl") == 0)
                    retVal.AffectEcl = (bool)o;
                if (CompareOrdinal(c.ColumnName, "AnnualSum") == 0)
                    retVal.AnnualSum = (bool)o;
                if (CompareOrdinal(c.ColumnName, "BinForm") == 0)
                    retVal.BinForm = (byte[])o;
                if (CompareOrdinal(c.ColumnName, "ConvertCurrency") == 0)
                    retVal.ConvertCurrency = (bool)o;
                if (CompareOrdinal(c.ColumnName, "Description") == 0)
                    retVal.Description = ((string)o).Trim();
                if (CompareOrdinal(c.ColumnName, "Formula") == 0)
                    retVal.Formula = ((string)o).Trim();
                if (CompareOrdinal(c.ColumnName, "InterestType") == 0)
                    retVal.InterestType = (int)o;
                if (CompareOrdinal(c.ColumnName, "IsDisabled") == 0)
                    retVal.IsDisabled = (bool)o;

                // "REFERENCE" and "INVESTMENT" (any case) map to the fixed CorpProductCl ids. Any
                // other label is looked up, and a Non_Gas product is created when it is not found.
                if (CompareOrdinal(c.ColumnName, "ReportProductLabel") == 0)
                {
                    retVal.ProdcutLabel = ((string)o).Trim();
                    if (retVal.ProdcutLabel.ToUpper() == "REFERENCE")
                    {
                        retVal.ReportProduct = CorpProductCl.ReferenceId;
                    }
                    else if (retVal.ProdcutLabel.ToUpper() == "INVESTMENT")
                    {
                        retVal.ReportProduct = CorpProductCl.InvestmentId;
                    }
                    else
                    {
                        var idx = ProductsFunc.ProductId(retVal.ProdcutLabel);
                        if (idx < 0)
                        {
                            var prd = new CorpProductStruc
                            {
                                CorpProductId = -1,
                                Note = Empty,
                                Label = retVal.ProdcutLabel,
                                TypeOf = Product_TypesEnum.Non_Gas,
                                Status = RecordStatus.Clean,
                                TypeOfLabel = Empty
                            };
                            prd = CorpProductClass.CorpProductClassInstance.setById(prd);
                            CorpProductClass.CorpProductClassInstance.WorkList.Add(prd);
                            idx = prd.CorpProductId;
                        }

                        retVal.ReportProduct = idx;
                    }
                }

                // A stream label that is empty or equal to "Reference" leaves the stream
                // unchanged. An unknown stream, one whose id is 0 or less, sets the report target
                // back to the Reference product with stream 0.
                if (CompareOrdinal(c.ColumnName, "ReportStreamLabel") == 0 && !IsNullOrEmpty(((string)o).Trim()) && Compare(((string)o).Trim(), "Reference",StringComparison.CurrentCultureIgnoreCase) != 0)
                {
                    retVal.ReportStream = CorpStreamViewModel.GetByLabel(((string)o).Trim()).StreamId;
                    if (retVal.ReportStream <= 0)
                    {
                        retVal.ReportStream = 0;
                        retVal.ProdcutLabel = "Reference";
                        retVal.ReportProduct = CorpProductCl.ReferenceId;
                    }
                }
                if (CompareOrdinal(c.ColumnName, "SumAcrossCases") == 0)
                    retVal.SumAcrossCases = (bool)o;
                if (CompareOrdinal(c.ColumnName, "XMLForm") == 0)
                    retVal.XMLForm = ((string)o).Trim();
            }

            return retVal;
        }

        /// <summary>
        /// Reads a fiscal model from a template row. Ids are negated: a file id 5 with parent 3
        /// becomes ModelCashTemplateId -5 and ParentId -3.
        /// </summary>
        private static FiscalModelsStruc ModelCashTemplatefromRow(DataRow x)
        {
            if (x == null) throw new InvalidOperationException();
            var retVal = new FiscalModelsStruc
            {
                Notes = Empty,
                Status = RecordStatus.Clean
            };
            for (var i = 0; i < x.Table.Columns.Count; i++)
            {
                var c = x.Table.Columns[i];
                var o = x.ItemArray[i];

                if (CompareOrdinal(c.ColumnName, "ModelCashTemplateId") == 0)
                    retVal.ModelCashTemplateId = (int)o * -1;
                if (CompareOrdinal(c.ColumnName, "Label") == 0)
                    retVal.Label = ((string)o).Trim();
                if (CompareOrdinal(c.ColumnName, "ParentId") == 0)
                    retVal.ParentId = (int)o * -1;
                if (CompareOrdinal(c.ColumnName, "Abbr") == 0)
                    retVal.Abbr = ((string)o).Trim();
                // The IsPublished column fills InUse.
                if (CompareOrdinal(c.ColumnName, "IsPublished") == 0)
                    retVal.InUse = (bool)o;
                if (CompareOrdinal(c.ColumnName, "DoNotDelete") == 0)
                    retVal.DoNotDelete = (bool)o;
                if (CompareOrdinal(c.ColumnName, "Note") == 0)
                    retVal.Notes = ((string)o).Trim();
            }

            return retVal;
        }

        /// <summary>
        /// Builds a model deck from a row, resolving its product and qualifier type by label (0
        /// when not found) and its start date from the LinkDate tables. It also collects the deck's
        /// segments.
        /// </summary>
        private static ModelDeckEditorStruc ModelDeckfromRow(DataRow x)
        {
            if (x == null) throw new InvalidOperationException();
            var retVal = new ModelDeckEditorStruc
            {
                Status = RecordStatus.Clean,
                ProductLabel = Empty,
                DeckTypeLabel = Empty,
                QualifierTypeLabel = Empty,
                StartDate = new CorpLinkDateStruc(){LinkType = Link_DatesEnum.None}
            };
            for (var i = 0; i < x.Table.Columns.Count; i++)
            {
                var c = x.Table.Columns[i];
                var o = x.ItemArray[i];
                if (CompareOrdinal(c.ColumnName, "ModelDeckId") == 0)
                    retVal.ModelDeckId = (int)o * -1;
                if (CompareOrdinal(c.ColumnName, "Action") == 0)
                    retVal.Action = (Deck_ActionsEnum)o;
                if (CompareOrdinal(c.ColumnName, "CapValue") == 0)
                    retVal.CapValue = (double)o;
                if (CompareOrdinal(c.ColumnName, "DeckTypeLabel") == 0)
                    retVal.DeckTypeLabel = ((string)o).Trim();
                if (CompareOrdinal(c.ColumnName, "DoNotApplyCap") == 0)
                    retVal.DoNotApplyCap = (bool)o;

                if (CompareOrdinal(c.ColumnName, "Label") == 0)
                    retVal.Label = ((string)o).Trim();
                if (CompareOrdinal(c.ColumnName, "IsPublished") == 0)
                    retVal.IsPublished = (bool)o;
                if (CompareOrdinal(c.ColumnName, "ProductLabel") == 0)
                {
                    retVal.ProductLabel = ((string)o).Trim();
                    var prList = CorpProductClass.CorpProductClassInstance.getByLabel(new CorpProductStruc
                    {
                        Label = retVal.ProductLabel
                    });
                    retVal.CorpProductId = prList.Any() ? prList.First().CorpProductId : 0;
                }

                if (CompareOrdinal(c.ColumnName, "QualifierTypeLabel") == 0)
                {
                    retVal.QualifierTypeLabel = ((string)o).Trim();
                    var qList = CorpQualifierTypeClass.CorpQualifierTypeClassInstance.getByLabel(new CorpQualifierTypeStruc
                    {
                        Label = retVal.QualifierTypeLabel
                    });
                    retVal.CorpQualifierTypeId = qList.Any() ? qList.First().CorpQualifierTypeId : 0;
                }

                if (CompareOrdinal(c.ColumnName, "LinkDateId") == 0)
                {
                    int id = (int)o;
                    // Only a positive LinkDateId is resolved. It is negated here, and
                    // LinkDatefromRow negates the stored id the same way, so the two match.
                    if (id > 0)
                        retVal.StartDate = GetLinkDate(id * -1);
                }
            }

            // Segments are gathered only after all columns are read, because ModelDeckId must
            // already be set.
            retVal.Segments = GetSegmentList(retVal.ModelDeckId);
            return retVal;
        }

        /// <summary>
        /// Collects and removes every segment row of the given deck from all ModelDeckSegment
        /// tables. Matching works the same way as in GetModelDeck.
        /// </summary>
        private static phdBaseListCl<ModelDeckSegmentEditorStruc> GetSegmentList(int modelDeckId)
        {
            var ret = new phdBaseListCl<ModelDeckSegmentEditorStruc>();
            foreach (var item in Tables.Where(x => x.TableType == TableType.ModelDeckSegment).ToList())
            {
                var ModelDeckIdColumn = -1;
                for (var j = 0; j < item.WorkTable.workTable.Columns.Count; j++)
                {
                    if (CompareOrdinal(item.WorkTable.workTable.Columns[j].ColumnName, "ModelDeckId") == 0)
                    {
                        ModelDeckIdColumn = j;
                        break;
                    }
                }
                var svds = item.WorkTable.workTable.Select();
                IEnumerable<DataRow> rows;
                if (ModelDeckIdColumn > -1)
                    rows = svds.Where(x => ((int)x.ItemArray[ModelDeckIdColumn] == (modelDeckId * -1)));
                else
                    rows = svds;
                foreach (DataRow row in rows)
                {
                    ModelDeckSegmentEditorStruc retVal = ModelDeckSegmentfromRow(row);
                    if (retVal.ModelDeckId == modelDeckId)
                    {
                        ret.Add(retVal);
                        // Removing from the table is allowed inside the loop because rows comes
                        // from the array returned by Select().
                        item.WorkTable.workTable.Rows.Remove(row);

                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Collects the segments of one tranche, ordered by Sequence. Unlike deck segments, the
        /// rows are left in their tables.
        /// </summary>
        private static phdBaseListCl<ModelTrancheSegmentStruc> GetTrancheSegmentList(int modelTrancheId)
        {
            var ret = new phdBaseListCl<ModelTrancheSegmentStruc>();
            foreach(var item in Tables.Where(x => x.TableType == TableType.TrancheSegment).ToList())
            {
                foreach (var row in item.WorkTable.workTable.Rows)
                {
                    ModelTrancheSegmentStruc retVal = ModelTrancheSegmentfromRow((DataRow)row);
                    if(retVal.ModelTrancheId == modelTrancheId)
                        ret.Add(retVal);

                }
            }
            ret.Sort((x, y) => x.Sequence.CompareTo(y.Sequence));
            return ret;
        }

        /// <summary>
        /// Builds a deck segment; ModelDeckSegmentId stays -1 when the column is missing.
        /// </summary>
        private static ModelDeckSegmentEditorStruc ModelDeckSegmentfromRow(DataRow x)
        {
            if (x == null) throw new InvalidOperationException();
            var retVal = new ModelDeckSegmentEditorStruc { Status = RecordStatus.Clean, ModelDeckSegmentId = -1 };
            for (var i = 0; i < x.Table.Columns.Count; i++)
            {
                var c = x.Table.Columns[i];
                var o = x.ItemArray[i];
                if (CompareOrdinal(c.ColumnName, "ModelDeckId") == 0)
                    retVal.ModelDeckId = (int)o * -1;
                if (CompareOrdinal(c.ColumnName, "ModelDeckSegmentId") == 0)
                    retVal.ModelDeckSegmentId = (int)o * -1;
                if (CompareOrdinal(c.ColumnName, "Length") == 0)
                    retVal.Length = (int)o;
                if (CompareOrdinal(c.ColumnName, "SegmentValue") == 0)
                    retVal.SegmentValue = (double)o;
                if (CompareOrdinal(c.ColumnName, "Sequence") == 0)
                    retVal.Sequence = (int)o;
            }

            return retVal;
        }

        /// <summary>
        /// Builds a balance pool with negated pool and template ids so it can be matched against
        /// oldId.
        /// </summary>
        private static ModelBalancePoolStruc BalancePoolfromRow(DataRow x)
        {
            if (x == null)
                throw new InvalidOperationException();
            var retVal = new ModelBalancePoolStruc { Status = RecordStatus.Clean };
            for (var i = 0; i < x.Table.Columns.Count; i++)
            {
                var c = x.Table.Columns[i];
                var o = x.ItemArray[i];
                if (CompareOrdinal(c.ColumnName, "ModelBalancePoolId") == 0)
                    retVal.ModelBalancePoolId = (int)o * -1;
                if (CompareOrdinal(c.ColumnName, "ModelCashTemplateId") == 0)
                    retVal.ModelCashTemplateId = (int)o * -1;
                if (CompareOrdinal(c.ColumnName, "MonthsPerPeriod") == 0)
                    retVal.MonthsPerPeriod = (int)o;
                if (CompareOrdinal(c.ColumnName, "Label") == 0)
                    retVal.Label = ((string)o).Trim();
                if (CompareOrdinal(c.ColumnName, "NumberOfPeriods") == 0)
                    retVal.NumberOfPeriods = (int)o;
            }

            return retVal;
        }

        /// <summary>
        /// Makes a form label unique among the stored forms, comparing with spaces read as
        /// underscores and ignoring case. Example: "Cash Flow" taken gives "Cash Flow 1"; if that
        /// is taken too, the trailing 1 is dropped and "Cash Flow 2" is tried.
        /// </summary>
        private static string GetUniqueFormlabel(string newLabel)
        {
            newLabel = newLabel.Replace(" ", "_");
            var searching = true;
            var num = 1;
            var formList = ViewFormsClass.ViewFormsClassInstance.getAll().OrderBy(item => item.GroupLabel).ThenBy(item => item.Label).ToList();
            while (searching)
            {
                if (formList.Where(item => String.Equals(item.Label.Trim().Replace(" ", "_"), newLabel.Trim(), StringComparison.CurrentCultureIgnoreCase)).ToList().Any())
                {
                    var labels = newLabel.Split(Convert.ToChar("_"));
                    if (labels.Any())
                    {
                        int aNum;
                        // A numeric last part is treated as an earlier suffix. It is cut off
                        // together with its underscore and replaced by the next number.
                        if (int.TryParse(labels[labels.Count() - 1], out aNum))
                        {
                            num = aNum + 1;
                            var strLeng = newLabel.Length - (labels[labels.Count() - 1].Length + 1);
                            if (strLeng >= 0 && newLabel.Length > strLeng)
                            {
                                newLabel = newLabel.Substring(0, strLeng);
                            }
                        }
                        newLabel = newLabel + "_" + num;
                    }
                    else
                    {
                        newLabel = newLabel + "_" + num;
                    }

                    num = num + 1;
                }
                else
                {
                    searching = false;
                }
            }

            // Underscores become spaces again, including any underscores that were already in the
            // original label.
            return newLabel.Replace("_", " ");
        }

        /// <summary>
        /// Builds a form from a row. Unlike the other row readers, it keeps the ModelCashTemplateId
        /// and Description cells as stored; ImportForm later replaces both.
        /// </summary>
        private static ViewFormsStruc FormfromRow(DataRow x)
        {
            if (x == null)
                throw new InvalidOperationException();
            var retVal = new ViewFormsStruc { Status = RecordStatus.Clean  };
            for (var i = 0; i < x.Table.Columns.Count; i++)
            {
                var c = x.Table.Columns[i];
                var o = x.ItemArray[i];
                if (CompareOrdinal(c.ColumnName, "ViewFormsId") == 0)
                    retVal.FormsXamlId = (int)o * -1;
                if (CompareOrdinal(c.ColumnName, "GroupLabel") == 0)
                    retVal.GroupLabel = ((string)o).Trim();
                // The label is made unique against the stored forms while the row is being read.
                if (CompareOrdinal(c.ColumnName, "Label") == 0)
                    retVal.Label = GetUniqueFormlabel(((string)o).Trim());
                if (CompareOrdinal(c.ColumnName, "Description") == 0)
                    retVal.Description = ((string)o).Trim();
                if (CompareOrdinal(c.ColumnName, "FormXaml") == 0)
                    retVal.FormXaml = ((string)o).Trim();
                if (CompareOrdinal(c.ColumnName, "DoNotDelete") == 0)
                    retVal.DoNotDelete = (bool)o;
                if (CompareOrdinal(c.ColumnName, "FormType") == 0)
                    retVal.FormType = (FormTypeEnum)(int)o;
                if (CompareOrdinal(c.ColumnName, "ModelCashTemplateId") == 0)
                    retVal.ModelCashTemplateId = (int)o;
            }

            return retVal;
        }

        /// <summary>
        /// Builds a tranche with negated ids and attaches its segments, found through the negated
        /// tranche id.
        /// </summary>
        private static ModelTrancheStruc ModelTranchefromRow(DataRow x)
        {
            if (x == null)
                throw new InvalidOperationException();
            var retVal = new ModelTrancheStruc() { Status = RecordStatus.Clean };
            for (var i = 0; i < x.Table.Columns.Count; i++)
            {
                var c = x.Table.Columns[i];
                var o = x.ItemArray[i];
                if (CompareOrdinal(c.ColumnName, "ModelTrancheId") == 0)
                    retVal.ModelTrancheId = (int)o * -1;
                if (CompareOrdinal(c.ColumnName, "ModelCashTemplateId") == 0)
                    retVal.ModelCashTemplateId = (int)o * -1;
                if (CompareOrdinal(c.ColumnName, "Label") == 0)
                    retVal.Label = ((string)o).Trim();
            }
            retVal.TrancheSegments = GetTrancheSegmentList(retVal.ModelTrancheId);
            return retVal;
        }

        /// <summary>
        /// Builds a tranche segment whose negated tranche id matches the one set by
        /// ModelTranchefromRow.
        /// </summary>
        private static ModelTrancheSegmentStruc ModelTrancheSegmentfromRow(DataRow x)
        {
            if (x == null)
                throw new InvalidOperationException();
            var retVal = new ModelTrancheSegmentStruc() { Status = RecordStatus.Clean };
            for (var i = 0; i < x.Table.Columns.Count; i++)
            {
                var c = x.Table.Columns[i];
                var o = x.ItemArray[i];
                if (CompareOrdinal(c.ColumnName, "ModelTrancheSegmentId") == 0)
                    retVal.ModelTrancheSegmentId = (int)o * -1;
                if (CompareOrdinal(c.ColumnName, "ModelTrancheId") == 0)
                    retVal.ModelTrancheId = (int)o * -1;

                if (CompareOrdinal(c.ColumnName, "Sequence") == 0)
                    retVal.Sequence = (int)o;
                if (CompareOrdinal(c.ColumnName, "Threshold") == 0)
                    retVal.Threshold = (double)o;
                if (CompareOrdinal(c.ColumnName, "Value") == 0)
                    retVal.Value = (double)o;
            }

            return retVal;
        }

        /// <summary>
        /// The formula list must actually be a List&lt;ModelCashFormulaStruc&gt;, because it is
        /// cast directly.
        /// </summary>
        private static void ValidateFormulas(ModelCashTemplateStruc cts)
        {
            foreach (var cfs in (List<ModelCashFormulaStruc>)cts.FormulaList)
                ValidateFormula(cfs);
        }

        /// <summary>
        /// A formula that passes validation is stored with status Change. A failing one is not
        /// stored, and only the engine's last error is logged.
        /// </summary>
        private static void ValidateFormula(ModelCashFormulaStruc cfs)
        {
            IModelCashFormula mcf = cfs;
            if (CaseEco.Instance.ValidateCashFormula(ref mcf, out var errorCount))
            {
                cfs.Status = RecordStatus.Change;
                cfs = ModelCashFormulaClass.ModelCashFormulaClassInstance.setById(cfs);

                return;
            }

            // The failure is logged at Info level and the import continues with the next formula.
            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, CaseEco.Instance.LastError, 0, 0, false);
        }

        #endregion

        #region Static Fields

        /// <summary>
        /// The merge source path; OnMergeCompleted deletes it.
        /// </summary>
        protected static string ImportFile;
        /// <summary>
        /// The worker of the most recent ImportTemplate call; each call replaces it.
        /// </summary>
        private static BackgroundWorker _worker;

        #endregion
    }
}
