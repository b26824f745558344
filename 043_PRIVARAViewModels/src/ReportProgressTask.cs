/*
 * Tracks one running report in the shared progress display, from the first compile events through
 * graph creation to writing summaries and launching. GraphReportsData carries the graph batch
 * inputs and works out the total graph count and chunk sizes. ReportProgressTask starts a progress
 * entry and subscribes to three progress events, each filtered by report id. The economics handler
 * either starts the graph batch or launches the report directly; when graphs are used, the graph
 * handler launches once the batch reports completion. A static list holds live tasks, and a static
 * counter behind ReportRunning raises ReportsRunningChanged each time it changes.
 */
#region PRIVARA

using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.Common.Events;
using PRIVARA.Core;
using PRIVARA.Core.Extensions;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PHD.EcoEngine;

#endregion

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Input for one report's batch graph printing: the cases, scenarios and graphs to draw, the
    /// callbacks that start and cancel printing, and the image size. The counts are derived once in
    /// the constructor and cannot change afterwards.
    /// </summary>
    public class GraphReportsData
    {
        public GraphReportsData
        (
            int reportId,
            List<int> caseIds,
            List<(int Id, int ScenarioType, string ScenarioName)> scenarios,
            List<(int GraphId, string Title, int ReportType)> reportGraphs,
            Action<GraphReportsData> batchPrintGraphs,
            Action<GraphReportsData> cancelBatchPrintGraphs,
            double imageWidth, double imageHeight, double imageDpi
        )
        {
            ReportId = reportId;
            CaseIds = caseIds;
            Scenarios = scenarios;
            ReportGraphs = reportGraphs;
            BatchPrintGraphs = batchPrintGraphs;
            CancelBatchPrintGraphs = cancelBatchPrintGraphs;
            ImageWidth = imageWidth;
            ImageHeight = imageHeight;
            ImageDpi = imageDpi;
            // Image values below their minimums are raised, not rejected: width and height to at
            // least 4 and DPI to at least 96, so a DPI of 72 becomes 96.
            if (ImageWidth < 4)
            {
                ImageWidth = 4;
            }
            if (ImageHeight < 4)
            {
                ImageHeight = 4;
            }
            if (ImageDpi < 96)
            {
                ImageDpi = 96;
            }

            // The counts are derived only when there is at least one graph and one case; otherwise
            // GraphsTotalCount stays 0 and both chunk counts keep their default of 1.
            if (ReportGraphs != null && ReportGraphs.Any() && CaseIds != null && CaseIds.Any())
            {
                // One graph per case, multiplied by the scenario count only when scenarios exist,
                // so null or empty scenarios do not zero the total: 5 graphs × 20 cases × 3
                // scenarios gives 300.
                GraphsTotalCount = ReportGraphs.Count * CaseIds.Count;

                if (Scenarios != null && Scenarios.Any())
                {
                    GraphsTotalCount = GraphsTotalCount * Scenarios.Count;
                }

                // Processing chunk size steps with the total: 300 to 799 gives 5, 800 or more
                // gives 10, and anything below 300 keeps 1.
                if (GraphsTotalCount >= 800)
                {
                    GraphProcessingChunkCount = 10;
                }
                else if (GraphsTotalCount >= 300)
                {
                    GraphProcessingChunkCount = 5;
                }

                // Totals above 100 report progress about once per hundredth, rounding the
                // remainder half down: 260 gives 2 plus a remainder of 60, so 3; 250 leaves a
                // remainder of 50, which is not above 50, so it stays 2.
                if (GraphsTotalCount > 100)
                {
                    GraphProgressChunkCount = GraphsTotalCount / 100;
                    if (GraphsTotalCount % 100.0 > 50.0)
                    {
                        ++GraphProgressChunkCount;
                    }
                }
            }
        }

        public int GraphProcessingChunkCount { get; } = 1;

        public int GraphProgressChunkCount { get; } = 1;

        public int ReportId { get; }
        public List<int> CaseIds { get; }
        public List<(int Id, int ScenarioType, string ScenarioName)> Scenarios { get; }
        public List<(int GraphId, string Title, int ReportType)> ReportGraphs { get; }
        public Action<GraphReportsData> BatchPrintGraphs { get; }
        public Action<GraphReportsData> CancelBatchPrintGraphs { get; }
        public double ImageWidth { get; }
        public double ImageHeight { get; }
        public double ImageDpi { get; }
        public bool Cancelled { get; set; }
        public int GraphsTotalCount { get; }
        /// <summary>
        /// OnCancelTask reads this flag to choose between cancelling the graph batch and cancelling
        /// the report compile.
        /// </summary>
        public bool Processing { get; set; }
    }

    /// <summary>
    /// Drives one report's progress entry in response to compile and graph events, then writes the
    /// report summaries and ends the entry. Instances are created through AddReport so that the
    /// static task list and the running-report counter stay in step.
    /// </summary>
    public class ReportProgressTask
    {
        #region Variables

        /// <summary>
        /// Interval in milliseconds of the timer that steps the bar after summaries are written;
        /// each tick adds 1 until the progress manager reports the task complete.
        /// </summary>
        private const double LaunchReportProgressDelay = 6000.0;
        /// <summary>
        /// Holds every live task, which also keeps each one referenced while it waits for events;
        /// it is created on the first AddReport.
        /// </summary>
        private static List<ReportProgressTask> _tasks;

        private Guid ProgressId;
        private string ProgressName;
        private ICommand CancelTaskCommand;
        private localEventCl _lclEvent;
        private readonly int _rptId;
        private GraphReportsData _graphsReportData;
        private bool _dataOnly;
        private int? _batchReportNamesId;
        private CaseListCl _batchReportsCaseList;

        /// <summary>
        /// Each flag marks the first event of its kind; that first event sets the label, switches
        /// to a determinate bar and sets the total, and later events only update the count.
        /// </summary>
        private bool _ecoCompileInitialized;
        private bool _groupCompileInitialized;
        private bool _graphsCompileInitialized;

        /// <summary>
        /// The handlers are kept in fields so that DisposeEvents can pass the same delegate
        /// instances to removeEventHandler.
        /// </summary>
        private readonly Func<object, PhdEventArgs<ReportProgressStruct>, bool>
            _onReportProgress;

        private readonly Func<object, PhdEventArgs<ReportProgressStruct>, bool>
            _onGroupCompileReportProgress;

        private readonly Func<object, PhdEventArgs<GraphReportsProgressStruct>, bool>
            _onGraphReportProgress;

        private const int LaunchReportProgressCount = 30;

        /// <summary>
        /// Backing count for ReportRunning; it counts reports, not tasks in the list.
        /// </summary>
        private static int _reports;

        #endregion

        #region Methods

        /// <summary>
        /// Raises the running count before constructing the task, so ReportsRunningChanged fires
        /// before the task's progress entry is started.
        /// </summary>
        public static ReportProgressTask AddReport(ReportTaskStruc rpt, GraphReportsData graphsReportData, bool dataOnly, int? batchReportNamesId = null, CaseListCl batchReportsCaseList = null)
        {
            if (_tasks == null)
            {
                _tasks = new List<ReportProgressTask>();
            }

            ReportRunning = true;

            var task = new ReportProgressTask(rpt, graphsReportData, dataOnly, batchReportNamesId, batchReportsCaseList);
            _tasks.Add(task);

            return task;
        }

        /// <summary>
        /// The predicate matches every task in the list, so the list is emptied, but the running
        /// count is lowered by only one through the ReportRunning setter.
        /// </summary>
        public static void RemoveReports()
        {
            _tasks?.RemoveAll(x => x is ReportProgressTask);
            ProgressManager.RemoveReports();
            ReportRunning = false;
        }

        /// <summary>
        /// The setter does not store the value: true adds one and false removes one, with a floor
        /// at zero. With two reports added and one completed, the count is 1 and the getter still
        /// returns true. Every set fires ReportsRunningChanged carrying the resulting getter value.
        /// </summary>
        public static bool ReportRunning
        {
            get => _reports > 0;
            set
            {
                if (value)
                {
                    _reports++;
                }
                else
                {
                    _reports--;
                }

                if (_reports < 0)
                {
                    _reports = 0;
                }

                var localEvent = new PhdEventArgs<string>("ReportsRunningChanged", ReportRunning);
                EventManager.PhdEventMgrCl.EventManager.Fire(eventName: "ReportsRunningChanged", sender: null,
                    args: localEvent);
            }
        }

        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        private int TotalCount = 100;

        /// <summary>
        /// Starts the progress entry with a total of 100 in indeterminate mode, then subscribes the
        /// three handlers. ProgressId has to exist first, because every handler writes to it.
        /// </summary>
        public ReportProgressTask
        (
            ReportTaskStruc rpt,
            GraphReportsData graphsReportData,
            bool dataOnly,
            int? batchReportNamesId = null,
            CaseListCl batchReportsCaseList = null
        )
        {
            CancelTaskCommand = new DelegateCommand(OnCancelTask);
            ProgressName = rpt.ReportName;
            _rptId = rpt.RptId;
            _graphsReportData = graphsReportData;
            _dataOnly = dataOnly;
            _batchReportNamesId = batchReportNamesId;
            _batchReportsCaseList = batchReportsCaseList;

            TotalCount = 100;

            ProgressId = ProgressManager.StartTask(rpt.Description, rpt.Description, TotalCount,
                CancelTaskCommand, true);
            ProgressManager.UpdateProgressLabel(ProgressId, "Preparing Report: " + ProgressName);
            ProgressManager.ShowIndeterminateProgress(ProgressId, true, true);

            _lclEvent = new localEventCl();

            _onReportProgress = OnReportProgress;
            _lclEvent.addEventItem("Report.Progress", _onReportProgress);

            _onGroupCompileReportProgress = OnGroupCompileReportProgress;
            _lclEvent.addEventItem("GroupCompile.Progress", _onGroupCompileReportProgress);

            _onGraphReportProgress = OnGraphReportProgress;
            _lclEvent.addEventItem("BatchReport.Progress", _onGraphReportProgress);

            // Moves the new entry to a count of 1 before any report event arrives.
            ProgressManager.ProgressTask(ProgressId, 1);
        }

        /// <summary>
        /// Disposes the event object only if DisposeEvents has not already cleared the field.
        /// </summary>
        ~ReportProgressTask()
        {
            _lclEvent?.Dispose();
        }

        /// <summary>
        /// Safe to call more than once: after the first call the field is null and later calls
        /// return at once.
        /// </summary>
        private void DisposeEvents()
        {
            if (_lclEvent == null)
            {
                return;
            }

            _lclEvent.removeEventHandler(_onReportProgress);
            _lclEvent.removeEventHandler(_onGroupCompileReportProgress);
            _lclEvent.removeEventHandler(_onGraphReportProgress);
            _lclEvent = null;
        }

        /// <summary>
        /// Normal end of the task: unsubscribe, end the progress entry, leave the list and lower
        /// the running count. For a batch report it also fires BatchReport.Completed with the batch
        /// names id so the batch can continue.
        /// </summary>
        public void CompleteTask()
        {
            DisposeEvents();
            ProgressManager.EndTask(ProgressId);
            _tasks.Remove(this);
            ReportRunning = false;

            if (_batchReportNamesId != null)
            {
                CurrentCaseCl.Instance.EventMgr.Fire<PRIVARA.EventManager.PhdEventArgs<string>>("BatchReport.Completed",
                    this, new PRIVARA.EventManager.PhdEventArgs<string>("BatchReport.Completed",
                        _batchReportNamesId.Value));
            }
        }

        /// <summary>
        /// Runs from the cancel command given to the progress entry. Once the graph batch is
        /// running, cancellation goes to its cancel callback; before that it goes to the economics
        /// engine by report id. The cleanup and batch notification then match CompleteTask.
        /// </summary>
        private void OnCancelTask()
        {
            // END THE TASK IMMEDIATELY
            ProgressManager.EndTask(ProgressId);

            if (ReportHasGraphData && _graphsReportData.Processing && _graphsReportData.CancelBatchPrintGraphs != null)
            {
                _graphsReportData.CancelBatchPrintGraphs.Invoke(_graphsReportData);
            }
            else
            {
                CaseEco.Instance.CancelReport(_rptId);
            }

            DisposeEvents();
            _tasks.Remove(this);
            ReportRunning = false;

            if (_batchReportNamesId != null)
            {
                CurrentCaseCl.Instance.EventMgr.Fire<PRIVARA.EventManager.PhdEventArgs<string>>("BatchReport.Completed",
                    this, new PRIVARA.EventManager.PhdEventArgs<string>("BatchReport.Completed",
                        _batchReportNamesId.Value));
            }
        }

        /// <summary>
        /// Ends the entry with a toast, but unlike OnCancelTask it leaves the running count alone
        /// and fires no batch event.
        /// </summary>
        public void CancelTask()
        {
            DisposeEvents();
            EndTask(ProgressName + " Cancelled");
        }

        public void EndTask(string message)
        {
            ProgressManager.EndTask(ProgressId);
            _tasks.Remove(this);
            // A null or empty message ends the task without a toast.
            if (!string.IsNullOrEmpty(message))
            {
                NotificationManager.ShowToastMessage(message, 60);
            }
        }

        /// <summary>
        /// True when graph data exists with a non-null graph list and at least one case; an empty
        /// graph list still counts.
        /// </summary>
        private bool ReportHasGraphData =>
            _graphsReportData != null && _graphsReportData.ReportGraphs != null &&
            _graphsReportData.CaseIds.Count > 0;

        /// <summary>
        /// Handles economics compile progress. Events for other reports are ignored, and every path
        /// returns false.
        /// </summary>
        private bool OnReportProgress(object sender, PhdEventArgs<ReportProgressStruct> ea)
        {
            // PROGRESS
            var localEa = (ReportProgressStruct)ea.Data;
            if (localEa.reportId != _rptId)
            {
                return false;
            }

            if (_ecoCompileInitialized == false)
            {
                _ecoCompileInitialized = true;
                ProgressManager.UpdateProgressLabel(ProgressId, "Building Economics: " + ProgressName);
                ProgressManager.ShowIndeterminateProgress(ProgressId, isIndeterminate: false);
                _ = ProgressManager.ProgressTask(ProgressId,
                    localEa.progressCount, localEa.progressTotalCount);
            }
            else
            {
                _ = ProgressManager.ProgressTask(ProgressId,
                        localEa.progressCount);
            }

            // When the count reaches the total, the bar resets to 0 of GraphsTotalCount and the
            // graph callback starts, with the launch deferred to OnGraphReportProgress; without
            // graphs or a callback, the report launches here.
            if (localEa.progressCount >= localEa.progressTotalCount)
            {
                ProgressManager.ShowIndeterminateProgress(ProgressId, isIndeterminate: true);

                // IF THERE IS GRAPH DATA TO GENERATE
                // GENERATE IT AND ADD TO PRINT DATASET
                if (ReportHasGraphData && _graphsReportData.BatchPrintGraphs != null)
                {
                    _ = ProgressManager.ProgressTask(ProgressId, 0.0,
                            _graphsReportData.GraphsTotalCount);
                    ProgressManager.UpdateProgressLabel(ProgressId, "Creating Graphs: " + ProgressName);

                    _graphsReportData.BatchPrintGraphs(_graphsReportData);
                }
                else
                {
                    LaunchReport(localEa.reportId);
                }
            }

            // Lets the display repaint while this handler is still on the call stack.
            AllowUIToUpdate();

            return false;
        }

        /// <summary>
        /// Same pattern as OnReportProgress, but reaching the total only returns the bar to
        /// indeterminate; this handler never launches the report.
        /// </summary>
        private bool OnGroupCompileReportProgress(object sender, PhdEventArgs<ReportProgressStruct> ea)
        {
            // GROUP PROGRESS
            var localEa = (ReportProgressStruct)ea.Data;
            if (localEa.reportId != _rptId)
            {
                return false;
            }

            if (_groupCompileInitialized == false)
            {
                _groupCompileInitialized = true;
                ProgressManager.UpdateProgressLabel(ProgressId, "Compiling Groups: " + ProgressName);
                ProgressManager.ShowIndeterminateProgress(ProgressId, isIndeterminate: false);
                _ = ProgressManager.ProgressTask(ProgressId,
                    localEa.progressCount, localEa.progressTotalCount);
            }
            else
            {
                _ = ProgressManager.ProgressTask(ProgressId,
                        localEa.progressCount);
            }

            if (localEa.progressCount >= localEa.progressTotalCount)
            {
                ProgressManager.ShowIndeterminateProgress(ProgressId, isIndeterminate: true);
            }

            AllowUIToUpdate();

            return false;
        }

        /// <summary>
        /// Handles graph batch progress for this report and launches the report when the batch
        /// reports completion.
        /// </summary>
        private bool OnGraphReportProgress(object sender, PhdEventArgs<GraphReportsProgressStruct> ea)
        {
            var localEa = (GraphReportsProgressStruct)ea.Data;
            if (localEa.reportId != _rptId)
            {
                return false;
            }

            if (_graphsCompileInitialized == false)
            {
                _graphsCompileInitialized = true;
                ProgressManager.UpdateProgressLabel(ProgressId, "Creating Graphs: " + ProgressName);

                // When the batch does not count increments, the bar stays indeterminate, but later
                // events still pass incrementCount on to the progress manager.
                if (localEa.incrementProgress)
                {
                    ProgressManager.ShowIndeterminateProgress(ProgressId, isIndeterminate: false);
                    ProgressManager.ProgressTask(ProgressId, localEa.incrementCount,
                        _graphsReportData.GraphsTotalCount);
                }
                else
                {
                    ProgressManager.ShowIndeterminateProgress(ProgressId, isIndeterminate: true);
                }
            }
            else
            {
                ProgressManager.ProgressTask(ProgressId, localEa.incrementCount);
            }

            // On completion the bar is filled to GraphsTotalCount, except for data-only runs, and
            // the report launches using the report id held in the graph data.
            if (localEa.completed)
            {
                ProgressManager.ShowIndeterminateProgress(ProgressId, isIndeterminate: true);
                if (_dataOnly == false)
                {
                    _ = ProgressManager.ProgressTask(ProgressId,
                            _graphsReportData.GraphsTotalCount);
                }

                LaunchReport(_graphsReportData.ReportId);
            }

            AllowUIToUpdate();

            return false;
        }

        /// <summary>
        /// The theme name "Default" is passed as "PRIVARADefault". Any other theme name is passed
        /// unchanged.
        /// </summary>
        public void LaunchReport(int reportId)
        {
            var theme = CurrentUserClass.Instance.CurrentTheme.ToString(CultureInfo.InvariantCulture);
            if (theme == "Default")
            {
                theme = "PRIVARADefault";
            }

            ProgressManager.UpdateProgressLabel(ProgressId, "Building Summaries: " + ProgressName);
            ProgressManager.ShowIndeterminateProgress(ProgressId, isIndeterminate: true);

            // The work is queued on the application dispatcher, so LaunchReport returns at once
            // even when it is called from inside a progress handler. The cancel button is removed
            // first, so summary writing cannot be cancelled.
            _ = System.Windows.Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                (DispatcherOperationCallback)(a =>
                {
                    ProgressManager.RemoveCancelButton(ProgressId);
                    ProgressManager.UpdateProgressLabel(ProgressId, "Completing Report: " + ProgressName);

                    // Batch runs write summaries through the batch's own case list and batch names
                    // id; otherwise the shared case list is used with 0.
                    if (_batchReportNamesId != null && _batchReportsCaseList != null)
                    {
                        _batchReportsCaseList.WriteReportSummariesBatch(_batchReportNamesId.Value, reportId, theme);
                    }
                    else
                    {
                        CaseListCl.Instance.WriteReportSummaries(0, reportId, theme);
                    }

                    ProgressManager.UpdateProgressLabel(ProgressId, "Launching Report: " + ProgressName);

                    // Data-only runs complete at once. Other runs start a timer that steps the bar
                    // to its total before CompleteTask runs.
                    if (_dataOnly)
                    {
                        CompleteTask();
                    }
                    else
                    {
                        var timer = new DispatcherTimer();
                        timer.Tick += EndProgressTimerTick;
                        timer.Interval = TimeSpan.FromMilliseconds(LaunchReportProgressDelay);
                        timer.Start();
                    }

                    return null;
                }), null);
        }

        /// <summary>
        /// Each tick adds 1 to the bar. On completion the timer is stopped and its handler detached
        /// so it stops firing, and CompleteTask is queued on the dispatcher.
        /// </summary>
        private void EndProgressTimerTick(object sender, EventArgs e)
        {
            _ = ProgressManager.ProgressTaskIncrement(ProgressId, 1.0);

            if (ProgressManager.ProgressTaskCompleted(ProgressId))
            {
                if (sender is DispatcherTimer timer)
                {
                    timer.Stop();
                    timer.Tick -= EndProgressTimerTick;
                }

                _ = System.Windows.Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal,
                    (DispatcherOperationCallback)(a =>
                    {
                        CompleteTask();
                        return null;
                    }), null);
            }
        }

        /// <summary>
        /// Input priority is below WPF render priority, so layout and rendering work already queued
        /// can run before these callbacks. The nested frame and the 20 ms sleep give the progress
        /// display time to update while a handler is still running.
        /// </summary>
        private static void AllowUIToUpdate()
        {
            var frame = new DispatcherFrame();

            _ = System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                DispatcherPriority.Input,
                (DispatcherOperationCallback)(parameter =>
                {
                    frame.Continue = false;

                    System.Threading.Thread.Sleep(20);

                    return null;
                }), null);

            System.Windows.Threading.Dispatcher.PushFrame(frame);

            System.Windows.Application.Current.Dispatcher.Invoke(
                DispatcherPriority.Input,
                // ReSharper disable once EmptyLambda
                () => { });
        }

        #endregion
    }
}
