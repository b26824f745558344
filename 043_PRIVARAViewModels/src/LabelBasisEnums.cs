namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Ids of the projection basis labels (PhdDefaults.labels.ProjectionBasis) a phase
    /// configuration product starts on.
    /// </summary>
    public enum LabelProjectionBasisEnum
    {
        Sold = 1,
        Gathered = 2
    }

    /// <summary>
    /// Ids of the history basis labels (PhdDefaults.labels.HistoryBasis) a phase configuration
    /// product starts on.
    /// </summary>
    public enum LabelHistoryBasisEnum
    {
        Sold = 1,
        Gathered = 2
    }
}
