using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// A text label placed on a form in the form designer; its Content is the TextBlock holding the text.
    /// </summary>
    public class PRIVARALabel : Label
    {
    }
}
