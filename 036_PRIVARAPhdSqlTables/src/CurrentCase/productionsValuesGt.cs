namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Initial decline values of one product's projection, as read by cases.readProductionValues.
    /// </summary>
    public class productionsValuesGt
    {
        public double BFactor;
        public double InitDecline;
        public double Qi;
        public string InitialForecastMethod;
    }
}
