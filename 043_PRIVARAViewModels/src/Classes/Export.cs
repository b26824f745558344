/*
 * Exports fiscal model templates by copying each template's row and its related data into named
 * work tables, then passing the list of table names and a target path to InExpCashFormulas to
 * write the export file. The related data covers cash formulas, static variables with their decks,
 * segments and link dates, balance pools, tranches with segments, and forms. ExportModel(model,
 * path) runs this on a BackgroundWorker and reports the outcome through the case event manager,
 * while MergeFiscalModels runs it synchronously against a given connection and then re-imports the
 * result through Import. Both paths start with an ExportTables holder that has only the template
 * table; the Add methods create the other tables the first time they have rows, so BuildString
 * lists only tables that were actually created. Each Add method clears its in-memory rows, fills
 * them for one template and bulk inserts, so one holder is reused for every template walked.
 */
using Caliburn.Micro;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.ManageDatabase;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Utilities;
using PRIVARA.Constants;
using Console = System.Console;
using Events = PRIVARA.Common.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace PRIVARA.ViewModels.Classes
{
    /// <summary>
    /// Holds no instance state: the worker and CaseEcoSRC are static, and each export's tables
    /// travel through method parameters.
    /// </summary>
    public class Export
    {
        #region "Variables"
        
        /// <summary>
        /// Holds the worker of the most recent ExportModel(model, path) call; each call replaces it
        /// with a new instance wired to OnTaskDoWork and OnTaskCompleted.
        /// </summary>
        private static BackgroundWorker _worker;
        /// <summary>
        /// Cleared in OnTaskCompleted once a background export finishes, whether it succeeded or
        /// failed.
        /// </summary>
        public static CaseEco CaseEcoSRC;
        #endregion

        #region Methods

        /// <summary>
        /// Argument for a background export started from one model tree; OnTaskDoWork falls back to
        /// this type when the argument is not ExportArguments, and exports without a connection.
        /// </summary>
        public struct WorkerArguments
        {
            public FiscalModelsCl Model;
            public ExportTables Tables;
        }

        /// <summary>
        /// Argument for a background export over every fiscal model reachable through Ado;
        /// OnTaskDoWork tests for this type first and passes Ado on to every table and lookup.
        /// </summary>
        public struct ExportArguments
        {
            public IPhdAdo Ado;
            public ExportTables Tables;
        }

        /// <summary>
        /// Export the model and tables (export button)
        /// </summary>
        /// <param name="pModel"></param>
        /// <param name="path"></param>
        public static void ExportModel(FiscalModelsCl pModel, string path)
        {
            // Only the template table exists at this point; the other tables are created by the
            // Add methods on first use, without a connection since none is passed.
            ExportTables tables = CreateTemplateTables();
            tables.Path = path;

            // A failed template table setup, reported through ErrorCode or Error, stops the export
            // before any worker starts and without firing the completed event.
            if (tables.ErrorCode > 0 || (!string.IsNullOrEmpty(tables.Error)))
                return;

            pModel.Parent = null;

            // The worker runs ExportModel over the tree and then CreateFiles on a thread-pool
            // thread, and OnTaskCompleted fires the ModelExport completed event when it ends.
            _worker = new BackgroundWorker { WorkerSupportsCancellation = true};
            _worker.DoWork += OnTaskDoWork;
            _worker.RunWorkerCompleted += OnTaskCompleted;
            _worker.RunWorkerAsync(new WorkerArguments{ Model = pModel, Tables = tables });
        }


        /// <summary>
        /// Export all models
        /// </summary>
        /// <param name="pModel"></param>
        /// <param name="tables"></param>
        /// <param name="ado"></param>
        /// <param name="skipTemps"></param>
        private static void ExportModel(FiscalModelsCl pModel, ExportTables tables, IPhdAdo ado = null, List<int> skipTemps = null)
        {
            // Walks a model tree depth first. A template is exported when its ModelCashTemplateId
            // is not skipped and the model has children, formulas, pools, tranches or variables,
            // or is in use; its children are visited either way. Example: with skipTemps {3}, a
            // model with template 3 writes nothing, yet its children with templates 4 and 5 are
            // still checked and exported.
            var temps = new List<int>();
            // A null or empty skip list leaves temps empty, so no template is skipped.
            if (skipTemps != null && skipTemps.Count > 0)
            {
                temps = skipTemps;
            }

            if (!temps.Contains(pModel.ModelCashTemplateId))
            {
                if (pModel.ChildModels.Count > 0 || pModel.FormulaList.Count > 0 || pModel.PoolList.Count > 0 || pModel.TrancheList.Count > 0 || pModel.VariablesList.Count > 0 || pModel.InUse)
                {
                    ExportTemplate(pModel, tables, ado);
                }

            }

            if (!pModel.ChildModels.Any())
                return;
            
            // Recursion passes the caller's skipTemps on unchanged, so the same templates are
            // skipped at every depth.
            for (int i = 0; i < pModel.ChildModels.Count; i++)
            {
                ExportModel(pModel.ChildModels[i], tables, ado, skipTemps);          
            }            
        }

        /// <summary>
        /// Export Case Models when run as recall only
        /// </summary>
        private static void ExportModel(IPhdAdo ado, ExportTables tables, List<int> skipTemps = null)
        {
            // Reads every fiscal model through the connection's DAL label and exports the in-use
            // ones not in skipTemps, then hands in-use children with content to the tree walker
            // above, which exports them and descends further.
            var models = FiscalModelsClass.FiscalModelsNewInstance(ado.ActiveDalLabel).getAllFiscalModels();
            var temps = new List<int>();
            if (skipTemps != null && skipTemps.Count > 0)
            {
                temps = skipTemps;
            }

            for (int x = 0; x < models.Count; x++)
            {
                var model = (FiscalModelsCl)models[x];

                // Skipped and unused models are dropped before any export, and their children are
                // not visited from here.
                if (temps.Contains(model.ModelCashTemplateId)) continue;
                if (!model.InUse) continue;


                // Unlike the tree walker, a model with no content is still exported here when it
                // has a parent (ParentId above 0); InUse is already known to be true at this
                // point.
                if (model.ParentId > 0 || model.ChildModels.Count > 0 || model.FormulaList.Count > 0 ||
                    model.PoolList.Count > 0 || model.TrancheList.Count > 0 || model.VariablesList.Count > 0)
                {
                    ExportTemplate(model, tables, ado);
                }

                if (!model.InUse || temps.Contains(model.ModelCashTemplateId))
                {
                    continue;
                }

                if (!model.ChildModels.Any()) continue;
                {
                    for (int i = 0; i < model.ChildModels.Count; i++)
                    {
                        var child = model.ChildModels[i];
                        // Only in-use children that have their own children, formulas, pools,
                        // tranches or variables are handed on; a child with none of these also has
                        // no descendants to visit.
                        if (!child.InUse)
                        {
                            continue;
                        }

                        if (child.ChildModels.Count > 0 || child.FormulaList.Count > 0 || child.PoolList.Count > 0 || child.TrancheList.Count > 0 || child.VariablesList.Count > 0)
                        {
                            // Passing temps keeps the same skip list for the subtree; the tree
                            // walker then exports the child only if its template is not skipped.
                            ExportModel(child, tables, ado, temps);
                        }

                    }
                }

            }
        }
        
        /// <summary>
        /// Export the Fiscal Model Template
        /// </summary>
        /// <param name="pModel"></param>
        public static void ExportTemplate(FiscalModelsCl pModel, ExportTables tables, IPhdAdo ado = null)
        {
            // Fixed order: the template row and its cash formulas, then static variables with
            // their decks, segments and link dates, then balance pools, tranches with segments,
            // and forms. The later steps read their rows by pModel.ModelCashTemplateId, through
            // ado's DAL label when one is given.
            AddTemplate(tables, pModel, ado);

            AddStaticVariables(tables, pModel, ado);

            AddBalancePools(tables, pModel, ado);

            AddTranches(tables, pModel, ado);

            AddForm(tables, pModel, ado);
        }

        private static void OnTaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The event reports "Export Completed" only when DoWork ended without an exception;
            // otherwise it carries the error message.
            CaseEcoSRC = null;
            var message = e.Error == null ? "Export Completed" : "Export Failed: " + e.Error.Message;
            // The message goes to the current case's event manager under ModelExport.Completed,
            // with the current case as sender.
            CurrentCaseCl.Instance.EventMgr.Fire<PhdEventArgs<string>>(Events.EventList.ModelExport.Completed, CurrentCaseCl.Instance, new PhdEventArgs<string>(message));
        }

        private static void OnTaskDoWork(object sender, DoWorkEventArgs e)
        {
            // ExportArguments is checked first; any other argument is cast to WorkerArguments, so
            // an argument of another type throws here and reaches OnTaskCompleted as e.Error.
            if (e.Argument is ExportArguments)
            {
                var exportArgs = (ExportArguments)e.Argument;
                ExportModel(exportArgs.Ado, exportArgs.Tables);
                // Tables are filled before CreateFiles runs, since the file list is built from the
                // labels the Add methods set.
                CreateFiles(exportArgs.Tables, exportArgs.Ado);
                return;
            }

            var workerArgs = (WorkerArguments)e.Argument;
            // The model-tree path passes no connection, so lookups use the default class instances
            // and the file is written with ado null.
            ExportModel(workerArgs.Model, workerArgs.Tables);
            CreateFiles(workerArgs.Tables);
        }

        /// <summary>
        /// Create the export tables holder with the template table
        /// </summary>
        private static ExportTables CreateTemplateTables(IPhdAdo ado = null)
        {
            // Only the template table is created here; callers check ErrorCode and Error on the
            // holder afterwards.
            var tables = new ExportTables();
            CreateModelCashTemplateTable(tables, ado);
            return tables;
        }

        private static void CreateTemplateStaticVariableTable(ExportTables tables, IPhdAdo ado = null)
        {
            // Each Create method follows one pattern: the name is TmpStr plus a fixed suffix, the
            // WorkTableCl is bound to ado when given, columns are declared in the order the Add
            // methods fill them by index, and the resulting TableName is stored as the label
            // BuildString later lists.
            var table = ado != null ? new WorkTableCl(ado, tables.TmpStr + "TemplateStaticVariable") : new WorkTableCl(tables.TmpStr + "TemplateStaticVariable");
            table.AddColumn("CorpStaticVariableId", "int", 0, false);
            table.AddColumn("Label", "char", 60, false);
            table.AddColumn("InUse", "bit", 0, false);
            table.AddColumn("IsCaseOverride", "bit", 0, false);
            table.AddColumn("IsCashFormula", "bit", 0, false);
            table.AddColumn("TypeOf", "int", 0, false);
            table.AddColumn("ModelDeckId", "int", 0, false);
            table.AddColumn("ModelCashTemplateId", "int", 0, false);
            table.AddColumn("CanOverride", "bit", 0, false);
            table.CreateTable();

            // Setting the label marks the table as created; AddStaticVariables tests this label to
            // avoid building it twice.
            tables.TemplateStaticVariableLabel = table.TableName;
            tables.TemplateStaticVariable = table;

            // The deck and deck segment tables are built together with this one because
            // AddModelDecks, called for each static variable, uses them without checking whether
            // they exist.
            CreateModelDeckSegmentTable(tables, ado);
            CreateModelDeckTable(tables, ado);
        }

        private static void CreateModelDeckTable(ExportTables tables, IPhdAdo ado = null)
        {
            var table = ado != null ? new WorkTableCl(ado, tables.TmpStr + "ModelDeck") : new WorkTableCl(tables.TmpStr + "ModelDeck");
            // Column order is the index contract for AddModelDecks: index 9 is LinkDateId, and
            // indexes 3, 10 and 11 are written there as 0, false and false.
            table.AddColumn("ModelDeckId", "int", 0, false);
            table.AddColumn("IsPublished", "bit", 0, false);
            table.AddColumn("Label", "char", 60, false);
            table.AddColumn("DeckTypesId", "int", 0, false);
            table.AddColumn("CorpProductId", "int", 0, false);
            table.AddColumn("Action", "int", 0, false);
            table.AddColumn("CapValue", "float", 0, false);
            table.AddColumn("DoNotApply", "bit", 0, false);
            table.AddColumn("CorpQualifierTypeId", "int", 0, false);
            table.AddColumn("LinkDateId", "int", 0, false);
            table.AddColumn("FixedEscalation", "bit", 0, false);
            table.AddColumn("UntilMajorCap", "bit", 0, false);
            table.CreateTable();

            tables.ModelDeckLabel = table.TableName;
            tables.ModelDeck = table;
        }

        private static void CreateModelDeckSegmentTable(ExportTables tables, IPhdAdo ado = null)
        {
            var table = ado != null ? new WorkTableCl(ado, tables.TmpStr + "ModelDeckSegment") : new WorkTableCl(tables.TmpStr + "ModelDeckSegment");
            // SegmentValue is index 4 and CustomInterest index 5; AddModelDecks writes 0 to
            // CustomInterest for every segment.
            table.AddColumn("ModelDeckSegmentId", "int", 0, false);
            table.AddColumn("ModelDeckId", "int", 0, false);
            table.AddColumn("Sequence", "int", 0, false);
            table.AddColumn("Length", "int", 0, false);
            table.AddColumn("SegmentValue", "float", 0, false);
            table.AddColumn("CustomInterest", "float", 0, false);
            table.CreateTable();

            tables.ModelDeckSegmentLabel = table.TableName;
            tables.ModelDeckSegment = table;
        }

        private static void CreateModelCashTemplateTable(ExportTables tables, IPhdAdo ado = null)
        {
            var table = ado != null ? new WorkTableCl(ado, tables.TmpStr + "ModelCashTemplate") : new WorkTableCl(tables.TmpStr + "ModelCashTemplate");
            // Column order matches AddTemplate, where FirstLevel at index 3 is derived from
            // ParentId rather than stored on the model.
            table.AddColumn("ModelCashTemplateId", "int", 0, false);
            table.AddColumn("Label", "char", 60, false);
            table.AddColumn("ParentId", "int", 0, false);
            table.AddColumn("FirstLevel", "bit", 0, false);
            table.AddColumn("InUse", "bit", 0, false);
            table.AddColumn("IsApplied", "bit", 0, false);
            table.AddColumn("Note", "nvarchar", -1, false);
            table.AddColumn("DoNotDelete", "bit", 0, false);
            table.CreateTable();

            tables.ModelCashTemplateLabel = table.TableName;
            tables.ModelCashTemplate = table;
        }

        private static void CreateLinkDateTable(ExportTables tables, IPhdAdo ado = null)
        {
            var table = ado != null ? new WorkTableCl(ado, tables.TmpStr + "LinkDate") : new WorkTableCl(tables.TmpStr + "LinkDate");
            // Created only when a deck's start date refers to an existing link date; the eight
            // columns line up with the fields AddModelDecks copies from CorpLinkDateStruc.
            table.AddColumn("LinkDateId", "int", 0, false);
            table.AddColumn("CaseCaseId", "int", 0, false);
            table.AddColumn("LinkDateTime", "DateTime", 0, false);
            table.AddColumn("LinkType", "int", 0, false);
            table.AddColumn("Offset", "int", 0, false);
            table.AddColumn("ProductId", "int", 0, false);
            table.AddColumn("LinkSegment", "int", 0, false);
            table.AddColumn("CumVal", "float", 0, false);
            table.CreateTable();

            tables.LinkDateLabel = table.TableName;
            tables.LinkDate = table;
        }

        private static void CreateCashFormulaTable(ExportTables tables, IPhdAdo ado = null)
        {
            var table = ado != null ? new WorkTableCl(ado, tables.TmpStr + "CashFormula") : new WorkTableCl(tables.TmpStr + "CashFormula");
            // Sixteen columns, matched by index in AddCashFormulas; ReportProductLabel and
            // ReportStreamLabel hold labels resolved at export time rather than ids.
            table.AddColumn("ModelCashFormulaId", "int", 0, false);
            table.AddColumn("ModelCashTemplateId", "int", 0, false);
            table.AddColumn("AffectEcl", "bit", 0, false);
            table.AddColumn("AnnualSum", "bit", 0, false);
            table.AddColumn("ConvertCurrency", "bit", 0, false);
            table.AddColumn("CorpProductId", "int", 0, false);
            table.AddColumn("Description", "nvarchar", -1, false);
            table.AddColumn("DisplayUnit", "int", 0, false);
            table.AddColumn("Formula", "nvarchar", -1, false);
            table.AddColumn("InterestType", "int", 0, false);
            table.AddColumn("IsDisabled", "bit", 0, false);
            table.AddColumn("Label", "nvarchar", 60, false);
            table.AddColumn("ReportProductLabel", "nvarchar", 60, false);
            table.AddColumn("ReportStreamLabel", "nvarchar", 60, false);
            table.AddColumn("SumAcrossCases", "bit", 0, false);
            table.AddColumn("Type", "int", 0, false);
            table.CreateTable();

            tables.CashFormulaLabel = table.TableName;
            tables.CashFormula = table;
        }

        private static void CreateTrancheTable(ExportTables tables, IPhdAdo ado = null)
        {
            var table = ado != null ? new WorkTableCl(ado, tables.TmpStr + "Tranche") : new WorkTableCl(tables.TmpStr + "Tranche");
            table.AddColumn("ModelTrancheId", "int", 0, false);
            table.AddColumn("Label", "nvarchar", 60, false);
            table.AddColumn("ModelCashTemplateId", "int", 0, false);
            // ModelTrancheId is also declared as the primary key; AddTranches keeps one row per
            // tranche id before adding rows.
            table.AddPkColumn("ModelTrancheId", "");
            table.CreateTable();

            tables.TrancheLabel = table.TableName;
            tables.Tranche = table;
        }

        private static void CreateFormTable(ExportTables tables, IPhdAdo ado = null)
        {
            var table = ado != null ? new WorkTableCl(ado, tables.TmpStr + "Forms") : new WorkTableCl(tables.TmpStr + "Forms");
            // ViewFormsId at index 0 receives FormsXamlId in AddForm, and ModelCashTemplateId at
            // index 7 receives the template id parsed from the form's Description.
            table.AddColumn("ViewFormsId", "int", 0, false);
            table.AddColumn("GroupLabel", "nvarchar", 60, false);
            table.AddColumn("Label", "nvarchar", 60, false);
            table.AddColumn("Description", "nvarchar", 500, false);
            table.AddColumn("FormXaml", "varchar", -1, false);
            table.AddColumn("DoNotDelete", "bit", 0, false);
            table.AddColumn("FormType", "int", 0, false);
            table.AddColumn("ModelCashTemplateId", "int", 0, false);
            table.CreateTable();

            tables.FormLabel = table.TableName;
            tables.Form = table;
        }

        private static void CreateTrancheSegmentTable(ExportTables tables, IPhdAdo ado = null)
        {
            var table = ado != null ? new WorkTableCl(ado, tables.TmpStr + "TrancheSegment") : new WorkTableCl(tables.TmpStr + "TrancheSegment");
            table.AddColumn("ModelTrancheSegmentId", "int", 0, false);
            table.AddColumn("ModelTrancheId", "int", 0, false);
            table.AddColumn("Sequence", "int", 0, false);
            table.AddColumn("Threshold", "float", 0, false);
            table.AddColumn("Value", "float", 0, false);
            // Sequence holds the position AddTranches assigns within each tranche, counted from 0,
            // not a stored value.
            table.AddPkColumn("ModelTrancheSegmentId", "");
            table.CreateTable();

            tables.TrancheSegmentLabel = table.TableName;
            tables.TrancheSegment = table;
        }

        private static void CreateBalancePoolTable(ExportTables tables, IPhdAdo ado = null)
        {
            var table = ado != null ? new WorkTableCl(ado, tables.TmpStr + "BalancePool") : new WorkTableCl(tables.TmpStr + "BalancePool");
            table.AddColumn("ModelBalancePoolId", "int", 0, false);
            table.AddColumn("ModelCashTemplateId", "int", 0, false);
            table.AddColumn("Label", "nvarchar", 60, false);
            table.AddColumn("MonthsPerPeriod", "int", 0, false);
            table.AddColumn("NumberOfPeriods", "int", 0, false);
            // ModelBalancePoolId is declared as the primary key of this table.
            table.AddPkColumn("ModelBalancePoolId", "");
            table.CreateTable();

            tables.BalancePoolLabel = table.TableName;
            tables.BalancePool = table;
        }

        private static void AddTemplate(ExportTables tables, FiscalModelsCl pTemplate, IPhdAdo ado = null)
        {
            var templateTable = tables.ModelCashTemplate;
            // Clearing first leaves only this template's row in the work table when BulkInsert
            // runs; the holder is shared by every template in an export.
            templateTable.workTable.Rows.Clear();

            DataRow row = templateTable.NewDtRow();
            row.SetField(0, pTemplate.ModelCashTemplateId);
            row.SetField(1, pTemplate.Label.ToString(CultureInfo.InvariantCulture).Trim());
            row.SetField(2, pTemplate.ParentId);
            // FirstLevel is true only for a template whose ParentId is -1; a ParentId of 12, for
            // example, gives false.
            row.SetField(3, pTemplate.ParentId == -1);
            row.SetField(4, pTemplate.InUse);
            row.SetField(5, pTemplate.IsApplied);
            row.SetField(6, pTemplate.Note.ToString(CultureInfo.InvariantCulture));
            row.SetField(7, pTemplate.DoNotDelete);
            templateTable.workTable.Rows.Add(row);
            templateTable.BulkInsert();

            // Cash formulas are written right after their template row, using the same holder and
            // connection.
            AddCashFormulas(tables, pTemplate, ado);
        }

        private static void AddStaticVariables(ExportTables tables, FiscalModelsCl pTemplate, IPhdAdo ado = null)
        {
            // The source is the shared instance when no connection is given, or a new instance
            // bound to ado's DAL label otherwise; the other lookups in this class make the same
            // choice.
            MCTemplateStaticVarStruc staticVars = (ado == null
                ? MCTStaticVariablesClass.MCTStaticVariablesClassInstance
                : MCTStaticVariablesClass.MCTStaticVariablesClassNewInstance(ado.ActiveDalLabel)).getBySingleId(pTemplate.ModelCashTemplateId);

            // A template with no static variables creates none of the static variable, deck or
            // deck segment tables.
            if (staticVars == null || !staticVars.StaticVariableList.Any())
                return;

            if (string.IsNullOrEmpty(tables.TemplateStaticVariableLabel))
            {
                CreateTemplateStaticVariableTable(tables, ado);
            }

            var variableTable = tables.TemplateStaticVariable;
            variableTable.workTable.Rows.Clear();

            // Each variable's deck, segments and link date are written inside the loop, while the
            // variable rows accumulate and are bulk inserted once after it.
            foreach (StaticVarDeckStruc variable in staticVars.StaticVariableList)
            {
                DataRow row = variableTable.NewDtRow();
                row.SetField(0, variable.CorpStaticVariable.CorpStaticVariableId);
                row.SetField(1, variable.CorpStaticVariable.Label.ToString(CultureInfo.InvariantCulture));
                row.SetField(2, variable.CorpStaticVariable.InUse);
                row.SetField(3, variable.CorpStaticVariable.IsCaseOverride);
                row.SetField(4, variable.CorpStaticVariable.IsCashFormula);
                row.SetField(5, (int)variable.CorpStaticVariable.TypeOf);
                // ModelDeckId ties the variable row to the deck row that AddModelDecks writes
                // next.
                row.SetField(6, variable.ModelDeck.ModelDeckId);
                row.SetField(7, pTemplate.ModelCashTemplateId);
                row.SetField(8, variable.CorpStaticVariable.CanOverride);
                variableTable.workTable.Rows.Add(row);

                AddModelDecks(tables, variable.ModelDeck, ado);
            }

            variableTable.BulkInsert();
        }

        private static void AddModelDecks(ExportTables tables, ModelDeckEditorStruc pDeck, IPhdAdo ado = null)
        {
            var deckTable = tables.ModelDeck;
            // Each call writes exactly one deck row and that deck's segments, so the tables are
            // emptied first.
            tables.ModelDeck.workTable.Clear();

            DataRow deckRow = deckTable.NewDtRow();
            deckRow.SetField(0, pDeck.ModelDeckId);
            deckRow.SetField(1, pDeck.IsPublished);
            deckRow.SetField(2, pDeck.Label.ToString(CultureInfo.InvariantCulture));
            // DeckTypesId, FixedEscalation and UntilMajorCap are not taken from the deck: they are
            // written as 0, false and false.
            deckRow.SetField(3, 0);
            deckRow.SetField(4, pDeck.CorpProductId);
            deckRow.SetField(5, (int)pDeck.Action);
            deckRow.SetField(6, pDeck.CapValue);
            deckRow.SetField(7, pDeck.DoNotApplyCap);
            deckRow.SetField(8, pDeck.CorpQualifierTypeId);
            deckRow.SetField(9, pDeck.StartDate.LinkDateId);
            deckRow.SetField(10, false);
            deckRow.SetField(11, false);
            deckTable.workTable.Rows.Add(deckRow);
            deckTable.BulkInsert();

            var segmentTable = tables.ModelDeckSegment;
            segmentTable.workTable.Rows.Clear();

            // Segments keep their stored Sequence; CustomInterest is written as 0d for each.
            foreach (ModelDeckSegmentEditorStruc segment in pDeck.Segments)
            {
                DataRow segmentRow = segmentTable.NewDtRow();
                segmentRow.SetField(0, segment.ModelDeckSegmentId);
                segmentRow.SetField(1, segment.ModelDeckId);
                segmentRow.SetField(2, segment.Sequence);
                segmentRow.SetField(3, segment.Length);
                segmentRow.SetField(4, segment.SegmentValue);
                segmentRow.SetField(5, 0d);
                segmentTable.workTable.Rows.Add(segmentRow);
            }

            segmentTable.BulkInsert();

            // A LinkDateId of 0 or below means no link date; the deck and its segments are already
            // written, so only the link date step is skipped.
            if (pDeck.StartDate.LinkDateId <= 0)
                return;

            var linkDateClass = (phdSqlBaseTable<CorpLinkDateStruc>)(ado == null
                ? CorpLinkDateClass.CorpLinkDateClassInstance
                : CorpLinkDateClass.CorpLinkDateClassNewInstance(ado.ActiveDalLabel));
            // The link date is fetched by primary key and only the first result is copied.
            var linkDates = linkDateClass.getByPk(new CorpLinkDateStruc { LinkDateId = pDeck.StartDate.LinkDateId }).ToList();

            if (!linkDates.Any())
                return;

            var linkDate = linkDates.FirstOrDefault();
            if (linkDate == null)
                return;

            // The link date table is created on first need here, since
            // CreateTemplateStaticVariableTable does not build it.
            if (tables.LinkDate == null)
            {
                CreateLinkDateTable(tables, ado);
            }

            var linkDateTable = tables.LinkDate;
            if (linkDateTable == null)
                return;

            linkDateTable.workTable.Rows.Clear();

            DataRow linkRow = linkDateTable.NewDtRow();
            linkRow.SetField(0, linkDate.LinkDateId);
            linkRow.SetField(1, linkDate.CaseCaseId);
            linkRow.SetField(2, linkDate.LinkDate);
            linkRow.SetField(3, (int)linkDate.LinkType);
            linkRow.SetField(4, linkDate.Offset);
            linkRow.SetField(5, linkDate.ProductId);
            linkRow.SetField(6, linkDate.LinkSegment);
            linkRow.SetField(7, linkDate.CumVal);
            linkDateTable.workTable.Rows.Add(linkRow);
            linkDateTable.BulkInsert();
        }

        private static void AddCashFormulas(ExportTables tables, FiscalModelsCl pTemplate, IPhdAdo ado = null)
        {
            // A template with no formulas returns before the formula table is created, so the
            // table and its file entry exist only if some exported template has formulas.
            if (!pTemplate.FormulaList.Any())
                return;

            if (tables.CashFormula == null)
            {
                CreateCashFormulaTable(tables, ado);
            }

            var formulaTable = tables.CashFormula;
            if (formulaTable == null)
                return;

            formulaTable.workTable.Rows.Clear();

            foreach (ModelCashFormulaCl formula in pTemplate.FormulaList)
            {
                DataRow row = formulaTable.NewDtRow();
                row.SetField(0, formula.ModelCashFormulaId);
                row.SetField(1, formula.ModelCashTemplateId);
                row.SetField(2, formula.AffectEcl);
                row.SetField(3, formula.AnnualSum);
                row.SetField(4, formula.ConvertCurrency);
                row.SetField(5, formula.CorpProductId);
                row.SetField(6, formula.Description);
                row.SetField(7, formula.DisplayUnit);
                row.SetField(8, formula.Formula);
                row.SetField(9, formula.InterestType);
                row.SetField(10, formula.IsDisabled);
                row.SetField(11, formula.Label);

                // Two reserved product ids map to fixed labels; for example, a ReportProduct equal
                // to CorpProductCl.InvestmentId stores "Investment", and any other id is turned
                // into its label by ProductsFunc.ProductLabel.
                if (formula.ReportProduct == CorpProductCl.ReferenceId)
                {
                    row.SetField(12, "Reference");
                }
                else if (formula.ReportProduct == CorpProductCl.InvestmentId)
                {
                    row.SetField(12, "Investment");
                }
                else
                {
                    row.SetField(12, ProductsFunc.ProductLabel(formula.ReportProduct));
                }

                // A positive ReportStream is replaced by that stream's label, looked up with ado's
                // DAL label or an empty label when no connection is given; 0 or a negative value
                // stores "Reference".
                if (formula.ReportStream > 0)
                {
                    row.SetField(13, CorpStreamViewModel.GetById(formula.ReportStream, ado != null ? ado.ActiveDalLabel : "").Label);
                }
                else
                {
                    row.SetField(13, "Reference");
                }

                row.SetField(14, formula.SumAcrossCases);
                row.SetField(15, (int)formula.Type);
                formulaTable.workTable.Rows.Add(row);
            }

            formulaTable.BulkInsert();
        }

        private static void AddTranches(ExportTables tables, FiscalModelsCl pTemplate, IPhdAdo ado = null)
        {
            var allTranches = (ado == null
                ? ModelTrancheClass.ModelTrancheClassInstance
                : ModelTrancheClass.ModelTrancheClassNewInstance(ado.ActiveDalLabel)).getAll(pTemplate.ModelCashTemplateId);

            if (!allTranches.Any())
                return;

            // Keeps the first row for each ModelTrancheId in the order returned; for example ids
            // 5, 5, 7 become 5 and 7, matching the primary key declared on the tranche table.
            var tranches = allTranches.GroupBy(t => t.ModelTrancheId).Select(grp => grp.First()).ToList();

            if (!tranches.Any())
                return;

            if (string.IsNullOrEmpty(tables.TrancheLabel))
            {
                CreateTrancheTable(tables, ado);
            }

            // The segment table is created alongside the tranche table on first need, since every
            // tranche's segments are written in the same pass.
            if (string.IsNullOrEmpty(tables.TrancheSegmentLabel))
            {
                CreateTrancheSegmentTable(tables, ado);
            }

            var trancheTable = tables.Tranche;
            trancheTable.workTable.Rows.Clear();

            var segmentTable = tables.TrancheSegment;
            segmentTable.workTable.Rows.Clear();

            foreach (ModelTrancheStruc tranche in tranches)
            {
                DataRow trancheRow = trancheTable.NewDtRow();
                trancheRow.SetField(0, tranche.ModelTrancheId);
                trancheRow.SetField(1, tranche.Label.ToString(CultureInfo.InvariantCulture));
                trancheRow.SetField(2, tranche.ModelCashTemplateId);
                trancheTable.workTable.Rows.Add(trancheRow);

                // Sequence restarts at 0 for each tranche and counts segments in list order: three
                // segments get 0, 1 and 2, whatever ordering the source had.
                int sequence = 0;
                foreach (ModelTrancheSegmentStruc segment in tranche.TrancheSegments)
                {
                    DataRow segmentRow = segmentTable.NewDtRow();
                    segmentRow.SetField(0, segment.ModelTrancheSegmentId);
                    segmentRow.SetField(1, segment.ModelTrancheId);
                    segmentRow.SetField(2, sequence);
                    segmentRow.SetField(3, segment.Threshold);
                    segmentRow.SetField(4, segment.Value);
                    segmentTable.workTable.Rows.Add(segmentRow);
                    sequence++;
                }
            }

            // Tranche rows are inserted before segment rows, once all tranches of the template are
            // collected.
            trancheTable.BulkInsert();
            segmentTable.BulkInsert();
        }

        private static void AddBalancePools(ExportTables tables, FiscalModelsCl pTemplate, IPhdAdo ado = null)
        {
            var allPools = (ado == null
                ? ModelBalancePoolClass.ModelBalancePoolClassInstance
                : ModelBalancePoolClass.ModelBalancePoolClassNewInstance(ado.ActiveDalLabel)).getAll(pTemplate.ModelCashTemplateId);

            if (!allPools.Any())
                return;

            // Distinct removes repeated pools using the default equality comparer of
            // ModelBalancePoolStruc.
            var pools = allPools.Distinct();

            if (string.IsNullOrEmpty(tables.BalancePoolLabel))
            {
                CreateBalancePoolTable(tables, ado);
            }

            var poolTable = tables.BalancePool;
            poolTable.workTable.Rows.Clear();

            foreach (ModelBalancePoolStruc pool in pools)
            {
                DataRow row = poolTable.NewDtRow();
                row.SetField(0, pool.ModelBalancePoolId);
                row.SetField(1, pool.ModelCashTemplateId);
                row.SetField(2, pool.Label.ToString(CultureInfo.InvariantCulture));
                row.SetField(3, pool.MonthsPerPeriod);
                row.SetField(4, pool.NumberOfPeriods);
                poolTable.workTable.Rows.Add(row);
            }

            poolTable.BulkInsert();
        }

        private static void AddForm(ExportTables tables, FiscalModelsCl pTemplate, IPhdAdo ado = null)
        {
            var formsClass = (phdSqlBaseTable<ViewFormsStruc>)(ado == null
                ? ViewFormsClass.ViewFormsClassInstance
                : ViewFormsClass.ViewFormsClassNewInstance(ado.ActiveDalLabel));

            // Forms are tied to a template by their Description: trimmed, it must equal the
            // template id written in the invariant culture, so template 42 matches " 42 " but not
            // "042". Sorting comes before filtering, so rows keep GroupLabel then Label order.
            var forms = formsClass.getAll()
                .OrderBy(item => item.GroupLabel)
                .ThenBy(item => item.Label)
                .Where(item => item.Description.Trim() == pTemplate.ModelCashTemplateId.ToString(CultureInfo.InvariantCulture))
                .ToList();

            if (!forms.Any())
                return;

            if (string.IsNullOrEmpty(tables.FormLabel))
            {
                CreateFormTable(tables, ado);
            }

            var formTable = tables.Form;
            formTable.workTable.Rows.Clear();

            foreach (ViewFormsStruc form in forms)
            {
                DataRow row = formTable.NewDtRow();
                row.SetField(0, form.FormsXamlId);
                row.SetField(1, form.GroupLabel.ToString(CultureInfo.InvariantCulture));
                row.SetField(2, form.Label.ToString(CultureInfo.InvariantCulture));
                row.SetField(3, form.Description.ToString(CultureInfo.InvariantCulture));
                row.SetField(4, form.FormXaml.ToString(CultureInfo.InvariantCulture));
                row.SetField(5, form.DoNotDelete);
                row.SetField(6, (int)form.FormType);
                row.SetField(7, form.ModelCashTemplateId);

                int templateId;
                // int.TryParse accepts the surrounding spaces the filter trimmed, so " 42 " yields
                // 42; column 7 ends up holding this parsed id, replacing the value set just above.
                int.TryParse(form.Description, out templateId);
                row.SetField(7, templateId);

                formTable.workTable.Rows.Add(row);
            }

            formTable.BulkInsert();
        }

        private static void CreateFiles(ExportTables pTables, IPhdAdo ado = null)
        {
            // The file is built from whichever tables were created during this export, in the
            // order BuildString lists them.
            ZipFiles(pTables.Path, BuildString(pTables), ado);
        }
        

        /// <summary>
        /// Create the zip file and export to txt files
        /// </summary>
        /// <param name="path"></param>
        /// <param name="buildString"></param>
        /// <param name="ado"></param>
        private static void ZipFiles(string path, List<string> buildString, IPhdAdo ado = null)
        {
            // InExpCashFormulas receives the table names and target path and writes the export
            // file through startExport, using ado when given.
            new InExpCashFormulas(buildString, path).startExport(ado);
        }

        /// <summary>
        /// Set the txt files into the zip
        /// </summary>
        /// <param name="pTables"></param>
        /// <returns></returns>
        private static List<string> BuildString(ExportTables pTables)
        {
            // Labels are listed in a fixed order, template table first; a table never created has
            // an empty label and is left out.
            List<string> valuesList = new List<string>();

            if (!string.IsNullOrEmpty(pTables.ModelCashTemplateLabel))
            {
                valuesList.Add(pTables.ModelCashTemplateLabel);
            }
            if (!string.IsNullOrEmpty(pTables.LinkDateLabel))
            {
                valuesList.Add(pTables.LinkDateLabel);
            }
            if (!string.IsNullOrEmpty(pTables.ModelDeckLabel))
            {
                valuesList.Add(pTables.ModelDeckLabel);
            }
            if (!string.IsNullOrEmpty(pTables.ModelDeckSegmentLabel))
            {
                valuesList.Add(pTables.ModelDeckSegmentLabel);
            }
            if (!string.IsNullOrEmpty(pTables.TemplateStaticVariableLabel))
            {
                valuesList.Add(pTables.TemplateStaticVariableLabel);
            }
            if (!string.IsNullOrEmpty(pTables.CashFormulaLabel))
            {
                valuesList.Add(pTables.CashFormulaLabel);
            }
            if (!string.IsNullOrEmpty(pTables.BalancePoolLabel))
            {
                valuesList.Add(pTables.BalancePoolLabel);
            }
            if (!string.IsNullOrEmpty(pTables.TrancheLabel))
            {
                valuesList.Add(pTables.TrancheLabel);
            }
            if (!string.IsNullOrEmpty(pTables.FormLabel))
            {
                valuesList.Add(pTables.FormLabel);
            }
            if (!string.IsNullOrEmpty(pTables.TrancheSegmentLabel))
            {
                valuesList.Add(pTables.TrancheSegmentLabel);
            }
            if (!string.IsNullOrEmpty(pTables.DepreciationLabel))
            {
                valuesList.Add(pTables.DepreciationLabel);
            }

            return valuesList;
        }


        /// <summary>
        /// Check the directory is right and start the Merge
        /// </summary>
        public static void MergeFiscalModels(IPhdAdo ado, bool newModels, List<int> skipTemps)
        {
            // Merging requires a Reports folder under the current working directory; without it
            // the method returns without exporting or importing anything.
            var reportPath = System.Environment.CurrentDirectory + "\\Reports";

            if (!Directory.Exists(reportPath))
                return;

            // A new GUID in the name gives each merge its own export file, for example
            // Reports\modelMerge<guid>.epz.
            var path = reportPath + "\\modelMerge" + Guid.NewGuid().ToString() + ".epz";

            // The holder is bound to ado, so every table is created through that connection.
            var tables = CreateTemplateTables(ado);
            tables.Path = path;
            if (tables.ErrorCode > 0 || (!string.IsNullOrEmpty(tables.Error)))
                return;

            // Runs synchronously on the caller's thread, unlike ExportModel(model, path), and
            // fires no completed event.
            ExportModel(ado, tables, skipTemps);

            CreateFiles(tables, ado);

            bool closeScenario = false;

            // When no interactive scenario is open (InteractiveScen 0 or below), scenario 1 is
            // opened for the import and closeScenario records whether this method opened it.
            if (CaseEco.Instance.InteractiveScen <= 0)
            {
                if (CaseEco.Instance.OpenScenario(1, true))
                {
                    closeScenario = true;
                }
            }

            // Reads back the file just written; newModels is passed through to
            // ImportTemplateForMerge.
            Import.ImportTemplateForMerge(path, newModels);

            // Only a scenario opened here is closed; an interactive scenario that was already open
            // is left as it was.
            if (closeScenario)
            {
                CaseEco.Instance.CloseScenario(1);
            }
        }
        #endregion
    }
}
