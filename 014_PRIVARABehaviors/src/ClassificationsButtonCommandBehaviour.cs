/*
 * Ties a Button to a command and a data item. Clicking passes DataItem to Command.Execute when it
 * is a GridItem, and the button's IsEnabled follows Command.CanExecute for that item. IsEnabled is
 * recalculated once on attach, when DataItem or Command change, and whenever the current command
 * raises CanExecuteChanged. If DataItem is not a GridItem, including null, IsEnabled keeps
 * whatever value it already has.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using PRIVARA.ViewModels;

namespace PRIVARA.Behaviors
{
    public class ClassificationsButtonCommandBehaviour : Behavior<Button>
    {
        /// <summary>
        /// There is no default value, so DataItem starts as null and the button's enabled state is
        /// left alone until a GridItem arrives.
        /// </summary>
        public static readonly DependencyProperty DataItemProperty = DependencyProperty.Register("DataItem", typeof(object),
            typeof(ClassificationsButtonCommandBehaviour), new PropertyMetadata(OnDataItemChanged));

        
        private static void OnDataItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ClassificationsButtonCommandBehaviour behavior))
            {
                return;
            }

            behavior.UpdateIsEnabled();
        }

        public object DataItem
        {
            get => GetValue(DataItemProperty);
            set => SetValue(DataItemProperty, value);
        }

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command",
            typeof(ICommand), typeof(ClassificationsButtonCommandBehaviour), new PropertyMetadata(OnCommandChanged));

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The CanExecuteChanged handler is moved only once the behaviour is attached. Before
            // that, OnAttached subscribes to whichever command Command holds at attach time.
            if (d is ClassificationsButtonCommandBehaviour owner && owner.AssociatedObject != null)
            {
                if (e.OldValue is ICommand oldCommand)
                {
                    oldCommand.CanExecuteChanged -= owner.CommandCanExecuteChanged;
                }

                if (e.NewValue is ICommand newCommand)
                {
                    newCommand.CanExecuteChanged += owner.CommandCanExecuteChanged;
                }
            }
            // When the command is set to null, the refresh is skipped and the button keeps its
            // last enabled state.
            if (!(d is ClassificationsButtonCommandBehaviour behavior) || e.NewValue == null)
            {
                return;
            }

            behavior.UpdateIsEnabled();
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Click += AssociatedObjectClick;
            if (Command != null)
            {
                Command.CanExecuteChanged += CommandCanExecuteChanged;
            }
            // Gives the initial enabled state, because property changes that arrive before
            // attachment stop at UpdateIsEnabled's AssociatedObject check.
            if (!(DataItem is GridItem lItem) || Command == null)
            {
                return;
            }

            AssociatedObject.IsEnabled = Command.CanExecute(lItem);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Click -= AssociatedObjectClick;
            // This removes the subscription made in OnAttached or OnCommandChanged, so the command
            // stops calling back into a detached behaviour.
            if (Command != null)
            {
                Command.CanExecuteChanged -= CommandCanExecuteChanged;
            }
        }

        private void CommandCanExecuteChanged(object sender, EventArgs e)
        {
            UpdateIsEnabled();
        }

        private void AssociatedObjectClick(object sender, RoutedEventArgs e)
        {
            if (Command == null)
            {
                return;
            }

            // There is no CanExecute check here. A disabled Button raises no Click, so the state
            // set by UpdateIsEnabled is what gates execution.
            if (!(DataItem is GridItem lItem))
            {
                return;
            }

            Command.Execute(lItem);
        }

        private void UpdateIsEnabled()
        {
            // Enabled state is recalculated when DataItem or Command change and on
            // CanExecuteChanged.
            if (AssociatedObject == null || Command == null)
            {
                // This is reached when a binding sets DataItem or Command before the behaviour is
                // attached. OnAttached then does the first calculation.
                return;
            }

            if (!(DataItem is GridItem lItem))
            {
                return;
            }

            AssociatedObject.IsEnabled = Command.CanExecute(lItem);
        }
    }
}
