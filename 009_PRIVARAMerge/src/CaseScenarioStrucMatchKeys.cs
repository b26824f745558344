namespace PRIVARA.Merge {
    /// <summary>
    /// Pairs a source record key with the target record key it matches; as a struct it is copied by
    /// value, and both keys default to zero.
    /// </summary>
    public struct CaseScenarioStrucMatchKeys {
        public int targetKey;
        public int sourceKey;
    }
}
