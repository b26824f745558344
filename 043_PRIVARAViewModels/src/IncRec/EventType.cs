namespace PRIVARA.ViewModels.IncRec
{
    /// <summary>
    /// Names of the global events the incremental/recompletion screens fire (the names the case
    /// list and scenario screens listen for).
    /// </summary>
    public static class EventType
    {
        public const string RefreshCaselist = "RefreshCaselist";
        public const string ScenarioListChanged = "ScenarioListChanged";
        public const string VM_LoadCase = "VM_LoadCase";
    }
}
