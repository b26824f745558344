namespace PRIVARA.Controls
{
    /// <summary>
    /// Names of the local events the qualifier displays listen to; each name is the event's label.
    /// </summary>
    public enum LocalEventTypes
    {
        DisplayQualifierChanged,
        ReloadQualifier
    }
}
