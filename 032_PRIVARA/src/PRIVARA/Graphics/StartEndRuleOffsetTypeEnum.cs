namespace PRIVARA.Graphics
{
    /// <summary>
    /// Defines the units used in the start/end rule. Note the OffsetVolume is a cum relative
    /// to the start/end rule id that uses this
    /// </summary>
    public enum StartEndRuleOffsetTypeEnum
    {
        /// <summary>
        /// With Percent, the offset is a percentage and not a count of years or a volume.
        /// </summary>
        Years = 0,
        Volume = 1,
        Percent = 2,
    }
}
