using System;
using PRIVARA.Graphics;
using Xunit;

namespace PHDWin.Tests
{
    public class GraphicsTests
    {
        [Fact]
        public void CriticalFlowRate_TurnerVelocityThroughTubingAreaAndTheZFactorCorrelation()
        {
            double velocity = CriticalFlowRateCls.TurnerCriticalVelocity(20, 45, 5);
            Assert.Equal(1.912 * Math.Pow(20, 0.25) * Math.Pow(40, 0.25) / Math.Sqrt(5), velocity, 10);

            // A 12-inch tubing is 1 ft across: area pi/4 square feet.
            double rate = CriticalFlowRateCls.CriticalVelocityToCriticalFlowRate(velocity, 1000, 12, 600, 0.9);
            Assert.Equal(3.06 * 1000 * velocity * (Math.PI / 4) / (600 * 0.9), rate, 8);

            Assert.True(CriticalFlowRateCls.TestZFactor());
        }
    }
}
