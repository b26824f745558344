/*
 * Caches the reader column positions used by AutofitValues.fillWorkStruc in static fields, so
 * every reader in the process shares them.
 */
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Users
{
    public static class AutofitValuesConst
    {
        public static int UserIdPos;
        public static int DataToFitMostRecentTrendPos;
        public static int OverlapHistoryPos;
        public static int AllowIncliningForecastPos;
        public static int DmPos;
        public static int MinBFactorPos;
        public static int MaxBFactorPos;
        public static int MaxYearsPastEopPos;
        /// <summary>
        /// Call after ExecuteReader and before reading rows; each call overwrites all eight
        /// positions from the current result's column names.
        /// </summary>
        public static void PrimeOrdinals(IPhdAdo ado)
        {
            UserIdPos = ado.GetOrdinal("UserId");
            DataToFitMostRecentTrendPos = ado.GetOrdinal("DataToFitMostRecentTrend");
            OverlapHistoryPos = ado.GetOrdinal("OverlapHistory");
            AllowIncliningForecastPos = ado.GetOrdinal("AllowIncliningForecast");
            DmPos = ado.GetOrdinal("Dm");
            MinBFactorPos = ado.GetOrdinal("MinBFactor");
            MaxBFactorPos = ado.GetOrdinal("MaxBFactor");
            MaxYearsPastEopPos = ado.GetOrdinal("MaxYearsPastEop");
        }
    }
}
