/*
 * Drives an interactive bend of a selected ARPS or SEDM projection segment: dragging a point
 * inside the segment refits its BFactor and decline so the curve passes through that point.
 * MouseDownBetaBend must run first. It stores the allowed date, cum and rate ranges and the curve
 * type in fields, and primes HotSpotData with the segment's original extents. ValidateGraphPos
 * checks positions against those ranges. MouseMoveBetaBend converts the mouse position and passes
 * it to CalcSEDMBend or CalcBetaBend, which update the segment. MouseUpBetaBend saves a dirty
 * segment and ends the drag.
 */
using System;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Graphics.Projections;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.Graphics
{
    public class BetaBendCls
    {
        /// <summary>
        /// Reading this has a side effect: outside beta-bend mode it clears the valid flag, so
        /// BetaBendDate then also returns the default date.
        /// </summary>
        public bool BetaBendDateValid
        {
            get
            {
                if (!_graph.BetaBendMode)
                {
                    _betaBendDateValid = false;
                }
                return _betaBendDateValid;
            }
        }

        /// <summary>
        /// Returns CurrentUser.DefaultDate unless a bend has been computed. Setting it also copies
        /// the value to GraphManager.BFactorBendDate, but only when the value changes.
        /// </summary>
        public DateTime BetaBendDate
        {
            get
            {
                if (_betaBendDateValid)
                {
                    return _betaBendDate;
                }
                return CurrentUser.DefaultDate;
            }
            set
            {
                if (_betaBendDate != value)
                {
                    _betaBendDate = value;
                     GraphManager.BFactorBendDate = value;
                }
            }
        }

        /// <summary>
        /// Date bounds of the segment being bent. MouseDownBetaBend sets them and ValidateGraphPos
        /// reads them.
        /// </summary>
        private DateTime _minDate = CurrentUserClass.DefaultDate;
        private DateTime _maxDate = CurrentUserClass.DefaultDate;

        private string _unitString;
        /// <summary>
        /// Cum bounds for rate-cum graphs; set to 0.0 on other graph styles.
        /// </summary>
        private double _minCum = 0.0;
        private double _maxCum = 0.0;
        /// <summary>
        /// Rate bounds, ordered so that _qMin is the lower of the segment's begin and end rates.
        /// </summary>
        private double _qMax;
        private double _qMin;
        /// <summary>
        /// Curve type captured at mouse down; MouseMoveBetaBend dispatches on it.
        /// </summary>
        private Projection_TypesEnum _betaBendTypeCurve = Projection_TypesEnum.None;

        private DateTime _betaBendDate = CurrentUser.DefaultDate;
        private bool _betaBendDateValid;

        private readonly GraphViewModel _graph;

        public BetaBendCls(GraphViewModel graphClass)
        {
            _graph = graphClass;
        }

        public bool RedrawHotPoints()
        {
            return _graph.DrawHotPoints(_graph.SelectedSegment);
        }

        /// <summary>
        /// DraggingSegment is set before any check, so it is true even when this method returns
        /// false; MouseUpBetaBend clears it.
        /// </summary>
        public bool MouseDownBetaBend(double graphX, double graphY)
        {
            _graph.DraggingSegment = true;

            if (!(GraphManager.Editor.SelectedSegmentEditor is SegmentEditorViewModel selSegEditor))
            {
                return false;
            }

            // Remembers the decline type at the start of the drag; MouseUpBetaBend sets it back to
            // Unknown.
            selSegEditor.MouseDownDeclineCurveType = selSegEditor.DeclineType;

            SegmentViewModel selSeg = _graph.SelectedSegment;
            if (selSeg == null || !selSeg.IsSegmentOnGraph)
            {
                return false;
            }

            // Only ARPS and SEDM segments can be bent.
            if (selSeg.SegmentType != Projection_TypesEnum.Proj_ARPS &&
                selSeg.SegmentType != Projection_TypesEnum.Proj_SEDM)
            {
                return false;
            }

            GraphProductViewModel selProd = selSeg.GraphProduct;

            _betaBendDateValid = false;
            _unitString = _graph.YAxisLabelsData.UnitString(selProd, false, 0, ProdRoleEnum.projection, false);
            _betaBendTypeCurve = selSeg.SegmentType;

            // For a declining segment with BegQ 200 and EndQ 50, this gives _qMin 50 and _qMax
            // 200. An inclining segment is ordered the same way.
            if (selSeg.BegQ <= selSeg.EndQ)
            {
                _qMin = selSeg.BegQ;
                _qMax = selSeg.EndQ;
            }
            else
            {
                _qMax = selSeg.BegQ;
                _qMin = selSeg.EndQ;
            }

            ForecastProductViewModel majorPhaseProduct = null;
            // On rate-cum graphs, x values are cumulative volumes of the major-phase product. That
            // is the selected product itself when the ids match. Without a major-phase product the
            // bend cannot be placed.
            if (_graph.GraphStyle == GraphStyleEnum.rateCum)
            {
                if (_graph.MajorPhaseProductId == selProd.ProductId)
                {
                    majorPhaseProduct = selProd;
                }
                else
                {
                    majorPhaseProduct = _graph.MajorPhaseProduct;
                }

                if (majorPhaseProduct == null)
                {
                    return false;
                }
            }

            // Set min and max date
            _minDate = selSeg.SegmentDate;
            // One second before SegmentEnd, so the upper date bound falls strictly inside the
            // segment.
            _maxDate = selSeg.SegmentEnd.AddSeconds(-1);

            if (_graph.GraphStyle == GraphStyleEnum.rateCum)
            {
                // The date bounds are turned into cum bounds through the major-phase product,
                // using the precedence the x axis is drawn with. If either lookup fails, the mouse
                // down is abandoned.
                bool ProjHasPrecedence = GraphManager.ProjectionDrawXAxisPrecedence(selProd, majorPhaseProduct);
                if (!ProductsUtil.GetCumVDateParametric(majorPhaseProduct, SpecialDatesEnum.SpecifiedDate,
                                                        _minDate, ProjHasPrecedence, ref _minCum))
                {
                    return false;
                }

                if (!ProductsUtil.GetCumVDateParametric(majorPhaseProduct, SpecialDatesEnum.SpecifiedDate,
                                                        _maxDate, ProjHasPrecedence, ref _maxCum))
                {
                    return false;
                }
            }
            else
            {
                _minCum = 0.0;
                _maxCum = 0.0;
            }

            // Records the segment's original extents: dates when x is time, cums otherwise. The
            // unused pair is zeroed or set to the default date.
            HotSpotData.Initialize(HotEventTypeEnum.BetaBend, selProd);

            if (_graph.GraphStyle == GraphStyleEnum.rateTime ||
                _graph.GraphStyle == GraphStyleEnum.rateTime)
            {
                HotSpotData.OrigStartXDate = selSeg.SegmentDate;
                HotSpotData.OrigEndXDate = selSeg.SegmentEnd;
                HotSpotData.OrigStartXCum = 0.0;
                HotSpotData.OrigEndXCum = 0.0;
            }
            else
            {
                HotSpotData.OrigStartXDate = CurrentUser.DefaultDate;
                HotSpotData.OrigEndXDate = CurrentUser.DefaultDate;
                HotSpotData.OrigStartXCum = selSeg.BegCum;
                HotSpotData.OrigEndXCum = selSeg.EndCum;
            }

            // Compute X & Y coords based on graph coords
            double tempX = graphX;
            double tempY = graphY;

            // Converts the press position into a date, a cum and a rate; the x value stored
            // matches the graph style.
            _graph.MoveProjections.Show_Coordinates(ref tempX, ref tempY, out DateTime origXCoordDate, out double origXCoordCum, out double origYCoord, ref _unitString);

            if (_graph.GraphStyle == GraphStyleEnum.rateCum)
            {
                HotSpotData.OrigXCoordCum = origXCoordCum;
                HotSpotData.OrigXCoordDate = CurrentUser.DefaultDate;
            }
            else
            {
                HotSpotData.OrigXCoordDate = origXCoordDate;
                HotSpotData.OrigXCoordCum = 0.0;
            }

            HotSpotData.OrigYCoord = origYCoord;

            return true;
        }

        public void UpdateBetaBendDate(DateTime newBetaDate)
        {
            BetaBendDate = newBetaDate;
        }


        /// <summary>
        /// True only when the position lies strictly inside the recorded ranges and not too close
        /// to either edge. For example, on rate-time with bounds 100 days apart, a date half a day
        /// after _minDate passes the first test but fails the one-day margin.
        /// </summary>
        public bool ValidateGraphPos(double xPos, double yPos)
        {
            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
            {
                return false;
            }

            GraphProductViewModel selProd = _graph.SelectedSegment.GraphProduct;

            const double MinXDiffInDays = 1.0;
            const double MinXPctDif = 1.0;
            const double MinYPctDif = 1.0;

            DateTime valDate = CurrentUser.DefaultDate;

            if (_graph.GraphStyle == GraphStyleEnum.rateTime ||
                _graph.GraphStyle == GraphStyleEnum.rateTime)
            {
                if (!_graph.GraphData.GetGraphStartDate(out DateTime graphStartDate))
                {
                    return false;
                }

                valDate = GraphViewModel.RTXPosToDate(xPos, graphStartDate, _graph.GraphData.RtAxisStyle, _graph.IsXAxisLinear());

                if (valDate <= _minDate || valDate >= _maxDate)
                {
                    return false;
                }

                if (Math.Abs((valDate - _minDate).TotalDays) < MinXDiffInDays ||
                    Math.Abs((valDate - _maxDate).TotalDays) < MinXDiffInDays)
                {
                    return false;
                }
            }
            else if (_graph.GraphStyle == GraphStyleEnum.rateCum)
            {
                double xCum = _graph.RCXPosToXCum(xPos);
                if (xCum <= _minCum || xCum >= _maxCum)
                {
                    return false;
                }

                // The margins are relative. With _minCum 1000 and _maxCum 5000, an xCum of 1005 is
                // 0.5% from _minCum, which is under 1%, so it is rejected.
                if (100.0 * Math.Abs(xCum - _minCum) / _minCum < MinXPctDif ||
                    100.0 * Math.Abs(xCum - _maxCum) / _maxCum < MinXPctDif)
                {
                    return false;
                }

                // A date is still needed on rate-cum graphs because the rate below is denormalized
                // at a date.
                ProductsUtil.GetDateAtCumParametric(selProd, xCum, true, ref valDate);
            }

            // The y position becomes a monthly rate, then is denormalized at valDate. valDate
            // stays the default date on graph styles other than rate-time and rate-cum.
            double qMouseGraph = GraphViewModel.YPosToMonthlyRate(yPos, selProd);
            qMouseGraph = _graph.NormalizeRateHelper.DenormalizeRate(selProd, qMouseGraph, valDate, out bool _);

            if (qMouseGraph >= _qMax || qMouseGraph <= _qMin)
            {
                return false;
            }

            // The same 1% margin applies to rates: with _qMin 50 and _qMax 200, a rate of 199 is
            // 0.5% from _qMax and is rejected.
            if (100.0 * Math.Abs(qMouseGraph - _qMax) / _qMax < MinYPctDif ||
                100.0 * Math.Abs(qMouseGraph - _qMin) / _qMin < MinYPctDif)
            {
                return false;
            }

            return true;
        }

        public bool MouseMoveBetaBend(double x, double y)
        {
            // Marks the hot spot as moving before the position is checked.
            HotSpotData.Moving = true;

            double tempX = x;
            double tempY = y;

            double yCoord;
            double xCumCoord;
            DateTime xDateCoord;

            _graph.MoveProjections.Show_Coordinates(ref tempX, ref tempY, out xDateCoord, out xCumCoord, out yCoord, ref _unitString);

            if (_graph != null && _graph.SelectedSegment != null)
            {
                // Positions at or outside the selected segment's dates are ignored.
                if (xDateCoord <= _graph.SelectedSegment.SegmentDate ||
                    xDateCoord >= _graph.SelectedSegment.SegmentEnd)
                {
                    return false;
                }
            }

            // The curve type comes from MouseDownBetaBend. Without a prior mouse down it is still
            // None, so the call falls through to false.
            if (_betaBendTypeCurve == Projection_TypesEnum.Proj_SEDM)
            {
                SegmentViewModel newSegment = null;
                return CalcSEDMBend(xDateCoord, xCumCoord, yCoord, false, ref newSegment);
            }

            if (_betaBendTypeCurve == Projection_TypesEnum.Proj_ARPS)
            {
                return CalcBetaBend(xDateCoord, xCumCoord, yCoord, false);
            }

            return false;
        }

        public void MouseUpBetaBend(double x, double y)
        {
            if (_graph == null)
            {
                return;
            }

            _graph.DraggingSegment = false;
            if (!(GraphManager.Editor.SelectedSegmentEditor is SegmentEditorViewModel selSegEditor))
            {
                return;
            }

            selSegEditor.MouseDownDeclineCurveType = DeclineCurveType.Unknown;

            // Did the user modify the projection?  If not, do not force a reload of the graph
            if (_graph.SelectedSegment?.IsDirty == true)
            {
                // A dirty segment is saved with GraphManager.UpdateSegmentVolumes turned off, and
                // the flag is set back to true after the save.
                GraphManager.UpdateSegmentVolumes = false;
                _graph.SelectedSegment.Save(SegmentViewModel.SaveOptions.NonActiveGraphs, true);
                GraphManager.UpdateSegmentVolumes = true;
            }

            HotSpotData.Clear();
            if (_graph.SelectedSegment != null)
            {
                // The segment takes the editor's BFactorValue after the save and after HotSpotData
                // is cleared.
                _graph.SelectedSegment.BFactor = selSegEditor.BFactorValue;
            }

            // Removes the dimming applied while the bend was being calculated, then reports the
            // change for the selected product.
            GraphManager.ActiveGraph?.MoveProjections.DimProjectionsAndHistory(false);
            GraphManager.ProjectionChanged(_graph.SelectedProduct);
        }

        // x graph coordinate : Can be either xDate or xCum, depending on our X Axis type
        // xCum : We ALWAYS need this, to convert to date when needed
        public bool CalcSEDMBend(DateTime xDate,
                                 double xCum,
                                 double qMouseGraph,
                                 bool isMouseUp,
                                 ref SegmentViewModel newSegment)
        {
            // Needs a selected segment that is on the graph. When newSegment is not null, it is
            // the segment that is refitted and updated instead of the selected one.
            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
            {
                return false;
            }

            GraphProductViewModel selProd = _graph.SelectedSegment.GraphProduct;

            // Verify the Indicated Qt
            if (qMouseGraph >= _graph.SelectedSegment.BegQ ||
                qMouseGraph / _graph.SelectedSegment.BegQ > 0.999)
            {
                return false;
            }

            if (qMouseGraph <= _graph.SelectedSegment.EndQ * 0.999)
            {
                return false;
            }

            ForecastProductViewModel majorPhaseProduct = null;
            bool projHasPrecedence = false;

            // Use _graph.XCumCoord if we're not using linear scale
            if (_graph.GraphStyle == GraphStyleEnum.rateCum)
            {
                if (_graph.MajorPhaseProductId == selProd.ProductId)
                {
                    majorPhaseProduct = selProd;
                }
                else
                {
                    majorPhaseProduct = _graph.MajorPhaseProduct;
                }
                if (majorPhaseProduct == null)
                {
                    return false;
                }

                // Determine the projection precedence
                projHasPrecedence = GraphManager.ProjectionDrawXAxisPrecedence(selProd, majorPhaseProduct);

                // Set the XDate using the projHasPrecedence
                DateTime theDate = CurrentUser.DefaultDate;
                if (!ProductsUtil.GetDateAtCumParametric(majorPhaseProduct, xCum, projHasPrecedence, ref theDate))
                {
                    _betaBendDateValid = false;
                    return false;
                }

                xDate = theDate;
            }

            SegStruct seg;
            // The fit starts from newSegment when it is given, otherwise from the selected
            // segment.
            if (newSegment != null)
            {
                seg = new SegStruct
                {
                    bFactor = newSegment.BFactor,
                    Di = newSegment.Decline,
                    EndDate = newSegment.SegmentEnd,
                    Qf = newSegment.EndQ,
                    Qi = newSegment.BegQ,
                    StartDate = newSegment.SegmentDate
                };
            }
            else
            {
                seg = new SegStruct
                {
                    bFactor = _graph.SelectedSegment.BFactor,
                    Di = _graph.SelectedSegment.Decline,
                    EndDate = _graph.SelectedSegment.SegmentEnd,
                    Qf = _graph.SelectedSegment.EndQ,
                    Qi = _graph.SelectedSegment.BegQ,
                    StartDate = _graph.SelectedSegment.SegmentDate
                };
            }

            // Searches for the BFactor at which the SEDM curve through the start rate and the
            // mouse point ends at Qf on EndDate. Each pass solves for the decline through the
            // mouse point at the current bF, evaluates the rate qt at EndDate, and compares it
            // with Qf.
            double bF = seg.bFactor;
            double di = seg.Di;
            double qt = 0.0;
            bool found = false;
            // -1 marks a bound not found yet. bFMin is the smallest bF seen with qt below Qf, and
            // bFMax the largest with qt at or above Qf.
            double bFMin = -1, bFMax = -1;
            double bFChange = 0.001;
            int i;

            const int MaxIter = 10000;

            for (i = 0; i < MaxIter; i++)
            {
                if (!ParametricFunctions.GetSEDMTau(seg.Qi, qMouseGraph,
                                             seg.StartDate, xDate,
                                             bF, ref di) ||
                     di <= 0.0)
                {
                    // If the fit fails, it retries once at bF 1.0; only a second failure leaves
                    // the loop.
                    bF = 1.0;

                    if (!ParametricFunctions.GetSEDMTau(seg.Qi, qMouseGraph,
                                                 seg.StartDate, xDate,
                                                 bF, ref di) ||
                         di <= 0.0)
                    {
                        break;
                    }
                }

                if (!ParametricFunctions.GetSEDMQt(seg.Qi, seg.StartDate,
                                                   seg.EndDate, di, bF, ref qt))
                {
                    break;
                }

                // The tolerance is in percent, so the relative error must be under 1e-8. On a
                // match, the decline is solved again from Qi to Qf over the whole segment, and
                // that becomes the result.
                if (100.0 * Math.Abs(qt - seg.Qf) / seg.Qf < 0.000001)
                {
                    double newDi = 0.0;
                    if (!ParametricFunctions.GetSEDMTau(seg.Qi, seg.Qf, seg.StartDate, seg.EndDate, bF, ref newDi) || newDi <= 0.0)
                    {
                        found = false;
                        break;
                    }

                    found = true;
                    seg.bFactor = bF;
                    seg.Di = newDi;
                    break;
                }

                bool wasChanged = false;

                // Until both bounds exist, bF steps by 0.001: down when qt is too low, up when it
                // is too high. Once bF is no more than 0.001, it is halved instead so it stays
                // positive. When both bounds exist and one just moved, bF goes to their midpoint:
                // bFMin 0.8 and bFMax 0.6 give 0.7.
                if (qt < seg.Qf)
                {
                    if (bFMin == -1 || bF < bFMin)
                    {
                        bFMin = bF;
                        wasChanged = true;
                    }

                    if (bFMin == -1 || bFMax == -1 || !wasChanged)
                    {
                        if (bF <= bFChange)
                        {
                            bF /= 2.0;
                        }
                        else
                        {
                            bF -= bFChange;
                        }
                    }
                    else
                    {
                        bF = (bFMin - bFMax) / 2.0 + bFMax;
                    }
                }
                else
                {
                    if (bFMax == -1 || bF > bFMax)
                    {
                        bFMax = bF;
                        wasChanged = true;
                    }

                    if (bFMin == -1 || bFMax == -1 || !wasChanged)
                    {
                        bF += bFChange;
                    }
                    else
                    {
                        bF = (bFMin - bFMax) / 2.0 + bFMax;
                    }
                }
            }

            // The search makes up to 10000 passes. Leaving without a match, or after a failed
            // solve, returns false.
            if (!found)
            {
                return false;
            }

            // A fitted BFactor above 1.0 is capped at 1.0, and the decline is solved again for the
            // capped value.
            if (seg.bFactor > 1.0)
            {
                seg.bFactor = 1.0;

                double newDi = 0.0;
                if (!ParametricFunctions.GetSEDMTau(seg.Qi, seg.Qf, seg.StartDate, seg.EndDate, seg.bFactor, ref newDi))
                {
                    return false;
                }

                seg.Di = newDi;
            }

            // Declines under 0.001 are rejected.
            if (seg.Di < 0.001)
            {
                return false;
            }

            SegmentViewModel procSeg = newSegment ?? _graph.SelectedSegment;

            procSeg.BFactor = seg.bFactor;
            procSeg.Decline = seg.Di;
            // Dates are written back only when they differ by more than a day, and rates only when
            // they differ by more than a relative 1e-6, so tiny differences from the fit leave
            // those values alone.
            if (Math.Abs((procSeg.SegmentEnd - seg.EndDate).TotalDays) > 1)
            {
                procSeg.SetEndDate(seg.EndDate);
            }

            if (procSeg.EndQ != seg.Qf &&
                Math.Abs(procSeg.EndQ - seg.Qf) / procSeg.EndQ > 0.000001)
            {
                procSeg.EndQ = seg.Qf;
            }

            if (procSeg.BegQ != seg.Qi &&
                Math.Abs(procSeg.BegQ - seg.Qi) / procSeg.BegQ > 0.000001)
            {
                procSeg.BegQ = seg.Qi;
            }

            if (Math.Abs((procSeg.SegmentDate - seg.StartDate).TotalDays) > 1)
            {
                procSeg.SetStartDate(seg.StartDate);
            }

            // Use _graph.XCumCoord if we're not using linear scale
            if (_graph.GraphStyle == GraphStyleEnum.rateCum)
            {
                // Use cumCoord to iterate to find the xDate
                // Set the XDate using the projHasPrecedence
                DateTime theDate = CurrentUser.DefaultDate;
                // The date is looked up again from xCum now that the segment has changed. A failed
                // lookup or an invalid date clears the valid flag.
                if (!ProductsUtil.GetDateAtCumParametric(majorPhaseProduct, xCum, projHasPrecedence, ref theDate) ||
                    !GraphUtil.DateIsValid(theDate))
                {
                    _betaBendDateValid = false;
                    return false;
                }

                xDate = theDate;
            }

            // Goes through the setter, which also updates GraphManager.BFactorBendDate.
            BetaBendDate = xDate;
            _betaBendDateValid = true;

            // Recalc the projection
            if (procSeg.IsDirty)
            {
                // Projections and history are dimmed while the segment is saved; isMouseUp is
                // passed on to the save.
                GraphManager.ActiveGraph?.MoveProjections.DimProjectionsAndHistory(true);
                procSeg.Save(SegmentViewModel.SaveOptions.NonActiveGraphs, isMouseUp);
            }

            _graph.MoveProjections.UpdateGraphAfterSegmentChange(_graph.SelectedSegment, isMouseUp, true);
            return false;
        }

        // x graph coordinate : Can be either xDate or xCum, depending on our X Axis type
        // xCum : We ALWAYS need this, to convert to date when needed
        public bool CalcBetaBend(DateTime XDate, double XCum, double QMouseGraph, bool isMouseUp)
        {
            // Same flow as CalcSEDMBend, but for ARPS segments. The fit is done by a single
            // BendArpsSegment call and always works on the selected segment.
            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
            {
                return false;
            }

            GraphProductViewModel selProd = _graph.SelectedSegment.GraphProduct;

            bool ProjHasPrecedence = false;

            ForecastProductViewModel majorPhaseProduct = null;
            if (_graph.GraphStyle == GraphStyleEnum.rateCum)
            {
                if (_graph.MajorPhaseProductId == selProd.ProductId)
                {
                    majorPhaseProduct = selProd;
                }
                else
                {
                    majorPhaseProduct = _graph.MajorPhaseProduct;
                }
                if (majorPhaseProduct == null)
                {
                    return false;
                }
            }

            // Use _graph.XCumCoord if we're not using linear scale
            if (_graph.GraphStyle == GraphStyleEnum.rateCum)
            {
                // Determine the projection precedence
                ProjHasPrecedence = GraphManager.ProjectionDrawXAxisPrecedence(selProd, majorPhaseProduct);

                // Set the XDate using the projHasPrecedence
                DateTime theDate = CurrentUser.DefaultDate;
                if (!ProductsUtil.GetDateAtCumParametric(majorPhaseProduct, XCum, ProjHasPrecedence, ref theDate))
                {
                    _betaBendDateValid = false;
                    return false;
                }

                XDate = theDate;
            }
            SegStruct seg = new SegStruct
            {
                bFactor = _graph.SelectedSegment.BFactor,
                Di = _graph.SelectedSegment.Decline,
                EndDate = _graph.SelectedSegment.SegmentEnd,
                Qf = _graph.SelectedSegment.EndQ,
                Qi = _graph.SelectedSegment.BegQ,
                StartDate = _graph.SelectedSegment.SegmentDate
            };

            bool success;
            // A non-positive BFactor is bent with a minimum decline of 0; otherwise the segment's
            // MinDecline is passed.
            if (seg.bFactor <= 0)
            {
                // Test for Exponential offscreen
                success = ParametricFunctions.BendArpsSegment(seg.Qi, seg.StartDate, QMouseGraph, XDate, seg.Qf, seg.EndDate, 0, ref seg);
            }
            else
            {
                // Assume Hyperbolic or Harmonic
                success = ParametricFunctions.BendArpsSegment(seg.Qi, seg.StartDate, QMouseGraph, XDate, seg.Qf, seg.EndDate, _graph.SelectedSegment.MinDecline, ref seg);
            }

            if (seg.bFactor < 0 && seg.Di <= _graph.SelectedSegment.MinDecline && _graph.SelectedSegment.MinDecline > 0) // Shouldn't be necessary but just to be safe
            {
                return false;
            }

            // Fits with a BFactor outside -1 to 6 are rejected, and so are declines above
            // GraphConst.MaxDecline.
            if (seg.bFactor > 6.0 || seg.bFactor < -1)
            {
                return false;
            }

            if (success)
            {
                if (seg.Di > GraphConst.MaxDecline)
                {
                    return false;
                }

                SegmentViewModel selSegment = _graph.SelectedSegment;
                selSegment.BFactor = seg.bFactor;
                selSegment.Decline = seg.Di;
                if (Math.Abs((selSegment.SegmentEnd - seg.EndDate).TotalDays) > 1)
                {
                    selSegment.SetEndDate(seg.EndDate);
                }

                // Same thresholds as in CalcSEDMBend: one day for dates, a relative 1e-6 for
                // rates.
                if ((selSegment.EndQ != seg.Qf) && (Math.Abs(selSegment.EndQ - seg.Qf) / selSegment.EndQ > 0.000001))
                {
                    selSegment.EndQ = seg.Qf;
                }
                if ((selSegment.BegQ != seg.Qi) && (Math.Abs(selSegment.BegQ - seg.Qi) / selSegment.BegQ > 0.000001))
                {
                    selSegment.BegQ = seg.Qi;
                }
                if (Math.Abs((selSegment.SegmentDate - seg.StartDate).TotalDays) > 1)
                {
                    selSegment.SetStartDate(seg.StartDate);
                }

                // Use _graph.XCumCoord if we're not using linear scale
                if (_graph.GraphStyle == GraphStyleEnum.rateCum)
                {
                    // Use cumCoord to iterate to find the xDate
                    // Set the XDate using the projHasPrecedence
                    DateTime theDate = CurrentUser.DefaultDate;
                    if (!ProductsUtil.GetDateAtCumParametric(majorPhaseProduct, XCum, ProjHasPrecedence, ref theDate))
                    {
                        _betaBendDateValid = false;
                        return false;
                    }

                    XDate = theDate;
                }
            }

            // Also reached when the bend did not succeed. In that case the segment is left as it
            // was, but the bend date is still set from XDate and marked valid.
            BetaBendDate = XDate;
            _betaBendDateValid = true;

            if (_graph.SelectedSegment.IsDirty)
            {
                GraphManager.ActiveGraph?.MoveProjections.DimProjectionsAndHistory(true);
                _graph.SelectedSegment.Save(SegmentViewModel.SaveOptions.NonActiveGraphs, isMouseUp);
            }

            // The graph is redrawn here only during the drag, not on mouse up.
            if (!isMouseUp)
            {
                _graph.MoveProjections.UpdateGraphAfterSegmentChange(_graph.SelectedSegment, false, true);
            }
            return false;
        }
    }
}
