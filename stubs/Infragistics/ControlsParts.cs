// Stands in for the Infragistics WPF v21.2 core library: the image and drop-down toggle parts of the ribbon and editor templates.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Infragistics.Windows.Controls
{
    /// <summary>Image of a tool; greyed by the template while the tool is disabled.</summary>
    public class AutoDisabledImage : Image
    {
    }

    /// <summary>The toggle that opens a menu tool's or editor's drop-down.</summary>
    public class DropDownToggle : ToggleButton
    {
    }
}
