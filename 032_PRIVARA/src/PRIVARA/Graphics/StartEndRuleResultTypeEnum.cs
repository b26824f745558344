namespace PRIVARA.Graphics
{
    /// <summary>
    /// Defines the type of the results: cum, date offset, absolute year
    /// </summary>
    public enum StartEndRuleResultTypeEnum
    {
        /// <summary>
        /// Tells the caller whether the result is a volume, a date offset or a plain calendar year.
        /// </summary>
        Cum = 0,
        Date = 1,
        Year = 2,
    }
}
