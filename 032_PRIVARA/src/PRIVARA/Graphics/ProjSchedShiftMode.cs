namespace PRIVARA.Graphics
{
    /// <summary>
    /// Defines how a projection should be shifted when the start date is changed.
    /// </summary>
    public enum ProjSchedShiftMode
    {
        /// <summary>
        /// Stored as an int, so keep 0 and 1 fixed.
        /// </summary>
        Linear = 0,
        Log = 1,
    }
}
