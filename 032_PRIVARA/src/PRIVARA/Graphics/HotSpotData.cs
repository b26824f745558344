/*
 * Holds, in static properties, the state of one interactive event on a graph product: its event
 * type, the product, a moving flag, and original pixel, date, cumulative and Y positions plus
 * surrogate handle values. Because everything is static, only one such set exists for the whole
 * process. Initialize calls Clear before storing the new event type and product, so values reset
 * by Clear never carry over from an earlier event.
 */
using System;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.Graphics;
using static PRIVARA.Common.CurrentUser;

namespace PRIVARA.Graphics
{
    public static class HotSpotData
    {
        public static void Initialize(HotEventTypeEnum eventType, GraphProductViewModel product)
        {
            Clear();

            EventType = eventType;
            Product = product;
        }

        /// <summary>
        /// Date properties return to DefaultDate, numbers to 0, the product to null and the event
        /// type to None.
        /// </summary>
        public static void Clear()
        {
            EventType = HotEventTypeEnum.None;
            Product = null;
            Moving = false;
            OrigXPixels = 0;
            OrigYPixels = 0;
            OrigXCoordCum = 0;
            OrigXCoordDate = DefaultDate;
            OrigYCoord = 0;
            OrigStartXCum = 0;
            OrigStartXDate = DefaultDate;
            OrigEndXCum = 0;
            OrigEndXDate = DefaultDate;
            SurrogateHandleDate = DefaultDate;
            SurrogateHandleYCoord = 0;
            SurrogateHandleCum = 0;
        }

        public static HotEventTypeEnum EventType { get; set; }
        public static GraphProductViewModel Product { get; set; }
        public static bool Moving { get; set; }
        public static double OrigXPixels { get; set; }
        public static double OrigYPixels { get; set; }
        public static DateTime OrigXCoordDate { get; set; }
        public static double OrigXCoordCum { get; set; }
        public static double OrigYCoord { get; set; }
        public static DateTime OrigStartXDate { get; set; }
        public static double OrigStartXCum { get; set; }
        public static double OrigEndXCum { get; set; }
        public static DateTime OrigEndXDate { get; set; }
        public static DateTime SurrogateHandleDate { get; set; }
        public static double SurrogateHandleYCoord { get; set; }
        /// <summary>
        /// SurrogateHandleCum, OriginalQi and OriginalQf can be set only from inside this assembly.
        /// </summary>
        public static double SurrogateHandleCum { get; internal set; }

        /// <summary>
        /// OriginalQi and OriginalQf are not reset by Clear or Initialize and keep their last
        /// stored values.
        /// </summary>
        public static double OriginalQi { get; internal set; }
        public static double OriginalQf { get; internal set; }
    }
}
