namespace VisualQueryBuilder.Windows
{
    /// <summary>
    /// NotConnectingExternally is -1 so it stays apart from the ordered steps 1 to 4.
    /// </summary>
    public enum StatusOfConnectViaExternalInfo
    {
        NotConnectingExternally = -1,
        SetDbConnectionInfo = 1,
        MadeDbConnection = 2,
        SetQueryMetadata = 3,
        Loaded = 4
    }
}
