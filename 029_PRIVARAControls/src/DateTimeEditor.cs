using Infragistics.Windows.Editors;

namespace PRIVARA.Controls
{
    /// <summary>
    /// The program's date editor, told apart from plain date editors by the main window's click handling.
    /// </summary>
    public class DateTimeEditor : XamDateTimeEditor
    {
    }
}
