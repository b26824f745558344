using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Product and stream facts of the graphs: which products carry volumes, can be cumulated or
    /// plotted daily, and the names of streams and interests.
    /// </summary>
    public static partial class GraphUtil
    {
        private static SpecialStreamsStruct? FindSpecialStream(int streamId) =>
            ProductsUtil.SpecialStreams.SpecialStreamsList.Where(s => s.streamId == streamId).Cast<SpecialStreamsStruct?>().FirstOrDefault();

        /// <summary>Special streams are listed under no stream category (-1) with a stream id of their own.</summary>
        public static bool IsSpecialStream(int streamId, int streamCategoryId) =>
            streamId > 0 && streamCategoryId == -1 && FindSpecialStream(streamId).HasValue;

        public static bool IsSpecialStream(ForecastProductViewModel product) => IsSpecialStream(product.StreamId, product.StreamCategoryId);

        private static bool IsVolumeProduct(Product_TypesEnum productType) =>
            productType == Product_TypesEnum.Gas || productType == Product_TypesEnum.Non_Gas || productType == Product_TypesEnum.TestProduct;

        /// <summary>The product's values on the stream are volumes (rates that add up).</summary>
        public static bool IsVolumeStream(Product_TypesEnum productType, int streamId, int streamCategoryId)
        {
            if (IsSpecialStream(streamId, streamCategoryId))
                return FindSpecialStream(streamId).Value.isVolumeStream;
            return IsVolumeProduct(productType);
        }

        /// <summary>The product's values on the stream can be summed into a cumulative.</summary>
        public static bool IsCumable(Product_TypesEnum productType, int streamId, int streamCategoryId)
        {
            if (IsSpecialStream(streamId, streamCategoryId))
                return FindSpecialStream(streamId).Value.isCumable;
            return IsVolumeProduct(productType) || productType == Product_TypesEnum.Cumable_Scalar || productType == Product_TypesEnum.Cash;
        }

        /// <summary>Special streams that plot normalized reference values; any other product is not normalized.</summary>
        public static bool IsNormalizedProduct(int corpProductId, bool plotCum, Stream_InterestEnum streamInterest, int streamId, int streamCategoryId) =>
            IsSpecialStream(streamId, streamCategoryId) && FindSpecialStream(streamId).Value.normalizeReferencePlot;

        /// <summary>
        /// A base product is a volume product on the base stream (0); everything else (other streams,
        /// ratios, scalars, cash) has no decline of its own.
        /// </summary>
        public static bool IsNonBaseProduct(Product_TypesEnum productType, int streamId, Stream_InterestEnum streamInterest) =>
            streamId != 0 || !IsVolumeProduct(productType);

        public static bool IsNonBaseProduct(int streamId, Stream_InterestEnum streamInterest, Product_TypesEnum productType) =>
            IsNonBaseProduct(productType, streamId, streamInterest);

        /// <summary>Daily history exists only for base volume products on the gross interest.</summary>
        public static bool HasDaily(ForecastProductViewModel product) =>
            product.ProductId > -1 && product.StreamId == 0 && product.StreamInterest == Stream_InterestEnum.Int_Gross && IsVolumeProduct(product.ProductType);

        /// <summary>Cash and scalar values may go below zero; volumes may not.</summary>
        public static bool NegativeRatesAllowed(ForecastProductViewModel product) =>
            product.ProductType == Product_TypesEnum.Cash || product.ProductType == Product_TypesEnum.Scalar
            || product.ProductType == Product_TypesEnum.Cumable_Scalar || product.StreamId != 0;

        /// <summary>
        /// A key telling graph products apart: product, stream, stream category, interest,
        /// completion and whether it plots cumulative (streams and categories below 999, completions below 9999).
        /// </summary>
        public static long GetUniqueProductKey(ForecastProductViewModel product)
        {
            long key = product.ProductId;
            key = key * 1000 + (product.StreamId + 1);
            key = key * 1000 + (product.StreamCategoryId + 1);
            key = key * 10 + (int)product.StreamInterest;
            key = key * 10000 + (product.CompletionId + 1);
            return key * 2 + (product.PlotCum ? 1 : 0);
        }

        public static bool GetCorpStreamRecord(int streamId, out CorpStreamStruc stream)
        {
            stream = CorpStreamClass.CorpStreamClassInstance.getAll()?.FirstOrDefault(s => s.StreamId == streamId);
            return stream != null;
        }

        /// <summary>The stream's label, or its abbreviation when abbreviated; special streams by their own name.</summary>
        public static string GetStreamName(int streamId, bool abbreviated)
        {
            var special = FindSpecialStream(streamId);
            if (streamId > 0 && special.HasValue && !GetCorpStreamRecord(streamId, out _))
                return special.Value.streamName;

            if (!GetCorpStreamRecord(streamId, out var stream))
                return string.Empty;
            return (abbreviated ? stream.Abbr : stream.Label)?.Trim() ?? string.Empty;
        }

        /// <summary>Gross, working, net, override or ECL; the short form is blank for gross, as labels leave gross unnamed.</summary>
        public static string GetStreamInterestName(Stream_InterestEnum streamInterest, bool shortName)
        {
            switch (streamInterest)
            {
                case Stream_InterestEnum.Int_Gross: return shortName ? string.Empty : "Gross";
                case Stream_InterestEnum.Int_CoWI: return shortName ? "WI" : "Working Interest";
                case Stream_InterestEnum.Int_Net: return "Net";
                case Stream_InterestEnum.Int_ORRI: return "ORRI";
                case Stream_InterestEnum.Int_Ecl: return "ECL";
                default: return string.Empty;
            }
        }

        private static StreamListStruc ToListItem(CorpStreamStruc stream) =>
            new StreamListStruc { Id = stream.StreamId, Label = stream.Label?.Trim(), StreamCategory = stream.StreamCategoryId };

        public static phdBaseListCl<StreamListStruc> GetAllStreams()
        {
            var list = new phdBaseListCl<StreamListStruc>();
            var streams = CorpStreamClass.CorpStreamClassInstance.getAll();
            if (streams != null)
            {
                foreach (var stream in streams)
                    list.Add(ToListItem(stream));
            }
            return list;
        }

        /// <summary>The corporate streams other than the base stream (0), and the special streams that are not volume streams.</summary>
        public static phdBaseListCl<StreamListStruc> GetAllStreamsExceptBaseAndVolume()
        {
            var list = new phdBaseListCl<StreamListStruc>();
            foreach (var stream in GetAllStreams().Where(s => s.Id != 0))
                list.Add(stream);
            foreach (var special in ProductsUtil.SpecialStreams.SpecialStreamsList.Where(s => !s.isVolumeStream))
                list.Add(new StreamListStruc { Id = special.streamId, Label = special.streamName, StreamCategory = -1 });
            return list;
        }

        /// <summary>
        /// Dates a reference (non-base) product plots over: from its first forecast date (or the
        /// case start) to the economic limit.
        /// </summary>
        public static void GetDateRangeForReferenceProduct(GraphsCaseDataModel model, int scenarioId, int streamId, Stream_InterestEnum streamInterest,
            DateTime formDate, Product_TypesEnum productType, out DateTime minDate, out DateTime maxDate)
        {
            minDate = formDate.DateIsValid() ? formDate : model.GetCaseStartDate(scenarioId);
            maxDate = CaseEco.Instance.GetECLDate(model.CaseId, scenarioId, 0, out EcoStatusStruct eco) ? eco.eclDate : CurrentUser.DefaultDate;
        }

        /// <summary>Earliest start of production of the graph's products; the default date when none has one.</summary>
        public static DateTime FindEarliestSOP(GraphViewModel graph)
        {
            var dates = graph.Products.Select(p => p.Sop).Where(d => d.DateIsValid()).ToList();
            return dates.Any() ? dates.Min() : CurrentUser.DefaultDate;
        }

        /// <summary>Latest end of production of the graph's products; the default date when none has one.</summary>
        public static DateTime FindLatestEOP(GraphViewModel graph)
        {
            var dates = graph.Products.Select(p => p.Eop).Where(d => d.DateIsValid()).ToList();
            return dates.Any() ? dates.Max() : CurrentUser.DefaultDate;
        }

        /// <summary>
        /// The product's average monthly rate between two dates, the volume the engine returns
        /// divided by the months between them. History counts between start and end of
        /// production unless the projection takes precedence.
        /// </summary>
        public static double GetTimeAve(ForecastProductViewModel product, DateTime startDate, DateTime endDate, bool projHasPrecedence, DateTime eop, DateTime sop)
        {
            if (!startDate.DateIsValid() || !endDate.DateIsValid() || endDate <= startDate)
                return 0;

            Precedence precedence = projHasPrecedence ? Precedence.Projection
                : (sop.DateIsValid() && eop.DateIsValid() && startDate >= sop && endDate <= eop) ? Precedence.History : Precedence.Case;

            if (!CaseEco.Instance.GetProductValue(product.CaseId, product.ScenarioId, 0, product.ProductId, product.StreamId, (int)product.StreamInterest,
                    startDate, endDate, precedence, out double volume))
                return 0;

            double months = (endDate - startDate).TotalDays / GlobalConst.DAYS_PER_MONTH;
            return months > 0 ? volume / months : 0;
        }

        /// <summary>
        /// Plot dates from start to end: the first of each month, and also the 15th while zoomed.
        /// forceToFirst starts at the first of the start month; includeEndDate adds the end date
        /// when it is not a plot date already. The dates go into (and are returned as) the given
        /// list, or a new one.
        /// </summary>
        public static List<DateTime> FillPlotDates(GraphViewModel graph, DateTime startDate, DateTime endDate, List<DateTime> dates = null,
            bool zoomed = false, bool forceToFirst = false, bool includeEndDate = true)
        {
            dates = dates ?? new List<DateTime>();
            dates.Clear();
            if (!startDate.DateIsValid() || !endDate.DateIsValid() || endDate < startDate)
                return dates;

            dates.Add(forceToFirst ? FirstDayOfMonth(startDate) : startDate);
            for (DateTime month = FirstDayOfMonth(startDate); month <= endDate; month = month.AddMonths(1))
            {
                if (month > dates[dates.Count - 1])
                    dates.Add(month);
                var midMonth = month.AddDays(14);
                if (zoomed && midMonth > dates[dates.Count - 1] && midMonth <= endDate)
                    dates.Add(midMonth);
            }

            if (includeEndDate && endDate > dates[dates.Count - 1])
                dates.Add(endDate);
            return dates;
        }

        /// <summary>Factor of a vertical move on a log axis, where moves are measured in decades.</summary>
        public static double GetMoveMult(double moveQ) => Math.Pow(10.0, moveQ);

        /// <summary>
        /// Widens a line of one point into a short flat line so it can be drawn (when widen is
        /// set): the point is repeated 1% further right (one unit right of 0), at no less than yMin.
        /// </summary>
        public static void CheckForSinglePointLine(bool widen, ref List<double> xValues, ref List<double> yValues, double yMin)
        {
            if (!widen || xValues == null || yValues == null || xValues.Count != 1 || yValues.Count != 1)
                return;

            double x = xValues[0];
            double y = Math.Max(yValues[0], yMin);
            yValues[0] = y;
            xValues.Add(x == 0 ? 1.0 : x + Math.Abs(x) * 0.01);
            yValues.Add(y);
        }

        /// <summary>Pushes the product's changed projection to the engine and redraws it on the graph.</summary>
        public static void EcoUpdate_Projections(GraphViewModel graph, ForecastProductViewModel product)
        {
            if (product == null)
                return;

            GraphManager.ProjectionChanged(product);
            (product as GraphProductViewModel)?.RedrawSegments();
        }
    }
}
