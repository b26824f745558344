namespace PRIVARA.Controls.Events
{
    /// <summary>
    /// Names of the events the controls fire, "Subject_Event".
    /// </summary>
    public static class EventNames
    {
        /// <summary>A transfer started from the login dialog has ended.</summary>
        public const string LoginTransferCompleted = "Login_TransferCompleted";
    }
}
