namespace PRIVARA.GlobalEditor {
    /// <summary>
    /// One choice offered by a global-editor step: ItemId is the id sent to the database, ItemLabel
    /// the text shown, and ItemValue the chosen or typed value (a number, a date text, a link date
    /// or an enum value, depending on the step).
    /// </summary>
    public class GeStepItem {
        public int ItemId { get; set; }
        public string ItemLabel { get; set; }
        public object ItemValue { get; set; }
    }
}
