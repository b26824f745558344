using PRIVARA.Common;
using PRIVARA.Graphics;
using Xunit;

namespace PHDWin.Tests
{
    public class GraphAxisTests
    {
        [Fact]
        public void XAxisStartRules_HoldTheMajorSopRuleALinearRateTimeGraphReads_BeforeAnyGraphIsActive()
        {
            // GraphViewModel.X_Labels reads this rule for every rate-time graph with a linear x axis.
            var rateRule = XAxisLimitsViewModel.Instance.MinRuleList["MajorSOP"];

            Assert.Equal(GraphStartEndRuleEnum.MajorSOP, rateRule.GraphStartEndRule);
            Assert.Equal(0.0, rateRule.GraphRuleOffset);
        }
    }
}
