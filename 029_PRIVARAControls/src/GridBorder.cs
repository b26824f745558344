/*
 * A Border subclass with no added members, told apart only by its type.
 */
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    public class GridBorder : Border
    {
    }
}
