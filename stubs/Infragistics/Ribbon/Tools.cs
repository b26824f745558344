// Stands in for the Infragistics WPF v21.2 Ribbon library: the tools (buttons, labels, menus...).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Windows.Ribbon.Events;
using Infragistics.Windows.Ribbon.Internal;

namespace Infragistics.Windows.Ribbon
{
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

    public class MenuTool : MenuToolBase
    {
        public override RibbonToolProxy ToolProxy => ToolProxy<MenuTool>.Instance;

        /// <summary>A click on the tool itself raises Click, as for a tool without a drop-down; its submenu still opens.</summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (HasItems && e.Source == this) OnClick();
        }
    }

    /// <summary>The application (file) menu, with a toolbar of tools at its foot.</summary>
    public class ApplicationMenu : MenuToolBase
    {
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
