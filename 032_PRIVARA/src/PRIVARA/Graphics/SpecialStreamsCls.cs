using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// The special streams a graph product can plot: streams the economics engine derives rather
    /// than the corporate stream table holds. Their values come from the engine by stream id.
    /// </summary>
    public class SpecialStreamsCls
    {
        private readonly List<SpecialStreamsStruct> _specialStreams = new List<SpecialStreamsStruct>();

        /// <summary>
        /// The special streams, ordered by stream id.
        /// </summary>
        public IEnumerable<SpecialStreamsStruct> SpecialStreamsList => _specialStreams.OrderBy(s => s.streamId);

        public string GetStreamLabel(int streamId)
        {
            var index = _specialStreams.FindIndex(s => s.streamId == streamId);
            return index < 0 ? string.Empty : _specialStreams[index].streamName;
        }

        /// <summary>
        /// Whether the stream can be shown gross or net; an unknown stream cannot.
        /// </summary>
        public bool SupportsInterest(int streamId)
        {
            return _specialStreams.Any(s => s.streamId == streamId && s.supportsInterest);
        }

        /// <summary>
        /// The product's special stream value in the month of rateDate.
        /// </summary>
        public bool GetProductValue(GraphProductViewModel product, DateTime rateDate, out double theRate)
        {
            theRate = -1;
            if (product == null || !rateDate.DateIsValid())
                return false;
            var month = new DateTime(rateDate.Year, rateDate.Month, 1);
            var precedence = product.ProjHasPrecedence ? Precedence.Projection : Precedence.History;
            if (!CaseEco.Instance.GetMonthlyValues(product.CaseId, product.ScenarioId, product.QualifierId, product.ProductId, product.StreamId,
                    (int)product.StreamInterest, month, month, precedence, out double[] values) || values == null || values.Length == 0)
                return false;
            theRate = values[0];
            return true;
        }

        /// <summary>
        /// Fills monthValues with the stream's value for each month from minDate to maxDate. The
        /// derived special streams are not smoothed, so isSmoothed reads the same values.
        /// </summary>
        public bool GetMonthlyValues(bool isSmoothed, int caseId, int corpScenarioId, int corpQualifierId, int corpProductId, int corpStreamId,
            Stream_InterestEnum streamInterest, DateTime minDate, DateTime maxDate, ref List<MonthProductionStruc> monthValues)
        {
            monthValues.Clear();
            if (!CaseEco.Instance.GetMonthlyValues(caseId, corpScenarioId, corpQualifierId, corpProductId, corpStreamId, (int)streamInterest,
                    minDate, maxDate, Precedence.Projection, out double[] values) || values == null)
                return false;
            var month = new DateTime(minDate.Year, minDate.Month, 1);
            for (int i = 0; i < values.Length; i++)
            {
                monthValues.Add(new MonthProductionStruc
                {
                    CaseId = caseId,
                    CorpProductId = corpProductId,
                    CorpScenarioId = corpScenarioId,
                    ProductionMonth = month.AddMonths(i),
                    ProductionAmount = values[i]
                });
            }
            return true;
        }
    }
}
