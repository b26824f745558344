namespace PRIVARA.Graphics
{
    // All codes must be also defined in GraphTypes Table
    public enum GraphTypeEnum
    {
        /// <summary>
        /// Values are not sequential because they must match the GraphTypes table keys, so new
        /// members need explicit codes.
        /// </summary>
        semilog = 7,
        cartesian = 6,
        loglog = 15,
        cartLog = 20,
    }

}
