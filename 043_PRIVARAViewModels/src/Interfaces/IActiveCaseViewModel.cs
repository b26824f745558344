/*
 * Exposes a command that activates a case, and the id of the active case.
 */
namespace PRIVARA.ViewModels.Interfaces
{
    public interface IActiveCaseViewModel
    {
        System.Windows.Input.ICommand ActivateCaseCommand { get; }
        int ActiveCaseId { get; set; }
    }
}
