namespace PRIVARA.PhaseConfig.Matching
{
    /// <summary>
    /// Describes the results of a comparison between <see cref="PhaseConfigModel"/> instances
    /// </summary>
    public enum PhaseConfigEquality
    {
        /// <summary>
        /// No match
        /// </summary>
        None,

        /// <summary>
        /// target instance is a subset of source (so source has more products than target)
        /// </summary>
        SubSet,

        /// <summary>
        /// target instance is a superset of source, that is to say the target instance is "more well defined"
        /// </summary>
        SuperSet,

        /// <summary>
        /// target instance an exact match for the source
        /// </summary>
        Exact
    }

    /// <summary>
    /// Enumerates the different comparison operations that can be used when comparing two <see cref="PhaseConfigModel"/>
    /// instances
    /// </summary>
    public enum PhaseConfigCompareOn
    {
        /// <summary>
        /// target and source must have the same hash
        /// </summary>
        HashOnly,

        /// <summary>
        /// target and source must have the same hash, and target source must be a superset of target
        /// </summary>
        HashAndSuperSet,

        /// <summary>
        /// target and source must have the same hash, and target source must be a subset of target
        /// </summary>
        HashAndSubSet,

        /// <summary>
        /// test for Exact, then SuperSet, then SubSet
        /// </summary>
        All 
    }
}
