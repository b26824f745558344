/*
 * Keeps one lock behavior per element, with its disable flag bound to a path and source the caller
 * gives. The static helpers work through the element's Interaction behaviors collection to attach
 * one at most once, remove every instance, or test whether one is present.
 */
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors
{
    public class DialogLockBehavior : ElementLockBehavior
    {
        public static void AttachToElement(FrameworkElement element, string bindingPath, object bindingSource, bool reverseLogic = false)
        {
            var behaviors = Interaction.GetBehaviors(element);
            if (behaviors == null) { return; }

            // An element that already carries one is left unchanged, so a repeated call neither
            // adds a second one nor rebinds the existing one.
            if (behaviors.Any(b => b is DialogLockBehavior)) { return; }

            var b2 = new DialogLockBehavior { ReverseLogic = reverseLogic };
            BindingOperations.SetBinding(b2, DisableFlagProperty, new Binding(bindingPath)
            {
                Source = bindingSource
            });

            behaviors.Add(b2);
        }

        public static void DetachFromElement(FrameworkElement element)
        {
            var behaviors = Interaction.GetBehaviors(element);
            if (behaviors == null) { return; }

            var p2RecipeBehaviors = behaviors.Where(b => b is DialogLockBehavior).ToList();
            foreach (var b in p2RecipeBehaviors)
            {
                behaviors.Remove(b);
            }
        }
        public static bool HasBehavior(FrameworkElement element)
        {
            var behaviors = Interaction.GetBehaviors(element);
            if (behaviors == null) { return false; }

            return behaviors.Any(b => b is DialogLockBehavior);
        }

        protected override void OnBehaviorLoaded()
        {
            // ReverseLogic is set to true before the base load runs, replacing any value set
            // earlier, including the reverseLogic argument of AttachToElement.
            ReverseLogic = true;
            base.OnBehaviorLoaded();
        }
    }
}
