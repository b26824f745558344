namespace PRIVARA.ViewModels.StatusBar
{
    /// <summary>
    /// One group of the status bar, found by the label it is mapped under; shown while selected.
    /// </summary>
    public class StatusBarGroup
    {
        public string MapLabel { get; set; }

        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// One field of a status bar group, found by its label.
    /// </summary>
    public class GroupField
    {
        public string FieldLabel { get; set; }
    }
}
