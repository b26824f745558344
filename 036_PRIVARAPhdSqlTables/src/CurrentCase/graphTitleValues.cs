/*
 * Carries ten double figures on payout, life years, return, value and gas and oil technical EUR.
 * Their setters are internal, so only this assembly can assign them, while any code can read them.
 */
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public class graphTitleValues
    {
        public double YearsToPayout { get; internal set; }
        public double LifeRemYears { get; internal set; }
        public double LifeTotalYears { get; internal set; }
        public double IROR { get; internal set; }
        public double ROIDiscounted { get; internal set; }
        public double ROIUndiscounted { get; internal set; }
        public double ValueMDiscounted { get; internal set; }
        public double ValueMUndiscounted { get; internal set; }
        public double GasTechEUR { get; internal set; }
        public double OilTechEUR { get; internal set; }
    }
}
