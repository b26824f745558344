/*
 * Makes a standard WPF Button usable as an Infragistics ribbon tool. It does this by implementing
 * IRibbonTool, reusing the ribbon helper's Id and KeyTip properties through AddOwner, and
 * defaulting the ribbon maximum size to ImageAndTextNormal.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Ribbon.Internal;

namespace PRIVARA.Controls
{
    public class RibbonCustomButton : Button, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(RibbonCustomButton));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(RibbonCustomButton));

        static RibbonCustomButton()
        {
            RibbonGroup.MaximumSizeProperty.OverrideMetadata(typeof(RibbonCustomButton), new FrameworkPropertyMetadata(RibbonToolSizingMode.ImageAndTextNormal));
        }

        [Bindable(true)]
        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }
        [Bindable(true)]
        public string KeyTip
        {
            get { return (string)GetValue(KeyTipProperty); }
            set { SetValue(KeyTipProperty, value); }
        }
        public RibbonToolProxy ToolProxy
        {
            // Each read returns a fresh RibbonCustomButtonProxy, which relies entirely on the
            // generic RibbonToolProxy base for its behaviour.
            get { return new RibbonCustomButtonProxy(); }
        }
    }

    public class RibbonCustomButtonProxy : RibbonToolProxy<RibbonCustomButton>
    {

    }
}
