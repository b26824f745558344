namespace PRIVARA.Graphics
{
    /// <summary>
    /// Defines the style of multi line annotations
    /// </summary>
    public enum MultiLineAnnotStyleEnum
    {
        /// <summary>
        /// Inset3D through DropShadowWithHeader cover 0 to 3; MinValue, MaxValue and DefaultValue
        /// are aliases of those values for range checks, and None (-1) falls outside the range.
        /// </summary>
        DropShadowWithHeader = 3,
        Plain = 2,
        PlainWithBorder = 1,
        Inset3D = 0,
        None = -1,
        MinValue = 0,
        MaxValue = 3,
        DefaultValue = 3,
    }
}
