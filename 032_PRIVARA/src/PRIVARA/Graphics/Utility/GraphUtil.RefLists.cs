using System.Collections.Generic;
using PRIVARA.Common.Interfaces;
using PRIVARA.PhdSql.Tables.GraphProducts;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Segment lists handed to the economics engine's value reads: RefList holds the segments of
    /// the forecast last passed to UpdateRefList; EmptyRefList is passed when no segments apply.
    /// </summary>
    public static partial class GraphUtil
    {
        public static IList<IGraphInfo> EmptyRefList = new List<IGraphInfo>();

        public static IList<IGraphInfo> RefList { get; private set; } = new List<IGraphInfo>();

        public static void UpdateRefList(ForecastProduct forecastData)
        {
            var list = new List<IGraphInfo>();
            if (forecastData?.Segments != null)
            {
                foreach (var segment in forecastData.Segments)
                    list.Add(segment);
            }
            RefList = list;
        }
    }
}
