/*
 * Checks three graphics calculations. The Turner critical velocity, and its conversion to a flow
 * rate, are compared against hand-written formulas. A graph segment's children must be relinked
 * when its point count changes, and a graph product's stream flag must start false.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Graphics;
using Xunit;

namespace PHDWin.Tests
{
    public class GraphicsTests
    {
        [Fact]
        public void CriticalFlowRate_TurnerVelocityThroughTubingAreaAndTheZFactorCorrelation()
        {
            // The velocity must match the written formula to ten decimal places.
            double velocity = CriticalFlowRateCls.TurnerCriticalVelocity(20, 45, 5);
            Assert.Equal(1.912 * Math.Pow(20, 0.25) * Math.Pow(40, 0.25) / Math.Sqrt(5), velocity, 10);

            // A 12-inch tubing is 1 ft across: area pi/4 square feet.
            double rate = CriticalFlowRateCls.CriticalVelocityToCriticalFlowRate(velocity, 1000, 12, 600, 0.9);
            // With an area of π/4, the expected rate is 3.06 × 1000 × v × 0.7854 / 540, where 540
            // is 600 × 0.9.
            Assert.Equal(3.06 * 1000 * velocity * (Math.PI / 4) / (600 * 0.9), rate, 8);

            Assert.True(CriticalFlowRateCls.TestZFactor());
        }

        [Fact]
        public void GraphSegmentData_AssignData_RelinksChildrenWhenPointCountChangesButChildCountStays()
        {
            var segment = new BralaNor.GraphSegmentData(null, PRIVARA.Common.Projection_TypesEnum.Proj_DeckProjection, 0, 1, false);
            segment.AssignData(new List<double> { 1, 2, 3, 4 }, new List<double> { 10, 20, 30, 40 });

            // Four points to five: the points are recreated, and both counts give two children.
            segment.AssignData(new List<double> { 1, 2, 3, 4, 5 }, new List<double> { 11, 21, 31, 41, 51 });

            Assert.Equal(2, segment.Children.Count);
            // Assert.Same shows the children hold the segment's new point objects, not copies;
            // index 3 of the segment is the second point of the second child.
            Assert.Same(segment[0], segment.Children[0][0]);
            Assert.Same(segment[3], segment.Children[1][1]);
            // 41 is the fourth Y value of the second AssignData call, so the child sees the new
            // data.
            Assert.Equal(41, segment.Children[1][1].Y);
        }

        [Fact]
        public void SelectedGraphProduct_StreamEnabledWithoutStreamListIsFalse()
        {
            var product = new SelectedGraphProduct();

            Assert.False(product.StreamEnabled);
        }
    }
}
