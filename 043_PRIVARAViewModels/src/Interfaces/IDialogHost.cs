/*
 * Lets a dialog host switch its theme, selected by name.
 */
namespace PRIVARA.ViewModels.Interfaces
{
    public interface IDialogHost
    {
        void SwitchTheme(string selectedTheme);
    }
}
