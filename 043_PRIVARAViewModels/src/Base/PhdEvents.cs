namespace PRIVARA.EventManager
{
    /// <summary>
    /// Names of events fired through the event manager; a member's ToString() is the event name.
    /// </summary>
    public static class PhdEvents
    {
        public const string ModelProductFormulaChanged = "ModelProductFormulaChanged";

        public enum EventPhdGen
        {
            VM_CaseChanged,
            Case_Changed
        }

        public enum EventCst
        {
            FiscalModelChecked,
            FiscalModelUnchecked
        }
    }
}
