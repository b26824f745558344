/*
 * Gives DateTimeEditor the ribbon Id and KeyTip properties, shared with RibbonToolHelper through
 * AddOwner, and sets its default maximum ribbon size to ImageAndTextNormal in the static
 * constructor.
 */
using System.ComponentModel;
using System.Windows;
using Infragistics.Windows.Ribbon;

namespace PRIVARA.Controls
{
    public class RibbonDateTimeEditor : DateTimeEditor
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(RibbonDateTimeEditor));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(RibbonDateTimeEditor));

        static RibbonDateTimeEditor()
        {
            RibbonGroup.MaximumSizeProperty.OverrideMetadata(typeof(RibbonDateTimeEditor), new FrameworkPropertyMetadata(RibbonToolSizingMode.ImageAndTextNormal));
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
    }
}
