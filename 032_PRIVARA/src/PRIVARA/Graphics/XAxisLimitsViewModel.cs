using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Bindings for the x-axis tab of the graph properties dialog: the rate-time axis style, the
    /// axis type and the graph's start rules, read from the active graph.
    /// </summary>
    public class XAxisLimitsViewModel : NotifiableDataViewModel, IGraphPropertyViewModel
    {
        private static XAxisLimitsViewModel _instance;
        private RTXAxisStyleEnum _xAxisRTListSelectedValue;
        private bool _xAxisIsLinear = true;
        private int _logOffsetSelectedValue;

        public static XAxisLimitsViewModel Instance => _instance ?? (_instance = new XAxisLimitsViewModel());

        public XAxisLimitsViewModel()
        {
            FillMinRuleList([]);
        }

        /// <summary>
        /// The graph's start rules by rule name (one entry for every rule kind; kinds the graph has
        /// no rule for hold an empty rule).
        /// </summary>
        public Dictionary<string, GraphStartEndStruc> MinRuleList { get; } = new Dictionary<string, GraphStartEndStruc>();

        public RTXAxisStyleEnum XAxisRTListSelectedValue
        {
            get => _xAxisRTListSelectedValue;
            set
            {
                _xAxisRTListSelectedValue = value;
                OnPropertyChanged(nameof(XAxisRTListSelectedValue));
                OnPropertyChanged(nameof(XAxisIsMonthly));
            }
        }

        /// <summary>
        /// True when the rate-time x-axis counts months.
        /// </summary>
        public bool XAxisIsMonthly => XAxisRTListSelectedValue == RTXAxisStyleEnum.MonthsOfs;

        public bool XAxisIsLinear
        {
            get => _xAxisIsLinear;
            set
            {
                _xAxisIsLinear = value;
                OnPropertyChanged(nameof(XAxisIsLinear));
            }
        }

        /// <summary>
        /// Power of ten of the first value of a log x-axis.
        /// </summary>
        public int LogOffsetSelectedValue
        {
            get => _logOffsetSelectedValue;
            set
            {
                _logOffsetSelectedValue = value;
                OnPropertyChanged(nameof(LogOffsetSelectedValue));
            }
        }

        public void Initialize()
        {
            ResetXAxisTypeOnCancel();
        }

        /// <summary>
        /// Reads the axis settings of the active graph again, dropping unsaved choices.
        /// </summary>
        public void ResetXAxisTypeOnCancel()
        {
            var graph = GraphManager.ActiveGraph;
            if (graph == null)
            {
                FillMinRuleList([]);
                return;
            }

            XAxisRTListSelectedValue = graph.GraphData.RtAxisStyle;
            XAxisIsLinear = graph.IsXAxisLinear();

            var startRules = graph.GraphData.GraphStartEndList.Where(r => r.GraphStartOrEnd == GraphStartOrEndEnum.Start).ToList();
            FillMinRuleList(startRules);

            var logRule = startRules.FirstOrDefault(r => r.GraphStartEndRule == GraphStartEndRuleEnum.FixedCumValue);
            LogOffsetSelectedValue = logRule == null ? 0 : (int)logRule.GraphRuleOffset;
        }

        /// <summary>
        /// One entry for every rule kind: the graph's start rule of that kind, or an empty rule.
        /// </summary>
        private void FillMinRuleList(List<GraphStartEndStruc> startRules)
        {
            MinRuleList.Clear();
            foreach (GraphStartEndRuleEnum rule in Enum.GetValues(typeof(GraphStartEndRuleEnum)))
            {
                var startRule = startRules.FirstOrDefault(r => r.GraphStartEndRule == rule);
                if (startRule == null)
                {
                    startRule = new GraphStartEndStruc();
                    startRule.Clear();
                    startRule.GraphStartEndRule = rule;
                }

                MinRuleList[rule.ToString()] = startRule;
            }
        }

        public GraphPropertyViewModelSaveFlag SaveChanges()
        {
            var graph = GraphManager.ActiveGraph;
            if (graph == null)
                return GraphPropertyViewModelSaveFlag.SaveFailed;

            GraphViewModel.GraphTypeToAxisTypeEnums(graph.GraphType, out var curXAxisType, out var curYAxisType);
            var xAxisType = XAxisIsLinear ? AxisTypeEnum.Linear : AxisTypeEnum.Log;

            // The log offset goes to the graph's fixed cum value start rule, the rule it was read from.
            var logRule = graph.GraphData.GraphStartEndList?.FirstOrDefault(r => r.GraphStartOrEnd == GraphStartOrEndEnum.Start && r.GraphStartEndRule == GraphStartEndRuleEnum.FixedCumValue);
            var logOffsetChanged = logRule != null && (int)logRule.GraphRuleOffset != LogOffsetSelectedValue;
            if (logOffsetChanged)
            {
                logRule.GraphRuleOffset = LogOffsetSelectedValue;
                logRule.Status = RecordStatus.Change;
                graph.GraphData.SaveGraphDefinitionData(false);
            }

            if (graph.GraphData.RtAxisStyle == XAxisRTListSelectedValue && xAxisType == curXAxisType && !logOffsetChanged)
                return GraphPropertyViewModelSaveFlag.SaveSuccessful;

            // Keeps the current Y-axis type and replaces only the X part of the combined graph type.
            graph.GraphType = GraphViewModel.XandYAxisTypeToGraphType(xAxisType, curYAxisType);
            graph.GraphData.RtAxisStyle = XAxisRTListSelectedValue;
            GraphManager.IsDirty = true;
            return GraphPropertyViewModelSaveFlag.RebuildGraph;
        }

        public bool CanSaveChanges()
        {
            return true;
        }

        public bool TabHasError(out string error)
        {
            error = string.Empty;
            return false;
        }

        public void ReloadProductList()
        {
        }
    }
}
