using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// The program's combo box: the base of the form, ribbon and multi-column combo boxes.
    /// </summary>
    public class PrivaraComboBox : ComboBox
    {
    }
}
