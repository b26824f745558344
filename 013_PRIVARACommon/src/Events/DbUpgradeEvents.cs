namespace PRIVARA.Common.Events
{
  /// <summary>
  /// Holds the constants for the Database Upgrade events
  /// </summary>
  public static class DbUpgradeEvents
  { 
    /// <summary>
    /// Event names are spelled as written here; subscribers must use these same constants.
    /// </summary>
    public const string DbUpgradeBegin = "DatbaseUpgradeBegin";

    public const string DbUpgradeDone = "DatbaseUpgradeDone";

  }
}
