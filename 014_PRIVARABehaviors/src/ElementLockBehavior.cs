using Infragistics.DragDrop;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Ribbon;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.Converters;
using PRIVARA.Core.Extensions;
using PRIVARA.UiCore;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.Behaviors
{
    /// <summary>
    /// Represents logic that handles the UI behavior for elements that can be locked and unlocked.
    /// </summary>
    public abstract class ElementLockBehavior : Behavior<FrameworkElement>
    {
        #region ReverseLogic Property
        /// <summary>
        /// Use the normal setting for the EditingAllowed property unless this property is true
        /// </summary>
        public static readonly DependencyProperty ReverseLogicProperty =
            DependencyProperty.Register("ReverseLogic",
                                        typeof(bool),
                                        typeof(ElementLockBehavior),
                                        new PropertyMetadata(false));

        /// <summary>
        /// Use the normal setting for the EditingAllowed property unless this property is true
        /// </summary>
        public bool ReverseLogic
        {
            get { return (bool)GetValue(ReverseLogicProperty); }
            set { SetValue(ReverseLogicProperty, value); }
        }
        #endregion //ReverseLogic Property

        #region DisableFlag Property

        public static readonly DependencyProperty DisableFlagProperty =
            DependencyProperty.Register("DisableFlag",
                                        typeof(bool),
                                        typeof(ElementLockBehavior),
                                        new FrameworkPropertyMetadata(false, OnDisableFlagChanged));

        private static void OnDisableFlagChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (!(d is ElementLockBehavior behavior))
                    return;

                // EditingAllowed is recomputed from the new DisableFlag before anything else,
                // because every Set*Lock method reads EditingAllowed. With ReverseLogic false,
                // DisableFlag true gives EditingAllowed false; with ReverseLogic true, the same
                // flag gives EditingAllowed true.
                behavior.EditingAllowed = behavior.ReverseLogic
                                            ? behavior.DisableFlag
                                            : !behavior.DisableFlag;

                // A change made before the behavior is attached only updates EditingAllowed. The
                // element itself is locked later, in the Loaded handler.
                var element = behavior.AssociatedObject;
                if (element == null)
                    return;

                behavior.SetElementLock(element);
            }
            catch (Exception exc)
            {
                // Errors are logged and swallowed so that a failing lock cannot break the property
                // change that triggered it.
                LogCl.Instance.GuiLogError(exc);
            }
        }

        /// <summary>
        /// Gets or sets whether our element has been locked or unlocked
        /// </summary>
        public bool DisableFlag
        {
            get { return (bool)GetValue(DisableFlagProperty); }
            set
            {
                // WPF bindings and XAML write the dependency property directly, so this setter
                // only runs for code that assigns the CLR property. Before attachment such an
                // assignment is ignored.
                if (AssociatedObject == null)
                    return;

                //The associated object cannot be disabled.  Make sure DisableFlag is false and exit.
                if (!(bool)AssociatedObject.GetValue(CaseLock.CanDisableProperty))
                {
                    // An element whose CaseLock.CanDisable is false is always forced back to
                    // false. That still raises OnDisableFlagChanged when the old value was true.
                    SetValue(DisableFlagProperty, false);
                    return;
                }

                SetValue(DisableFlagProperty, value);
            }
        }
        #endregion //DisableFlag Property

        #region EditingAllowed Property

        /// <summary>
        /// Indicates if the associated object can be edited by the user.
        /// </summary>
        public static readonly DependencyProperty EditingAllowedProperty =
            DependencyProperty.Register("EditingAllowed",
                                        typeof(bool),
                                        typeof(ElementLockBehavior),
                                        new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gets or sets whether our element has been locked or unlocked
        /// </summary>
        public bool EditingAllowed
        {
            get { return (bool)GetValue(EditingAllowedProperty); }
            set { SetValue(EditingAllowedProperty, value); }
        }
        #endregion //EditingAllowed Property

        #region Base Overrides

        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject == null)
                return;

            // PreviewMouseDown tunnels, so this one handler sees clicks meant for every descendant
            // before they do.
            AssociatedObject.Loaded += OnAssociatedObjectLoaded;
            AssociatedObject.PreviewMouseDown += OnPreviewMouseDown;
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
                AssociatedObject.PreviewMouseDown -= OnPreviewMouseDown;
            }

            base.OnDetaching();
        }

        /// <summary>
        /// Invoked after the behavior has been loaded
        /// </summary>
        protected virtual void OnBehaviorLoaded()
        {
        }
        #endregion //Base Overrides

        #region Event Handlers

        private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            OnBehaviorLoaded();

            //The associated object is not allowed to be disabled.  Make this false, meaning editing is allowed
            var cannotDisable = AssociatedObject != null && !CaseLock.GetCanDisable(AssociatedObject);
            if (cannotDisable)
                DisableFlag = false;
            // Under ReverseLogic, forcing the flag runs OnDisableFlagChanged, which locks the element.
            var unlockForced = cannotDisable && !EditingAllowed;

            // This recomputes the formula of OnDisableFlagChanged, except that an element that cannot be
            // disabled stays editable, because that callback does not fire while DisableFlag still holds
            // its default value.
            EditingAllowed = cannotDisable || (ReverseLogic ? DisableFlag : !DisableFlag);

            //Lock the element.  This occurs when the window opens.  A lock from forcing the flag is undone.
            if (!EditingAllowed || unlockForced)
                SetElementLock(AssociatedObject);
        }

        /// <summary>
        /// This will stop the MouseDown event from all Children when locked instead of each on having to be overridden.
        /// </summary>
        /// <remarks>Not locked is added to some controls so that they will simulate being disabled through code only
        /// but allows the user to zoom around the DTS.</remarks>
        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (EditingAllowed)
                return;

            if (AssociatedObject == null || e.OriginalSource == null)
                return;

            // The click is swallowed only when LockButtonOnClick says so. Clicks on anything that
            // is not a qualifying button pass through even while locked.
            var handle = LockButtonOnClick(e.OriginalSource as ButtonBase);

            //This was added for an Activate/Deactivate Completion Button that was created for the purpose of making sure certain
            //individuals had things disabled that regular users had enabled like DTS zoom (scrollviewerBehavior was blocking this)
            if (!handle && (!(e.OriginalSource is ButtonBase) && e.OriginalSource is DependencyObject))
            {
                // The clicked element is often part of a button's template, so the nearest
                // ButtonBase ancestor is checked as well.
                handle = LockButtonOnClick(((DependencyObject)e.OriginalSource).TryFindParent<ButtonBase>());
            }
            if (handle)
                e.Handled = true;
        }

        private bool LockButtonOnClick(ButtonBase button)
        {
            if (button == null)
                return false;

            // Expander arrows stay clickable while locked, so rows can still be expanded and
            // collapsed.
            if (button is ExpansionIndicator)
                return false;

            //The button is always locked
            if (CaseLock.GetMustDisable(button))
                return true;

            if (!CaseLock.GetCanDisable(button))
                return false;

            if (button.Tag is string)
            {
                // Only buttons tagged with one of these two lock markers are blocked; untagged
                // buttons still receive clicks while locked.
                if (button.Tag.ToString() == "HideFieldOnLock" || button.Tag.ToString() == "MakeFieldReadOnlyOnLock")
                    return true;
            }
            return false;
        }
        #endregion //Event Handlers

        #region Private Methods

        #region Element Lock

        /// <summary>
        /// Enables or disables the specified <paramref name="element"/>
        /// </summary>
        protected void SetElementLock(UIElement element)
        {
            if (element == null)
                return;

            // The order of these checks matters. ButtonBase and HeaderedContentControl are
            // ContentControls, and ComboBox and ListBox are ItemsControls, so the more specific
            // types must be tested first. Elements that match nothing are left untouched.
            if (element is SplitPane)
                ((SplitPane) element).Panes.ForEach(SetElementLock);
            else if (element is Panel)
                SetPanelLock((Panel) element);
            else if (element is IDropDownButton)
                SetDropDownButtonLock((IDropDownButton) element);
            else if (element is ComboBox)
                SetComboBoxLock((ComboBox) element);
            else if (element is TextBoxBase || element is TextEditorBase || element is ButtonBase)
                SetFrameworkElementLock((FrameworkElement) element);
            else if (element is DataGrid)
                SetDataGridLock((DataGrid) element);
            else if (element is DataPresenterBase)
                SetXamGridsLock((DataPresenterBase) element);
            else if (element is Decorator)
                SetElementLock(element.As<Decorator>().Child);
            else if (element is ItemsControl)
                SetItemsControlLock((ItemsControl) element);
            else if (element is XamDockManager)
                ((XamDockManager) element).Panes.ForEach(SetElementLock);
            else if (element is RibbonTabItem)
            {
                foreach (RibbonGroup group in ((RibbonTabItem)element).RibbonGroups)
                {
                    //Not using SetItemsControlLock because we do not want to use SetContextMenuLock.
                    foreach (var obj in group.Items)
                        SetElementLock(obj as UIElement);
                }
            }
            else if (element is HeaderedContentControl)
            {
                var control = (HeaderedContentControl)element;
                SetElementLock(control.Header as UIElement);
                SetElementLock(control.Content as UIElement);
            }
            else if (element is ContentControl)
                SetElementLock(((ContentControl)element).Content as UIElement);
        }
#endregion

        #region SetItemsControlLock

        /// <summary>
        /// Sets the enabled/disabled state for the given <paramref name="menu"/> 
        /// </summary>
        private void SetContextMenuLock(ContextMenu menu)
        {
            if (menu == null)
                return;

            foreach (var item in menu.Items)
            {
                if (item is MenuItem)
                {
                    var menuItem = (MenuItem)item;
                    // Menu items stay in the menu but stop receiving clicks while locked.
                    if (CaseLock.GetCanDisable(menuItem))
                        menuItem.IsHitTestVisible = EditingAllowed;
                }
            }
        }

        private void SetItemsControlLock(ItemsControl container)
        {
            if (container == null)
                return;

            SetContextMenuLock(container.ContextMenu);
            // With no items yet, the lock is reapplied once containers are generated. Removing the
            // handler first keeps repeated locks from stacking duplicate handlers.
            if (!container.HasItems)
            {
                container.ItemContainerGenerator.StatusChanged -= OnListItemContainerGeneratorStatusChanged;
                container.ItemContainerGenerator.StatusChanged += OnListItemContainerGeneratorStatusChanged;
            }
            else if (container is ListBox)
            {
                // A ListBox is locked through its generated containers, because its items are
                // usually data objects rather than UIElements.
                SetListBoxLock((ListBox)container);
                return;
            }

            // For other ItemsControls only items that are UIElements are locked; data items become
            // null and are skipped.
            foreach (var obj in container.Items)
            {
                SetElementLock(obj as UIElement);
            }
        }

        /// <summary>
        /// Handles the StatusChanged event of the item container generator
        /// </summary>
        private void OnListItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            var itemContainer = sender as ItemContainerGenerator;
            if (itemContainer == null || !itemContainer.Items.Any())
                return;

            //Go Through and fix our Completion Template
            for (int i = 0; i < itemContainer.Items.Count; i++)
            {
                var listBoxObj = itemContainer.ContainerFromIndex(i);
                if (listBoxObj is ListBoxItem)
                {
                    ((ListBoxItem)listBoxObj).ApplyTemplate();
                    var cp = ((ListBoxItem)listBoxObj).FindVisualChild<ContentPresenter>();
                    if (cp != null)
                    {
                        cp.ApplyTemplate();
                        var element = cp.GetVisualChild<FrameworkElement>();
                        if (element != null)
                            SetElementLock(element);
                    }
                }
            }
        }

        private void SetListBoxLock(ListBox container)
        {
            if (container == null)
                return;

            var itemContainer = container.ItemContainerGenerator;
            // Items whose containers are not yet generated or are virtualized come back as null
            // from ContainerFromIndex and are skipped.
            if (!itemContainer.Items.Any())
                return;

            for (int i = 0; i < itemContainer.Items.Count; i++)
            {
                var listBoxObj = itemContainer.ContainerFromIndex(i);
                if (listBoxObj is ListBoxItem)
                {
                    ((ListBoxItem)listBoxObj).ApplyTemplate();
                    var cp = ((ListBoxItem)listBoxObj).FindVisualChild<ContentPresenter>();
                    if (cp != null)
                    {
                        cp.ApplyTemplate();
                        var element = cp.GetVisualChild<FrameworkElement>();
                        if (element != null)
                            SetElementLock(element);
                    }
                }
            }
        }

        #endregion //SetItemsControlLock

        #region SetPanelLock

        /// <summary>
        /// Enables or disables all <see cref="UIElement"/> within the given <param name="container"/>
        /// </summary>
        private void SetPanelLock(Panel container)
        {
            if (container == null)
                return;

            if (container.Tag != null && container.Tag.ToString() == "HideFieldOnLock")
            {
                // Hidden still reserves layout space, so surrounding controls do not shift when
                // the lock toggles. The children are locked in every case.
                container.Visibility = EditingAllowed
                                           ? Visibility.Visible
                                           : Visibility.Hidden;
            }

            foreach (var obj in container.Children)
            {
                var xel = obj as UIElement;
                SetElementLock(xel);
            }
        }

        #endregion

        #region SetComboBoxLock

        /// <summary>
        /// Enables or disables the specified <paramref name="comboBox"/>. 
        /// </summary>
        public void SetComboBoxLock(ComboBox comboBox)
        {
            // Display-only mode plus blocked hit testing keeps the current value shown while
            // preventing selection.
            if (!CaseLock.GetCanDisable(comboBox))
                return;

            AttachedProperties.SetDisplayOnly(comboBox, !EditingAllowed);
            comboBox.IsHitTestVisible = EditingAllowed;

            SetContextMenuLock(comboBox.ContextMenu);
        }
        #endregion //SetComboBoxLock

        #region DefaultDropDown Button locker
        private void SetDropDownButtonLock(IDropDownButton obj)
        {
            if (obj == null)
                return;

            // When the element cannot be disabled, neither its drop-down nor its context menu is
            // touched.
            if (obj is DependencyObject && !CaseLock.GetCanDisable((DependencyObject)obj))
                return;

            obj.DropDown.IsHitTestVisible = EditingAllowed;

            var element = obj as FrameworkElement;
            bool flag = HideElementOnLock(element);
            // A hidden drop-down button needs no menu lock because it cannot be reached.
            if (flag)
                return; //Dont check context menu if the object is hidden

            SetContextMenuLock(obj.DropDown);
        }
        #endregion //DefaultDropDown Button locker

        #region SetFrameworkElementLock

        /// <summary>
        /// Enables or disables the specified <paramref name="element"/>. 
        /// </summary>
        public void SetFrameworkElementLock(FrameworkElement element)
        {
            if (element == null)
                return;

            if (!CaseLock.GetCanDisable(element))
                return;

            // Blocking hit testing makes the control unclickable without disabling it, so it keeps
            // its normal enabled look.
            element.IsHitTestVisible = EditingAllowed;
            HideElementOnLock(element);
        }
        #endregion //SetFrameworkElementLock

        #region HideElementOnLock

        /// <summary>
        /// Shows or hides the specified <paramref name="obj"/>. 
        /// </summary>
        /// <remarks>Do Not Hide if
        ///     1.  Tag does not == HideFieldOnLock;
        ///     2.  CaseLock.CanHideOnLock is not true
        /// 
        /// If <paramref name="obj"/> is Hidden return true else false.</remarks>
        private bool HideElementOnLock(FrameworkElement obj)
        {
            if (obj == null)
                return false;

            //Verify we want to Hide our Object
            var hideElement = obj.Tag != null && obj.Tag.ToString() == "HideFieldOnLock";
            if (!hideElement)
            {
                hideElement = CaseLock.GetHideOnDisable(obj);
            }

            if (hideElement)
            {
                obj.Visibility = EditingAllowed
                                     ? Visibility.Visible
                                     : Visibility.Hidden;
            }

            return hideElement;
        }
        #endregion //HideElementOnLock

        #region SetDataGridLock

        /// <summary>
        /// Enables or disables the specified <paramref name="dataGrid"/>. 
        /// </summary>
        private void SetDataGridLock(DataGrid dataGrid)
        {
            if (dataGrid == null)
                return;

            if (!CaseLock.GetCanDisable(dataGrid))
                return;

            // Only columns marked HideOnDisable change visibility. All other columns simply become
            // read-only along with the grid.
            dataGrid.IsReadOnly = !EditingAllowed;

            foreach (DataGridColumn col in dataGrid.Columns)
            {
                bool isHiddenOnLock = CaseLock.GetHideOnDisable(col);

                if (isHiddenOnLock)
                    col.Visibility = EditingAllowed ? Visibility.Visible : Visibility.Hidden;
            }
        }
        #endregion //SetDataGridLock

        #region SetXamGridsLock

        /// <summary>
        /// Enables or disables the specified <paramref name="dataGrid"/>. 
        /// </summary>
        public void SetXamGridsLock(DataPresenterBase dataGrid)
        {
            if (dataGrid == null)
                return;

            // The handler is always removed first, so repeated calls never subscribe it twice, and
            // an unlocked grid is left with no handler at all.
            dataGrid.EditModeStarting -= OnXamDataGridEditModeStarting;

            if (!EditingAllowed)
                dataGrid.EditModeStarting += OnXamDataGridEditModeStarting;

            //Irrespective of lockCaseResource and only for normalgrids, set the context menu accordingly.
            SetContextMenuLock(dataGrid.ContextMenu);

            //Lets not allow the grids to be disabled by flipping the lockCaseResource bool.
            if (!CaseLock.GetCanDisable(dataGrid))
                return;

            //Control the drag/drop settings on the grid. 
            var dragSource = DragDropManager.GetDragSource(dataGrid);
            if (dragSource != null)
                dragSource.IsDraggable = EditingAllowed;

            var dropTarget = DragDropManager.GetDropTarget(dataGrid);
            if (dropTarget != null)
                dropTarget.IsDropTarget = EditingAllowed;

            dataGrid.AllowDrop = EditingAllowed;

            foreach (FieldLayout fl in dataGrid.FieldLayouts)
            {
                foreach (Field f in fl.Fields)
                {
                    var fieldItemHandled = false;
                    if (f.Tag is string)
                    {
                        switch ((string)f.Tag)
                        {
                            // A field tagged with a lock marker gets only that treatment, and its
                            // editor style is left as it is.
                            case "HideFieldOnLock":
                                f.Visibility = !EditingAllowed ? Visibility.Hidden : Visibility.Visible;
                                fieldItemHandled = true;
                                break;
                            case "MakeFieldReadOnlyOnLock":
                                f.IsReadOnly = !EditingAllowed;
                                fieldItemHandled = true;
                                break;
                            default:
                                break;
                        }
                    }

                    //Need to overwrite if we have a specific Editor Style that has a trigger that overwrites the IsHitTestVisible
                    if (!EditingAllowed && !fieldItemHandled && f.Settings.EditorStyle != null)
                    {
                        if (!(f.Settings.EditorStyle is LockOverrideStyle))
                            f.Settings.EditorStyle = UpdateDataGridCellStyle(f.Settings.EditorStyle);
                    }
                }
            }

            var behaviors = Interaction.GetBehaviors(dataGrid);
            if (behaviors != null)
            {
                //Finds our Editing Behavior and Sets the IsReadonly to dataGrid IsReadOnly
                var func = behaviors.FirstOrDefault(b => b is DataGridEditingBehavior) as GridEditBaseBehavior;
                if (func != null)
                    func.IsReadOnly = !EditingAllowed;

                func = behaviors.FirstOrDefault(b => b is GridDragFillBehavior) as GridEditBaseBehavior;
                if (func != null)
                    func.IsReadOnly = !EditingAllowed;
            }
        }

        /// <summary>
        /// Update the DataGridCell.editor style to not be hit testable.  Takes the original 
        /// Style, creates a new one that will not be hit testable when lock is on
        /// </summary>
        /// <param name="existingStyle"></param>
        private ElementLockBehavior.LockOverrideStyle UpdateDataGridCellStyle(Style existingStyle)
        {
            // Setters in this derived style override the base style's IsHitTestVisible. Because
            // the DataTrigger is bound to this behavior's EditingAllowed, it restores hit testing
            // as soon as the lock is lifted.
            var style = new LockOverrideStyle
            {
                TargetType = existingStyle.TargetType,
                BasedOn = existingStyle,
                Setters =
                {
                    new Setter(UIElement.IsHitTestVisibleProperty, false),
                    new Setter(XamComboEditor.DropDownButtonDisplayModeProperty, DropDownButtonDisplayMode.MouseOver),
                }
            };

            var trigger = new DataTrigger
            {
                Value = true,
                Binding = new Binding("EditingAllowed") { Source = this }
            };
            trigger.Setters.Add(new Setter(UIElement.IsHitTestVisibleProperty, true));

            style.Triggers.Add(trigger);
            return style;
        }

        /// <summary>
        /// This handler is a second guard that cancels grid edit mode whenever the lock is active
        /// at the moment editing starts.
        /// </summary>
        private void OnXamDataGridEditModeStarting(object sender, EditModeStartingEventArgs e)
        {
            if (!EditingAllowed)
                e.Cancel = true;
        }

        /// <summary>
        /// Provides us a unique style type to compare within our SetXamGridsLock method
        /// </summary>
        private class LockOverrideStyle : Style
        {
        }

        #endregion //SetXamGridsLock

        #endregion //Private Methods
    }
}
