// Stands in for the Infragistics WPF v21.2 Ribbon library: the tools (buttons, labels, menus...).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Windows.Ribbon.Events;
using Infragistics.Windows.Ribbon.Internal;

namespace Infragistics.Windows.Ribbon
{
    /// <summary>
    /// Defines the ribbon tools as subclasses of stock WPF controls that share RibbonToolHelper's
    /// Id, Caption, KeyTip and image properties through AddOwner, with the caption copied into
    /// Content or Header until other content is set. Each tool type hands out one shared ToolProxy
    /// instance, so the quick access toolbar can clone it. MenuTool swaps in its own drop-down
    /// template when its items container is not a MenuItem, since only a menu opens a MenuItem's
    /// submenu.
    /// </summary>
    internal sealed class ToolProxy<T> : RibbonToolProxy<T> where T : FrameworkElement, IRibbonTool
    {
        public static readonly ToolProxy<T> Instance = new ToolProxy<T>();
    }

    /// <summary>Shows the Caption as content while no other content is set.</summary>
    internal static class ToolCaption
    {
        public static void Apply(ContentControl tool, DependencyPropertyChangedEventArgs e)
        {
            if (tool.Content == null || Equals(tool.Content, e.OldValue)) tool.Content = e.NewValue;
        }
    }

    public class ButtonTool : Button, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(ButtonTool));
        public static readonly DependencyProperty CaptionProperty = RibbonToolHelper.CaptionProperty.AddOwner(typeof(ButtonTool), new FrameworkPropertyMetadata(null, (d, e) => ToolCaption.Apply((ContentControl)d, e)));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(ButtonTool));
        public static readonly DependencyProperty SmallImageProperty = RibbonToolHelper.SmallImageProperty.AddOwner(typeof(ButtonTool));
        public static readonly DependencyProperty LargeImageProperty = RibbonToolHelper.LargeImageProperty.AddOwner(typeof(ButtonTool));

        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }
        public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public string KeyTip { get => (string)GetValue(KeyTipProperty); set => SetValue(KeyTipProperty, value); }
        public ImageSource SmallImage { get => (ImageSource)GetValue(SmallImageProperty); set => SetValue(SmallImageProperty, value); }
        public ImageSource LargeImage { get => (ImageSource)GetValue(LargeImageProperty); set => SetValue(LargeImageProperty, value); }
        public RibbonToolProxy ToolProxy => ToolProxy<ButtonTool>.Instance;
    }

    public class ToggleButtonTool : ToggleButton, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(ToggleButtonTool));
        public static readonly DependencyProperty CaptionProperty = RibbonToolHelper.CaptionProperty.AddOwner(typeof(ToggleButtonTool), new FrameworkPropertyMetadata(null, (d, e) => ToolCaption.Apply((ContentControl)d, e)));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(ToggleButtonTool));
        public static readonly DependencyProperty SmallImageProperty = RibbonToolHelper.SmallImageProperty.AddOwner(typeof(ToggleButtonTool));
        public static readonly DependencyProperty LargeImageProperty = RibbonToolHelper.LargeImageProperty.AddOwner(typeof(ToggleButtonTool));

        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }
        public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public string KeyTip { get => (string)GetValue(KeyTipProperty); set => SetValue(KeyTipProperty, value); }
        public ImageSource SmallImage { get => (ImageSource)GetValue(SmallImageProperty); set => SetValue(SmallImageProperty, value); }
        public ImageSource LargeImage { get => (ImageSource)GetValue(LargeImageProperty); set => SetValue(LargeImageProperty, value); }
        public RibbonToolProxy ToolProxy => ToolProxy<ToggleButtonTool>.Instance;
    }

    public class RadioButtonTool : RadioButton, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(RadioButtonTool));
        public static readonly DependencyProperty CaptionProperty = RibbonToolHelper.CaptionProperty.AddOwner(typeof(RadioButtonTool), new FrameworkPropertyMetadata(null, (d, e) => ToolCaption.Apply((ContentControl)d, e)));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(RadioButtonTool));
        public static readonly DependencyProperty SmallImageProperty = RibbonToolHelper.SmallImageProperty.AddOwner(typeof(RadioButtonTool));

        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }
        public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public string KeyTip { get => (string)GetValue(KeyTipProperty); set => SetValue(KeyTipProperty, value); }
        public ImageSource SmallImage { get => (ImageSource)GetValue(SmallImageProperty); set => SetValue(SmallImageProperty, value); }
        public RibbonToolProxy ToolProxy => ToolProxy<RadioButtonTool>.Instance;
    }

    public class CheckBoxTool : CheckBox, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(CheckBoxTool));
        public static readonly DependencyProperty CaptionProperty = RibbonToolHelper.CaptionProperty.AddOwner(typeof(CheckBoxTool), new FrameworkPropertyMetadata(null, (d, e) => ToolCaption.Apply((ContentControl)d, e)));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(CheckBoxTool));

        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }
        public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public string KeyTip { get => (string)GetValue(KeyTipProperty); set => SetValue(KeyTipProperty, value); }
        public RibbonToolProxy ToolProxy => ToolProxy<CheckBoxTool>.Instance;
    }

    public class LabelTool : Label, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(LabelTool));
        public static readonly DependencyProperty CaptionProperty = RibbonToolHelper.CaptionProperty.AddOwner(typeof(LabelTool), new FrameworkPropertyMetadata(null, (d, e) => ToolCaption.Apply((ContentControl)d, e)));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(LabelTool));
        public static readonly DependencyProperty SmallImageProperty = RibbonToolHelper.SmallImageProperty.AddOwner(typeof(LabelTool));

        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }
        public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public string KeyTip { get => (string)GetValue(KeyTipProperty); set => SetValue(KeyTipProperty, value); }
        public ImageSource SmallImage { get => (ImageSource)GetValue(SmallImageProperty); set => SetValue(SmallImageProperty, value); }
        public RibbonToolProxy ToolProxy => ToolProxy<LabelTool>.Instance;
    }

    public class SeparatorTool : Separator, IRibbonTool
    {
        public RibbonToolProxy ToolProxy => ToolProxy<SeparatorTool>.Instance;
    }

    /// <summary>Base of the menu tools; raises Opening before the submenu opens.</summary>
    public abstract class MenuToolBase : MenuItem, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(MenuToolBase));
        public static readonly DependencyProperty CaptionProperty = RibbonToolHelper.CaptionProperty.AddOwner(typeof(MenuToolBase), new FrameworkPropertyMetadata(null, (d, e) => { var m = (MenuItem)d; if (m.Header == null || Equals(m.Header, e.OldValue)) m.Header = e.NewValue; }));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(MenuToolBase));
        public static readonly DependencyProperty SmallImageProperty = RibbonToolHelper.SmallImageProperty.AddOwner(typeof(MenuToolBase));
        public static readonly DependencyProperty LargeImageProperty = RibbonToolHelper.LargeImageProperty.AddOwner(typeof(MenuToolBase));
        public static readonly RoutedEvent OpeningEvent = EventManager.RegisterRoutedEvent("Opening", RoutingStrategy.Bubble, typeof(EventHandler<ToolOpeningEventArgs>), typeof(MenuToolBase));

        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }
        public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public string KeyTip { get => (string)GetValue(KeyTipProperty); set => SetValue(KeyTipProperty, value); }
        public ImageSource SmallImage { get => (ImageSource)GetValue(SmallImageProperty); set => SetValue(SmallImageProperty, value); }
        public ImageSource LargeImage { get => (ImageSource)GetValue(LargeImageProperty); set => SetValue(LargeImageProperty, value); }

        public event EventHandler<ToolOpeningEventArgs> Opening { add => AddHandler(OpeningEvent, value); remove => RemoveHandler(OpeningEvent, value); }

        public abstract RibbonToolProxy ToolProxy { get; }

        protected override void OnSubmenuOpened(RoutedEventArgs e)
        {
            RaiseEvent(new ToolOpeningEventArgs(this) { RoutedEvent = OpeningEvent, Source = this });
            base.OnSubmenuOpened(e);
        }
    }

    /// <summary>
    /// Outside a menu, WPF opens no submenu of a MenuItem, so a tool in the ribbon shows its items in a drop-down
    /// of its own: a click on the tool (on the arrow beside it, for a tool with its own Click or Command) opens it;
    /// a pick or a click outside closes it.
    /// </summary>
    public class MenuTool : MenuToolBase
    {
        private static readonly ControlTemplate DropDownTemplate = CreateTemplate();
        private bool hasClickHandler, pressed;

        public MenuTool()
        {
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) =>
            {
                if (!(e.OriginalSource is Visual part && IsAncestorOf(part))) SetCurrentValue(IsSubmenuOpenProperty, false);
            }));
        }

        public override RibbonToolProxy ToolProxy => ToolProxy<MenuTool>.Instance;

        /// <summary>A tool whose Click the program handles runs it when clicked; its arrow opens the drop-down.</summary>
        public new event RoutedEventHandler Click { add { hasClickHandler = true; base.Click += value; } remove => base.Click -= value; }

        private static ControlTemplate CreateTemplate()
        {
            var caption = new FrameworkElementFactory(typeof(ContentPresenter));
            caption.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Header)) { RelativeSource = RelativeSource.TemplatedParent });
            var arrow = new FrameworkElementFactory(typeof(Infragistics.Windows.Controls.DropDownToggle), "dropDownBtn");
            arrow.SetValue(DockPanel.DockProperty, Dock.Right);
            arrow.SetValue(ContentControl.ContentProperty, "\u25BE");
            arrow.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(IsSubmenuOpen)) { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            var header = new FrameworkElementFactory(typeof(DockPanel), "header");
            header.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
            header.AppendChild(arrow);
            header.AppendChild(caption);
            var items = new FrameworkElementFactory(typeof(Border));
            items.SetValue(Border.BackgroundProperty, SystemColors.MenuBrush);
            items.SetValue(Border.BorderBrushProperty, SystemColors.ActiveBorderBrush);
            items.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            items.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            var popup = new FrameworkElementFactory(typeof(Popup));
            popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
            popup.SetValue(Popup.StaysOpenProperty, false);
            popup.SetBinding(Popup.IsOpenProperty, new Binding(nameof(IsSubmenuOpen)) { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            popup.AppendChild(items);
            var root = new FrameworkElementFactory(typeof(Grid));
            root.AppendChild(header);
            root.AppendChild(popup);
            var template = new ControlTemplate(typeof(MenuTool)) { VisualTree = root };
            // While open, the click outside that closes the drop-down does not reach the tool to open it again.
            var open = new Trigger { Property = IsSubmenuOpenProperty, Value = true };
            open.Setters.Add(new Setter(IsHitTestVisibleProperty, false, "header"));
            var empty = new Trigger { Property = HasItemsProperty, Value = false };
            empty.Setters.Add(new Setter(VisibilityProperty, Visibility.Collapsed, "dropDownBtn"));
            template.Triggers.Add(open);
            template.Triggers.Add(empty);
            template.Seal();
            return template;
        }

        /// <summary>In a menu the tool is a submenu as WPF shows it; elsewhere (the ribbon) it shows its own drop-down.</summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            if (ItemsControl.ItemsControlFromItemContainer(this) is MenuItem) ClearValue(TemplateProperty);
            else Template = DropDownTemplate;
        }

        /// <summary>Notes a press on the tool itself, not one routed from its drop-down (such as the press outside it that closes it).</summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            pressed = !(e.OriginalSource is Visual part && !IsAncestorOf(part));
        }

        /// <summary>
        /// A click on a tool with items opens its drop-down, but a tool with its own Click or Command raises Click
        /// (and runs the command), as for a tool without a drop-down, and opens it from its arrow.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (HasItems && e.Source == this && pressed)
            {
                // Infragistics makes this choice from the tool's ButtonType (drop-down or
                // segmented); this stub makes it from whether a Click handler was ever added or a
                // Command is set.
                if (hasClickHandler || Command != null) OnClick();
                else SetCurrentValue(IsSubmenuOpenProperty, true);
            }
            pressed = false;
        }
    }

    /// <summary>The application (file) menu, with a toolbar of tools at its foot.</summary>
    public class ApplicationMenu : MenuToolBase
    {
        /// <summary>
        /// In this stub this is a plain ItemsControl that no template places in the menu;
        /// Infragistics uses an ApplicationMenuFooterToolbar shown at the foot of the menu.
        /// </summary>
        public static readonly DependencyProperty FooterToolbarProperty = DependencyProperty.Register("FooterToolbar", typeof(ItemsControl), typeof(ApplicationMenu));

        public ApplicationMenu()
        {
            FooterToolbar = new ItemsControl();
        }

        public ItemsControl FooterToolbar { get => (ItemsControl)GetValue(FooterToolbarProperty); set => SetValue(FooterToolbarProperty, value); }

        public override RibbonToolProxy ToolProxy => ToolProxy<ApplicationMenu>.Instance;
    }

    public class ToolMenuItem : MenuItem
    {
        /// <summary>The tool this menu item shows.</summary>
        public FrameworkElement RibbonTool => Header as FrameworkElement;
    }
}
