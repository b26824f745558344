using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.ViewModels;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.Behaviors.Window
{
    public class FloatingWindowIconBehavior : Behavior<TextBlock>
    {
        #region Private Fields
        /// <summary>
        /// Dependency Property Descriptor used to track whether <see cref="TextBlock.Text"/> property is changed.
        /// </summary>
        private DependencyPropertyDescriptor _textProperty;
        #endregion //Private Fields

        #region Public Properties
        public System.Windows.Window AssociatedWindow
        {
            get { return (System.Windows.Window)GetValue(AssociatedWindowProperty); }
            set { SetValue(AssociatedWindowProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="AssociatedWindow"/> Dependency Property.
        /// </summary>
        public static readonly DependencyProperty AssociatedWindowProperty = DependencyProperty.Register("AssociatedWindow", typeof(System.Windows.Window), typeof(FloatingWindowIconBehavior), new PropertyMetadata(null));
        #endregion //Public Properties

        #region OnAttached
        /// <summary>
        /// Attach behavior to associated <see cref="TextBlock"/>.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnAssociatedObjectLoaded;

            // A descriptor is used because TextBlock raises no Text-changed event; the handler
            // must be removed in OnDetaching or the TextBlock keeps this behavior alive.
            _textProperty = DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));

            _textProperty?.AddValueChanged(AssociatedObject, OnTextChanged);
        }

        /// <summary>
        /// Detach behavior from associated <see cref="TextBlock"/>
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
            _textProperty?.RemoveValueChanged(AssociatedObject, OnTextChanged);

            _textProperty = null;

            base.OnDetaching();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Called when the <see cref="TextBlock.Text"/> property value changes.
        /// </summary>
        /// <param name="sender">Dependency Property Descriptor.</param>
        /// <param name="e">Event Arguments.</param>
        private void OnTextChanged(object sender, EventArgs e)
        {
            ShowHideIconOnTextChange();
        }

        /// <summary>
        /// Occurs when associated object is invalidated, updated and laid out.
        /// </summary>
        /// <param name="sender">TextBlock object that invoked this event.</param>
        /// <param name="e">Routed Events Arguments.</param>
        private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            ShowHideIconOnTextChange();
        }

        #endregion //Event Handlers

        #region Private Methods
        /// <summary>
        /// Shows or hides window icon based on the Text property of the bound 
        /// dockable pane.
        /// </summary>
        private void ShowHideIconOnTextChange()
        {
            // Without a bound window nothing is changed, including the margin.
            if (AssociatedWindow == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(AssociatedObject.Text))
            {
                HideIcon();

                return;
            }

            // Only WinForm-hosted panes are matched, by comparing a string Header with the title
            // text; the first match wins, so duplicate headers resolve to the earliest pane in the
            // list.
            var pane = ViewManager.PanesInView.Where(x => x.AddedType == FormTypeEnum.NonGraph).ToList()
                .FirstOrDefault(p => p.Pane.Header is string && (string)p.Pane.Header == AssociatedObject.Text);
            if (null != (pane) && null != (pane.Pane.Image))
            {
                AssociatedWindow.Icon = pane.Pane.Image;
                // The 4-unit left margin separates the title from the icon; HideIcon restores a
                // zero margin.
                AssociatedObject.Margin = new Thickness(4.0, 0.0, 0.0, 0.0);
            }
            else
            {
                HideIcon();
            }
        }

        /// <summary>
        /// Hides window icon to appear in this view.
        /// </summary>
        private void HideIcon()
        {
            // The margin is reset only when an icon was actually showing, so a blank title leaves
            // any margin set elsewhere alone.
            if (AssociatedWindow.Icon != null)
            {
                AssociatedWindow.Icon = null;
                AssociatedObject.Margin = new Thickness(0.0);
            }
        }

        #endregion //Private Methods
    }
}
