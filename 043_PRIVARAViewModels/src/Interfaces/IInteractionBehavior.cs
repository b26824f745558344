/*
 * Begins and ends an interaction for a view model and reports whether one is running.
 */
namespace PRIVARA.ViewModels.Interfaces
{
    public interface IInteractionBehavior
    {
        bool IsInteracting { get; }
        void BeginInteraction(IInteractionViewModel viewModel);
        void EndInteraction ();
    }
}
