/*
 * A WPF command that also carries a settable caption text.
 */
namespace PRIVARA.ViewModels.Interfaces
{
    public interface IActionCommand : System.Windows.Input.ICommand
    {
        string Caption { get; set; }
    }
}
