
/*
 * Holds one table option's description, label, option id, query id and id-code display flag.
 */
namespace PRIVARA.ViewModels.GridEditor
{
    public class AvailableTable
    {
        public string Description { get; set; }
        public string Label { get; set; }
        public object OptionId { get; set; }
        public int QueryId { get; set; }
        public bool ShowIdCodes { get; set; }
    }
}
