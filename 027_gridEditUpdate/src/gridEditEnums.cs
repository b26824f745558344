namespace gridEditUpdate
{
    /// <summary>
    /// RecordStatus values of the staged grid rows that the investment update checks.
    /// </summary>
    public enum recordStatus
    {
        noCaseEdits = 0,
        caseDeleted = 3
    }

    /// <summary>
    /// The value a staged int flag column (IsLinked, ld_Invalid) holds when set.
    /// </summary>
    public enum trueFalseCheck
    {
        CheckValue = 1
    }
}
