namespace PRIVARA.ViewModels.ScenarioManager
{
    /// <summary>
    /// Names of the scenario case notifications; each is fired and listened for under its name.
    /// </summary>
    public enum NotificationType
    {
        ScenarioCaseListChanged,
        ScenarioCaseMembershipChanged,
        ParentScenarioCaseAdded
    }
}
