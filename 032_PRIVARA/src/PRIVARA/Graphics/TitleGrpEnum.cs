namespace PRIVARA.Graphics
{
    /// <summary>
    /// Defines the group for a title type/style
    /// </summary>
    public enum TitleGrpEnum
    {
        /// <summary>
        /// Stored group ids starting at 1; 0 is not a valid group.
        /// </summary>
        Economics = 1,
        Fluids = 2,
        GenInfo = 3,
        IdCodes = 4,
        Projection = 5,
        Reserves = 6,
        Volumetrics = 7
    }
}
