using System.Windows;
using System.Windows.Interactivity;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DockManager;

namespace PRIVARA.Behaviors.IGDockManager
{
    /// <summary>
    /// Behavior to synchronize the set IsPinned property with the associated command, as 
    /// IsPinned vs. ExecutedCommand handlings will interfere with each other when setting flags
    /// through triggers
    /// </summary>
    public class IsPinnedBehavior : Behavior<ContentPane>
    {
        #region IsPinnedProperty

        /// <summary>
        /// Dependency property for the IsPinned property
        /// </summary>
        public static readonly DependencyProperty IsPinnedProperty = DependencyProperty.Register("IsPinned", typeof(bool), typeof(IsPinnedBehavior), new PropertyMetadata(false));

        /// <summary>
        /// Indicates whether the content pane is pinned
        /// </summary>
        public bool IsPinned
        {
            get { return (bool)GetValue(IsPinnedProperty); }
            set { SetValue(IsPinnedProperty, value); }
        }

        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();
            // The bound value is pushed to the pane only once it has loaded, and the pane's state
            // is read back only after a toggle command.
            AssociatedObject.Loaded += OnAssociatedObjectLoaded;
            AssociatedObject.ExecutedCommand += OnAssociatedObjectExecutedCommand;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
            AssociatedObject.ExecutedCommand -= OnAssociatedObjectExecutedCommand;
        }


        private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // The bound value wins on load, overriding whatever pinned state the pane started
            // with.
            AssociatedObject.IsPinned = IsPinned;
        }

        private void OnAssociatedObjectExecutedCommand(object sender, ExecutedCommandEventArgs e)
        {
            // Only process the following:
            if (e.Command != ContentPaneCommands.TogglePinnedState)
            {
                // Other pane commands do not change the pinned state and are ignored.
                return;
            }

            // Update the bound value:
            IsPinned = AssociatedObject.IsPinned;
        }
    }
}
