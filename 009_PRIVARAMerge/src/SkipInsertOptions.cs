namespace PRIVARA.Merge {
    /// <summary>
    /// Choices for an incoming record; enum values follow declaration order, so insertRecord is
    /// zero and the default.
    /// </summary>
    public enum SkipInsertOptions {
        insertRecord,
        skipRecord,
        abortMergeError,
        abortMergeNoError,
        updateRecord
    }
}
