namespace PRIVARA.Graphics
{
    /// <summary>
    /// Defines the organization for graphics titles
    /// </summary>
    public enum TitlesConfigEnum
    {
        /// <summary>
        /// Stored as an int; 0 is the default Regular layout.
        /// </summary>
        Regular = 0,
        Segment = 1,
        AsOf = 2,
        Qualifier = 3
    }
}
