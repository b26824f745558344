/*
 * Turns a Button into a drop-down menu button. Each click fills a private ContextMenu and opens it
 * below the button, or right-aligned beneath it when AlignRight is set. Items come from
 * MenuItemLoadFunction called with MenuItemLoadParameter when that function is set, and otherwise
 * from MenuItems. MenuItemContainerStyle is applied on Loaded and whenever it changes, but only
 * when its TargetType is MenuItem. Items and style reach the menu only while the button is loaded.
 * Earlier values are caught up at Loaded for the style, and at the next click for the items.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors
{
    public class MenuButtonBehavior : Behavior<Button>
    {
        /// <summary>
        /// A change while the button is loaded replaces the menu's items at once. A click sets them
        /// again anyway.
        /// </summary>
        public static readonly DependencyProperty MenuItemsProperty = DependencyProperty.Register("MenuItems", typeof(IEnumerable), typeof(MenuButtonBehavior),
            new PropertyMetadata(null, OnMenuItemsChanged));

        /// <summary>
        /// Takes precedence over MenuItems when non-null. It is called on every click, so its items
        /// are reloaded each time the menu opens.
        /// </summary>
        public static readonly DependencyProperty MenuItemLoadFunctionProperty = DependencyProperty.Register("MenuItemLoadFunction", typeof(System.Func<object, IEnumerable>), typeof(MenuButtonBehavior),
            new PropertyMetadata(null));

        public static readonly DependencyProperty MenuItemLoadParameterProperty = DependencyProperty.Register("MenuItemLoadParameter", typeof(object), typeof(MenuButtonBehavior),
            new PropertyMetadata(null));

        public static readonly DependencyProperty MenuItemContainerStyleProperty = DependencyProperty.Register("MenuItemContainerStyle", typeof(Style), typeof(MenuButtonBehavior),
            new PropertyMetadata(null, OnMenuItemContainerStyleChanged));

        public static readonly DependencyProperty AlignRightProperty = DependencyProperty.Register("AlignRight", typeof(bool), typeof(MenuButtonBehavior),
            new PropertyMetadata(false));
        /// <summary>
        /// One menu per behaviour instance, created in the constructor and reused for every click.
        /// </summary>
        private readonly ContextMenu _contextMenu;

        public MenuButtonBehavior()
        {
            _contextMenu = new ContextMenu();
        }

        private static void OnMenuItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is MenuButtonBehavior behavior))
            {
                return;
            }
            // A null new value is ignored by SetItemsSource, so clearing MenuItems leaves the
            // previous items in the menu.
            behavior.SetItemsSource((IEnumerable)e.NewValue);
        }

        public IEnumerable MenuItems
        {
            get => (IEnumerable)GetValue(MenuItemsProperty);
            set => SetValue(MenuItemsProperty, value);
        }

        public System.Func<object, IEnumerable> MenuItemLoadFunction
        {
            get => (System.Func<object, IEnumerable>)GetValue(MenuItemLoadFunctionProperty);
            set => SetValue(MenuItemLoadFunctionProperty, value);
        }

        public object MenuItemLoadParameter
        {
            get => GetValue(MenuItemLoadParameterProperty);
            set => SetValue(MenuItemLoadParameterProperty, value);
        }

        private static void OnMenuItemContainerStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is MenuButtonBehavior behavior))
            {
                return;
            }

            behavior.SetItemContainerStyle((Style)e.NewValue);
        }

        public Style MenuItemContainerStyle
        {
            get => (Style)GetValue(MenuItemContainerStyleProperty);
            set => SetValue(MenuItemContainerStyleProperty, value);
        }

        public bool AlignRight
        {
            get => (bool)GetValue(AlignRightProperty);
            set => SetValue(AlignRightProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Click += AssociatedObjectClick;
            AssociatedObject.Loaded += AssociatedObjectLoaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Click -= AssociatedObjectClick;
            AssociatedObject.Loaded -= AssociatedObjectLoaded;
        }

        private void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // A style set before the button loaded was dropped by the IsLoaded check in
            // SetItemContainerStyle, so it is applied here.
            SetItemContainerStyle(MenuItemContainerStyle);
        }

        protected virtual void AssociatedObjectClick(object sender, RoutedEventArgs e)
        {
            // If the load function returns null, the previous ItemsSource stays, and MenuItems is
            // not used as a fallback.
            var lMenuItems = MenuItemLoadFunction != null ? MenuItemLoadFunction(MenuItemLoadParameter) : MenuItems;

            SetItemsSource(lMenuItems);

            if (!AlignRight)
            {
                _contextMenu.Placement = PlacementMode.Bottom;
            }
            else
            {
                // With Left placement the menu's right edge meets the button's left edge. Offsets
                // equal to the button's size then move it right and down. For example, a 100×30
                // button gives offsets 100 and 30, which right-aligns the menu under the button.
                _contextMenu.Placement = PlacementMode.Left;
                _contextMenu.HorizontalOffset = AssociatedObject.ActualWidth;
                _contextMenu.VerticalOffset = AssociatedObject.ActualHeight;
            }

            // The target is set on every click, and the menu opens only after the items and
            // placement above are in place.
            _contextMenu.PlacementTarget = AssociatedObject;
            _contextMenu.IsOpen = true;
        }
        
        private void SetItemsSource(IEnumerable items)
        {
            // When items are null or the button is detached or not loaded, the menu keeps whatever
            // ItemsSource it already had.
            if (items == null || AssociatedObject == null || !AssociatedObject.IsLoaded)
            {
                return;
            }

            _contextMenu.ItemsSource = items;
        }

        private void SetItemContainerStyle(Style style)
        {
            // TargetType must be exactly MenuItem, so a style targeting a derived or base type is
            // ignored.
            if (style == null || style.TargetType != typeof(MenuItem) || AssociatedObject == null || !AssociatedObject.IsLoaded)
            {
                return;
            }

            _contextMenu.ItemContainerStyle = style;
        }


    }
}
