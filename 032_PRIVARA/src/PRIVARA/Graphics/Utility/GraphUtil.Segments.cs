using System;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Graphics.Projections;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Segment helpers of the graphs: names and bases of segment types, finding a product's
    /// segment at a date or cumulative, rates and volumes of Arps, linear-time and scheduled
    /// segments (the decline maths is the engine's ParametricFunctions), and moving scheduled and
    /// deck segments.
    /// </summary>
    public static partial class GraphUtil
    {
        public static string TypecurveToString(Projection_TypesEnum typeCurve)
        {
            switch (typeCurve)
            {
                case Projection_TypesEnum.Proj_ARPS: return "Arps";
                case Projection_TypesEnum.Proj_LinTim: return "Linear Time";
                case Projection_TypesEnum.Proj_LinCum: return "Linear Cum";
                case Projection_TypesEnum.Proj_LogCum: return "Log Cum";
                case Projection_TypesEnum.Proj_MatBal: return "Material Balance";
                case Projection_TypesEnum.Proj_ProjSched: return "Scheduled";
                case Projection_TypesEnum.Proj_Formula: return "Formula";
                case Projection_TypesEnum.Proj_SEDM: return "SEDM";
                case Projection_TypesEnum.Proj_DeckProjection: return "Deck";
                default: return string.Empty;
            }
        }

        /// <summary>Cumulative types project against cumulative, formulas on their own, the rest against time.</summary>
        public static ProjectionBasisEnum TypeCurveToProjectionBasis(Projection_TypesEnum typeCurve)
        {
            switch (typeCurve)
            {
                case Projection_TypesEnum.Proj_LinCum:
                case Projection_TypesEnum.Proj_LogCum:
                case Projection_TypesEnum.Proj_MatBal:
                    return ProjectionBasisEnum.CumBased;
                case Projection_TypesEnum.Proj_Formula:
                    return ProjectionBasisEnum.Formula;
                case Projection_TypesEnum.None:
                    return ProjectionBasisEnum.None;
                default:
                    return ProjectionBasisEnum.TimeBased;
            }
        }

        /// <summary>
        /// What a new segment solves for: declines solve their final rate, cumulative types their
        /// end cumulative (volume); schedules, decks and formulas nothing.
        /// </summary>
        public static int GetDefaultSolveFor(Projection_TypesEnum typeCurve, Product_TypesEnum productType, int streamId, int streamCategoryId)
        {
            switch (typeCurve)
            {
                case Projection_TypesEnum.Proj_ARPS:
                case Projection_TypesEnum.Proj_LinTim:
                case Projection_TypesEnum.Proj_SEDM:
                    return (int)SolveForEnum.Qf;
                case Projection_TypesEnum.Proj_LinCum:
                case Projection_TypesEnum.Proj_LogCum:
                    return (int)SolveForEnum.Volume;
                default:
                    return (int)SolveForEnum.Default;
            }
        }

        /// <summary>A segment at least one unit of cumulative long.</summary>
        public static double ValidateCumSegmentLength(double segmentCum) => segmentCum < 1.0 ? 1.0 : segmentCum;

        /// <summary>
        /// Arps parameters the engine accepts: declines and b-factor not negative and the minimum
        /// decline not above the initial one.
        /// </summary>
        public static void ValidateArpsParams(ref double decline, ref double bFactor, ref double minDecline)
        {
            if (decline < 0) decline = 0;
            if (bFactor < 0) bFactor = 0;
            if (minDecline < 0) minDecline = 0;
            if (minDecline > decline) minDecline = decline;
        }

        /// <summary>The final rate of an Arps segment, validated by the engine; false when the engine rejects the segment.</summary>
        public static bool VerifyArpsQf(DateTime startDate, DateTime endDate, double begQ, double endQ, double decline, double bFactor, double minDecline, out double qf)
        {
            qf = endQ;
            double qi = begQ;
            return ParametricFunctions.ValidateArps(startDate, ref qi, ref decline, ref bFactor, ref minDecline, ref qf, ref endDate);
        }

        public static SegmentViewModel FindTheSegmentByDate(ForecastProductViewModel product, DateTime date)
        {
            if (product == null || !product.HasSegments)
                return null;
            return product.Segments.FirstOrDefault(s => date >= s.SegmentDate && date < s.SegmentEnd)
                   ?? (date >= product.Segments.Last().SegmentEnd ? product.Segments.Last() : null);
        }

        public static SegmentViewModel FindTheSegmentByCum(ForecastProductViewModel product, double cum)
        {
            if (product == null || !product.HasSegments)
                return null;
            return product.Segments.FirstOrDefault(s => cum >= s.BegCum && (s.CumXEur || cum < s.EndCum))
                   ?? (cum >= product.Segments.Last().EndCum ? product.Segments.Last() : null);
        }

        /// <summary>
        /// Gives the segment the new type in place (a schedule or deck keeps its rows); the segment
        /// is marked changed. Null when the type is the segment's own or None.
        /// </summary>
        public static SegmentViewModel ChangeSegmentType(SegmentViewModel segment, Projection_TypesEnum newType)
        {
            if (segment?.Segment == null || newType == Projection_TypesEnum.None || segment.SegmentType == newType)
                return null;

            segment.Segment.TypeCurve = newType;
            segment.Segment.SolveFor = GetDefaultSolveFor(newType, segment.ForecastProduct?.ProductType ?? Product_TypesEnum.None,
                segment.ForecastProduct?.StreamId ?? 0, segment.ForecastProduct?.StreamCategoryId ?? -1);
            if (segment.Segment.Status != RecordStatus.Insert)
                segment.Segment.Status = RecordStatus.Change;
            return segment;
        }

        #region Rates and volumes

        /// <summary>Rate of the Arps segment at the date.</summary>
        public static bool GetArpRateVDate(DateTime date, SegmentViewModel segment, ref double rate)
        {
            double qt = 0;
            if (!ParametricFunctions.GetArpsQt(date, segment.SegmentDate, segment.BegQ, segment.Decline, segment.BFactor, segment.MinDecline, ref qt))
                return false;
            rate = qt;
            return true;
        }

        /// <summary>Rate of the linear-time segment at the date.</summary>
        public static bool GetLinTimeRateVDate(DateTime date, SegmentViewModel segment, ref double rate)
        {
            double qt = 0;
            if (!ParametricFunctions.GetLinTimQt(date, segment.SegmentDate, segment.BegQ, segment.Decline, ref qt))
                return false;
            rate = qt;
            return true;
        }

        /// <summary>Volume of the product's Arps segment at startDate, between the two dates; 0 when there is none.</summary>
        public static double GetArpVDate(DateTime startDate, DateTime endDate, ForecastProductViewModel product)
        {
            var segment = FindTheSegmentByDate(product, startDate);
            if (segment == null)
                return 0;

            double qi = 0, qt = 0, volume = 0;
            if (!GetArpRateVDate(startDate, segment, ref qi) || !GetArpRateVDate(endDate, segment, ref qt))
                return 0;
            return ParametricFunctions.GetArpsVol(startDate, endDate, qi, qt, segment.Decline, segment.BFactor, segment.MinDecline, ref volume) ? volume : 0;
        }

        /// <summary>Volume of the product's linear-time segment at startDate, between the two dates; 0 when there is none.</summary>
        public static double GetLinTimeVDate(DateTime startDate, DateTime endDate, ForecastProductViewModel product)
        {
            var segment = FindTheSegmentByDate(product, startDate);
            if (segment == null)
                return 0;

            double qi = 0, qf = 0, volume = 0;
            if (!GetLinTimeRateVDate(startDate, segment, ref qi) || !GetLinTimeRateVDate(endDate, segment, ref qf))
                return 0;
            return ParametricFunctions.GetLinTimVol(startDate, endDate, qi, qf, ref volume) ? volume : 0;
        }

        /// <summary>Volume of the product's scheduled segment between the two dates: each month's rate times its share of the span.</summary>
        public static double GetProjSchVDate(ForecastProductViewModel product, DateTime startDate, DateTime endDate)
        {
            var segment = FindTheSegmentByDate(product, startDate);
            if (segment == null || endDate <= startDate)
                return 0;

            double volume = 0;
            for (DateTime month = FirstDayOfMonth(startDate); month < endDate; month = month.AddMonths(1))
            {
                DateTime from = month < startDate ? startDate : month;
                DateTime to = month.AddMonths(1) > endDate ? endDate : month.AddMonths(1);
                double share = (to - from).TotalDays / DateTime.DaysInMonth(month.Year, month.Month);
                volume += GetSegmentProjSched(segment, from, to) * share;
            }
            return volume;
        }

        /// <summary>Index of the first schedule row dated at or after the date; -1 when there is none.</summary>
        public static int ProjSchedFindGTE(ref phdBaseListCl<GraphSchedSegmentInfoStruc> schedule, DateTime date)
        {
            if (schedule == null)
                return -1;
            for (int i = 0; i < schedule.Count; i++)
            {
                if (schedule[i].ProdDate >= date)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The scheduled rate in force at startDate (the last row dated at or before it); the
        /// scaled (display unit) value when asked. 0 before the first row.
        /// </summary>
        public static double GetSegmentProjSched(SegmentViewModel segment, DateTime startDate, DateTime endDate, bool scaled = false)
        {
            var rows = segment?.ScheduledSegmentList;
            if (rows == null || rows.Count == 0)
                return 0;

            var row = rows.Where(r => r.ProductDate <= startDate).OrderBy(r => r.ProductDate).LastOrDefault();
            if (row == null)
                return 0;
            return scaled ? row.ScaledProductValue : row.ProductValue;
        }

        #endregion

        #region Moving schedules and decks

        /// <summary>Dates the schedule rows anew from the segment's start, keeping their month offsets.</summary>
        public static void ProjSchedDateShift(SegmentViewModel segment)
        {
            var rows = segment?.Segment?.SchedSegList;
            if (rows == null)
                return;

            DateTime start = FirstDayOfMonth(segment.SegmentDate);
            foreach (GraphSchedSegmentInfoStruc row in rows)
            {
                row.ProdDate = start.AddMonths(row.MonthOffset);
                if (row.Status == RecordStatus.Clean)
                    row.Status = RecordStatus.Change;
            }
        }

        private static double Shift(double value, double moveQ, ProjSchedShiftMode mode) =>
            mode == ProjSchedShiftMode.Linear ? value + moveQ : value * GetMoveMult(moveQ);

        /// <summary>Moves every scheduled rate up or down: by moveQ on a linear axis, by moveQ decades on a log axis.</summary>
        public static void VertShiftProjSched(double moveQ, ProjSchedShiftMode mode, SegmentViewModel segment)
        {
            foreach (var row in segment?.ScheduledSegmentList ?? Enumerable.Empty<ScheduledSegmentViewModel>())
                row.ProductValue = Math.Max(0, Shift(row.ProductValue, moveQ, mode));
        }

        /// <summary>Scales the scheduled rates so the first (or, with matchEnd, the last) equals the rate given.</summary>
        public static void VertShiftProjSched(double rate, SegmentViewModel segment, bool matchEnd = false)
        {
            var rows = segment?.ScheduledSegmentList;
            if (rows == null || rows.Count == 0)
                return;

            var anchor = matchEnd ? rows.OrderBy(r => r.ProductDate).Last() : rows.OrderBy(r => r.ProductDate).First();
            if (Math.Abs(anchor.ProductValue) < Epsilon)
            {
                anchor.ProductValue = rate;
                return;
            }

            double factor = rate / anchor.ProductValue;
            foreach (var row in rows)
                row.ProductValue *= factor;
        }

        /// <summary>Moves every deck rate up or down: by moveQ on a linear axis, by moveQ decades on a log axis.</summary>
        public static void VertShiftDeckSeg(double moveQ, ProjSchedShiftMode mode, SegmentViewModel segment)
        {
            foreach (var deck in segment?.DeckProjectionList ?? Enumerable.Empty<DeckSegmentViewModel>())
                deck.DeckValue = Math.Max(0, Shift(deck.DeckValue, moveQ, mode));
        }

        /// <summary>Scales the deck rates so the first (or, with matchEnd, the last) equals the rate given.</summary>
        public static void VertShiftDeckSeg(double rate, SegmentViewModel segment, bool matchEnd = false)
        {
            var decks = segment?.DeckProjectionList;
            if (decks == null || decks.Count == 0)
                return;

            var anchor = matchEnd ? decks.Last() : decks.First();
            if (Math.Abs(anchor.DeckValue) < Epsilon)
            {
                anchor.DeckValue = rate;
                return;
            }

            double factor = rate / anchor.DeckValue;
            foreach (var deck in decks)
                deck.DeckValue *= factor;
        }

        /// <summary>
        /// Stretches or shrinks the deck by the days its left or right end was moved: each deck's
        /// months scale by the new length over the old, at least one month each (the axis mode
        /// does not change the scaling). With useSpecialFirstRule the first deck keeps its months.
        /// </summary>
        public static void ScaleDeckSeg(int movedDays, ProjSchedShiftMode mode, SegmentViewModel segment, HotEventTypeEnum whichSide, bool useSpecialFirstRule = false)
        {
            var decks = segment?.DeckProjectionList?.Skip(useSpecialFirstRule ? 1 : 0).ToList();
            if (decks == null || decks.Count == 0)
                return;

            double oldMonths = decks.Sum(d => d.MonthOffset);
            if (oldMonths <= 0)
                return;

            double movedMonths = movedDays / GlobalConst.DAYS_PER_MONTH;
            double newMonths = whichSide == HotEventTypeEnum.LeftProjectionPt ? oldMonths - movedMonths : oldMonths + movedMonths;
            if (newMonths < decks.Count)
                newMonths = decks.Count;

            double factor = newMonths / oldMonths;

            foreach (var deck in decks)
                deck.MonthOffset = Math.Max(1, (int)Math.Round(deck.MonthOffset * factor));
        }

        #endregion
    }
}
