/*
 * Adapts PrivaraComboBox for the Infragistics ribbon by implementing IRibbonTool. Id and KeyTip
 * share the ribbon helper's dependency properties via AddOwner, and the static constructor sets
 * the default maximum ribbon size to ImageAndTextNormal for this type.
 */
using System.ComponentModel;
using System.Windows;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Ribbon.Internal;

namespace PRIVARA.Controls
{
    public class RibbonComboBox : PrivaraComboBox, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(RibbonComboBox));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(RibbonComboBox));

        static RibbonComboBox()
        {
            RibbonGroup.MaximumSizeProperty.OverrideMetadata(typeof(RibbonComboBox), new FrameworkPropertyMetadata(RibbonToolSizingMode.ImageAndTextNormal));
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
            // A new proxy is created on each read; RibbonComboBoxProxy adds nothing to the generic
            // RibbonToolProxy base.
            get { return new RibbonComboBoxProxy(); }
        }
    }

    public class RibbonComboBoxProxy : RibbonToolProxy<RibbonComboBox>
    {

    }
}
