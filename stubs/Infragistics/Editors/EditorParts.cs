// Stands in for the Infragistics WPF v21.2 editors: the check box part of the check editor's template.
using System.Windows.Controls;

namespace Infragistics.Windows.Editors
{
    /// <summary>The check box shown inside a XamCheckEditor.</summary>
    public class ValueEditorCheckBox : CheckBox
    {
    }
}
