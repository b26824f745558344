using System.Windows.Controls;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Area of the annotation editor that previews where a note sits; the editor sets nothing on
    /// it, so it shows the control template only.
    /// </summary>
    public class PositionPreview : Control
    {
    }
}
