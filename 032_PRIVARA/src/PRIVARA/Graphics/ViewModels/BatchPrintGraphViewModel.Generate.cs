using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.PhdSql.GraphPrint;
using PRIVARA.PhdSql.Tables;
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics.ViewModels
{
    public partial class BatchPrintGraphViewModel
    {
        /// <summary>
        /// Makes the report's graph images: for every case and scenario of the report, each report
        /// graph (by slot number, or by name when the slot is -1) is built off screen, rendered and
        /// written to the report. Progress goes out on "BatchReport.Progress" every
        /// GraphProgressChunkCount graphs, and once more, completed, at the end or on a cancel.
        /// </summary>
        public static void GenerateReportGraphs(GraphReportsData graphData)
        {
            int sinceProgress = 0;
            GraphPrint print = null;
            GraphManager.ProcessingBatchGraphPrint = true;
            try
            {
                if (graphData.Cancelled || graphData.CaseIds == null || !graphData.CaseIds.Any())
                    return;

                var user = CurrentUserClass.Instance;
                var connStr = new PhdSqlConnStrCl
                {
                    UsePrefix = false,
                    DataBaseLabel = user.DatabaseName.TrimEnd('\\'),
                    SrvLabel = user.ServerName.TrimEnd('\\'),
                    IntegratedSecurity = user.TrustedConnection,
                    UserName = user.DdUserName,
                    PassW = user.DdPassword
                };
                print = new GraphPrint(graphData.ReportId, graphData.CaseIds.Min(), graphData.CaseIds.Max(), connStr);

                foreach (int caseId in graphData.CaseIds)
                {
                    // Scenario entries carry (case id, scenario id, label); without any the user's
                    // scenario is printed.
                    var scenarios = graphData.Scenarios != null && graphData.Scenarios.Any()
                        ? graphData.Scenarios.Where(s => s.Id == caseId).Select(s => (scenarioId: s.ScenarioType, label: s.ScenarioName)).ToList()
                        : new List<(int scenarioId, string label)> { (user.ScenarioId, GraphPrintConst.ScenDefaultText) };

                    foreach (var scenario in scenarios)
                    {
                        if (graphData.Cancelled)
                            return;

                        GraphsCaseDataModel caseData = print.LoadCase(caseId, scenario.scenarioId)
                            ? GraphsCaseDataModel.GetCaseDataForBatchPrint(caseId, scenario.scenarioId, print)
                            : null;
                        foreach (var reportGraph in graphData.ReportGraphs)
                        {
                            GraphStruc? graph = caseData?.Graphs.Cast<GraphStruc?>().FirstOrDefault(g => reportGraph.GraphId >= 0
                                ? g.Value.GraphOrder == reportGraph.GraphId
                                : string.Equals(g.Value.Label?.Trim(), reportGraph.Title?.Trim(), StringComparison.OrdinalIgnoreCase));
                            if (graph != null)
                            {
                                print.GraphId = graph.Value.GraphId;
                                string image = CreateReportGraphImage(graph.Value.GraphId, caseData, graphData);
                                if (image != null)
                                    print.SaveGraph(caseId, graph.Value.GraphId, reportGraph.ReportType, scenario.label, image);
                            }
                            if (++sinceProgress >= graphData.GraphProgressChunkCount)
                            {
                                ReportProgress(graphData, sinceProgress, false);
                                sinceProgress = 0;
                            }
                        }
                        if (caseData != null && caseData != GraphManager.CurrentCaseData)
                            caseData.CloseCase();
                    }
                }
                print.Flush();
            }
            catch (Exception ex)
            {
                GraphManager.LogError(ex);
            }
            finally
            {
                print?.Close();
                GraphManager.ProcessingBatchGraphPrint = false;
                graphData.Processing = false;
                ReportProgress(graphData, sinceProgress, true);
            }
        }

        /// <summary>
        /// Builds one graph of the case off screen at the report's image size and returns it as a
        /// base64 PNG, or null when it can't be built.
        /// </summary>
        private static string CreateReportGraphImage(int graphId, GraphsCaseDataModel caseData, GraphReportsData graphData)
        {
            var (element, chart) = GraphManager.InitializeChartControl(new UserControl(), GraphOutputMode.Report);
            if (element == null)
                return null;
            var graph = new GraphViewModel(graphId, GraphOutputMode.Report, chart, caseData);
            graph.BuildPrintGraph();
            return RenderReportImage(element, graphData.ImageWidth, graphData.ImageHeight, graphData.ImageDpi);
        }

        /// <summary>
        /// The chart element rendered at width x height inches and dpi, as base64 PNG text.
        /// </summary>
        private static string RenderReportImage(FrameworkElement element, double width, double height, double dpi)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(PrintGraphUtils.RenderChart(element, width, height, dpi)));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        private static void ReportProgress(GraphReportsData graphData, int count, bool completed)
        {
            var progress = new GraphReportsProgressStruct
            {
                reportId = graphData.ReportId,
                incrementCount = count,
                incrementProgress = true,
                completed = completed
            };
            CurrentCaseCl.Instance.EventMgr.Fire("BatchReport.Progress", CurrentCaseCl.Instance,
                new PhdEventArgs<GraphReportsProgressStruct>("BatchReport.Progress", progress));
        }
    }
}
