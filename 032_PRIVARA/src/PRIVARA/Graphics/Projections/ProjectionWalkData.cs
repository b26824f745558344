using System;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.Graphics.Projections
{
    /// <summary>
    /// The walk point of a graph in walk mode: the date walked to on the selected product, and
    /// that product's actual rate, projected rate and projected decline there.
    /// </summary>
    public class ProjectionWalkData
    {
        private readonly GraphViewModel _graph;

        public ProjectionWalkData(GraphViewModel graph)
        {
            _graph = graph;
            ClearWalkPoint();
        }

        public DateTime WalkDate { get; set; } = CurrentUser.DefaultDate;

        /// <summary>
        /// The product the walk point is on; null when no walk point is shown.
        /// </summary>
        public ForecastProductViewModel WalkPointProduct { get; private set; }

        /// <summary>
        /// Set while the walk point itself moves the editor's walk date, so the spinner does not
        /// move the walk point back.
        /// </summary>
        public bool DisableWalkPointSpinEvent { get; set; }

        /// <summary>
        /// Walk values are read with projection precedence (the editor's walk precedence).
        /// </summary>
        public bool HasPrecedence => GraphManager.WalkPrecedenceIsProjection;

        /// <summary>
        /// Rates and decline at the walk date; negative when not known.
        /// </summary>
        public double QAct { get; private set; }

        public double QProj { get; private set; }

        public double DProj { get; private set; }

        public string QActStr => FormatValue(QAct);

        public string QProjStr => FormatValue(QProj);

        public string DProjStr => FormatValue(DProj);

        /// <summary>
        /// Starts walking on the segment: the walk date defaults to the segment's start.
        /// </summary>
        public void InitWalkMode(SegmentViewModel segment)
        {
            if (segment == null || segment.ForecastProduct == null)
                return;
            if (!WalkDate.DateIsValid())
                WalkDate = segment.SegmentDate;
            WalkPoint(WalkDate, segment.ForecastProduct.Segments.IndexOf(segment), segment.ForecastProduct);
        }

        /// <summary>
        /// Moves the walk point of the product to the date. With segmentIndex -1 the segment
        /// holding the date is used for the decline.
        /// </summary>
        public void WalkPoint(DateTime date, int segmentIndex, ForecastProductViewModel product)
        {
            if (product == null || !date.DateIsValid())
                return;
            WalkPointProduct = product;
            WalkDate = date;

            double rate = -1;
            QAct = ProductsUtil.GetRateVDate(product, date, false, ref rate) ? rate : -1;
            rate = -1;
            QProj = ProductsUtil.GetRateVDate(product, date, true, ref rate) ? rate : -1;

            var segment = segmentIndex >= 0
                ? product.GetSegment(segmentIndex)
                : product.Segments.FirstOrDefault(s => date >= s.SegmentDate && date <= s.SegmentEnd);
            DProj = -1;
            if (segment != null)
            {
                double decline = segment.Decline;
                if (segment.SegmentType == Projection_TypesEnum.Proj_ARPS && QProj > 0)
                {
                    double current = 0;
                    if (ParametricFunctions.GetArpsIDecl(QProj, segment.Decline, segment.BegQ, segment.BFactor, ref current))
                        decline = current;
                }
                DProj = decline;
            }

            var editor = GraphManager.Editor;
            if (editor != null && editor.SelectedGraph == _graph)
            {
                DisableWalkPointSpinEvent = true;
                try
                {
                    editor.UpdateWalkProperties(date, true);
                }
                finally
                {
                    DisableWalkPointSpinEvent = false;
                }
            }
        }

        public void ClearWalkPoint()
        {
            WalkPointProduct = null;
            QAct = -1;
            QProj = -1;
            DProj = -1;
        }

        private static string FormatValue(double value)
        {
            return value < 0 ? Properties.Resources.NotApplicableString : value.ToString("n2");
        }
    }
}
