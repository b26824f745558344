/*
 * Turns product projections into plotted rate-time segments for the graph. DrawRTSegment screens a
 * product and one of its segments, then sends formula-based products to DrawFormulaProduct. Other
 * products go through GetXandYValues, VerifyXYValues and AttachData, and DrawProjSym is called
 * last. DrawQualifiersRTSegment instead reads monthly values for one corporate scenario and
 * qualifier and adds them to the product as a non-editable segment. All the drawing methods share
 * `_graph` and `GraphStartDate` for converting dates and rates to positions, while
 * SortQualifierListByDefault reorders a qualifier list so the default comes first and the base
 * case last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using BralaNor;

namespace PRIVARA.Graphics
{
    public partial class DisplayProjections
    {
        /// <summary>
        /// Appends every qualifier to sortedQualifierList without clearing it, then moves the items
        /// within that list. For example, [A, B default, C base, D] is copied, then B goes to the
        /// front giving [B, A, C, D], then C goes to the end giving [B, A, D, C]. If one item is
        /// both default and base case, it ends at index 0, because the base-case move needs an
        /// index above 0.
        /// </summary>
        private void SortQualifierListByDefault(SortableObservableCollection<QualifierTreeCl> qualifierList, ref SortableObservableCollection<QualifierTreeCl> sortedQualifierList)
        {
            foreach (var qual in qualifierList)
            {
                sortedQualifierList.Add(qual);
            }

            // Only the first item flagged as default is used, and it is also marked selected,
            // which changes the shared item object.
            var qualDefault = qualifierList.FirstOrDefault(q => q.IsDefault == true);
            if (qualDefault != null)
            {
                qualDefault.IsSelected = true;
                var defaultQualIndx = sortedQualifierList.IndexOf(qualDefault);
                if (defaultQualIndx > 0 && defaultQualIndx < sortedQualifierList.Count)
                {
                    sortedQualifierList.RemoveAt(defaultQualIndx);
                    sortedQualifierList.Insert(0, qualDefault);
                }
            }

            var qualBaseCase = qualifierList.FirstOrDefault(q => q.IsBaseCaseProjection == true);
            if (qualBaseCase != null)
            {
                var qualBaseCaseIndx = sortedQualifierList.IndexOf(qualBaseCase);
                if (qualBaseCaseIndx > 0 && qualBaseCaseIndx < sortedQualifierList.Count)
                {
                    sortedQualifierList.RemoveAt(qualBaseCaseIndx);
                    sortedQualifierList.Add(qualBaseCase);
                }
            }
        }
        public void DrawQualifiersRTSegment(GraphProductViewModel product, int corpQualifierIdToDraw, ref ScenarioInfoStruct scenarioInfoStruct, DateTime startDate, DateTime endDate)
        {
            // 600 is only the starting capacity; the lists grow past it if there are more months.
            var ptsValue = new List<double>(600);
            var rtxPos = new List<double>(600);
            var nPointsNonZero = false;

            //** Define segment data to be drawn
            var segmentData = new CaseSeriesData(product,
                product.CaseId,false,1.0,false,false, false,null,false,false);
            // The end-point label is the trimmed product label followed by the scenario and
            // qualifier abbreviations in braces, for example "Oil {S1/Q2}".
            segmentData.EndPointLabel = product.Label.Trim() + " {" + scenarioInfoStruct.scenarioAbbr + "/" + scenarioInfoStruct.qualifierAbbr + "}";
            segmentData.ScenarioId = scenarioInfoStruct.corpScenarioId;
            segmentData.QualifierId = corpQualifierIdToDraw;
            // If either date is invalid or the range is empty or reversed, no segment is built or
            // added.
            if (GraphUtil.DateIsValid(startDate) && GraphUtil.DateIsValid(endDate) && endDate > startDate)
            {
                //Using CreateSeriesValues() doesn't work all the time, using FillPlotDates() instead
                var plotDates = GraphUtil.FillPlotDates(_graph, startDate, endDate); 
                // Filled by GetMonthlyValues through its out parameter; one entry per month with a
                // date and a rate.
                List<MonthValue> historyMonthlyRates;

                //******** Pull data for CORPORATE case ************************************************                                
                var retval = CaseEco.Instance.GetMonthlyValues(product.CaseId, scenarioInfoStruct.corpScenarioId, corpQualifierIdToDraw, product.ProductId, product.StreamId, (int)product.StreamInterest, Precedence.Case, Precedence.Case, 1, ref GraphUtil.EmptyRefList, ref plotDates, out  historyMonthlyRates);

                // A failed lookup returns before anything is added to the product.
                if (retval)
                {
                    for (var istep = 0; istep < historyMonthlyRates.Count; istep++)
                    {
                        // The x position comes from the month's date relative to GraphStartDate,
                        // and the y position from its monthly rate.
                        var x = _graph.DateToRTXPos(historyMonthlyRates[istep].date, GraphStartDate);
                        rtxPos.Add(x);


                        var y = _graph.MonthlyRateToYPos(historyMonthlyRates[istep].rate, product, true, ProdRoleEnum.projection);

                        if (product.ProductType == Product_TypesEnum.Ratio)
                        {
                            // Ratio products need an extra scale factor on top of the
                            // rate-to-position conversion.
                            y = y * GraphManager.GetRatioYConvFactor(product);
                        }

                        // A log y axis cannot plot values at or below zero, so such points become
                        // NaN. The flag is set for every other point, so on a linear axis even a
                        // zero rate sets it.
                        if (_graph.IsYAxisLog() && y <= 0)
                        {
                            y = double.NaN;
                        }
                        else
                        {
                            nPointsNonZero = true;
                        }
                        // Each point goes both into the lists checked below and into the segment
                        // itself.
                        ptsValue.Add(y);
                        segmentData.Add(new SegmentDataPoint(x, y));
                    }
                }
                else
                {
                    return;
                }
                // If the coordinate check fails, the segment is dropped even though it already
                // holds points.
                if (!VerifyXYValues(ref rtxPos, ref ptsValue)) return;

                // The segment is kept only when it has at least one x position and at least one
                // point that can be plotted.
                if (rtxPos.Count > 0 & nPointsNonZero)
                {
                    product.NonEditableSegments.Add(segmentData);
                    if (product.ShowEndPointLabel)
                    {
                        _graph.FlexChartControl.AddNonEditableSegmentEndPointLabel(product, segmentData);
                    }
                }
            }
        }


        /// <summary>
        /// Returns true when the product or segment is skipped on purpose or drawn, and false when
        /// a check or data step fails. Checks run in order: non-base product, forecast hidden,
        /// basis/type mismatch, formula basis, then segment index.
        /// </summary>
        public bool DrawRTSegment(GraphProductViewModel product, int segNdx, bool isMouseUp, int qualifierId, out bool forceEndPointLabelRedraw, int thisCase)
        {
            var bLog = false;
            forceEndPointLabelRedraw = false;

            //**** Skip this product if it's a non-base product
            if (product.IsNonBaseProduct)
            {
                return true;
            }

            //**** Forecasts can be toggled on and off,
            //      we still need to create the data though, even if its not graphed
            if (product.GraphForecast == false)
            {
                return true;
            }

            // The basis and type check comes before the index bounds check, so it only runs when
            // segNdx is a valid index.
            if (segNdx >= 0 && segNdx < product.Segments.Count
                && SegmentBasisMatch(product.ProjectionBasis, product.Segments[segNdx].SegmentType) == false)
            {
                return false;
            }

            if (product.ProjectionBasis == ProjectionBasisEnum.Formula)
            {
                // A formula product with no usable projection range loses its plotted points and
                // counts as handled rather than failed.
                if (!GraphUtil.DateIsValid(product.MinProjectionDate) || product.MaxProjectionDate <= product.MinProjectionDate)
                {
                    product.GraphSegmentDataPoints.Clear();
                    return true;
                }
                // Formula products are drawn as a whole, so segNdx plays no part in this path.
                return DrawFormulaProduct(product, qualifierId, out forceEndPointLabelRedraw, thisCase);
            }

            // For non-formula products, a missing segment (for example segNdx of -1, or no
            // segments at all) is treated as nothing to draw.
            if (segNdx < 0 || product.Segments.Count < 1 || segNdx > (product.Segments.Count - 1))
            { 
                return true; 
            }

            var isToBeDeleted = false;
            
            // A segment whose begin and end rates are both zero is flagged for deletion. The
            // exception is a scheduled segment with at least one positive scheduled value, which
            // is kept.
            if (product.Segments[segNdx].BegQ.NumberEqualsZero() && product.Segments[segNdx].EndQ.NumberEqualsZero()
                && product.ProjectionBasis != ProjectionBasisEnum.Formula)
            {
                //**** If seg=0, zero end-rate is symptom that a pin point is needed
                if (product.Segments[segNdx].SegmentType == Projection_TypesEnum.Proj_ProjSched)
                {
                    isToBeDeleted = !product.Segments[segNdx].ScheduledSegmentList.Any(s => s.ProductValue > 0);
                }
                else
                {
                    isToBeDeleted = true;
                }
            }
            // The graph's major phase product is passed to GetXandYValues along with this product.
            var forecast = _graph.MajorPhaseProduct;
            // The segment id is the key under which AttachData stores the points and DrawProjSym
            // draws the symbols.
            var key = product.Segments[segNdx].SegmentId;
            var ptsValue = new List<double>(600);
            var rtxPos = new List<double>(600);
            var ptsFcastRates = new List<double>();
            var ptsFcastDates = new List<DateTime>();

            var isLog10Y = false;

            if (isMouseUp)
            {
                isLog10Y = false;
                if ((product.ProjectionBasis == ProjectionBasisEnum.Formula ||
                     product.ProjectionBasis == ProjectionBasisEnum.Formula) && isLog10Y)
                {
                    for (var s = 0; s < ptsFcastRates.Count; s++)
                    {
                        var rtxval = _graph.DateToRTXPos(ptsFcastDates[s], GraphStartDate);

                        var ratesVal = _graph.MonthlyRateToYPos(ptsFcastRates[s], product, true, ProdRoleEnum.projection);
                        
                        if (ratesVal.NumberEqualsZero() && GraphManager.ActiveGraph.IsYAxisLog())
                        {
                            return false;
                        }
                        rtxPos.Add(rtxval);
                        ptsValue.Add(ratesVal);
                    }

                    if (product.Segments[segNdx].SegmentType == Projection_TypesEnum.Proj_DeckProjection)
                    {
                        var segNum = rtxPos.Count / 2;
                        for(var i =0; i < segNum; i++ )
                        {
                            var x = rtxPos.GetRange(i*2, 2);
                            var y = ptsValue.GetRange(i*2, 2);

                            if (!VerifyXYValues(ref x, ref y))
                            {
                                return false;
                            }

                            AttachDeckData(x, y, key, product, bLog, segNdx, product.MinY, false,
                                product.Segments[segNdx].DeckProjectionList.Count, -1);
                        }

                        DrawProjSym(product, key, false);
                        return true;
                    }
                    if (!VerifyXYValues(ref rtxPos, ref ptsValue))
                    {
                        return false;
                    }
                    AttachData(ref rtxPos, ref ptsValue, key, product, bLog, segNdx, product.MinY, false, _graph.CaseId, qualifierId);
                    DrawProjSym(product, key, false);
                    return true;
                }
                if (!GetXandYValues(product, forecast, segNdx, key, ref bLog,
                    ref rtxPos, ref ptsValue, ref ptsFcastDates, ref ptsFcastRates, thisCase, isToBeDeleted))
                {
                    return false;
                }
            }
            else
            {
                if (!GetXandYValues(product, forecast, segNdx, key, ref bLog,
                    ref rtxPos, ref ptsValue, ref ptsFcastDates, ref ptsFcastRates, thisCase, isToBeDeleted))
                {
                    return false;
                }
            }
            // Cached segment values are refreshed only on a linear-x, log-y graph. The qualifier
            // must be the active one or 0, the case must be the graph's own, and output must not
            // be in report mode.
            if (_graph.IsXAxisLinear() && _graph.IsYAxisLog())
            {
                if (qualifierId == GraphManager.ActiveQualifier || qualifierId == 0)
                {
                    if (thisCase == _graph.CaseId
                    && _graph.Output != GraphOutputMode.Report)
                    {
                        CacheSegmentValues.UpdateSegmentValues(product.Segments[segNdx], ptsFcastDates, ptsFcastRates);
                    }
                }
            }

            // The deletion flag is passed to the check and to AttachData, so a zero-rate segment
            // is still sent on with that flag.
            if (!VerifyXYValues(ref rtxPos, ref ptsValue, isToBeDeleted))
            {
                return false;
            }            

            // Points are attached only when there are some, but the projection symbols are redrawn
            // either way.
            if (rtxPos.Count > 0)
            {
                AttachData(ref rtxPos, ref ptsValue, key, product, bLog, segNdx, product.MinY, false, _graph.CaseId, qualifierId, 1.0, isToBeDeleted);
            }
            DrawProjSym(product, key, false);
            return true;
        }
        

        /// <summary>
        /// Builds the whole formula product as one series: segment index 0 and key -1 stand in for
        /// a real segment. A failure in GetXandYValues returns false without drawing.
        /// </summary>
        public bool DrawFormulaProduct(GraphProductViewModel product, int qualifierId, out bool forceEndPointLabelRedraw, int thisCase)
        {
            var bLog = false;
            forceEndPointLabelRedraw = false;
            var pts_value = new List<double>(600);
            var rtx_pos = new List<double>(600);
            var pts_fcast_rates = new List<double>();
            var pts_fcast_dates = new List<DateTime>();

            var forecast = _graph.MajorPhaseProduct;
           if (!GetXandYValues(product, forecast, 0, -1,
                ref bLog, ref rtx_pos, ref pts_value, ref pts_fcast_dates, ref pts_fcast_rates, thisCase, false))
            {
                return false;
            }

           // With no points, only the symbol step below runs.
           if (rtx_pos.Count > 0)
           {
                AttachData(ref rtx_pos, ref pts_value, -1, product, bLog, 0, product.MinY, false, _graph.CaseId, qualifierId);
           }

            // The -1 key matches the one AttachData was given above.
            DrawProjSym(product, -1, false);
            return true;
        }
    }
}
