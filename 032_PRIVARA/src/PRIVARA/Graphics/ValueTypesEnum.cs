namespace PRIVARA.Graphics
{
    /// <summary>
    /// Defines if volume, rate or cum is used by certain parts of the code
    /// </summary>
    public enum ValueTypesEnum
    {
        /// <summary>
        /// The values are powers of two so they could be combined as flags, though no Flags
        /// attribute is declared.
        /// </summary>
        Rate = 1,
        Cum = 2,
        Volume = 4,
    }
}
