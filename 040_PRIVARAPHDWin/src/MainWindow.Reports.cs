/*
 * Runs reports from the main window when report events arrive: multi-scenario, single or
 * multi-case, and batch. Each handler reads a report definition (from the ribbon combo box, or
 * from the batch event) and checks the selected group and destination. It then has CaseListCl
 * write report ids and, if none come back, queues a warning. Otherwise it builds graph data and
 * registers a ReportProgressTask. Next it works out the unit, currency, revenue factor and theme,
 * and hands everything to a CaseEco run method. On failure it cancels the progress task, shows the
 * engine's LastError and clears ReportProgressTask.ReportRunning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Ribbon;
using PRIVARA.Common;
using PRIVARA.Controls;
using PRIVARA.EventManager;
using PRIVARA.Graphics;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.Resources;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.ViewModels;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Reports;

namespace PRIVARA.PHDWin
{
    public partial class MainWindow : IGraphLoader
    {
        /// <summary>Handler for the Multi Scenario Report context menu item. Takes a list of scenario reports, runs the reports based on selected report in the ribbon</summary>
        private void OnMultiScenarioReportRequested(object sender, PhdEventArgs<string> ea)
        {
            // Data must be a MultiScenarioReportEventArgs; any other payload, or a null one, ends
            // the handler with no message.
            var args = ea.Data as MultiScenarioReportEventArgs;
            if (args == null)
            {
                return;
            }

            var scenarios = args.Scenarios;
            if (scenarios == null)
            {
                return;
            }

            // The selected case ids are only checked for null here; they are used later for the
            // non-1 group write and for the graph data.
            var selectedCaseIds = ReportViewModel.Instance.GetReportSelectedCaseIds();
            if (selectedCaseIds == null)
            {
                return;
            }

            var scenarioGroupOption = args.GroupOption;
            // scenarioRpts is read from the same Scenarios property as scenarios above. Below,
            // report ids are written into its entries and failed entries are removed from it.
            var scenarioRpts = args.Scenarios;

            var opt = ReportDefinitionComboBox.SelectedItem as OptionViewModel;
            if (opt == null)
            {
                return;
            }
            
            // opt.Value is the report definition id picked in the ribbon; a missing definition
            // ends the mouse transaction and stops the run.
            var repDef = ReportDefinitionData.Instance.GetDefinition(opt.Value);
            if (repDef == null)
            {
                //do not allow a scenario with no report definition
                MouseManager.EndTransaction(true);
                return;
            }

            // Years, months and the report names id come from the definition and are passed
            // unchanged to the engine run call at the end.
            var numYears = repDef.NumberYears;
            var numMonths = repDef.NumberMonths;
            var reportId = repDef.ReportNamesId;

            var grpOption = ReportGroupComboBox.SelectedItem as OptionViewModel;
            if (grpOption == null)
            {
                MouseManager.EndTransaction(true);
                return;
            }

            var groupNo = grpOption.Value;
            // Any group other than 1 needs at least one scenario entry; group 1 goes ahead even
            // with an empty list.
            if (groupNo != 1 && scenarioRpts.Count < 1)
            {
                MouseManager.EndTransaction(true);
                return;
            }

            var description = string.Empty;
            var destOpt = ReportViewModel.Instance.SelectedDestinationOption;
            // Destination key 9, or a report type matching that format name, needs a user-entered
            // description. A cancelled or empty prompt aborts the run.
            var isPetroVisionFormat = destOpt.Key == 9
                    || ReportViewModel.ReportTypeIs(repDef.ReportType, "PetroVisual");
            if (isPetroVisionFormat)
            {
                description = ReportViewModel.Instance.PromptUserForReportDescription();
                if (string.IsNullOrEmpty(description))
                {
                    MouseManager.EndTransaction(true);
                    return;
                }
            }


            // CSV output is detected from the definition's report type; together with the
            // description format it sets the flag given to ReportProgressTask.AddReport.
            var isCsvFormat = ReportViewModel.ReportTypeIs(repDef.ReportType, "CSV");

            List<int> reportIds;
            if (groupNo == 1) //create reports based on case selection with the same report id
            {
                // Group 1 writes report ids for the scenarios alone. The other groups also pass
                // the selected case ids, plus a flag that is true only for group 2. Both calls
                // return one report id per written entry, in list order.
                reportIds = CaseListCl.Instance.WriteReportIds(reportId, scenarioRpts, ReportViewModel.Instance.SelectedDestinationOption.Value,
                                                               ReportViewModel.Instance.SelectedUnitOption.Key,
                                                               ReportViewModel.Instance.SelectedCurrencyOption.Key,
                                                               ReportViewModel.Instance.SelectedRevenueOption.Key,
                                                               (ReportCaseSums)ReportViewModel.Instance.SelectedSummarizationOption.Value,
                                                               description,
                                                               true, scenarioGroupOption);
            }
            else
            {
                reportIds = CaseListCl.Instance.WriteSelectedReportIds(selectedCaseIds, scenarioRpts, reportId, ReportViewModel.Instance.SelectedDestinationOption.Value, 
                                                                        ReportViewModel.Instance.SelectedUnitOption.Key,
                                                                        ReportViewModel.Instance.SelectedCurrencyOption.Key,
                                                                        ReportViewModel.Instance.SelectedRevenueOption.Key, 
                                                                        groupNo == 2,
                                                                        (ReportCaseSums)ReportViewModel.Instance.SelectedSummarizationOption.Value, description,
                                                                        true, scenarioGroupOption);
            }

            // A null or empty id list means no case in the group was reportable. The warning is
            // queued through the dispatcher with BeginInvoke, so this handler returns and ends the
            // mouse transaction without waiting for the dialog.
            if (reportIds == null || reportIds.Count <= 0)
            {
                const string caption = "No Reportable Cases";
                const string message =
                    "All cases in this report group have been excluded. Please select a different report group, or make cases in this report group reportable to run this report.";

                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Threading.DispatcherOperationCallback(b =>
                {
                    DialogService.Instance.ShowConfirmationDialog(message, caption,
                                                    PrivaraMessageBoxButtons.Ok, PrivaraMessageBoxModes.Warning);
                    return null;
                }), null);

                MouseManager.EndTransaction(true);
                return;
            }

            // Report ids are matched to scenarios by position. With 3 scenarios and 2 ids,
            // scenarios 0 and 1 get ids 0 and 1, and scenario 2 keeps the ReportId it already had.
            for(int ir = 0; ir < scenarioRpts.Count; ir++)
            {
                if (reportIds.Count > ir)
                {
                    var sc = scenarioRpts[ir];
                    sc.ReportId = reportIds[ir];
                    // The entry is copied, changed and stored back. That way the new ReportId
                    // lands in the list even if the element type is a value type, where changing
                    // only the copy would be lost.
                    scenarioRpts[ir] = sc;
                }

            }

            // Holds the report id, scenario id and description of each scenario for printing on the report
            var scenDict =  new List<(int rptId, int scenId, string scenName)>();
            
            // Only scenarios whose ScenarioId appears as Item1 in ScenarioInfo get a row, named by
            // the first match's Item2. If ScenarioInfo is null the list stays empty.
            if (args.ScenarioInfo != null)
            { 
                foreach( var scen in scenarioRpts)
                {
                    if (args.ScenarioInfo.Any(s => s.Item1 == scen.ScenarioId))
                    {
                        scenDict.Add((scen.ReportId, scen.ScenarioId, args.ScenarioInfo.First(s => s.Item1 == scen.ScenarioId).Item2));
                    }
                }
            }

           
            // Graph data is requested for the last report id only, with the scenario rows so each
            // scenario can be labelled on the report.
            var graphReportsData = GraphManager.GetGraphReportData(reportIds.LastOrDefault(), selectedCaseIds, repDef, ReportViewModel.Instance.ReportGraphImageWidth,
                                                                   ReportViewModel.Instance.ReportGraphImageHeight, ReportViewModel.Instance.ReportGraphImageDpi, scenDict);
            
            string caseName = repDef.Label.Trim();
            // The task uses the last report id as well. A label of " Cash Flow " with group text
            // "All" gives the description "Multi-Scenario Cash Flow (All)".
            var reportTask = new ReportTaskStruc
                                 {
                                     RptId = reportIds.Last(),
                                     ReportName = caseName,
                                     Description = "Multi-Scenario " + caseName + " (" + grpOption.Text.Trim() + ")",
                                 };
            
            // AddReport may return null; every later use of progress is guarded by a null check.
            var progress = ReportProgressTask.AddReport(reportTask, graphReportsData, isPetroVisionFormat || isCsvFormat);

            var currencyOption = ReportViewModel.Instance.SelectedCurrencyOption;
            var currencyKey = currencyOption.Key;

            var unitOption = ReportViewModel.Instance.SelectedUnitOption;
            var unitKey = unitOption.Key;

            // The revenue factor starts at 1 and becomes the Factor of the first corporate
            // currency prefix whose Prefix equals the selected revenue option key. If no prefix
            // matches, it stays at 1.
            var allCorpCurrencies = CorpCurrencyPrefixClass.CorpCurrencyPrefixClassInstance.getAll().ToList();
            var revenueFactor = 1;

            var corpCurrencyPrefixStruc = allCorpCurrencies.FirstOrDefault(x => x.Prefix == ReportViewModel.Instance.SelectedRevenueOption.Key);
            if (corpCurrencyPrefixStruc != null)
            {
                revenueFactor = corpCurrencyPrefixStruc.Factor;
            }

            var theme = CurrentUser.CurrentTheme.ToString();
            // The engine expects "PRIVARADefault" rather than the plain "Default" theme name.
            if (theme == "Default")
            {
                // this is the pva primative theme
                theme = "PRIVARADefault";
            }

            // The mouse transaction ends before the engine call, so the cursor is released while
            // the report runs.
            MouseManager.EndTransaction(true);

            // showFromBatch is passed as true by all three report handlers in this class.
            var showFromBatch = true;
            //Delete the entries that error. 
            scenarioRpts.RemoveAll(x => x.ScenarioId <= 0);
            
            bool success;
            // Entries with ScenarioId of zero or less were removed just above, after ids were
            // paired and scenario rows built. So scenDict can still hold rows for scenarios that
            // are no longer run.
            success = CaseEco.Instance.RunMultiScenarioRpt(scenarioRpts, reportIds.Last(), numYears, numMonths, reportId, unitKey, currencyKey, revenueFactor, showFromBatch, theme);

            // The case list refresh fires whether or not the run succeeded, carrying the current
            // user's scenario id.
            PhdEventMgrCl.EventManager.Fire("RefreshCaselist", this, new PhdEventArgs<string>("Scenario Changed", CurrentUser.ScenarioId));
           
            // On failure, the progress entry is cancelled and ReportRunning is cleared. This
            // happens only when AddReport returned a task; otherwise the failure passes silently.
            if (!success && progress != null)
            {
                progress.CancelTask();
                DialogService.Instance.ShowMessage("There was an error opening the Report: " + CaseEco.Instance.LastError,
                           "Error Running Report", false);
                ReportProgressTask.ReportRunning = false;
            }

        }
       
        /// <summary>handler for the ribbon Selected Event</summary>
        private void OnRibbonSelectionChanged(object sender, PhdEventArgs<string> ea)
        {
            // Any ribbon selection change saves the ribbon settings at once; no other state is
            // touched.
            PersistRibbonSettings();
        }

        /// <summary>Handler for the run report context menu item. Takes a list of cases reports the reports based on selected report in the ribbon</summary>
        private void OnReportRequested(object sender, PhdEventArgs<string> ea)
        {
            // The payload must be a list of case ids; anything else ends the mouse transaction and
            // stops.
            var selectedCaseIds = ea.Data as List<int>;
            if (selectedCaseIds == null) {
                MouseManager.EndTransaction(true);
                return;
            }

            var opt = ReportDefinitionComboBox.SelectedItem as OptionViewModel;
            if (opt == null)
            {
                MouseManager.EndTransaction(true);
                return;
            }

            var repDef = ReportDefinitionData.Instance.GetDefinition(opt.Value);
            // From here on, early exits reset the cursor with SetCursor(false); the rptId check
            // below also ends the mouse transaction.
            if (repDef == null)
            {
                //do not allow a scenario with no report definition
                MouseManager.SetCursor(false);
                return;
            }

            var numYears = repDef.NumberYears;
            var numMonths = repDef.NumberMonths;
            var reportId = repDef.ReportNamesId;

            var grpOption = ReportGroupComboBox.SelectedItem as OptionViewModel;
            if (grpOption == null)
            {
                MouseManager.SetCursor(false);
                return;
            }

            var groupNo = grpOption.Value;
            // Groups other than 1 need at least one selected case; group 1 may run with an empty
            // selection.
            if (groupNo != 1 && selectedCaseIds.Count < 1)
            {
                MouseManager.SetCursor(false);
                return;
            }
             
            var description = string.Empty;
            var isPetroVisionFormat = ReportViewModel.Instance.SelectedDestinationOption.Key == 9
                    || ReportViewModel.ReportTypeIs(repDef.ReportType, "PetroVisual");
            if (isPetroVisionFormat)
            {
                // The cursor is reset before the description dialog and set back with
                // SetCursor(true) once a description is given.
                MouseManager.SetCursor(false);
                description = ReportViewModel.Instance.PromptUserForReportDescription();
                if (string.IsNullOrEmpty(description))
                {
                   return;
                }
                MouseManager.SetCursor(true);
            }

            var isCsvFormat = ReportViewModel.ReportTypeIs(repDef.ReportType, "CSV");
        
            var rptId = -1;
            // This WriteReportIds overload returns a single int id rather than a list, so one
            // report covers every case.
            if (groupNo == 1) //create reports based on case selection with the same report id
            {
                var rptIds = CaseListCl.Instance.WriteReportIds(reportId, ReportViewModel.Instance.SelectedDestinationOption.Value,
                                                                ReportViewModel.Instance.SelectedUnitOption.Key,
                                                                ReportViewModel.Instance.SelectedCurrencyOption.Key,
                                                                ReportViewModel.Instance.SelectedRevenueOption.Key,
                                                                (ReportCaseSums)ReportViewModel.Instance.SelectedSummarizationOption.Value,
                                                                description, true);
                rptId = rptIds;
            }
            else
            {
                // For groups other than 1, the selected case ids are written under one report id,
                // with the same group-2 flag as the multi-scenario path.
                rptId = CaseListCl.Instance.WriteSelectedReportIds(selectedCaseIds, reportId, ReportViewModel.Instance.SelectedDestinationOption.Value,
                                                                   ReportViewModel.Instance.SelectedUnitOption.Key,
                                                                   ReportViewModel.Instance.SelectedCurrencyOption.Key,
                                                                   ReportViewModel.Instance.SelectedRevenueOption.Key, groupNo == 2,
                                                                   (ReportCaseSums)ReportViewModel.Instance.SelectedSummarizationOption.Value, description, true);
                
            }

            // rptId starts at -1, so any result of zero or less counts as no reportable cases and
            // shows the same queued warning.
            if (rptId <= 0)
            {
                const string caption = "No Reportable Cases";
                const string message =
                    "All cases in this report group have been excluded. Please select a different report group, or make cases in this report group reportable to run this report.";

                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Threading.DispatcherOperationCallback(b =>
                {
                   
                    DialogService.Instance.ShowConfirmationDialog(message, caption, PrivaraMessageBoxButtons.Ok, PrivaraMessageBoxModes.Warning);
                    return null;
                }), null);
                MouseManager.SetCursor(false);
                MouseManager.EndTransaction(true);
                return;
            }

            // No scenario rows are passed, because this path reports on cases rather than
            // scenarios.
            var graphReportsData = GraphManager.GetGraphReportData(rptId, selectedCaseIds, repDef, ReportViewModel.Instance.ReportGraphImageWidth,
                                                         ReportViewModel.Instance.ReportGraphImageHeight, ReportViewModel.Instance.ReportGraphImageDpi,null);

            MouseManager.EndTransaction(true);

            var caseName = repDef.Label.Trim();
            // With label "NPV " and group text "Selected", the task description becomes "NPV
            // (Selected)".
            var reportTask = new ReportTaskStruc
            {
                RptId = rptId,
                ReportName = caseName,
                Description = caseName + " (" + grpOption.Text.Trim() + ")",
            };

            ReportProgressTask progress;
            // The third argument is true for the description format or CSV, as in the other
            // handlers.
            progress = ReportProgressTask.AddReport(reportTask, graphReportsData, isPetroVisionFormat || isCsvFormat);

            var currencyOption = ReportViewModel.Instance.SelectedCurrencyOption;
            var currencyKey = currencyOption.Key;

            var unitOption = ReportViewModel.Instance.SelectedUnitOption;
            var unitKey = unitOption.Key;

            // Same revenue factor lookup as the multi-scenario path: 1 unless a corporate currency
            // prefix matches the revenue option key.
            var allCorpCurrencies = CorpCurrencyPrefixClass.CorpCurrencyPrefixClassInstance.getAll().ToList();
            var revenueFactor = 1;

            var corpCurrencyPrefixStruc = allCorpCurrencies.FirstOrDefault(x => x.Prefix == ReportViewModel.Instance.SelectedRevenueOption.Key);
            if (corpCurrencyPrefixStruc != null)
            {
                revenueFactor = corpCurrencyPrefixStruc.Factor;
            }

            // The theme name "Default" is swapped for "PRIVARADefault" before the engine call; any
            // other theme name is passed through as is.
            var theme = CurrentUser.CurrentTheme.ToString();
            if (theme == "Default")
            {
                // this is the pva primative theme
                theme = "PRIVARADefault";
            }
            MouseManager.SetCursor(false);

            var showFromBatch = true;
            bool success;
            // The sender label picks the engine call. "SingleReport.Requested" runs
            // RunCurrentCaseRpt; any other label runs RunMultiCaseRpt with scenario id 0.
            if (ea.SenderLabel == "SingleReport.Requested")
            {
                success = CaseEco.Instance.RunCurrentCaseRpt(rptId, numYears, numMonths, reportId, unitKey, currencyKey, revenueFactor, showFromBatch, theme);
                if (!success && progress != null)
                {
                    progress.CancelTask();
                    DialogService.Instance.ShowMessage("There was an error opening the Report:" + CaseEco.Instance.LastError, "Error Running Report",false);
                    ReportProgressTask.ReportRunning = false;
                }
            }
            else
            {
                success = CaseEco.Instance.RunMultiCaseRpt(rptId, numYears, numMonths, reportId, unitKey, currencyKey, revenueFactor, showFromBatch, theme, 0);
                // _selectedCases is set from the case list selection after the run, whether the
                // run succeeded or failed.
                _selectedCases = CaseListViewModel.Instance.SelectedCaseIds.ToList();
                if(!success && progress != null)
                {
                    progress.CancelTask();
                    DialogService.Instance.ShowMessage("There was an error opening the Report:" + CaseEco.Instance.LastError,"Error Running Report",false);
                    ReportProgressTask.ReportRunning = false;
                }
            }
        }

        /// <summary>Handler for a batch report request. Takes a batch report and a report definition id, runs the report for the batch</summary>
        private void OnBatchReportRequested(object sender, PhdEventArgs<string> ea)
        {
            // Only a Tuple of a batch report and a report names id is accepted; other payloads are
            // ignored without firing completion.
            if (!(ea.Data is Tuple<BatchReportStruc, int>))
            {
                return;
            }
            // The tuple is deconstructed into the batch definition and the report names id, which
            // keys the definition and the completion events.
            var (batchReport, reportNamesId) = (Tuple<BatchReportStruc, int>)ea.Data;

            var repDef = ReportDefinitionData.Instance.GetDefinition(reportNamesId);
            if (repDef == null)
            {
                //do not allow a scenario with no report definition
                MouseManager.SetCursor(false);
                // Each exit that stops this report fires BatchReport.Completed with reportNamesId:
                // a missing definition, a cancelled description, no reportable cases, or an engine
                // failure. A successful run does not fire it here.
                EventMgr.Fire("BatchReport.Completed", this, new PhdEventArgs<string>("BatchReport.Completed", reportNamesId));
                return;
            }

            var numYears = repDef.NumberYears;
            var numMonths = repDef.NumberMonths;
            var reportId = repDef.ReportNamesId;

            var description = string.Empty;
            var destOpt = ReportViewModel.Instance.SelectedDestinationOption;
            // The description rule matches the other handlers: destination key 9 or the matching
            // report type forces a prompt, and an empty answer ends this batch item.
            var isPetroVisionFormat = destOpt.Key == 9
                    || ReportViewModel.ReportTypeIs(repDef.ReportType, "PetroVisual");
            if (isPetroVisionFormat)
            {
                MouseManager.SetCursor(false);
                description = ReportViewModel.Instance.PromptUserForReportDescription();
                if (string.IsNullOrEmpty(description))
                {
                    EventMgr.Fire("BatchReport.Completed", this, new PhdEventArgs<string>("BatchReport.Completed", reportNamesId));
                    return;
                }
                MouseManager.SetCursor(true);
            }
        
            var isCsvFormat = ReportViewModel.ReportTypeIs(repDef.ReportType, "CSV");

            // The case list stays empty here; the batch write below supplies the cases, and this
            // empty list goes only to GetGraphReportData.
            var selectedCaseIds = new List<int>();

            CaseListCl cl;
            // This overload takes the batch report and a fixed style name, returns one report id,
            // and hands back a CaseListCl through cl. That object is later given to AddReport and
            // read for the case ids.
            var rptId = CaseListCl.Instance.WriteReportIds(batchReport, reportId, ReportViewModel.Instance.SelectedDestinationOption.Value,
                                                           ReportViewModel.Instance.SelectedUnitOption.Key,
                                                           ReportViewModel.Instance.SelectedCurrencyOption.Key,
                                                           ReportViewModel.Instance.SelectedRevenueOption.Key,
                                                           out cl,
                                                           (ReportCaseSums)ReportViewModel.Instance.SelectedSummarizationOption.Value,"PRIVARA.Default",description);

            // A result of zero or less queues the same no-reportable-cases warning and fires
            // completion, so processing does not stop on this item.
            if (rptId <= 0)
            {
                const string caption = "No Reportable Cases";
                const string message =
                    "All cases in this report group have been excluded. Please select a different report group, or make cases in this report group reportable to run this report.";

                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Threading.DispatcherOperationCallback(b =>
                {
                    DialogService.Instance.ShowConfirmationDialog(message, caption,
                                                    PrivaraMessageBoxButtons.Ok, PrivaraMessageBoxModes.Warning);
                    return null;
                }), null);

                MouseManager.SetCursor(false);
                EventMgr.Fire("BatchReport.Completed", this, new PhdEventArgs<string>("BatchReport.Completed", reportNamesId));
                return;
            }

            var graphReportsData = GraphManager.GetGraphReportData(rptId, selectedCaseIds, repDef, ReportViewModel.Instance.ReportGraphImageWidth,
                                                                   ReportViewModel.Instance.ReportGraphImageHeight, ReportViewModel.Instance.ReportGraphImageDpi,null);

            var caseName = repDef.Label.Trim();
            var reportTask = new ReportTaskStruc
            {
                RptId = rptId,
                ReportName = caseName,
                Description = caseName + " (Batch Report)",
            };


            // The batch path also passes the report names id and the CaseListCl to AddReport,
            // which the other handlers do not.
            var progress = ReportProgressTask.AddReport(reportTask, graphReportsData, isPetroVisionFormat || isCsvFormat, reportId, cl);

            var currencyOption = ReportViewModel.Instance.SelectedCurrencyOption;
            var currencyKey = currencyOption.Key;

            var unitOption = ReportViewModel.Instance.SelectedUnitOption;
            var unitKey = unitOption.Key;

            // Revenue factor and theme are resolved exactly as in the other two handlers.
            var allCorpCurrencies = CorpCurrencyPrefixClass.CorpCurrencyPrefixClassInstance.getAll().ToList();
            var revenueFactor = 1;

            var corpCurrencyPrefixStruc = allCorpCurrencies.FirstOrDefault(x => x.Prefix == ReportViewModel.Instance.SelectedRevenueOption.Key);
            if (corpCurrencyPrefixStruc != null)
            {
                revenueFactor = corpCurrencyPrefixStruc.Factor;
            }
            string theme = CurrentUser.CurrentTheme.ToString();
            if (theme ==  "Default")
            {
                theme = "PRIVARADefault";
            }
            MouseManager.SetCursor(false);
            var showFromBatch = true;
            // The batch's own ScenarioId is passed as the last argument, where the context-menu
            // path passes 0.
            var success = CaseEco.Instance.RunMultiCaseRpt(rptId, numYears, numMonths, reportId, unitKey, currencyKey, revenueFactor,showFromBatch, theme, batchReport.ScenarioId);
            // _selectedCases takes the case ids collected by the batch write, replacing whatever
            // the case list selection held.
            _selectedCases = cl.multiScenCaseIds;
            if (!success && progress != null)
            {
                progress.CancelTask();
                DialogService.Instance.ShowMessage("There was an error opening the Report:" + CaseEco.Instance.LastError, "Error Running Report", false);
                ReportProgressTask.ReportRunning = false;
                // After cancelling the progress entry and showing the error, completion is fired
                // so the batch can move past this failed report.
                EventMgr.Fire("BatchReport.Completed", this, new PhdEventArgs<string>("BatchReport.Completed", reportNamesId));
            }
        }
    }
}
