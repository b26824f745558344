namespace PRIVARA.Common
{
    // Note: When adding new list, append it to the bottom to avoid conflicts
    // Note: When you add a new special list to the list, put its name in the CaseType table
    public enum CaseListSpecial : int
    {
        /// <summary>
        /// Numbers are not contiguous: 9, 13 and 15 to 19 are unused. Keep each existing number
        /// unchanged, since the notes above tie the names to table entries.
        /// </summary>
        None = 0,
        RsvClass = 1,
        RsvCategory = 2,
        RsvClassCategory = 3,
        PrmsTypes = 4,
        AllTypes = 5,
        WellType = 6,
        Currency = 7,
        Convention = 8,
        ExcludeVols = 10,
        PhaseConfig = 11,
        CaseType = 12,
        CommercialStatus = 14,
        ResortCaseList = 20
    }
    /// <summary>
    /// These strings are table names, so renaming one changes which table is addressed.
    /// </summary>
    public static class CaseListTableNames
    {
        public const string TotalRow = "TotalBlind";
        public const string BlindRows = "Blinds";
    }
}
