/*
 * Provides static extension methods that connect forecast and graph product view models to their
 * case data. Segment saves go through SaveToDal, then SaveSegment, which hands each segment's
 * pending status to the current case class data and then resets statuses on that segment and its
 * child lists. Save sends a whole forecast product, and GetAvailableProductData looks up product
 * data from the model's case data. Failures in the save and lookup paths are logged through LogCl
 * and not rethrown. GetValidSegmentTypes and IsValidSegmentType map a product's projection basis
 * to its allowed segment types, and GetValidSegmentTypes reuses one shared static list.
 */
#region [ -- Imports -- ]

using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.GraphProducts;
using PRIVARA.Utilities.Extensions;


#endregion


namespace PRIVARA.Graphics
{
    public static class GraphProductsManager
    {
        #region Fields

        private static readonly object _testLock = new object();

        public const int NullProduct = -1;
        #endregion


        #region Extensions ViewModel
   
        /// <summary>
        /// Finds the segment's position in its forecast product's segment list and returns without
        /// saving if it is not there. Otherwise it copies the view model's status onto that list
        /// entry and passes the index to SaveSegment, which acts on that status.
        /// </summary>
        public static void SaveToDal(this ViewModels.SegmentViewModel segment)
        {
            var segmentIndex = segment.ForecastProduct.ForecastData.Segments.IndexOf(segment.Segment);
            if (segmentIndex < 0)
                return;

            if (segmentIndex < segment.ForecastProduct.ForecastData.Segments.Count)
                segment.ForecastProduct.ForecastData.Segments[segmentIndex].Status = segment.Segment.Status;
           
            SaveSegment(segment.ForecastProduct, segmentIndex);
        }

        /// <summary>
        /// Adds the product to the case data with Insert status if the case data treats it as new.
        /// It then tells the current case class data about the segment at segmentIndex according to
        /// that segment's status. Any exception is logged with the flag true and swallowed.
        /// </summary>
        public static void SaveSegment(this ViewModels.ForecastProductViewModel product, int segmentIndex)
        {
            try
            {
                var forecastProduct = product.ForecastData;
                // Fills Projection Product
                var caseData = GraphManager.GetCaseData(product);
                if (caseData.IsNewForecastProduct(forecastProduct))
                {
                    forecastProduct.Status = RecordStatus.Insert;
                    caseData.ForecastProducts.Add(forecastProduct);
                }
                // The new-product registration above runs before this bounds check, so a negative
                // or too-large index still adds a new product, but no segment change is recorded.
                if (segmentIndex < 0 || segmentIndex >= forecastProduct.Segments.Count)
                    return;

                // With no current case class data, the segment change is not recorded and its
                // status is left as it was.
                var currentCaseData = caseData.GetCurrentCaseClassData();   

                if (currentCaseData == null)
                    return;

                // For example, a segment with Change status calls SegmentWasChanged and is then
                // reset to Clean. A Clean segment, or any status not listed here, does nothing.
                switch (forecastProduct.Segments[segmentIndex].Status)
                {
                    case RecordStatus.Insert:
                        currentCaseData.SegmentWasAdded(forecastProduct, segmentIndex);
                        ClearSegmentStatus(forecastProduct.Segments[segmentIndex]);
                        break;
                    case RecordStatus.Change:
                        currentCaseData.SegmentWasChanged(forecastProduct, segmentIndex);
                        ClearSegmentStatus(forecastProduct.Segments[segmentIndex]);
                        break;
                    // A deleted segment keeps its Delete status, because ClearSegmentStatus is not
                    // called on this branch.
                    case RecordStatus.Delete:
                        currentCaseData.SegmentWasDeleted(forecastProduct, segmentIndex);
                        break;
                }
            }
            catch (Exception err)
            {
                LogCl.Instance.GraphLogError(err, true);
            }
        }

        /// <summary>
        /// Marks a segment and its schedule and deck items as recorded. Insert and Change become
        /// Clean, and the pending deleted-item lists are emptied. Items with Delete status are not
        /// changed.
        /// </summary>
        private static void ClearSegmentStatus(GraphSegmentInfoStruc segment)
        {
            if (segment.Status == RecordStatus.Insert || segment.Status == RecordStatus.Change)
            {
                segment.Status = RecordStatus.Clean;
            }

            if (segment.SchedSegList != null)
            {
                foreach (GraphSchedSegmentInfoStruc item in segment.SchedSegList)
                {
                    if (item.Status == RecordStatus.Change)
                    {
                        item.Status = RecordStatus.Clean;
                    }
                    else if (item.Status == RecordStatus.Insert && item.ProjectionSegId > 0)
                    {
                        item.Status = RecordStatus.Clean;
                    }
                }
                // Emptying the deleted list drops the record of removed schedule items, so these
                // removals are not reported again on a later save.
                if (segment.SchedSegList.DeletedList != null && segment.SchedSegList.DeletedList.Count > 0)
                { 
                    segment.SchedSegList.DeletedList.Clear();
                }
            }
            if (segment.DeckProjectionList != null)
            {
                foreach (GraphSegmentDeckStruc item in segment.DeckProjectionList)
                {
                    if (item.Status == RecordStatus.Change)
                    {
                        item.Status = RecordStatus.Clean;
                    }
                    else if (item.Status == RecordStatus.Insert && item.ProjectionSegId > 0)
                    {
                        item.Status = RecordStatus.Clean;
                    }
                }
                if (segment.DeckProjectionList.DeletedList != null && segment.DeckProjectionList.DeletedList.Count > 0)
                {
                    segment.DeckProjectionList.DeletedList.Clear();
                }
            }
        }

        /// <summary>
        /// Hands the whole forecast product to the case data's SaveForecastProduct. Exceptions are
        /// logged and not rethrown.
        /// </summary>
        public static void Save(this ViewModels.ForecastProductViewModel product)
        {
            try
            {
                var forecastProduct = product.ForecastData;
                // Fills Projection Product
                var caseData = GraphManager.GetCaseData(product);
                caseData.SaveForecastProduct(forecastProduct);
            }
            catch (Exception err)
            {
                LogCl.Instance.GraphLogError(err, true);
            }
        }

        /// <summary>
        /// Returns null when the model has no case data or when the lookup throws, with the error
        /// logged in the second case. Otherwise it passes the product id, data type, stream
        /// category, stream, stream interest and cumulative-plot flag to GetAvailableProduct.
        /// </summary>
        public static AvailableProduct GetAvailableProductData(this ViewModels.GraphProductViewModel product, GraphProdTypeEnum productDataType)
        {
            if (product.Model.CaseData == null)
                return null;
            try
            {
                return product.Model.CaseData.GetAvailableProduct(product.ProductId, productDataType, product.StreamCategoryId, product.StreamId, product.StreamInterest, product.PlotCum);
            }
            catch (Exception err)
            {
                LogCl.Instance.GraphLogError(err, true);
            }
            return null;
        }

        /// <summary>
        /// One list instance is shared by every GetValidSegmentTypes call. It is cleared and
        /// refilled each time, so a list returned earlier changes when the method is called again.
        /// </summary>
        private static List<Projection_TypesEnum> _validSegmentTypes = new List<Projection_TypesEnum>();


        /// <summary>
        /// Returns the segment types that are valid for the forecast product's projection basis.
        /// </summary>
        /// <param name="product"></param>
        /// <param name="skipDeckType"></param>
        /// <returns></returns>
        public static List<Projection_TypesEnum> GetValidSegmentTypes(this ViewModels.ForecastProductViewModel product , bool skipDeckType =false)
        {
            _validSegmentTypes.Clear();
            if (product != null)
            { 
                // A null product, or a projection basis not listed below, leaves the returned list
                // empty.
                switch (product.ProjectionBasis)
                {
                    case ProjectionBasisEnum.TimeBased:
                        _validSegmentTypes.Add(Projection_TypesEnum.Proj_SEDM);
                        _validSegmentTypes.Add(Projection_TypesEnum.Proj_LinTim);
                        _validSegmentTypes.Add(Projection_TypesEnum.Proj_ProjSched);
                        _validSegmentTypes.Add(Projection_TypesEnum.Proj_ARPS);
                        // Passing skipDeckType as true gives the four time-based types without
                        // Proj_DeckProjection.
                        if (!skipDeckType)
                            _validSegmentTypes.Add(Projection_TypesEnum.Proj_DeckProjection);
                        break;
                    case ProjectionBasisEnum.CumBased:
                        // For product id 27 under the cumulative basis, the list stays empty,
                        // while IsValidSegmentType accepts Proj_MatBal for that same case.
                        if (product.ProductId == 27) // scheduled uses separate segment type
                            break;
                        _validSegmentTypes.Add(Projection_TypesEnum.Proj_LinCum);
                        _validSegmentTypes.Add(Projection_TypesEnum.Proj_LogCum);
                        break;
                    case ProjectionBasisEnum.Formula:
                        _validSegmentTypes.Add(Projection_TypesEnum.Proj_Formula);
                        break;
                }
            }
            return _validSegmentTypes;
        }

        /// <summary>
        /// Checks one segment type against the same projection-basis rules without using the shared
        /// list. It returns false for a null product or an unlisted basis. For time-based products,
        /// Proj_DeckProjection is always accepted, since this method has no skip option.
        /// </summary>
        public static bool IsValidSegmentType(this ViewModels.ForecastProductViewModel product, Projection_TypesEnum segmentType)
        {
            var retVal = false;
            if (product != null)
            {
                switch (product.ProjectionBasis)
                {
                    case ProjectionBasisEnum.TimeBased:
                        if (  segmentType == Projection_TypesEnum.Proj_SEDM
                           || segmentType == Projection_TypesEnum.Proj_LinTim
                           || segmentType == Projection_TypesEnum.Proj_ProjSched
                           || segmentType == Projection_TypesEnum.Proj_DeckProjection
                           || segmentType == Projection_TypesEnum.Proj_ARPS)
                            retVal = true;
                        break;
                    case ProjectionBasisEnum.CumBased:
                        if (product.ProductId == 27)
                        {
                            // scheduled uses separate segment type
                            if (segmentType == Projection_TypesEnum.Proj_MatBal)
                                retVal = true;
                        }
                        else
                        {
                            if (  segmentType == Projection_TypesEnum.Proj_LinCum
                               || segmentType == Projection_TypesEnum.Proj_LogCum )
                                retVal = true;
                        }
                        break;
                    case ProjectionBasisEnum.Formula:
                        if ( segmentType == Projection_TypesEnum.Proj_Formula)
                            retVal = true;
                        break;
                }
            }
            return retVal;
        }

        #endregion
    }
}
