using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Dragging;
using Infragistics.Windows.DockManager.Events;

namespace PRIVARA.Behaviors
{
    /// <summary>
    /// Attached properties that make one element fill its XamDockManager. The other docked panes,
    /// the document host and the left unpinned tab area are collapsed, and the pane header is
    /// swapped for the maximized header. Docking drags are refused until the element returns to
    /// normal. Each dock manager has at most one maximized element.
    /// </summary>
    public static class ForceItemMaximizeDockManager
    {
        #region Attached DependencyProperties
        public static readonly DependencyProperty IsForcedMaximumProperty;

        public static readonly DependencyProperty AllowForcedMaximumProperty;
        #endregion

        #region Names
        private const string LEFT_TAB_AREA_NAME = "PART_UnpinnedTabAreaLeft";

        private const string INVALID_CAST_EXCEPTION_MESSAGE = "DependencyObject for attached property is not a {0}.";

        private const string HEADER_AREA_NAME = "PART_HeaderArea";

        private const string MAXIMIZED_HEADER_AREA_NAME = "PART_MaximizedHeaderArea";

        private const string MAXIMIZED_HEADER_LABEL_NAME = "PART_MaximizedHeaderLabel";

        private const string INVALID_OPERATION_EXCEPTION_MESSAGE = "Cannot find associated XamDockManager, item must be a child of a XamDockManager";
        #endregion

        #region Storage structures
        // Needed in order to set the other maximized items back to a normal state when the control loses focus
        private static readonly IDictionary<UIElement, XamDockManager> ForcedMaximumUIElements =
            new Dictionary<UIElement, XamDockManager>();

        // Stores the Collapsed UIElements since setting their visibility is top->down and the control element visibility is bottom->up and will thus make them visible again
        private static readonly IDictionary<XamDockManager, IList<UIElement>> CollapsedUIElements =
            new Dictionary<XamDockManager, IList<UIElement>>();

        // Elements whose property change is waiting for their Loaded event
        private static readonly IList<FrameworkElement> PendingPropertyChanges = new List<FrameworkElement>();
        #endregion

        #region DependencyProperty registration/Static Constructors
        static ForceItemMaximizeDockManager()
        {
            IsForcedMaximumProperty = DependencyProperty.RegisterAttached("IsForcedMaximum", typeof(bool),
                typeof(ForceItemMaximizeDockManager), new PropertyMetadata(false, OnIsForcedMaximumPropertyChanged));

            AllowForcedMaximumProperty =
                DependencyProperty.RegisterAttached("AllowForcedMaximum", typeof(bool),
                typeof(ForceItemMaximizeDockManager), new PropertyMetadata(false, OnAllowForcedMaximumPropertyChanged));
        }
        #endregion

        #region Attached Setters/Getters
        public static void SetIsForcedMaximum(UIElement element, bool value)
        {
            element.SetValue(IsForcedMaximumProperty, value);
        }

        public static bool GetIsForcedMaximum(UIElement element)
        {
            return (bool)element.GetValue(IsForcedMaximumProperty);
        }

        public static void SetAllowForcedMaximum(UIElement element, bool value)
        {
            element.SetValue(AllowForcedMaximumProperty, value);
        }

        public static bool GetAllowForcedMaximum(UIElement element)
        {
            return (bool)element.GetValue(AllowForcedMaximumProperty);
        }
        #endregion

        private static void OnAllowForcedMaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Callback for the IsForcedMaximumProperty dependency property.  
        /// This method gets called when a binding changes on the associated property.
        /// </summary>
        /// <param name="d">The DependencyObject (in this case it will be a FrameworkElement (i.e. Grid, TabGroupPane, etc.) on which the behavior is attached.)</param>
        /// <param name="e">The event arguments for this event.</param>
        private static void OnIsForcedMaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;

            if (element == null)
                return;

            var isForcedMaximum = (bool)e.NewValue;

            // Before Loaded, the ancestor dock manager and the template parts may not be
            // reachable, so the work is deferred. The Loaded handler reads the property again, so
            // only the latest value set before load is applied.
            if (!element.IsLoaded)
            {
                // If the element has not been loaded yet add the Loaded event handler to it so once it is loaded it can finish the process of setting attributes
                element.Loaded += OnPendingElementLoaded;

                // Adds the element to the list of PendingPropertyChanges until its Loaded event has been fired
                PendingPropertyChanges.Add(element);

                return;
            }

            if (!isForcedMaximum)
            {
                SetNormalState(element);
                return;
            }

            SetMaximizedState(element);
        }

        private static void OnPendingElementLoaded(object sender, RoutedEventArgs e)
        {
            var element = sender as FrameworkElement;

            if (element != null)
            {
                // Reads the current value rather than the one that queued the element, so changes
                // made while waiting are not lost.
                if (!GetIsForcedMaximum(element))
                {
                    SetNormalState(element);
                }

                else
                {
                    SetMaximizedState(element);
                }

                element.Loaded -= OnPendingElementLoaded;
                PendingPropertyChanges.Remove(element);
            }
        }

        #region Maximized/Normal State Setters
        private static void SetMaximizedState(FrameworkElement element)
        {
            var dockManager = Infragistics.Windows.Utilities.GetAncestorFromType(element, typeof(XamDockManager), true) as XamDockManager;

            // Without an enclosing XamDockManager nothing is collapsed and the element is not
            // recorded, so a later reset to false does nothing.
            if (dockManager == null)
            {
                return;
            }

            // Clearing the property on the element already maximized in this dock manager runs its
            // change callback. That restores the panes it collapsed before this element collapses
            // them again, keeping one maximized element per dock manager.
            if (ForcedMaximumUIElements.Values.Contains(dockManager))
            {
                var kvp = ForcedMaximumUIElements.FirstOrDefault(x => Equals(x.Value, dockManager));

                if (kvp.Key != null)
                    SetIsForcedMaximum(kvp.Key, false);
            }

            // Setting true again on an already maximized element does nothing. This avoids a
            // second PaneDragOver subscription and elements being recorded twice.
            if (!ForcedMaximumUIElements.ContainsKey(element))
            {
                // Add the element to our list so that we can set it back to a normal state at the appropriate time
                ForcedMaximumUIElements.Add(element, dockManager);

                // Walks the XamDockManagers children elements and finds those pertinent to our current currently maximized element
                FindAndLockOrCollapseOtherDockManagerElements(dockManager, element);

                // Sets the visibility of the TabGroupPane's PART_HEADERAREA to Collapsed so the item content is visible resulting in the "Maximized" effect
                SetPaneHeaderVisibility(element, Visibility.Collapsed);

                // Adds our PaneDragOver event so that the user cannot dock a pane within a maximized element
                dockManager.PaneDragOver += OnDockManagerPaneDragOver;
            }
        }

        /// <summary>
        /// While an element is maximized, only moving a floating window is allowed. Any drag that
        /// would dock a pane is rejected and shows the No cursor.
        /// </summary>
        private static void OnDockManagerPaneDragOver(object sender, PaneDragOverEventArgs e)
        {
            if (!(e.DragAction is MoveWindowAction))
            {
                e.IsValidDragAction = false;
                e.Cursor = Cursors.No;
            }
        }

        /// <summary>
        /// Walks outward through the enclosing TabGroupPanes and changes only the nearest one whose
        /// template has PART_HeaderArea. The maximized header always gets the opposite visibility
        /// of the regular header. The label text is set only when the element itself is a
        /// ContentPane with a string header; otherwise it keeps its previous text.
        /// </summary>
        private static void SetPaneHeaderVisibility(DependencyObject element, Visibility visibility)
        {
            var pane = Infragistics.Windows.Utilities.GetAncestorFromType(element, typeof(TabGroupPane), false) as TabGroupPane;

            while (pane != null)
            {
                var headerArea = Infragistics.Windows.Utilities.GetDescendantFromName(pane, HEADER_AREA_NAME) as DockPanel;

                if (headerArea != null)
                {
                    headerArea.Visibility = visibility;

                    var maximizedHeaderArea = Infragistics.Windows.Utilities.GetDescendantFromName(pane, MAXIMIZED_HEADER_AREA_NAME) as Border;

                    if (maximizedHeaderArea != null)
                    {
                        maximizedHeaderArea.Visibility = visibility == Visibility.Collapsed
                            ? Visibility.Visible
                            : Visibility.Collapsed;

                        var label = Infragistics.Windows.Utilities.GetDescendantFromName(pane, MAXIMIZED_HEADER_LABEL_NAME) as TextBlock;

                        if (label != null && element is ContentPane)
                        {
                            // Sets the custom "Maximized" header field which displays a custom label which displays the pane header name (label.Text)
                            var contentPane = element as ContentPane;

                            if (contentPane.Header is string)
                            {
                                label.Text = contentPane.Header.ToString();
                            }
                        }
                    }

                    // Outer tab groups keep their headers.
                    break;
                }

                pane = Infragistics.Windows.Utilities.GetAncestorFromType(pane, typeof(TabGroupPane), false) as TabGroupPane;
            }
        }

        // This method is dependent on the structure of the XamDockManager. It walks the docked panes and the document
        // content host, keeps the path which contains the maximized element and collapses everything else.
        private static void FindAndLockOrCollapseOtherDockManagerElements(XamDockManager dockManager, FrameworkElement maximizedElement)
        {
            // if for example the user double clicked the pane containing the Plot Viewer object, we need to find the other portions of the 
            // XamDockManager and "lock" them so that they cannot be resized (maximized), then maximize the element the user double clicked on.
            foreach (var baseChild in
                dockManager.Panes.Where(
                    x =>
                        XamDockManager.GetInitialLocation(x) != InitialPaneLocation.DockableFloating &&
                        XamDockManager.GetInitialLocation(x) != InitialPaneLocation.FloatingOnly).ToList())
            {
                // A docked pane on the path to the maximized element is walked into instead of
                // collapsed. Floating panes are filtered out above, so they stay visible.
                if (Infragistics.Windows.Utilities.IsDescendantOf(baseChild, maximizedElement, true))
                {
                    // Do not break so that we can continue to walk the panes and maximize on a path of a path of a path of the maximized element
                    CheckPane(maximizedElement, baseChild, dockManager);
                    continue;
                }

                baseChild.Visibility = Visibility.Collapsed;
                AddCollapsedUIElement(baseChild, dockManager);
            }

            var documentContentHost = dockManager.Content as DocumentContentHost;

            if (documentContentHost != null)
            {
                if (Infragistics.Windows.Utilities.IsDescendantOf(documentContentHost, maximizedElement, true))
                {
                    foreach (var pane in documentContentHost.Panes)
                    {
                        CheckPane(maximizedElement, pane, dockManager);
                    }
                }

                else
                {
                    documentContentHost.Visibility = Visibility.Collapsed;
                    AddCollapsedUIElement(documentContentHost, dockManager);
                }
            }

            // Only the left unpinned tab area is hidden. It is recorded so SetNormalState makes it
            // visible again.
            var unpinnedTabArea =
                dockManager.Template.FindName(LEFT_TAB_AREA_NAME, dockManager) as UnpinnedTabArea;

            AddCollapsedUIElement(unpinnedTabArea, dockManager);
            unpinnedTabArea.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Recorded per dock manager. SetNormalState uses this list to undo the collapse, so
        /// anything collapsed without being recorded stays hidden.
        /// </summary>
        private static void AddCollapsedUIElement(UIElement element, XamDockManager dockManager)
        {
            if (!CollapsedUIElements.ContainsKey(dockManager))
            {
                CollapsedUIElements.Add(dockManager, new List<UIElement>());
            }

            CollapsedUIElements[dockManager].Add(element);
        }

        /// <summary>
        /// A pane equal to or containing the maximized element is kept, and its SplitPane children
        /// or TabGroupPane items are checked the same way. Tab items that are not FrameworkElements
        /// are skipped. A kept pane of any other type is left as it is. Everything off the path is
        /// collapsed and recorded.
        /// </summary>
        private static void CheckPane(DependencyObject maximizedElement, FrameworkElement element, XamDockManager dockManager)
        {
            if (Infragistics.Windows.Utilities.IsDescendantOf(element, maximizedElement, true) || Equals(element, maximizedElement))
            {
                if (element is SplitPane)
                {
                    foreach (FrameworkElement childElement in ((SplitPane)element).Panes)
                    {
                        CheckPane(maximizedElement, childElement, dockManager);
                    }

                    return;
                }

                if (element is TabGroupPane)
                {
                    foreach (var contentPane in ((TabGroupPane)element).Items.OfType<FrameworkElement>())
                    {
                        CheckPane(maximizedElement, contentPane, dockManager);
                    }
                }

                return;
            }

            AddCollapsedUIElement(element, dockManager);
            element.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Does nothing for an element that is not recorded as maximized. Recorded elements are set
        /// to Visible, not back to their earlier value, so a pane hidden before maximizing comes
        /// back visible.
        /// </summary>
        private static void SetNormalState(FrameworkElement element)
        {
            // Unhides the collapsed elements of the XamDockManager since we are changing the process item (the item being maximized) to normal 
            if (ForcedMaximumUIElements.ContainsKey(element))
            {
                XamDockManager dockManager = ForcedMaximumUIElements[element];

                if (CollapsedUIElements.ContainsKey(dockManager))
                {
                    foreach (var hiddenElement in CollapsedUIElements[dockManager])
                    {
                        hiddenElement.Visibility = Visibility.Visible;
                    }

                    CollapsedUIElements.Remove(dockManager);
                }

                // Unsubscribed here because SetMaximizedState subscribes once per maximized
                // element.
                dockManager.PaneDragOver -= OnDockManagerPaneDragOver;

                // This code sets the "Maximized" header which was custom created to the Collapsed state which will hide it
                // and sets the original dock pane header back to visible
                SetPaneHeaderVisibility(element, Visibility.Visible);

                // Removes the previously maximized element from the Dictionary
                ForcedMaximumUIElements.Remove(element);
            }
        }
        #endregion
    }
}
