/*
 * Wraps a graph template for selection and exposes its style, its label and whether it can be
 * applied. The constructor disables it when the major phase has no history and the RT axis style
 * is not DaysOfs. The IsEnabled setter keeps the tooltip in step: null when enabled and a fixed
 * message when disabled.
 */
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels.ViewModels
{
    public class GraphTemplateCl
    {
        private string _disabledTemplateTooltip;
        private bool _isEnabled = true;

        public GraphTemplateCl(GraphTemplateStruc workItem, bool majorPhaseHasHist)
        {
            WorkItem = workItem;
            // Only the DaysOfs style counts as a linear axis.
            var isLinearAxis = WorkItem.RTAxisStyle == RTXAxisStyleEnum.DaysOfs;

            //non-linear rt axis plots cannot show data from majorPhases without hist.
            if (!majorPhaseHasHist && !isLinearAxis)
                IsEnabled = false;
            else
                IsEnabled = true;
        }

        public GraphTemplateStruc WorkItem { get; }

        public int GraphStyle => WorkItem.GraphStyle;

        public string GraphLabel => WorkItem.Label;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value; 
                if (_isEnabled)
                    DisabledTemplateTooltip = null;
                else
                    DisabledTemplateTooltip =
                        "Cannot apply this template because major phase has no history.";
            }
        }

        public string DisabledTemplateTooltip
        {
            get { return _disabledTemplateTooltip; }
            // A value set here is replaced by the next IsEnabled assignment.
            set { _disabledTemplateTooltip = value; }
        }
    }
}
