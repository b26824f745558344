namespace PRIVARA.Graphics
{
    /// <summary>
    /// Defines all the calced dates/properties for Projections
    /// </summary>
    public enum SpecialDatesEnum
    {
        /// <summary>
        /// Projection start date is the first date in the projection
        /// </summary>
        SpecifiedDate = 0,
        /// <summary>
        /// End of life date. End of life is defined as the date the technical EUR is reached.
        /// </summary>
        TechnicalEUR = 1,
        /// <summary>
        /// Date thru which the history is filled in and calculated.
        /// </summary>
        AsOf = 2,
        /// <summary>
        /// End of life date. End of life is defined as earlier of; the economic limit being reached
        /// or the technical EUR being reached.
        /// </summary>
        EconomicEUR = 3,
        /// <summary>
        /// Start of case date (project start date)
        /// </summary>
        Sop = 4,
        /// <summary>
        /// End of case date
        /// </summary>
        Eop = 5,
        /// <summary>
        /// Segment starts at the as-of date, but the "manual cum" (or choosen historical production cum)
        /// is counted in the total cum
        /// </summary>
        IncludesPreCum = 6,
        /// <summary>
        /// Rates are want instead of being calculated
        /// </summary>
        WantRate = 7
    }
}
