using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Ribbon.Internal;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Editors and drop-downs of the main window's ribbon, hosted as ribbon tools like
    /// RibbonComboBox: Id and KeyTip reuse the ribbon helper's properties through AddOwner, and the
    /// proxy lets the ribbon clone them into the quick access toolbar.
    /// </summary>
    public class RibbonNumberEditor : XamNumericEditor, IRibbonTool
    {
        /// <summary>
        /// AddOwner shares the ribbon helper's Id and KeyTip properties, so the ribbon reads them
        /// on this editor as on its own tools.
        /// </summary>
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(RibbonNumberEditor));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(RibbonNumberEditor));

        static RibbonNumberEditor()
        {
            // Metadata is per type, so each tool repeats this override. It caps the size the
            // ribbon group gives the tool at ImageAndTextNormal.
            RibbonGroup.MaximumSizeProperty.OverrideMetadata(typeof(RibbonNumberEditor), new FrameworkPropertyMetadata(RibbonToolSizingMode.ImageAndTextNormal));
        }

        /// <summary>
        /// Bindable marks Id as a bindable property for designers and property grids.
        /// </summary>
        [Bindable(true)]
        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }
        [Bindable(true)]
        public string KeyTip { get => (string)GetValue(KeyTipProperty); set => SetValue(KeyTipProperty, value); }
        /// <summary>
        /// Returns a new proxy on each read. The proxy's type argument must be this tool's type,
        /// which is why each tool has its own proxy class.
        /// </summary>
        public RibbonToolProxy ToolProxy => new RibbonNumberEditorProxy();
    }

    /// <summary>
    /// The generic base provides all the behaviour. The class only fixes the type argument to
    /// RibbonNumberEditor.
    /// </summary>
    public class RibbonNumberEditorProxy : RibbonToolProxy<RibbonNumberEditor>
    {
    }

    /// <summary>
    /// Same tool pattern as RibbonNumberEditor, applied to a plain TextBox.
    /// </summary>
    public class RibbonTextBox : TextBox, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(RibbonTextBox));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(RibbonTextBox));

        static RibbonTextBox()
        {
            RibbonGroup.MaximumSizeProperty.OverrideMetadata(typeof(RibbonTextBox), new FrameworkPropertyMetadata(RibbonToolSizingMode.ImageAndTextNormal));
        }

        [Bindable(true)]
        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }
        [Bindable(true)]
        public string KeyTip { get => (string)GetValue(KeyTipProperty); set => SetValue(KeyTipProperty, value); }
        public RibbonToolProxy ToolProxy => new RibbonTextBoxProxy();
    }

    public class RibbonTextBoxProxy : RibbonToolProxy<RibbonTextBox>
    {
    }

    /// <summary>
    /// Drop-down whose items show several columns (segment and decline choices).
    /// </summary>
    public class RibbonMultiColumnComboBox : ComboBox, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(RibbonMultiColumnComboBox));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(RibbonMultiColumnComboBox));

        static RibbonMultiColumnComboBox()
        {
            RibbonGroup.MaximumSizeProperty.OverrideMetadata(typeof(RibbonMultiColumnComboBox), new FrameworkPropertyMetadata(RibbonToolSizingMode.ImageAndTextNormal));
        }

        [Bindable(true)]
        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }
        [Bindable(true)]
        public string KeyTip { get => (string)GetValue(KeyTipProperty); set => SetValue(KeyTipProperty, value); }
        public RibbonToolProxy ToolProxy => new RibbonMultiColumnComboBoxProxy();
    }

    public class RibbonMultiColumnComboBoxProxy : RibbonToolProxy<RibbonMultiColumnComboBox>
    {
    }

    /// <summary>
    /// Button that drops down a list of choices (add / delete segment).
    /// </summary>
    public class RibbonDropDownButton : ComboBox, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(RibbonDropDownButton));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(RibbonDropDownButton));

        static RibbonDropDownButton()
        {
            RibbonGroup.MaximumSizeProperty.OverrideMetadata(typeof(RibbonDropDownButton), new FrameworkPropertyMetadata(RibbonToolSizingMode.ImageAndTextNormal));
        }

        [Bindable(true)]
        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }
        [Bindable(true)]
        public string KeyTip { get => (string)GetValue(KeyTipProperty); set => SetValue(KeyTipProperty, value); }
        public RibbonToolProxy ToolProxy => new RibbonDropDownButtonProxy();
    }

    public class RibbonDropDownButtonProxy : RibbonToolProxy<RibbonDropDownButton>
    {
    }

    /// <summary>
    /// Same tool pattern, applied to LinkedDateButton so it can sit in a ribbon group.
    /// </summary>
    public class RibbonLinkedDateButton : LinkedDateButton, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(RibbonLinkedDateButton));
        public static readonly DependencyProperty KeyTipProperty = RibbonToolHelper.KeyTipProperty.AddOwner(typeof(RibbonLinkedDateButton));

        static RibbonLinkedDateButton()
        {
            RibbonGroup.MaximumSizeProperty.OverrideMetadata(typeof(RibbonLinkedDateButton), new FrameworkPropertyMetadata(RibbonToolSizingMode.ImageAndTextNormal));
        }

        [Bindable(true)]
        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }
        [Bindable(true)]
        public string KeyTip { get => (string)GetValue(KeyTipProperty); set => SetValue(KeyTipProperty, value); }
        public RibbonToolProxy ToolProxy => new RibbonLinkedDateButtonProxy();
    }

    public class RibbonLinkedDateButtonProxy : RibbonToolProxy<RibbonLinkedDateButton>
    {
    }
}
