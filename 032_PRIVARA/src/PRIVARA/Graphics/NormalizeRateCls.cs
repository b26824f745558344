/*
 * Converts rate values between raw and normalized forms for a graph product, selected by the
 * product's NormalizeId: 0 or below leaves values unchanged, and 1 uses the reciprocal 1/Q. The
 * same id decides whether projection drawing shortcuts are allowed and whether a scale label gets
 * a "1/" prefix. The instance methods treat a null product as no normalization.
 */
using System.Collections.Generic;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics
{
    public class NormalizeRateCls
    {
        private readonly List<NormalizeRateStruct> _normalizeRateList;

        /// <summary>
        /// Builds the two known options: id 0 labelled "None" and id 1 labelled "1/Q".
        /// </summary>
        public NormalizeRateCls()
        {
            NormalizeRateStruct nrs = new NormalizeRateStruct();
            nrs.NormalizeRateId = 0;
            nrs.Label = "None";
            _normalizeRateList = new List<NormalizeRateStruct>();
            _normalizeRateList.Add(nrs);
            nrs.NormalizeRateId = 1;
            nrs.Label = "1/Q";
            _normalizeRateList.Add(nrs);
        }

        /// <summary>
        /// Id 1 returns the reciprocal, so 250 becomes 0.004. Zero returns double.MaxValue and
        /// negative values return -1, both with success false. Any id above 1 returns the raw value
        /// with success false.
        /// </summary>
        public double NormalizedRate(GraphProductViewModel product, double rawYValue, System.DateTime rawTimeValue, out bool success)
        {
            double normalizedValue = rawYValue;
            if (product == null)
            {
                success = false;
                return normalizedValue;
            }
            success = true;
            int normalizeId = product.NormalizeId;
            if (normalizeId <= 0)
            {
                return normalizedValue;
            }
            if (normalizeId == 1)
            {
                if (rawYValue == 0.0)
                {
                    success = false;
                    return double.MaxValue;
                }
                if (rawYValue < 0.0)
                {
                    success = false;
                    return -1.0;
                }
                normalizedValue = 1.0 / rawYValue;
            }
            else
            {
                success = false;
            }
            return normalizedValue;
        }

        /// <summary>
        /// The reciprocal is its own inverse, so 0.004 maps back to 250. The zero test goes through
        /// Utils.NumberEqualsZero, and negative values are inverted rather than rejected.
        /// </summary>
        public double DenormalizeRate(GraphProductViewModel product, double rawYValue, System.DateTime rawTimeValue, out bool success)
        {
            double normalizedValue = rawYValue;
            if (product == null)
            {
                success = false;
                return normalizedValue;
            }
            success = true;
            int normalizeId = product.NormalizeId;
            if (normalizeId <= 0)
            {
                return normalizedValue;
            }
            if (normalizeId == 1)
            {
                if (Utils.NumberEqualsZero(rawYValue))
                {
                    success = false;
                    return double.MaxValue;
                }
                normalizedValue = 1.0 / rawYValue;
            }
            else
            {
                success = false;
            }
            return normalizedValue;
        }

        /// <summary>
        /// Reads NormalizeId directly, so product must not be null.
        /// </summary>
        public static bool IsInverseRate(GraphProductViewModel product)
        {
            return product.NormalizeId == 1;
        }

        public bool AllowProjectionDrawingShortcuts(GraphProductViewModel product)
        {
            if (product == null)
            {
                return true;
            }
            int normalizeId = product.NormalizeId;
            if (normalizeId <= 0)
            {
                return true;
            }
            if (normalizeId == 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A given override id takes precedence over the product's id, so id 1 turns "Rate" into
        /// "1/Rate". A null product returns the string unchanged even when an override is given.
        /// </summary>
        public string ModifyScaleString(GraphProductViewModel product, string scaleStr, int? overrideNormalizeRateId = null)
        {
            if (product == null)
            {
                return scaleStr;
            }
            int normalizeId = overrideNormalizeRateId ?? product.NormalizeId;
            if (normalizeId < 0)
            {
                return scaleStr;
            }
            if (normalizeId == 1)
            {
                return "1/" + scaleStr;
            }
            return scaleStr;
        }
    }
}
