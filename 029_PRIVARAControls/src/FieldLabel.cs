/*
 * A TextBlock that adds a plain Caption string, not a dependency property.
 */
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    public class FieldLabel : TextBlock
    {
        public string Caption { get; set; }
    }
}
