using System;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Cumulative history and last history date of oil, gas, water and NGL, as read by
    /// cases.readHistoryAndEndDateGt.
    /// </summary>
    public class cumHistoryAndEndDate
    {
        public double oilCum;
        public DateTime oilEndDate;
        public double gasCum;
        public DateTime gasEndDate;
        public double waterCum;
        public DateTime waterEndDate;
        public double NGLCum;
        public DateTime NGLEndDate;
    }
}
