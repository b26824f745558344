namespace PRIVARA.PhdSql.Tables.Corp {
    /// <summary>
    /// This holds one row of PhdDefaults.Labels.LdStrings, the date-format options.
    /// </summary>
    public class LinkDateSelection {
        /// <summary>
        /// LdStringsId in the database
        /// </summary>
        public int LabelId { get; set; }
        /// <summary>
        /// Label text field, full version
        /// </summary>
        public string Label { get; set; }
        /// <summary>
        /// Abbreviated Label field
        /// </summary>
        public string Abbr { get; set; }
        /// <summary>
        /// Format of the date values
        /// </summary>
        public string FormatOf { get; set; }
        /// <summary>
        /// Description of the option
        /// </summary>
        public string Description { get; set; }
    }
}
