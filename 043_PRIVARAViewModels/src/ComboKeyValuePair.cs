/*
 * Holds an integer Id with its string Value as one selectable item.
 */
using System.Windows;

namespace PRIVARA.ViewModels
{
    public class ComboKeyValuePair
    {
        public int Id { get; set; }
        public string Value { get; set; }
    }
}
