// Stands in for the Infragistics WPF TemplateEditor: an editor whose display and edit content come from templates.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Infragistics.Windows.Editors
{
    /// <summary>Value editor showing its value through the DataTemplate of its template; Host is the element the template made.</summary>
    public class TemplateEditor : ValueEditor
    {
        /// <summary>Unless a style gives another template, the value is shown by a content presenter.</summary>
        static TemplateEditor()
        {
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding("Value") { RelativeSource = RelativeSource.TemplatedParent });
            TemplateProperty.OverrideMetadata(typeof(TemplateEditor), new FrameworkPropertyMetadata(new ControlTemplate(typeof(TemplateEditor)) { VisualTree = presenter }));
        }

        /// <summary>The templates show any value.</summary>
        public override bool CanEditType(System.Type type) => true;

        public override bool CanRenderType(System.Type type) => true;

        public FrameworkElement Host => VisualTreeHelper.GetChildrenCount(this) > 0 ? VisualTreeHelper.GetChild(this, 0) as FrameworkElement : null;
    }
}
