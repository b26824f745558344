/*
 * Hosts an editor for a linked date whose data context is a CorpLinkDateCl view model. When the
 * editor loads, the view model fills the product combo, the content and parent grids are
 * re-measured, and focus is queued onto the link-type combo. Enter runs the accept command and
 * Escape runs the cancel command. A forward Tab that wraps focus back to the link-type combo also
 * accepts. While a drag is active, keys, right clicks and context menus are swallowed. Clear
 * releases the combo source, the event handlers, the text-box behaviors and the parent grid
 * reference.
 */
using Infragistics.DragDrop;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for LinkedDateEditor.xaml
    /// </summary>
    public partial class LinkedDateEditor : UserControl
    {
        public LinkedDateEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing, so Clear can run more than once.
        /// The grid reference is nulled only after its header handler is removed.
        /// </summary>
        public void Clear()
        {
            ProductCombo.ItemsSource = null;
            Loaded -= OnLinkedDateEditorLoaded;
            Unloaded -= OnLinkedDateEditorUnloaded;
            PreviewKeyDown -= OnPreviewKeyDown;
            PreviewMouseRightButtonDown -= OnPreviewMouseRightButtonDown;
            ContextMenuOpening -= OnContextMenuOpening;

            DialogWindow.DetachBehaviors(LinkSegment);
            DialogWindow.DetachBehaviors(CumVal);
            DialogWindow.DetachBehaviors(OffSetTextBox);
            if (ParentGrid != null) {
                ParentGrid.MouseDown -= OnEditorHeaderMouseDown;
                ParentGrid = null;
            }
        }

        #region Event Handlers
        private void OnLinkedDateEditorLoaded(object sender, RoutedEventArgs e)
        {
            // Products load only when a CorpLinkDateCl is the data context, but the layout reset
            // and focus still run without one.
            if (ViewModel != null){
                ViewModel.LoadProducts(ProductCombo);
            }
            ResetContentLayoutHeight();
            // Focus is queued on the dispatcher instead of being set directly, so it runs after
            // the current Loaded handling returns.
            Dispatcher.BeginInvoke(new Action(SetInitialFocus));
        }

        private void OnLinkedDateEditorUnloaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region Properties
        /// <summary>
        /// Backed by the accept button's Command, so the getter yields null when that command is
        /// unset or is not a DelegateCommand. In that case the Enter and Tab shortcuts do nothing.
        /// </summary>
        public DelegateCommand AcceptCommand
        {
            get { return AcceptButton.Command as DelegateCommand; }
            set { AcceptButton.Command = value; }
        }

        public DelegateCommand CancelCommand { get; set; }

        public CorpLinkDateCl ViewModel
        {
            // Null when the data context is anything other than a CorpLinkDateCl.
            get { return DataContext as CorpLinkDateCl; }
            set
            {
                DataContext = value;
                // The data context is assigned before UpdateText runs. Assigning null clears the
                // context and skips the update.
                value?.UpdateText();

            }
        }

        public bool HostIsModalDialog
        {
            get { return LinkedCaseBox.HostIsModalDialog; }
            set { LinkedCaseBox.HostIsModalDialog = value; }
        }
        #endregion

        #region Drag and Drop

        /// <summary>
        /// While a drag is in progress, right clicks are marked handled so they cannot interrupt
        /// it.
        /// </summary>
        private void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DragDropManager.IsDragging)
            {
                e.Handled = true;
            }
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The context menu is suppressed during a drag for the same reason.
            if (DragDropManager.IsDragging)
            {
                e.Handled = true;
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // During a drag every key is consumed and none of the shortcuts below run. Only Escape
            // has an effect, ending the drag through EndDrag(true).
            if (DragDropManager.IsDragging)
            {
                if (e.Key == Key.Escape)
                {
                    DragDropManager.EndDrag(true);
                }
                e.Handled = true;
                return;
            }

            switch (e.Key)
            {
                case Key.Enter:
                    if (AcceptCommand != null)
                    {
                        AcceptCommand.Execute(null);
                        e.Handled = true;
                    }
                    break;
                case Key.Tab:
                    // Shift+Tab is left to default backward navigation. A forward Tab moves focus
                    // here and marks the event handled, so WPF does not move it a second time. If
                    // the move fails, the key is left unhandled.
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift && AcceptCommand != null)
                    {
                        if (Keyboard.FocusedElement is UIElement currentFocus)
                        {
                            bool focusSet = currentFocus.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                            if (focusSet)
                            {
                                //Evaluate the result of the focus move above
                                currentFocus = Keyboard.FocusedElement as UIElement;
                                // Arriving at LinkTypeCombo, the element SetInitialFocus targets,
                                // means focus wrapped past the last field. That wrap is treated as
                                // finishing the form and accepts it.
                                if (currentFocus == LinkTypeCombo)
                                {
                                    AcceptCommand.Execute(null);
                                }
                                e.Handled = true;
                            }
                        }
                    }
                    break;
                case Key.Escape:
                    if (CancelCommand != null)
                    {
                        CancelCommand.Execute(null);
                        e.Handled = true;
                    }
                    break;

            }
        }
        #endregion

        /// <summary>
        /// Sets both the logical focus within this control's focus scope and the keyboard focus,
        /// then lets the linked case box refresh its clear-case button.
        /// </summary>
        public void SetInitialFocus()
        {
            //http://stackoverflow.com/questions/6972990/wpf-setting-focus-to-a-textbox
            FocusManager.SetFocusedElement(this, LinkTypeCombo);
            LinkTypeCombo.Focus();
            LinkedCaseBox.ShowHideClearCaseButton();
        }

        private void OnEditorHeaderMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse button hides the case filter. Only the left button starts a window drag,
            // and only when the logical parent is a Window, because DragMove requires the left
            // button to be down.
            LinkedCaseBox.ShowCaseFilter(false);
            //We need to manually drag the window here since it does not work in the designer otherwise.
            if (e.ChangedButton == MouseButton.Left && LogicalTreeHelper.GetParent(this) is Window window)
            {
                window.DragMove();
            }
        }

        #region Resize
        private void ResetContentLayoutHeight()
        {
            //Recalculate the layout to update the height.
            ResetContentLayoutHeight(ContentLayout);
            ResetContentLayoutHeight(ParentGrid);
        }

        private void ResetContentLayoutHeight(FrameworkElement element)
        {
            // Re-evaluates Height and ActualHeight, then invalidates render, measure and arrange.
            // UpdateLayout forces a synchronous pass so the new height is in place when the call
            // returns.
            element.InvalidateProperty(HeightProperty);
            element.InvalidateProperty(ActualHeightProperty);
            element.InvalidateVisual();
            element.InvalidateMeasure();
            element.InvalidateArrange();
            element.UpdateLayout();
        }
        #endregion
    }
}
