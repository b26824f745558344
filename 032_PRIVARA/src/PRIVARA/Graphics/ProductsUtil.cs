/*
 * Works out labels, pre-cumulative values, rates, volumes, cumulatives, dates and per-segment
 * cumulative ranges for graph products. Most results come from turning special-date choices and
 * precedence flags into calls on the CaseEco engine singleton. Results come back as a bool success
 * flag with an out or ref value, and -1 or null marks a value that could not be found. Two caches
 * are kept: the pre-cum cache, keyed by case, scenario and product, and the sorted product-date
 * list held by GraphManager. The cum-based helpers chain together: a cum becomes a date on one
 * product, that date becomes a cum on the x-axis product, and that cum becomes a segment rate.
 */
using PRIVARA.Graphics.ViewModels;
using System.Collections.Generic;
using System.Windows.Controls;
using PRIVARA.Common;
using System;
using PRIVARA.Utilities.Extensions;
using System.CodeDom.Compiler;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.Corp;
using System.Linq;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables;
using Infragistics.Windows.DockManager;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.ViewModels.Classes;
using System.Runtime.CompilerServices;
using PRIVARA.Common.Interfaces;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Utility methods for dealing with Graph Products
    /// </summary>
    public static class ProductsUtil
    {
        /// <summary>
        /// Single shared instance, created once in the static constructor. GetProductLabel uses it
        /// for special-stream labels and GetRateVDate uses it for special-stream values.
        /// </summary>
        public static SpecialStreamsCls SpecialStreams { get; }

        /// <summary>
        /// Cache values of pre-cum that have already been calculated for a case
        /// Pre-cum is constant. The cumulative to the start of the case will not change
        /// as we change projections IF there are no precedence changes. Precedence
        /// changes cause clearing the pre-cum cache.
        /// </summary>
        private static readonly PreCumCacheCls PreCumCache;

        /// <summary>
        /// Runs once before any member of the class is first used, so both shared objects exist
        /// before any method here reads them.
        /// </summary>
        static ProductsUtil()
        {
            PreCumCache = new PreCumCacheCls();
            // The cache starts with no entries. Entries are only added by GetPreCumValue after a
            // successful engine call and are only removed by ClearPreCumCache.
            PreCumCache.Clear();

            SpecialStreams = new SpecialStreamsCls();
        }

        /// <summary>
        /// Get the pre-cum value for a product if required. 
        /// A product represents stream + = 0 and phase != non-hydrocarbon
        /// is either an asset or base product
        /// </summary>
        /// <param name="product">graph product item</param>
        /// <returns></returns>
        public static double? GetPreCumValue(this GraphProductViewModel product)
        {
            // Zero, not null, is returned for every product that needs no pre-cum, so callers can
            // add it without a null check. Null is kept for a pre-cum that is needed but could not
            // be computed.
            double preCumValue = 0;
            // Only the base stream (stream id 0) at net interest gets a pre-cum. Any other stream
            // id or interest leaves here with zero.
            if (product.StreamId != 0 || product.StreamInterest != Stream_InterestEnum.Int_Net)
                return preCumValue;

            // The product type filter runs before the data type filter. Both only decide whether a
            // pre-cum is needed at all.
            var productType = product.ProductType;
            // Cash, scalar and ratio products also get zero.
            if (productType == Product_TypesEnum.Cash ||
                productType == Product_TypesEnum.Scalar ||
                productType == Product_TypesEnum.Ratio)
                return preCumValue;

            var graphProductType = product.ProductDataType;
            // Monthly and daily schedule data leaves with zero as well, so only products that pass
            // all three filters reach the cache and the engine.
            if (graphProductType == GraphProdTypeEnum.MonthlySched ||
                graphProductType == GraphProdTypeEnum.DailySched)
                return preCumValue;


            // Stays true on a cache hit. On a miss it is set to false and only set back to true
            // once the engine value has been stored.
            bool isValid = true;

            // The cache key is case, the current user's scenario and product. The qualifier and
            // stream are not part of the key, although the engine call below does pass the current
            // qualifier.
            if (!PreCumCache.Get(product.CaseId, CurrentUserClass.Instance.ScenarioId, product.ProductId, out preCumValue))
            {
                isValid = false;

                // The engine is asked for history from the user default date up to endDate, which
                // is chosen below.
                DateTime startDate = CurrentUser.DefaultDate;
                DateTime  endDate = product.MinFormDate;

                // Fallback chain for the end date: MinFormDate, then MinHistoryDate, then the case
                // report date, then the current time. Each candidate is checked with
                // GraphUtil.DateIsValid before the next one is tried. For example, a product with
                // no valid MinFormDate but a valid MinHistoryDate ends at MinHistoryDate, and the
                // two later checks leave it unchanged.
                if (!GraphUtil.DateIsValid(endDate))
                {
                    endDate = product.MinHistoryDate;

                    if (!GraphUtil.DateIsValid(endDate))
                    {
                        endDate = product.Model.CaseData.ReportDate;
                    }
                    
                    if (!GraphUtil.DateIsValid(endDate))
                    {
                        endDate = DateTime.Now;
                    }
                }

                try
                {
                    // History precedence is requested, and the stream and interest passed are the
                    // base stream at net interest, because the filters above let nothing else
                    // reach this call.
                    if (!CaseEco.Instance.GetProductValue(product.CaseId, CurrentUserClass.Instance.ScenarioId, 
                        CurrentUserClass.Instance.QualifierId, product.ProductId, product.StreamId, (int)product.StreamInterest,
                        startDate, endDate, Precedence.History, out preCumValue))
                    {
                        // A false return leaves isValid false, so the method returns null and
                        // nothing is cached. The next call for the same key asks the engine again.
                        preCumValue = 0.0;
                    }
                    else
                    {
                        // Only successful values are cached, and they stay until ClearPreCumCache
                        // runs.
                        PreCumCache.Save(product.CaseId, CurrentUserClass.Instance.ScenarioId, product.ProductId, preCumValue);
                        isValid = true;
                    }
                }
                catch
                {
                    // An exception from the engine is swallowed. isValid is still false here, so
                    // the caller gets null rather than this zero.
                    preCumValue = 0;
                }
            }

            // Returns the cached or freshly computed value, or null when the engine call failed or
            // threw.
            return (isValid) ? preCumValue : null;
        }

        /// <summary>
        /// Empties every cached pre-cum, so the next GetPreCumValue call for each case, scenario
        /// and product goes back to the engine.
        /// </summary>
        public static void ClearPreCumCache()
        {
            if (PreCumCache != null)
                PreCumCache.Clear();
        }

        /// <summary>
        /// Returns the product label formatted for general use. Adds information when appropriate.
        /// </summary>
        /// <param name="productLabel"></param>
        /// <param name="productId"></param>
        /// <param name="graphProductType"></param>
        /// <param name="productType"></param>
        /// <param name="completionId"></param>
        /// <param name="streamId"></param>
        /// <param name="streamCatId"></param>
        /// <param name="streamInterest"></param>
        /// <returns></returns>
        public static string GetProductLabel(string productLabel, int productId, GraphProdTypeEnum graphProductType, 
            Product_TypesEnum productType, int completionId, int streamId, int streamCatId,
            Stream_InterestEnum streamInterest)
        {
            // A null or empty label returns a fixed text at once, and no other argument is looked
            // at.
            if (string.IsNullOrEmpty(productLabel))
                return "Empty Product";

            string intermProductLabel;
            string theLabel, modProductLabel;

            // Normalizes the raw label: surrounding spaces are trimmed, underscores become spaces
            // and '#' becomes '/'. For example, ' Gas_Rate#Day ' becomes 'Gas Rate/Day'.
            modProductLabel = productLabel.Trim().Replace("_", " ").Replace("#", "/");

            theLabel = string.Empty;

            // Exactly one of three base texts is chosen. Cumulative products get the resource
            // prefix in front. Daily schedule products tied to a non-zero completion get the
            // completion name appended. Everything else keeps the normalized label.
            if (graphProductType == GraphProdTypeEnum.Cum)
            {
                intermProductLabel = Properties.Resources.CumProductPrefix + " " + modProductLabel;
            }
            else if (graphProductType == GraphProdTypeEnum.DailySched && completionId != 0)
            {
                // GetCompletionName returns an empty string on any miss or error. In that case the
                // label falls back to the plain normalized text.
                string completionName = GetCompletionName(productId, completionId);
                if (string.IsNullOrEmpty(completionName))
                {
                    intermProductLabel = modProductLabel;
                }
                else
                {
                    // For example, 'Gas Rate' with completion zone 'Upper' gives 'Gas Rate -
                    // Upper'.
                    intermProductLabel = string.Format("{0} - {1}", modProductLabel, completionName);
                }
            }
            else
            {
                intermProductLabel = modProductLabel;
            }

            // Stream and interest text is added only when GraphUtil.IsNonBaseProduct says so.
            // Other products keep the text built so far.
            if (GraphUtil.IsNonBaseProduct(productType, streamId, streamInterest))
            {
                // A negative stream id with a non-negative category id, other than the NetMultiple
                // stream, is labeled by category abbreviation plus ' Cat.'. Any other non-zero
                // stream id goes to the else branch, and stream id 0 adds no stream text at all.
                if (streamCatId >= 0 && streamId < 0 && streamId != (int)BaseStreamType.NetMultiple)
                {
                    // The whole category list is fetched and searched in order for the id. A null
                    // list or an unknown id leaves the label unchanged.
                    var categories = CorpStreamCategoryClass.CorpStreamCategoryClassInstance.getAll();
                    if (categories != null)
                    {
                        var cat = categories.FirstOrDefault(c => c.StreamCategoryId == streamCatId);
                        if (cat != null && !String.IsNullOrEmpty(cat.DisplayLabel))
                        {
                            // A non-empty DisplayLabel is required, but the text added is the
                            // abbreviation, and the Exp category always gets 'Exp'. For example,
                            // 'Oil Rate' with a category abbreviation 'ABC' becomes 'Oil Rate ABC
                            // Cat.'.
                            var abbr = cat.StreamCategoryId == (int)StreamTypeEnum.Exp ? "Exp" : cat.Abbr.SafeTrim();
                            intermProductLabel = String.Format("{0} {1}", intermProductLabel.SafeTrim(), abbr);
                            intermProductLabel = intermProductLabel.SafeTrim() + " Cat.";
                        }
                    }
                }
                else if (streamId != 0)
                {
                    // Special streams take their label from the shared SpecialStreams object. An
                    // empty label adds nothing.
                    if (GraphUtil.IsSpecialStream(streamId, streamCatId))
                    {
                        var streamLabel = SpecialStreams.GetStreamLabel(streamId);
                        if (!String.IsNullOrEmpty(streamLabel))
                        {
                            intermProductLabel = String.Format("{0} {1}", intermProductLabel, streamLabel);
                        }
                    }
                    else
                    {
                        CorpStreamStruc str;
                        // Ordinary streams are looked up in the corporate stream table. The
                        // stream's label is appended unless its category is Base, and a failed
                        // lookup adds nothing.
                        if (GraphUtil.GetCorpStreamRecord(streamId, out str))
                        {
                            if (str.StreamCategoryId != (int)StreamTypeEnum.Base)
                            {
                                intermProductLabel = String.Format("{0} {1}", intermProductLabel, str.Label);

                            }
                        }

                    }
                }

                // The interest name goes in front of everything built so far. For example, a
                // prefix 'P' with 'Oil Rate ABC Cat.' gives 'P Oil Rate ABC Cat.'. An empty name
                // adds nothing.
                var streamLabelPrefix = GraphUtil.GetStreamInterestName(streamInterest, true);
                if (!string.IsNullOrEmpty(streamLabelPrefix))
                {
                    intermProductLabel = string.Format("{0} {1}", streamLabelPrefix, intermProductLabel);
                }
            }

            // The final trim removes spaces left at either end by the joins above.
            intermProductLabel = intermProductLabel.Trim();

            theLabel = intermProductLabel;

            return theLabel;
        }

        /// <summary>
        /// Completion zones are always read from GraphManager.CurrentCaseData, not from a case
        /// passed in. So the lookup reflects whatever case is current when it runs.
        /// </summary>
        public static string GetCompletionName(int productId, int completionId)
        {
            try
            {
                var CurrentCaseData = GraphManager.CurrentCaseData;
                
                // A null case class skips the lookup and the method returns an empty string.
                var ccc = CurrentCaseData.GetCurrentCaseClassData();
                if (ccc != null)
                {
                    // Completions are fetched for the product id. The completion id is then
                    // matched against each zone's CompletionId.
                    phdBaseListCl<CaseZonesStruc> ccList = ccc.Graph.GetCaseCompletions(productId);
                    // Any and First scan the list twice. The first zone whose CompletionId matches
                    // supplies the label.
                    if (ccList != null && ccList.Any(z => z.CompletionId == completionId))
                    {
                        var zone = ccList.First(z => z.CompletionId == completionId);
                        return zone.ZoneLabel;
                    }
                }
            }
            catch
            { }

            // Every miss, null list or exception ends here with an empty string, which
            // GetProductLabel treats as no completion.
            return string.Empty;
        }

        /// <summary>
        /// Retrieve the product date info using the economic engine.
        /// </summary>
        /// <param name="caseId">numeric identifier for a case</param>
        /// <param name="scenarioId">PhdWin lookup database scenario Id</param>
        /// <param name="qualifierId">PhdWin lookup database qualifier Id</param>
        /// <param name="productDateDict">
        /// Dictionary of ProdDates containing min/max history date, min/max formation date 
        /// and the min/max projected date</param>
        /// <returns>Returns true if successful</returns>
        public static bool GetProductDates(int caseId, int scenarioId, int qualifierId, out Dictionary<int, ProdDates> productDateDict)
        {
            // The out value is null on every failure path. It is only set on a cache hit or after
            // a successful engine fetch.
            productDateDict = null;

            // The search key is case, scenario and qualifier. The same object becomes the new
            // cache entry if the engine fetch succeeds.
            var stc = new CaseScenarioProductDateStruct();
            stc.CaseCaseId = caseId;
            stc.CorpScenarioId = scenarioId;
            stc.CorpQualifierId = qualifierId;

            // BinarySearch needs ProductDateDictList sorted by the same comparer, and the Sort
            // after each Add below keeps that true. A non-negative index is a hit; a negative one
            // is a miss.
            int foundNdx = GraphManager.ProductDateDictList.BinarySearch(stc, GraphManager.CaseScenarioProductDateStructComparer);

            if (foundNdx >= 0)
            {
                // On a hit the engine is not called, so dates cached for this case, scenario and
                // qualifier are reused until the list is changed elsewhere.
                stc.ProductDateDict = GraphManager.ProductDateDictList[foundNdx].ProductDateDict;
            }
            else
            {
                stc.ProductDateDict = null;

                try
                {
                    // The engine fills the dictionary field on stc directly through the out
                    // argument.
                    if (!CaseEco.Instance.GetAllProdDates(caseId, scenarioId, qualifierId, out stc.ProductDateDict))
                    {
                        PRIVARA.Constants.LogCl.Instance.GraphLogError("Error getting ProdDates from ecoEngine. caseid=" + GraphManager.CurrentCaseId.ToString() + 
                            " scenarioId=" + scenarioId.ToString());

                        if (CaseEco.Instance.LastError != null)
                        {
                            PRIVARA.Constants.LogCl.Instance.GraphLogError("GetAllProdDates last error=" + CaseEco.Instance.LastError);
                        }

                        // Nothing is added to the list on failure, so a later call for the same
                        // key asks the engine again.
                        return false;
                    }

                    // Add then re-sort keeps the list ordered for the next BinarySearch. Only a
                    // successful fetch reaches this point.
                    GraphManager.ProductDateDictList.Add(stc);
                    GraphManager.ProductDateDictList.Sort(GraphManager.CaseScenarioProductDateStructComparer);
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and reported as a false return with a null dictionary.
                    PRIVARA.Constants.LogCl.Instance.GraphLogError(ex);
                    return false;
                }
            }

            productDateDict = stc.ProductDateDict;
            return true;
        }

        /// <summary>
        /// Fills segCumList with one entry per segment of product, giving the segment's start and
        /// end as cumulatives of xAxisProduct. Any segment that cannot be resolved gets the marker
        /// of both cums -1 and segmentValid false, and the method then returns false, while the
        /// other entries are still filled. The list is cleared first, so a list from an earlier
        /// call can be passed in.
        /// </summary>
        public static bool FillSegCums(GraphProductViewModel product, ForecastProductViewModel xAxisProduct, ForecastProductViewModel cumXProduct,
            ref List<SegCumInfoStruct> segCumList)
        {
            bool rv = true;
            DateTime cumStartDate = CurrentUser.DefaultDate;
            DateTime cumEndDate = CurrentUser.DefaultDate;

            segCumList.Clear();

            // This precedence flag is used for every cum lookup on the x-axis product below.
            var maxXAxis = GraphManager.ProjectionDrawXAxisPrecedence(product, xAxisProduct);

            // One working entry is filled and then added for each segment.
            SegCumInfoStruct segCumInfo = new SegCumInfoStruct();

            // Batches collect every date or cum first so the engine can be asked in bulk.
            // Time-based products need only a cum-at-date batch. Cum-based products whose cum-x
            // product differs from the x axis need a date-at-cum batch, whose dates then feed a
            // cum-at-date batch. When the cum-x product is the x axis, both stay null, because the
            // segment cums already are x-axis values.
            BatchCumVDateCls batchGetCumVDateForXAxis = null;
            BatchDateAtCumCls batchGetDateAtCumForCumXAxis = null;

            if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
            {
                batchGetCumVDateForXAxis = new BatchCumVDateCls(xAxisProduct, maxXAxis);
            }
            else if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
            {
                if (product.CumXProd != xAxisProduct.ProductId)
                {
                    batchGetDateAtCumForCumXAxis = new BatchDateAtCumCls(cumXProduct, maxXAxis);
                    batchGetCumVDateForXAxis = new BatchCumVDateCls(xAxisProduct, maxXAxis);
                }
            }

            // First pass: marks invalid segments, fills segments whose cums need no lookup, and
            // queues lookups for the rest in segment order.
            for (int i = 0; i < product.Segments.Count; i++)
            {
                if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
                {
                    // A time-based segment needs valid start and end dates, with the end not
                    // before the start. Otherwise it is stored as invalid and no dates are queued
                    // for it.
                    if (!GraphUtil.DateIsValid(product.Segments[i].SegmentDate) || !GraphUtil.DateIsValid(product.Segments[i].SegmentEnd) ||
                        product.Segments[i].SegmentEnd < product.Segments[i].SegmentDate)
                    {
                        segCumInfo.segNdx = i;
                        segCumInfo.segStart = product.Segments[i].SegmentDate;
                        segCumInfo.segEnd = product.Segments[i].SegmentEnd;
                        segCumInfo.segmentValid = false;
                        segCumInfo.cumStart = -1.0;
                        segCumInfo.cumEnd = -1.0;

                        segCumList.Add(segCumInfo);
                        rv = false;
                        continue;
                    }

                    // Two dates are queued per valid segment, start then end. The second pass
                    // finds each cum by date, not by position.
                    batchGetCumVDateForXAxis.AddDate(product.Segments[i].SegmentDate);
                    batchGetCumVDateForXAxis.AddDate(product.Segments[i].SegmentEnd);
                }
                else if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
                {
                    // A cum-based segment is valid when BegCum is non-negative and EndCum is
                    // either at least BegCum or -1, the marker for an open end. For example,
                    // BegCum 2000 with EndCum 1500 is invalid, while BegCum 2000 with EndCum -1 is
                    // valid.
                    if (product.Segments[i].BegCum >= 0.0 && 
                        (product.Segments[i].EndCum >= product.Segments[i].BegCum || 
                        Utils.NumberEquals(product.Segments[i].EndCum, -1.0)))
                    {
                        if (product.CumXProd == xAxisProduct.ProductId)
                        {
                            segCumInfo.cumStart = product.Segments[i].BegCum;

                            if (!Utils.NumberEquals(product.Segments[i].EndCum, -1.0))
                            {
                                segCumInfo.cumEnd = product.Segments[i].EndCum;
                            }
                            else
                            {
                                // An open end uses the cum-x product's OrigUlt. For example,
                                // BegCum 1000, EndCum -1 and OrigUlt 50000 give a range of 1000 to
                                // 50000.
                                segCumInfo.cumEnd = cumXProduct.OrigUlt;
                            }

                            segCumInfo.segNdx = i;
                            segCumInfo.segStart = product.Segments[i].SegmentDate;
                            segCumInfo.segEnd = product.Segments[i].SegmentEnd;
                            segCumInfo.segmentValid = true;

                            segCumList.Add(segCumInfo);
                        }
                        else
                        {
                            // Two cums are queued per valid segment, begin then end, with OrigUlt
                            // for an open end. The second pass reads the results by position, two
                            // at a time, so the order and count here must match it.
                            batchGetDateAtCumForCumXAxis.AddCum(product.Segments[i].BegCum);

                            if (!Utils.NumberEquals(product.Segments[i].EndCum, -1.0))
                            {
                                batchGetDateAtCumForCumXAxis.AddCum(product.Segments[i].EndCum);
                            }
                            else
                            {
                                batchGetDateAtCumForCumXAxis.AddCum(cumXProduct.OrigUlt);
                            }
                        }
                    }
                    else
                    {
                        segCumInfo.segNdx = i;
                        segCumInfo.segStart = product.Segments[i].SegmentDate;
                        segCumInfo.segEnd = product.Segments[i].SegmentEnd;
                        segCumInfo.cumStart = -1.0;
                        segCumInfo.cumEnd = -1.0;
                        segCumInfo.segmentValid = false;

                        rv = false;

                        segCumList.Add(segCumInfo);
                    }
                }
            }

            // A date-at-cum batch exists only for cum-based products with a separate cum-x
            // product.
            if (batchGetDateAtCumForCumXAxis != null)
            {
                if (!batchGetDateAtCumForCumXAxis.FetchDates())
                {
                    if (batchGetCumVDateForXAxis != null)
                    {
                        batchGetCumVDateForXAxis.SetDateArray(batchGetDateAtCumForCumXAxis.GetDateArray());
                    }
                }
            }

            bool errorFetchingCums = false;
            if (batchGetCumVDateForXAxis != null)
            {
                if (!batchGetCumVDateForXAxis.FetchCums())
                {
                    errorFetchingCums = true;
                }
            }

            // Position in the cum-at-date results. The cum-based second pass steps it by two per
            // segment it handles.
            int cumVal = 0;

            if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
            {
                // Second pass for time-based products: each segment not already in the list, that
                // is each one whose dates were queued, gets its start and end cum on the x-axis
                // product.
                for (int i = 0; i < product.Segments.Count; i++)
                {
                    bool addItem = false;
                    // A linear scan of the list. The list holds at most one entry per segment
                    // index, so the check only asks whether this index was handled in the first
                    // pass.
                    for (int j = 0; j < segCumList.Count; j++)
                    {
                        if (segCumList[j].segNdx == i)
                        {
                            addItem = true;
                            break;
                        }
                    }

                    if (!addItem)
                    {
                        if (errorFetchingCums)
                        {
                            segCumInfo.cumStart = batchGetCumVDateForXAxis.GetCum(product.Segments[i].SegmentDate);
                        }

                        if (!errorFetchingCums || segCumInfo.cumStart < 0.0)
                        {
                            // SpecifiedDate makes GetCumVDateParametric use the segment date
                            // exactly as given, with the x-axis precedence flag.
                            GetCumVDateParametric(xAxisProduct, SpecialDatesEnum.SpecifiedDate, product.Segments[i].SegmentDate, maxXAxis, ref segCumInfo.cumStart);
                        }

                        if (errorFetchingCums)
                        {
                            segCumInfo.cumEnd = batchGetCumVDateForXAxis.GetCum(product.Segments[i].SegmentEnd);
                        }

                        if (!errorFetchingCums || segCumInfo.cumEnd < 0.0)
                        {
                            GetCumVDateParametric(xAxisProduct, SpecialDatesEnum.SpecifiedDate, product.Segments[i].SegmentEnd, maxXAxis, ref segCumInfo.cumEnd);
                        }

                        segCumInfo.segNdx = i;
                        segCumInfo.segStart = product.Segments[i].SegmentDate;
                        segCumInfo.segEnd = product.Segments[i].SegmentEnd;

                        // If either cum is still negative, the whole segment is marked invalid and
                        // the method's result becomes false.
                        if (segCumInfo.cumStart < 0.0 || segCumInfo.cumEnd < 0.0)
                        {
                            segCumInfo.cumStart = -1.0;
                            segCumInfo.cumEnd = -1.0;
                            segCumInfo.segmentValid = false;
                            rv = false;
                        }
                        else
                        {
                            segCumInfo.segmentValid = true;
                        }

                        segCumList.Add(segCumInfo);
                    }
                }
            }
            else if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
            {
                // Only a separate cum-x product has queued lookups. When the cum-x product is the
                // x axis, every segment was already added in the first pass.
                if (product.CumXProd != xAxisProduct.ProductId)
                {
                    for (int i = 0; i < product.Segments.Count; i++)
                    {
                        bool addItem = false;
                        for (int j = 0; j < segCumList.Count; j++)
                        {
                            if (segCumList[j].segNdx == i)
                            {
                                addItem = true;
                                break;
                            }
                        }

                        if (!addItem)
                        {
                            if (batchGetCumVDateForXAxis != null && errorFetchingCums)
                            {
                                // Results are read by index, begin then end, in the same order as
                                // the AddCum calls. Segments already in the list queued nothing,
                                // so skipping them keeps the index aligned. For example, with
                                // segment 0 invalid, segment 1 reads indexes 0 and 1.
                                segCumInfo.cumStart = batchGetCumVDateForXAxis.GetCumByIdx(cumVal);
                                cumVal++;
                                segCumInfo.cumEnd = batchGetCumVDateForXAxis.GetCumByIdx(cumVal);
                                cumVal++;
                            }
                            else
                            {
                                segCumInfo.cumStart = -1.0;
                                segCumInfo.cumEnd = -1.0;
                            }

                            // A negative start is recomputed in two engine steps: first the date
                            // at which the cum-x product reaches BegCum, then the x-axis cum at
                            // that date. If the date step fails, the start is set to 0 rather than
                            // marked invalid.
                            if (segCumInfo.cumStart < 0.0)
                            {
                                if (!GetDateAtCumParametric(cumXProduct, product.Segments[i].BegCum, true, ref cumStartDate))
                                {
                                    segCumInfo.cumStart = 0.0;
                                    cumStartDate = CurrentUser.DefaultDate;
                                }
                                else
                                {
                                    GetCumVDateParametric(xAxisProduct, SpecialDatesEnum.SpecifiedDate, cumStartDate, maxXAxis, ref segCumInfo.cumStart);
                                }
                            }

                            // The same two steps are used for the end, with EndCum, or OrigUlt for
                            // an open end. A failed date lookup sets the end to 0.
                            if (segCumInfo.cumEnd < 0.0)
                            {
                                double segmentStartCum;
                                if (!Utils.NumberEquals(product.Segments[i].EndCum, -1.0))
                                {
                                    segmentStartCum = product.Segments[i].EndCum;
                                }
                                else
                                {
                                    segmentStartCum = cumXProduct.OrigUlt;
                                }

                                if (!GetDateAtCumParametric(cumXProduct, segmentStartCum, true, ref cumEndDate))
                                {
                                    segCumInfo.cumEnd = 0.0;
                                    cumEndDate = CurrentUser.DefaultDate;
                                }
                                else
                                {
                                    GetCumVDateParametric(xAxisProduct, SpecialDatesEnum.SpecifiedDate, cumEndDate, maxXAxis, ref segCumInfo.cumEnd);
                                }
                            }

                            segCumInfo.segNdx = i;
                            segCumInfo.segStart = product.Segments[i].SegmentDate;
                            segCumInfo.segEnd = product.Segments[i].SegmentEnd;

                            if (segCumInfo.cumStart < 0.0 || segCumInfo.cumEnd < 0.0)
                            {
                                segCumInfo.cumStart = -1.0;
                                segCumInfo.cumEnd = -1.0;
                                segCumInfo.segmentValid = false;
                                rv = false;
                            }
                            else
                            {
                                segCumInfo.segmentValid = true;
                            }

                            segCumList.Add(segCumInfo);
                        }
                    }
                }
            }

            // Entries were added in two passes, so they can be out of order. Sorting by segNdx
            // restores segment order: for example, invalid segments 0 and 2 added first and
            // segment 1 added later come out as 0, 1, 2.
            segCumList.Sort(new SegCumListComparer());

            return rv;
        }
    
        /// <summary>
        /// Volume Rate calculation
        /// </summary>
        private static bool GetProjectedVolume(ForecastProductViewModel product, DateTime desiredDate, DateTime vol2Date,
            out double theVolume)
        {
            // Sums projected volume between desiredDate and vol2Date across the product's
            // segments. It returns false with -1 for data types it does not handle.
            DateTime startSegDate, endSegDate;
            double volVal = 0, vtdVal = 0;
            DateTime pointDate = CurrentUser.DefaultDate;
            DateTime cumDate = CurrentUser.DefaultDate;

            // Starts at -1, the failure marker. CashFormula products that are
            // GraphProductViewModel instances are handed to GetVolume with both dates as specified
            // dates and projection precedence.
            theVolume = -1;

            if (product.ProductDataType == GraphProdTypeEnum.CashFormula)
            {
                if (product is GraphProductViewModel gpvm)
                {
                    return GetVolume(gpvm, SpecialDatesEnum.SpecifiedDate, SpecialDatesEnum.SpecifiedDate, desiredDate, vol2Date, true, ref theVolume);
                }
            }

            // From here the result is a sum that starts at zero.
            theVolume = 0;

            ForecastProductViewModel cumXProduct = null;

            // Only daily schedule data is summed over segments. Any other data type ends at the
            // bottom with -1 and false.
            if (product.ProductDataType == GraphProdTypeEnum.DailySched)
            {
                // A window where vol2Date is not after desiredDate returns true with a volume of
                // 0.
                if (vol2Date > desiredDate)
                {
                    // startSegDate moves forward as each segment is handled, so the pieces summed
                    // do not overlap.
                    startSegDate = desiredDate;

                    foreach (SegmentViewModel segment in product.Segments)
                    {
                        // pointDate and cumDate hold the segment's start and end dates. For
                        // cum-based products they are the dates at which the cum-x product reaches
                        // BegCum and EndCum.
                        if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
                        {
                            pointDate = segment.SegmentDate;
                            cumDate = segment.SegmentEnd;
                        }
                        else
                        {
                            // Without cum-x data the sum stops and the method returns false.
                            cumXProduct = GraphManager.GetCumXForecastData(product);
                            if (cumXProduct == null)
                            {
                                return false;
                            }

                            GetDateAtCumParametric(cumXProduct, segment.BegCum, true, ref pointDate);
                            GetDateAtCumParametric(cumXProduct, segment.EndCum, true, ref cumDate);
                        }

                        // The loop stops at the first segment that starts after vol2Date, so later
                        // segments are never looked at.
                        if (pointDate > vol2Date)
                            break;

                        // Segments that end before the current start are skipped.
                        if (cumDate < startSegDate)
                            continue;

                        // The piece for this segment runs from startSegDate to the earlier of the
                        // segment end and vol2Date. Example: for a window Jan 10 to Jan 11,
                        // segment A (Jan 1 to Jan 10) gives a zero-length piece at Jan 10, and
                        // segment B (Jan 10 to Feb 1) gives Jan 10 to Jan 11.
                        if (cumDate > vol2Date)
                        {
                            endSegDate = vol2Date;
                        }
                        else
                        {
                            endSegDate = cumDate;
                        }

                        // Each projection type has its own volume routine over the piece. The
                        // cum-driven types (LinCum, MatBal, LogCum) instead use the interpolated
                        // value at desiredDate.
                        switch (segment.SegmentType)
                        {
                            case Projection_TypesEnum.Proj_ARPS:
                                {
                                    volVal = GraphUtil.GetArpVDate(startSegDate, endSegDate, product);
                                }
                                break;
                            case Projection_TypesEnum.Proj_SEDM:
                                {
                                    ParametricFunctions.GetSEDMVol(segment.BegQ, startSegDate, endSegDate, segment.Decline, segment.BFactor, ref volVal);
                                }
                                break;
                            case Projection_TypesEnum.Proj_LinTim:
                                {
                                    volVal = GraphUtil.GetLinTimeVDate(startSegDate, endSegDate, product);
                                }
                                break;
                            case Projection_TypesEnum.Proj_ProjSched:
                                {
                                    volVal = GraphUtil.GetProjSchVDate(product, startSegDate, endSegDate);
                                }
                                break;
                            case Projection_TypesEnum.Proj_LinCum:
                            case Projection_TypesEnum.Proj_MatBal:
                                {
                                    cumXProduct = GraphManager.GetCumXForecastData(product);
                                    if (cumXProduct == null)
                                    {
                                        return false;
                                    }

                                    volVal = GetLinCumVDate(product, SpecialDatesEnum.SpecifiedDate, desiredDate, true, cumXProduct);
                                }
                                break;
                            case Projection_TypesEnum.Proj_LogCum:
                                {
                                    cumXProduct = GraphManager.GetCumXForecastData(product);
                                    if (cumXProduct == null)
                                    {
                                        return false;
                                    }

                                    volVal = GetLogCumVDate(product, SpecialDatesEnum.SpecifiedDate, desiredDate, true, cumXProduct);
                                }
                                break;
                        }

                        // Only positive volumes are added, so a -1 error value from a routine does
                        // not lower the sum.
                        if (volVal > 0)
                        {
                            theVolume = theVolume + volVal;
                        }

                        startSegDate = endSegDate;
                    }

                }
                return true;
            }

            theVolume = -1;
            return false;
        }
    
        /// <summary>
        /// Get the product's value at a given point in time.
        /// Basic use case is for mouseover info
        /// </summary>
        /// <param name="product"></param>
        /// <param name="rateDate"></param>
        /// <param name="projHasPrecidence"></param>
        /// <param name="theRate"></param>
        /// <returns></returns>
        public static bool GetRateVDate(ForecastProductViewModel product, DateTime rateDate,
            bool projHasPrecidence, ref double theRate, bool isSmoothed = false)
        {
            // rv is only used by the Cum and default branches. The schedule branches return
            // directly.
            bool rv = false;
            bool cumPointTestOrProjData = false;
            int ndx = -1;
            // -1 stays in theRate on any early false return.
            theRate = -1;

            // An invalid date fails at once for every data type.
            if (!rateDate.DateIsValid())
            {
                return rv;
            }
                        
            switch (product.ProductDataType)
            {
                case GraphProdTypeEnum.DailySched:
                    {
                        // For daily schedule data, the date must lie within the product's
                        // formation range, MinFormDate to MaxFormDate.
                        if (!product.MinFormDate.DateIsValid() || rateDate < product.MinFormDate || rateDate > product.MaxFormDate)
                        {
                            return false;
                        }

                        // Chooses projection or history. With projection precedence, projection is
                        // used only inside the projection date range. Without it, projection is
                        // used everywhere except inside the history date range.
                        if (projHasPrecidence)
                        {
                            if (product.MinProjectionDate.DateIsValid() && rateDate >= product.MinProjectionDate && rateDate <= product.MaxProjectionDate)
                            {
                                cumPointTestOrProjData = true;
                            }
                        }
                        else
                        {
                            cumPointTestOrProjData = true;

                            if (product.MinHistoryDate.DateIsValid() && rateDate >= product.MinHistoryDate && rateDate <= product.MaxHistoryDate)
                            {
                                cumPointTestOrProjData = false;
                            }
                        }

                        if (cumPointTestOrProjData && product.HasSegments)
                        {
                            // The rate is the projected volume over one day starting at rateDate.
                            return GetProjectedVolume(product, rateDate, rateDate.AddDays(1), out theRate);
                        }
                        else if (product is GraphProductViewModel)
                        {
                            // Otherwise the value is the nearest daily test point in the history
                            // data. No data returns false; no nearby point returns false with
                            // theRate 0.
                            HistDataCls graphInfoDataCls = new HistDataCls(product, GraphProdTypeEnum.DailySched, ndx, false, 0.0);

                            if (graphInfoDataCls.Count <= 0)
                            {
                                return false;
                            }

                            if (!graphInfoDataCls.FindNearestTestPoint(rateDate, out theRate))
                            {
                                theRate = 0;
                                return false;
                            }
                        }
                    }
                    return true;
                case GraphProdTypeEnum.MonthlySched:
                    {
                        // For monthly schedule data, the value is the history entry at the index
                        // found for rateDate. An index outside 0 to Count-1 fails.
                        if (product is GraphProductViewModel)
                        {
                            cumPointTestOrProjData = false;
                            HistDataCls graphInfoDataCls = new HistDataCls(product, GraphProdTypeEnum.MonthlySched, ndx, false, 0.0);

                            if (graphInfoDataCls.Count <= 0)
                            {
                                return false;
                            }

                            int foundIndex = graphInfoDataCls.FindDateIndex(rateDate);
                            if (foundIndex < 0 || foundIndex >= graphInfoDataCls.Count)
                            {
                                return false;
                            }

                            theRate = graphInfoDataCls.ProdValue(foundIndex);
                        }
                    }
                    return true;
                case GraphProdTypeEnum.Cum:
                    {
                        // For Cum products, the value is the engine's cumulative at rateDate, with
                        // qualifier 0 and precedence taken from the flag. Exceptions count as
                        // failure.
                        Precedence cumPrec;
                        try
                        {
                            cumPrec = Precedence.Projection;
                            if (projHasPrecidence)
                            {
                                cumPrec = Precedence.Projection;
                            }
                            else
                            {
                                cumPrec = Precedence.History;
                            }

                            rv = CaseEco.Instance.GetCumVDate(product.CaseId, product.ScenarioId, 0, product.ProductId, rateDate, cumPrec, out theRate);
                        }
                        catch
                        {
                            rv = false;
                        }
                    }
                    break;
                default:
                    // Special streams are answered by the SpecialStreams object and never reach
                    // the engine.
                    if (product is GraphProductViewModel graphProduct)
                    {
                        if (GraphUtil.IsSpecialStream(graphProduct))
                        {
                            return SpecialStreams.GetProductValue(graphProduct, rateDate, out theRate);
                        }
                    }

                    try
                    {
                        bool getProductValue = false;

                        // With projection precedence on a time-based product, a date exactly equal
                        // to the last segment's end returns that segment's EndQ, with no engine
                        // call.
                        if (projHasPrecidence && product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
                        {
                            if (product.Segments.Count > 0)
                            {
                                if (product.Segments[product.Segments.Count - 1].SegmentEnd == rateDate)
                                {
                                    theRate = product.Segments[product.Segments.Count - 1].EndQ;
                                    getProductValue = true;
                                }
                            }
                        }

                        if (!getProductValue)
                        {
                            DateTime startDate, endDate;
                            Precedence precedence;

                            startDate = rateDate;
                            endDate = CurrentUser.DefaultDate;

                            precedence = Precedence.Projection;
                            if (projHasPrecidence)
                            {
                                precedence = Precedence.Projection;
                            }
                            else
                            {
                                precedence = Precedence.History;
                            }

                            // At exactly MaxHistoryDate with history precedence, the start is
                            // moved one second earlier before the engine is asked.
                            if (startDate == product.MaxHistoryDate && precedence == Precedence.History)
                            {
                                startDate = startDate.AddSeconds(-1);
                            }

                            // Smoothed requests go to SmoothDataPoint with the system smoothing
                            // factor. Otherwise only GraphProductViewModel products reach
                            // GetProductValue; any other product leaves the result false.
                            if (isSmoothed)
                            {
                                getProductValue = CaseEco.Instance.SmoothDataPoint(product.CaseId, product.ScenarioId, product.ProductId,
                                    startDate, SysPref.SmoothFactor, false, false, out theRate);
                            }
                            else if (product is GraphProductViewModel gppProd)
                            {
                                getProductValue = CaseEco.Instance.GetProductValue(gppProd.CaseId, gppProd.ScenarioId, 0, gppProd.ProductId, 
                                    gppProd.StreamId, (int)gppProd.StreamInterest, startDate, endDate, precedence, out theRate);
                            }
                        }

                        rv = getProductValue;
                    }
                    catch
                    {
                        rv = false;
                    }
                    break;
            }

            return rv;
        }
        /// <summary>
        /// Calculate a single cumulative value and/or date
        /// In some cases either a date or a cumulative value is valid.
        /// </summary>
        /// <param name="product">graph product item</param>
        /// <param name="endDateType">thetype of known value: cum or date</param>
        /// <param name="endVolDate">the end value</param>
        /// <param name="projHasPrecedence"></param>
        /// <param name="cumVal"></param>
        /// <returns></returns>
        public static bool GetCumVDateParametric(ForecastProductViewModel product, SpecialDatesEnum endDateType, DateTime endVolDate,
            bool projHasPrecedence, ref double cumVal)
        {
            // Case data is resolved for each product. The scenario passed to the engine below
            // comes from its active scenario, not from product.ScenarioId.
            var caseData = GraphManager.GetCaseData(product);

            // Maps the special date choice to a date. AsOf is the current case report date,
            // EconomicEUR the case EclDate, Eop and Sop the product's last and first history
            // dates, IncludesPreCum the user default date, TechnicalEUR the product's MaxFormDate,
            // and SpecifiedDate keeps the given date. Any other choice, WantRate included, returns
            // false with cumVal untouched.
            switch (endDateType)
            {
                case SpecialDatesEnum.AsOf:
                    endVolDate = GraphManager.CurrentCaseData.ReportDate;
                    break;
                case SpecialDatesEnum.EconomicEUR:
                    endVolDate = caseData.EclDate;
                    break;
                case SpecialDatesEnum.Eop:
                    endVolDate = product.MaxHistoryDate;
                    break;
                case SpecialDatesEnum.Sop:
                    endVolDate = product.MinHistoryDate;
                    break;
                case SpecialDatesEnum.IncludesPreCum:
                    endVolDate = PRIVARA.Common.CurrentUser.DefaultDate;
                    break;
                case SpecialDatesEnum.TechnicalEUR:
                    endVolDate = product.MaxFormDate;
                    break;
                case SpecialDatesEnum.SpecifiedDate:
                    break;
                default:
                    return false;
            }

            // cumVal is zeroed only after the date is resolved.
            cumVal = 0;

            bool rv;

            Precedence precedence;
            try
            {
                precedence = Precedence.Projection;
                if (projHasPrecedence)
                {
                    precedence = Precedence.Projection;
                }
                else
                {
                    precedence = Precedence.History;
                }

                // Qualifier 0 is passed, and the result is the cumulative up to endVolDate under
                // the chosen precedence.
                rv = CaseEco.Instance.GetCumVDate(product.CaseId, caseData.ActiveScenario.CorpScenarioId, 0, product.ProductId, endVolDate, precedence, out cumVal);
            }
            catch
            {
                rv = false;
            }

            return rv;
        }

        /// <summary>
        /// Calculate a volume or rate over a period.
        /// Parametric apples spcified dates.
        /// </summary>
        /// <param name="product">graph product item</param>
        /// <param name="startDateType">type of start date: cum or date</param>
        /// <param name="endDateType">type of the end date: cum or date</param>
        /// <param name="startVolDate"></param>
        /// <param name="endVolDate"></param>
        /// <param name="projHasPrecedence"></param>
        /// <param name="desiredVol"></param>
        /// <returns></returns>
        public static bool GetVolumeParametric(ForecastProductViewModel product, SpecialDatesEnum startDateType, SpecialDatesEnum endDateType,
            DateTime startVolDate, DateTime endVolDate, bool projHasPrecedence, ref double desiredVol)
        {
            if (CheckForTest(product.ProductDataType))
            {
                return false;
            }

            // Case data is used only for the EconomicEUR date. AsOf always reads the current case
            // report date.
            var caseData = GraphManager.GetCaseData(product);

            // The start date mapping is the same as in GetCumVDateParametric.
            switch (startDateType)
            {
                case SpecialDatesEnum.AsOf:
                    startVolDate = GraphManager.CurrentCaseData.ReportDate;
                    break;
                case SpecialDatesEnum.EconomicEUR:
                    startVolDate = caseData.EclDate;
                    break;
                case SpecialDatesEnum.Eop:
                    startVolDate = product.MaxHistoryDate;
                    break;
                case SpecialDatesEnum.Sop:
                    startVolDate = product.MinHistoryDate;
                    break;
                case SpecialDatesEnum.IncludesPreCum:
                    startVolDate = PRIVARA.Common.CurrentUser.DefaultDate;
                    break;
                case SpecialDatesEnum.TechnicalEUR:
                    startVolDate = product.MaxFormDate;
                    break;
                case SpecialDatesEnum.SpecifiedDate:
                    break;
                default:
                    return false;
            }

            // The end date mapping adds WantRate, which sets the user default date. For Eop it
            // falls back to the current case StartDate when the product's MaxHistoryDate equals
            // the default date.
            switch (endDateType)
            {
                case SpecialDatesEnum.AsOf:
                    endVolDate = GraphManager.CurrentCaseData.ReportDate;
                    break;
                case SpecialDatesEnum.EconomicEUR:
                    endVolDate = caseData.EclDate;
                    break;
                case SpecialDatesEnum.Eop:
                    if (product.MaxHistoryDate == CurrentUser.DefaultDate)
                    {
                        endVolDate = GraphManager.CurrentCaseData.StartDate;
                    }
                    else
                    {
                        endVolDate = product.MaxHistoryDate;
                    }
                    break;
                case SpecialDatesEnum.Sop:
                    endVolDate = product.MinHistoryDate;
                    break;
                case SpecialDatesEnum.IncludesPreCum:
                    endVolDate = PRIVARA.Common.CurrentUser.DefaultDate;
                    break;
                case SpecialDatesEnum.TechnicalEUR:
                    endVolDate = product.MaxFormDate;
                    break;
                case SpecialDatesEnum.WantRate:
                    endVolDate = PRIVARA.Common.CurrentUser.DefaultDate;
                    break;
                case SpecialDatesEnum.SpecifiedDate:
                    break;
                default:
                    return false;
            }

            bool rv;

            // Schedule data types return false. Cum products return the cumulative at the start
            // date only, and the end date is not used. Every other type, CashFormula included,
            // gets the engine value between the two dates for the product's own stream and
            // interest.
            switch (product.ProductDataType)
            {
                case GraphProdTypeEnum.MonthlySched:
                case GraphProdTypeEnum.DailySched:
                    return false;
                case GraphProdTypeEnum.Cum:
                    {
                        Precedence precedence;
                        try
                        {
                            precedence = Precedence.Projection;
                            if (projHasPrecedence)
                            {
                                precedence = Precedence.Projection;
                            }
                            else
                            {
                                precedence = Precedence.History;
                            }

                            rv = CaseEco.Instance.GetCumVDate(product.CaseId, product.ScenarioId, 0, product.ProductId, startVolDate, precedence, out desiredVol);
                        }
                        catch
                        {
                            rv = false;
                        }
                    }
                    break;
                case GraphProdTypeEnum.CashFormula:
                default:
                    {
                        Precedence precedence;
                        try
                        {
                            precedence = Precedence.Projection;
                            if (projHasPrecedence)
                            {
                                precedence = Precedence.Projection;
                            }
                            else
                            {
                                precedence = Precedence.History;
                            }

                            rv = CaseEco.Instance.GetProductValue(product.CaseId, product.ScenarioId, 0, product.ProductId, product.StreamId, (int)product.StreamInterest,
                                startVolDate, endVolDate, precedence, out desiredVol);
                        }
                        catch
                        {
                            // A throw sets desiredVol to 0 and returns false.
                            desiredVol = 0;
                            rv = false;
                        }
                    }
                    break;
            }

            return rv;
        }

        public static bool CheckForTest(GraphProdTypeEnum prodType)
        {
            return false;
        }

        /// <summary>
        /// Calculate a volume or rate over a period.
        /// Parametric apples spcified dates.
        /// </summary>
        /// <param name="product">graph product item</param>
        /// <param name="startDateType">type of start date: cum or date</param>
        /// <param name="endDateType">type of the end date: cum or date</param>
        /// <param name="startVolDate"></param>
        /// <param name="endVolDate"></param>
        /// <param name="projHasPrecedence"></param>
        /// <param name="desiredVol"></param>
        /// <returns></returns>
        public static bool GetVolume(ForecastProductViewModel product, SpecialDatesEnum startDateType, SpecialDatesEnum endDateType,
            DateTime startVolDate, DateTime endVolDate, bool projHasPrecedence, ref double desiredVol)
        {
            if (CheckForTest(product.ProductDataType))
            {
                return false;
            }

            // The date mapping is the same as in GetVolumeParametric, except that Eop always uses
            // MaxHistoryDate with no StartDate fallback.
            var caseData = GraphManager.GetCaseData(product);

            switch (startDateType)
            {
                case SpecialDatesEnum.AsOf:
                    startVolDate = GraphManager.CurrentCaseData.ReportDate;
                    break;
                case SpecialDatesEnum.EconomicEUR:
                    startVolDate = caseData.EclDate;
                    break;
                case SpecialDatesEnum.Eop:
                    startVolDate = product.MaxHistoryDate;
                    break;
                case SpecialDatesEnum.Sop:
                    startVolDate = product.MinHistoryDate;
                    break;
                case SpecialDatesEnum.IncludesPreCum:
                    startVolDate = PRIVARA.Common.CurrentUser.DefaultDate;
                    break;
                case SpecialDatesEnum.TechnicalEUR:
                    startVolDate = product.MaxFormDate;
                    break;
                case SpecialDatesEnum.SpecifiedDate:
                    break;
                default:
                    return false;
            }

            switch (endDateType)
            {
                case SpecialDatesEnum.AsOf:
                    endVolDate = GraphManager.CurrentCaseData.ReportDate;
                    break;
                case SpecialDatesEnum.EconomicEUR:
                    endVolDate = caseData.EclDate;
                    break;
                case SpecialDatesEnum.Eop:
                    endVolDate = product.MaxHistoryDate;
                    break;
                case SpecialDatesEnum.Sop:
                    endVolDate = product.MinHistoryDate;
                    break;
                case SpecialDatesEnum.IncludesPreCum:
                    endVolDate = PRIVARA.Common.CurrentUser.DefaultDate;
                    break;
                case SpecialDatesEnum.TechnicalEUR:
                    endVolDate = product.MaxFormDate;
                    break;
                case SpecialDatesEnum.WantRate:
                    endVolDate = PRIVARA.Common.CurrentUser.DefaultDate;
                    break;
                case SpecialDatesEnum.SpecifiedDate:
                    break;
                default:
                    return false;
            }

            bool rv;

            // The branches by data type follow GetVolumeParametric; only the default branch
            // differs, in its stream inputs and segment handling.
            switch (product.ProductDataType)
            {
                case GraphProdTypeEnum.MonthlySched:
                case GraphProdTypeEnum.DailySched:
                    return false;
                case GraphProdTypeEnum.Cum:
                    {
                        Precedence precedence;
                        try
                        {
                            precedence = Precedence.Projection;
                            if (projHasPrecedence)
                            {
                                precedence = Precedence.Projection;
                            }
                            else
                            {
                                precedence = Precedence.History;
                            }

                            rv = CaseEco.Instance.GetCumVDate(product.CaseId, product.ScenarioId, 0, product.ProductId, startVolDate, precedence, out desiredVol);
                        }
                        catch
                        {
                            rv = false;
                        }
                    }
                    break;
                case GraphProdTypeEnum.CashFormula:
                default:
                    {
                        Precedence precedence;
                        try
                        {
                            precedence = Precedence.Projection;
                            if (projHasPrecedence)
                            {
                                precedence = Precedence.Projection;
                            }
                            else
                            {
                                precedence = Precedence.History;
                            }

                            // Stream id and interest stay 0 unless the product is a
                            // GraphProductViewModel, which supplies its own.
                            int defaultStreamId = 0, defaultStreamInterest = 0;

                            if (product is GraphProductViewModel gpvm)
                            {
                                defaultStreamId = gpvm.StreamId;
                                defaultStreamInterest = (int)gpvm.StreamInterest;
                            }

                            // send in a segment array which will have the temporary segment data
                            IList<IGraphInfo> segments = product.ForecastData.Segments.Cast<IGraphInfo>().ToList();

                            // While GraphManager.DraggingSegment is set, the engine receives the
                            // product's current segment list, so the value reflects the segment
                            // being dragged.
                            if (GraphManager.DraggingSegment)
                            {
                                // use a segment array if present - with dragged line
                                rv = CaseEco.Instance.GetProductValue(
                                    product.CaseId, product.ScenarioId, 0, product.ProductId, defaultStreamId, defaultStreamInterest,
                                    startVolDate, endVolDate, precedence, ref segments, out desiredVol);
                            }
                            else
                            {
                                // ignore the segment array
                                rv = CaseEco.Instance.GetProductValue(
                                    product.CaseId, product.ScenarioId, 0, product.ProductId, defaultStreamId, defaultStreamInterest,
                                    startVolDate, endVolDate, precedence, out desiredVol);
                            }


                        }
                        catch
                        {
                            rv = false;
                        }
                    }
                    break;
            }

            return rv;
        }

        /// <summary>
        /// Get date at a single cum value
        /// </summary>
        /// <param name="product">graph product item</param>
        /// <param name="cumVolume">cum volume</param>
        /// <param name="projHasPrecedence"></param>
        /// <param name="cumDate"></param>
        /// <returns></returns>
        public static bool GetDateAtCumParametric(ForecastProductViewModel product, double cumVolume, bool projHasPrecedence, ref DateTime cumDate)
        {
            // Pseudo products return false at once, and cumDate is left as passed in.
            if (product.ProductType == Product_TypesEnum.Pseudo)
                return false;

            bool rv;
            // cumDate is reset to the user default date before the engine call.
            cumDate = CurrentUser.DefaultDate;
            try
            {
                Precedence precedence = Precedence.Projection;
                if (projHasPrecedence)
                {
                    precedence = Precedence.Projection;
                }
                else
                {
                    precedence = Precedence.History;
                }
                
                // The engine finds the date at which the product's cumulative reaches cumVolume,
                // under the chosen precedence.
                rv = CaseEco.Instance.GetDateAtCum(product.CaseId, product.ScenarioId, 0, product.ProductId, cumVolume, precedence, out cumDate, false);
                
                // A success flag with an invalid date is still reported as failure, so callers get
                // a valid date whenever the result is true.
                if (rv && !cumDate.DateIsValid())
                {
                    rv = false;
                }
            }
            catch
            {
                return false;
            }

            return rv;
        }

        /// <summary>
        /// Generate a linearly interpolated volume for a given date.
        /// Callers of this method must provide the cumxproduct volume
        /// </summary>
        /// <param name="product">product to interpolate</param>
        /// <param name="endDateType">type of the end value as a date or cum</param>
        /// <param name="endVolDate"cum or date></param>
        /// <returns>the desired value or -1 for error</returns>
        public static double GetLinCumVDate(GraphProductViewModel product, SpecialDatesEnum endDateType, DateTime endVolDate, bool projHasPrecedence)
        {
            // -1 is the result for every failure path.
            double endCumVal = -1;
            double returnYVal = -1;

            // Finds the graph's cum-x product for this product. Without one the result is -1.
            ForecastProductViewModel cumXProduct = GraphManager.GetCumXForecastData(product);
            if (cumXProduct == null)
            {
                return returnYVal;
            }

            // The cum of the cum-x product at the date is taken with history precedence (false),
            // so projHasPrecedence only reaches the interpolation step. That cum is then turned
            // into a rate by linear interpolation.
            if (GetCumVDateParametric(cumXProduct, endDateType, endVolDate, false, ref endCumVal))
            {
                GetLinCumVCum(product, cumXProduct, endCumVal, projHasPrecedence, out returnYVal);
            }

            return returnYVal;
        }

        /// <summary>
        /// Generate a linearly interpolated volume for a given date.
        /// Callers of this method must provide the cumxproduct volume
        /// </summary>
        /// <param name="endDateType">type of the end value as a date or cum</param>
        /// <param name="endVolDate"cum or date></param>
        /// <returns>the desired value or -1 for error</returns>
        public static double GetLinCumVDate(ForecastProductViewModel product, SpecialDatesEnum endDateType, DateTime endVolDate,
            bool projHasPrecedence, ForecastProductViewModel cumXProduct)
        {
            // Same steps as the overload above, but the cum-x product is supplied by the caller
            // instead of looked up.
            double endCumVal = -1;
            double returnYVal = -1;
            if (GetCumVDateParametric(cumXProduct, endDateType, endVolDate, false, ref endCumVal))
            {
                GetLinCumVCum(product, cumXProduct, endCumVal, projHasPrecedence, out returnYVal);
            }

            return returnYVal;
        }

        /// <summary>
        /// Volume by Ultimate version of Logarithmically interpolated value for Date.
        /// </summary>
        /// <param name="desiredDate">input - date</param>
        /// <param name="projHasPrecedence"></param>
        /// <returns>Returns value at the given date.</returns>
        public static double GetLogCumVDate(GraphProductViewModel product, SpecialDatesEnum endDateType, DateTime endVolDate, bool projHasPrecedence)
        {
            double endCumVal = -1;
            double returnYVal = -1;

            // Only cum-based products are interpolated. Time-based ones return -1.
            if (product.ProjectionBasis != ProjectionBasisEnum.CumBased)
            {
                return returnYVal;
            }

            ForecastProductViewModel cumXProduct = GraphManager.GetCumXForecastData(product);
            if (cumXProduct == null)
            {
                return returnYVal;
            }

            // Unlike the linear version, projHasPrecedence is also used for the step from date to
            // cum.
            if (GetCumVDateParametric(cumXProduct, endDateType, endVolDate, projHasPrecedence, ref endCumVal))
            {
                GetLogCumVCum(product, cumXProduct, endCumVal, projHasPrecedence, out returnYVal);
            }

            return returnYVal;
        }

        /// <summary>
        /// Cum by Ultimate version of Logarithmically interpolated value for Date.
        /// </summary>
        /// <param name="desiredDate">input - date</param>
        /// <param name="projHasPrecedence"></param>
        /// <returns>Returns value at the given date.</returns>
        public static double GetLogCumVDate(ForecastProductViewModel product, SpecialDatesEnum endDateType, DateTime endVolDate,
            bool projHasPrecedence, ForecastProductViewModel cumXProduct)
        {
            double endCumVal = -1;
            double returnYVal = -1;

            // Same as the overload above, with the cum-x product supplied by the caller.
            if (product.ProjectionBasis != ProjectionBasisEnum.CumBased)
            {
                return returnYVal;
            }

            if (GetCumVDateParametric(cumXProduct, endDateType, endVolDate, projHasPrecedence, ref endCumVal))
            {
                GetLogCumVCum(product, cumXProduct, endCumVal, projHasPrecedence, out returnYVal);
            }

            return returnYVal;
        }
    
        /// <summary>
        /// Generate a linearly interpolated volume for a given cumulative value.
        /// The cumulative value must be relative to the defined cum x access for
        /// the graph. In other words - if the graph is forecast vs ultimate, pass
        /// in a volume for an ultimate.
        /// </summary>
        /// <param name="product">product to interpolate</param>
        /// <param name="desiredCumVal">cumulative value</param>
        /// <param name="projHasPrecedence">pass to the engine</param>
        /// <param name="returnYVal">the forecast value</param>
        /// <returns>true if successful</returns>
        public static bool GetLinCumVCum(ForecastProductViewModel product, ForecastProductViewModel cumXProduct, double desiredCumVal, bool projHasPrecedence, out double returnYVal)
        {
            // -1 stays in returnYVal on every false return.
            returnYVal = -1;

            // When product's CumXProd is the given cum-x product, desiredCumVal is already on the
            // right axis. It is interpolated directly against the segment cums, with OrigUlt used
            // for open ends.
            if (product.CumXProd == cumXProduct.ProductId)
            {
                if (!GetLinCumVCum_calcLCPoint(product, desiredCumVal, cumXProduct.OrigUlt, ref returnYVal))
                {
                    return false;
                }
            }
            else
            {
                // Otherwise the cum is converted first: the date at which product itself reaches
                // desiredCumVal, then the cum of the graph's cum-x product at that date, with
                // history precedence. That cum is what gets interpolated.
                DateTime dateVal = CurrentUser.DefaultDate;
                if (!GetDateAtCumParametric(product, desiredCumVal, projHasPrecedence, ref dateVal))
                {
                    return false;
                }

                // This cum-x product is looked up again from GraphManager rather than taken from
                // the cumXProduct argument.
                var cumXForecastData = GraphManager.GetCumXForecastData(product);
                if (cumXForecastData == null)
                {
                    return false;
                }

                double desiredXVal = -1;
                if (!GetCumVDateParametric(cumXForecastData, SpecialDatesEnum.SpecifiedDate, dateVal, false, ref desiredXVal))
                {
                    return false;
                }

                desiredCumVal = desiredXVal;

                if (!GetLinCumVCum_calcLCPoint(product, desiredCumVal, cumXForecastData.OrigUlt, ref returnYVal))
                {
                    return false;
                }
            }

            return true;
        }
    
        public static bool GetLinCumVCum_calcLCPoint(ForecastProductViewModel product, double desiredCumValue, 
            double cumXOrigUlt, ref double returnYVal)
        {
            // The segment is chosen by GraphUtil.FindTheSegmentByCum. If none matches, the result
            // is false and returnYVal is unchanged.
            var theSegment = GraphUtil.FindTheSegmentByCum(product, desiredCumValue);
            if (theSegment == null)
            {
                return false;
            }

            double segEndCum = theSegment.EndCum;
            // -1 marks an open-ended segment, whose end cum is taken as the cum-x product's
            // OrigUlt.
            if (Utils.NumberEquals(segEndCum, -1.0))
            {
                segEndCum = cumXOrigUlt;
            }

            // Endpoint hits, compared after Truncate on both sides, return the stored EndQ or BegQ
            // exactly with no arithmetic. The end is checked before the begin.
            if (desiredCumValue.Truncate().NumberEquals(segEndCum.Truncate()))
            {
                returnYVal = theSegment.EndQ;
                return true;
            }

            if (desiredCumValue.Truncate().NumberEquals(theSegment.BegCum.Truncate()))
            {
                returnYVal = theSegment.BegQ;
                return true;
            }

            double segBegCum = theSegment.BegCum;

            // A zero BegCum is replaced by 1.0 before the slope is computed.
            if (segBegCum.NumberEqualsZero<double>())
            {
                segBegCum = 1.0;
            }

            double segBegQ, segEndQ;

            segBegQ = theSegment.BegQ;
            segEndQ = theSegment.EndQ;

            // A flat segment, with BegQ equal to EndQ, returns that rate for any cum.
            if (Utils.NumberEquals(segBegQ, segEndQ))
            {
                returnYVal = segBegQ;
                return true;
            }

            if (segEndCum > segBegCum)
            {
                // A straight line through (segEndCum, segEndQ) with the segment's slope. Example:
                // BegCum 1000, BegQ 200, EndCum 5000, EndQ 100, desired 3000 gives m = -100/4000 =
                // -0.025 and y = (3000-5000)*-0.025 + 100 = 150.
                double m = (segEndQ - segBegQ) / (segEndCum - segBegCum);

                returnYVal = (desiredCumValue - segEndCum) * m + segEndQ;

                // Negative results are clamped to 0.
                if (returnYVal < 0)
                {
                    returnYVal = 0;
                }

                return true;
            }

            // An end cum not above the begin cum returns false, which also keeps the slope
            // division away from zero.
            return false;
        }

        /// <summary>
        /// Generate a logarithmically interpolated volume for a given cumulative value.
        /// The cumulative value must be relative to the defined cum x access for
        /// the graph. In other words - if the graph is forecast vs ultimate, pass
        /// in a volume for an ultimate.
        /// </summary>
        /// <param name="product">product to interpolate</param>
        /// <param name="desiredCumVal">cumulative value</param>
        /// <param name="projHasPrecedence">pass to the engine</param>
        /// <param name="returnYVal">the forecast value</param>
        /// <returns>true if successful</returns>
        public static bool GetLogCumVCum(ForecastProductViewModel product, ForecastProductViewModel cumXProduct, double desiredCumVal, bool projHasPrecedence, out double returnYVal)
        {
            returnYVal = -1;

            // Same conversion path as GetLinCumVCum, except that the cumXProduct argument is used
            // after the date step and interpolation is done in log10 space.
            if (product.CumXProd == cumXProduct.ProductId)
            {
                if (!GetLogCumVCum_calcLCPoint(product, desiredCumVal, cumXProduct.OrigUlt, ref returnYVal))
                {
                    return false;
                }
            }
            else
            {
                DateTime dateVal = CurrentUser.DefaultDate;

                if (!GetDateAtCumParametric(product, desiredCumVal, projHasPrecedence, ref dateVal))
                {
                    return false;
                }

                double desiredXVal = -1;
                if (!GetCumVDateParametric(cumXProduct, SpecialDatesEnum.SpecifiedDate, dateVal, false, ref desiredXVal))
                {
                    return false;
                }

                desiredCumVal = desiredXVal;

                if (!GetLogCumVCum_calcLCPoint(product, desiredCumVal, cumXProduct.OrigUlt, ref returnYVal))
                {
                    return false;
                }
            }

            return true;
        }
    
        public static bool GetLogCumVCum_calcLCPoint(ForecastProductViewModel product, double desiredCumValue, double cumXOrigUlt, ref double returnYVal)
        {
            // The segment is found by cum exactly as in the linear version. Open ends use OrigUlt,
            // and a zero BegCum becomes 1.0.
            var theSegment = GraphUtil.FindTheSegmentByCum(product, desiredCumValue);
            if (theSegment == null)
            {
                return false;
            }

            double segEndCum = theSegment.EndCum;

            if (Utils.NumberEquals(segEndCum, -1.0))
            {
                segEndCum = cumXOrigUlt;
            }

            double segBegCum = theSegment.BegCum;
            if (segBegCum.NumberEqualsZero<double>())
            {
                segBegCum = 1.0;
            }

            double segBegQ, segEndQ;

            // Rates are moved to log10. A rate that NumberEqualsZero treats as zero gets log 0
            // instead of the negative infinity Math.Log10(0) would give.
            if (theSegment.BegQ.NumberEqualsZero<double>())
            {
                segBegQ = 0.0;
            }
            else
            {
                segBegQ = Math.Log10(theSegment.BegQ);
            }

            if (theSegment.EndQ.NumberEqualsZero<double>())
            {
                segEndQ = 0.0;
            }
            else
            {
                segEndQ = Math.Log10(theSegment.EndQ);
            }

            // Equal logs mean a flat segment, so BegQ is returned.
            if (Utils.NumberEquals(segBegQ, segEndQ))
            {
                returnYVal = theSegment.BegQ;
                return true;
            }

            if (segEndCum > segBegCum)
            {
                // Linear in log10 of rate against cum, then converted back with 10^x. Example:
                // BegCum 1000, BegQ 100, EndCum 5000, EndQ 10, desired 3000 gives logs 2 and 1, m
                // = -1/4000 = -0.00025, exponent = (3000-5000)*-0.00025 + 1 = 1.5, and a result of
                // 10^1.5 ≈ 31.62.
                double m = (segEndQ - segBegQ) / (segEndCum - segBegCum);

                returnYVal = Math.Pow(10, (desiredCumValue - segEndCum) * m + segEndQ);
                return true;
            }

            // The result is always positive as a power of 10. An end cum not above the begin cum
            // returns false.
            return false;
        }

        public static double GetOGIP(double pf, double cumf, double pDecl)
        {
            double ogip = 0;

            // A zero cumf gives 0 whatever the other inputs are.
            if (cumf.NumberEqualsZero<double>())
                return ogip;

            // With pf zero or a non-negative pDecl, the result is cumf. Only a negative pDecl adds
            // pf divided by the decline's magnitude. Example: pf 500, pDecl -0.25, cumf 1000 gives
            // 500/0.25 + 1000 = 3000.
            if (pf.NumberEqualsZero<double>())
            {
                ogip = cumf;
            }
            else
            {
                if (pDecl >= 0)
                {
                    ogip = cumf;
                }
                else
                {
                    ogip = pf / (-1 * pDecl) + cumf;
                }
            }

            return ogip;
        }

        /// <summary>
        /// Orders entries by segNdx, lowest first, for FillSegCums; equal indexes compare as 0.
        /// List.Sort is not stable, but FillSegCums adds at most one entry per index, so ties do
        /// not occur there.
        /// </summary>
        private class SegCumListComparer : IComparer<SegCumInfoStruct>
        {
            public int Compare(SegCumInfoStruct x, SegCumInfoStruct y)
            {
                if (x.segNdx > y.segNdx)
                    return 1;

                if (x.segNdx < y.segNdx)
                    return -1;

                return 0;
            }
        }
    }
}
