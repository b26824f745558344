/*
 * Base for behaviors that host an interaction. It only tracks IsInteracting, which
 * BeginInteraction sets and EndInteraction clears, so overrides must call the base to keep the
 * flag accurate.
 */
using System.Windows;
using System.Windows.Interactivity;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.Behaviors.Interaction
{
    public abstract class InteractionBehavior<T> : Behavior<T>, IInteractionBehavior where T : DependencyObject
    {
        protected InteractionBehavior() { }

        public bool IsInteracting { get; protected set; }

        public virtual void BeginInteraction(IInteractionViewModel viewModel)
        {
            IsInteracting = true;
        }

        public virtual void EndInteraction()
        {
            IsInteracting = false;
        }
    }
}
