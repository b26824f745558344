/*
 * Holds a label and value pair, presumably one option in a list.
 */
namespace PRIVARA.ViewModels
{
    public class LogOption
    {
        public string Label { get; set; }
        public string Value { get; set; }
    }
}
