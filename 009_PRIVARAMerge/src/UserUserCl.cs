namespace PRIVARA.Common
{
    /// <summary>
    /// State of the logged-in user's session shared by the main window and the merge.
    /// </summary>
    public static class UserUserCl
    {
        /// <summary>
        /// True while the economics engine is open for the user; set at login, cleared when the
        /// engine is closed.
        /// </summary>
        public static bool EcoOpen { get; set; }
    }
}
