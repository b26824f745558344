using System;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Formats x-axis positions of a rate-cum graph (cumulative volume) as numbers; a log axis
    /// shows only its powers of ten.
    /// </summary>
    public class XAxisLabelConverterRC : AxisLabelConverter
    {
        public XAxisLabelConverterRC(GraphViewModel graphViewModel, bool isLog) : base(graphViewModel, isLog)
        {
        }

        protected override string GetLabel(double labelValue, bool forceToInt)
        {
            if (_isLog)
            {
                double valueLog10 = Math.Log10(labelValue);
                if (Math.Round(valueLog10, 0) != valueLog10)
                    return string.Empty;
                return valueLog10 >= 6 ? ("1E" + valueLog10) : labelValue.ToString();
            }

            return forceToInt ? Math.Round(labelValue).ToString("N0") : labelValue.ToString("G4");
        }
    }
}
