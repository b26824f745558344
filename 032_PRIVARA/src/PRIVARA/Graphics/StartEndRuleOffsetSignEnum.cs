namespace PRIVARA.Graphics
{
    /// <summary>
    /// Defines if the start/end should be offset lesser/greater
    /// </summary>
    public enum StartEndRuleOffsetSignEnum
    {
        /// <summary>
        /// The default 0 means the offset is added.
        /// </summary>
        AddOffset = 0,
        SubtractOffset = 1,        
    }
}
