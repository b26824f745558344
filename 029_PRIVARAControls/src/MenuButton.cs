namespace PRIVARA.Controls
{
    /// <summary>
    /// The menu button of a form's tool bar: a drop-down button whose menu holds the form's commands.
    /// </summary>
    public class MenuButton : DropDownButton
    {
    }
}
