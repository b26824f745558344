/*
 * Holds checkbox flags for the slope reference lines and their shading, and asks the supplied
 * graph view model whether such lines can be drawn.
 */
using System;
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Tracks the check state for ref lines
    /// </summary>
    public class ReferenceLineCheckState : NotifiableDataViewModel
    {
        private GraphViewModel _viewModel;
        public ReferenceLineCheckState(GraphViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// Resets only the three line flags; the shade flags and IndicatorSource keep their values.
        /// </summary>
        public void Clear()
        {
            this.QuarterSlopeIsChecked = false;
            this.HalfSlopeIsChecked = false;
            this.UnitSlopeIsChecked = false;
        }

        public Boolean QuarterSlopeIsChecked { get; set; }
        public Boolean HalfSlopeIsChecked { get; set; }
        public Boolean UnitSlopeIsChecked { get; set; }

        public Boolean QuarterSlopeShadeIsChecked { get; set; }
        public Boolean HalfSlopeShadeIsChecked { get; set; }
        public Boolean UnitSlopeShadeIsChecked { get; set; }        

        public Int32 IndicatorSource { get; set; }

        /// <summary>
        /// Read from the graph view model on each access and never cached here, so it follows that
        /// model's current answer.
        /// </summary>
        public bool SupportsReferenceLines
        {
            get
            {
                return _viewModel.CanDrawReferenceLines;
            }
        }
    }
}
