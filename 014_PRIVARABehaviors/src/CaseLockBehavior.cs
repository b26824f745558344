/*
 * Subclasses ElementLockBehavior without adding or changing anything.
 */
namespace PRIVARA.Behaviors
{
    using System.Windows;

    public class CaseLockBehavior : ElementLockBehavior
    {
        public CaseLockBehavior()
        {
        }
    }
}
