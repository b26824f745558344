/*
 * Holds one status bar option; its values can be set only inside this assembly.
 */
namespace PRIVARA.PhdSql.Tables.Corp {
    public class StatusBarOption {
        public int OptionId { get; internal set; }
        public string Label { get; internal set; }
        public string MapLabel { get; internal set; }
    }
}
