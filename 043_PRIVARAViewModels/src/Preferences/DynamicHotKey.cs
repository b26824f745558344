/*
 * Plain mutable container of four strings: an Id, label, description and hot key text.
 */
namespace PRIVARA.ViewModels.Preferences
{
    public class DynamicHotKey
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public string HotKey { get; set; }
    }
}
