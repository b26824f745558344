using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors
{
    /// <summary>
    /// This is used to create a collection of behaviors in styles.  We can then attach a collection of 
    /// behaviors to what the style is applied to.
    /// </summary>
    public class StyledBehaviorCollection : FreezableCollection<Behavior>
    {
        /// <summary>
        /// Freezable clones and frozen copies are created through this method. Returning the
        /// derived type keeps copies of a style's collection as StyledBehaviorCollection.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new StyledBehaviorCollection();
        }
    }
}
