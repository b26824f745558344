using PRIVARA.Common;
using PRIVARA.Graphics.ViewModels;

namespace PRIVARA.Graphics
{
    public partial class GraphViewModel
    {
        /// <summary>
        /// Y position on the chart of a reference line point whose rate is given in monthly graph
        /// units: a daily plot shows it per day of the month at the point's X position.
        /// </summary>
        public double GetReferenceLineYValue(GraphProductViewModel product, double xValue, double yValue)
        {
            if (product == null || product.DayFactor != DayFactorEnum.plotDaily || !GraphData.GetGraphStartDate(out var startDate))
            {
                return yValue;
            }
            return yValue / GetDays(product, RTXPosToDate(xValue, startDate, GraphData.RtAxisStyle, IsXAxisLinear()));
        }
    }
}
