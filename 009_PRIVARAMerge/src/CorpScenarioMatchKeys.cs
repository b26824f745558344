namespace PRIVARA.Merge {
    /// <summary>
    /// Matched source and target keys plus the action chosen for that matched record.
    /// </summary>
    public struct CorpScenarioMatchKeys {
        public int targetKey;
        public int sourceKey;
        public MatchCrudAction crudAction;
    }
}
