/*
 * Builds the form designer's side panels in code. A shared drag list base puts a filter box over a
 * list box and starts a copy drag with a one-item List<T>. Its two subclasses set the data context
 * that its relative bindings resolve against. The form settings and property sheet panels set no
 * data context of their own. Their bindings resolve against the one they inherit, whose properties
 * must match the paths, as DesignerViewModel's do.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls.Windows.Surface
{
    /// <summary>
    /// A list the form designer drags items from onto the surface: a search box over the list, and
    /// dragging a row hands the surface a list holding the row's item.
    /// </summary>
    public abstract class DesignerDragList<T> : UserControl where T : class
    {
        /// <summary>
        /// Where the last left press over the list happened, relative to the window root; the drag
        /// threshold is measured from here.
        /// </summary>
        private Point _dragStart;

        protected DesignerDragList(string filterPath, string itemsPath, string displayPath)
        {
            var filter = new FilterTextBox();
            // PropertyChanged trigger pushes every keystroke to the filter property, not only when
            // the box loses focus.
            filter.SetBinding(TextBox.TextProperty, new Binding(filterPath) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            DockPanel.SetDock(filter, Dock.Top);

            List = new ListBox { DisplayMemberPath = displayPath };
            List.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(itemsPath));
            // Preview handlers run before the list box handles the press, so the start point is
            // recorded even when the press also changes the selection.
            List.PreviewMouseLeftButtonDown += (s, e) => _dragStart = e.GetPosition(null);
            List.PreviewMouseMove += OnListPreviewMouseMove;

            var panel = new DockPanel();
            panel.Children.Add(filter);
            panel.Children.Add(List);
            Content = panel;
        }

        public ListBox List { get; }

        private void OnListPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Nothing is dragged unless the left button is held and the selected row is a T; an
            // empty selection or another item type returns here.
            if (e.LeftButton != MouseButtonState.Pressed || !(List.SelectedItem is T item))
            {
                return;
            }

            // The drag starts once either axis passes the system minimum. Example: with a minimum
            // of 4 on both axes, a move of (3, 5) starts a drag and (3, 3) does not.
            Vector moved = e.GetPosition(null) - _dragStart;
            if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            // DoDragDrop blocks until the drop ends. The payload is always a list, even for one
            // item, so the drop target reads one data format.
            DragDrop.DoDragDrop(List, new List<T> { item }, DragDropEffects.Copy);
        }
    }

    /// <summary>
    /// The components (fields and panels) that can be placed on a form.
    /// </summary>
    public class PRIVARAComponents : DesignerDragList<ComponentsCl>
    {
        /// <summary>
        /// Filter text, list source and row text come from FilterString, WorkView and ShowField of
        /// the view model set below.
        /// </summary>
        public PRIVARAComponents() : base(nameof(ComponentsViewModel.FilterString), nameof(ComponentsViewModel.WorkView), nameof(ComponentsCl.ShowField))
        {
            // The cash template flag is read once here, so the component list reflects the mode
            // the form builder is in when this panel is created.
            DataContext = new ComponentsViewModel(FormbuilderViewModel.Instance.IsCashTemplate);
        }
    }

    /// <summary>
    /// The static variables of a model template that can be placed on a cash template form.
    /// </summary>
    public class StaticVariables : DesignerDragList<StaticVariableDeckCl>
    {
        private readonly FbStaticVariablesVm _viewModel = new FbStaticVariablesVm();

        /// <summary>
        /// The list stays empty until Load is called with a model template id.
        /// </summary>
        public StaticVariables() : base(nameof(FbStaticVariablesVm.FilterString), nameof(FbStaticVariablesVm.StaticVariableView), nameof(StaticVariableDeckCl.Label))
        {
            DataContext = _viewModel;
        }

        /// <summary>
        /// Lists the static variables of the model template.
        /// </summary>
        public void Load(int modelTemplateId)
        {
            _viewModel.Load(modelTemplateId);
        }
    }

    /// <summary>
    /// The form-wide settings of the form designer.
    /// </summary>
    public class FormProperty : UserControl
    {
        public FormProperty()
        {
            var snap = new CheckBox { Content = "Snap to grid" };
            // The path goes through SurfaceModel, so the checkbox toggles the surface view model's
            // SnapToGridSelected rather than a property of the designer itself.
            snap.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("SurfaceModel.SnapToGridSelected"));
            var tabBorder = new CheckBox { Content = "Show tab border" };
            tabBorder.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding(nameof(DesignerViewModel.ShowTabBorder)));

            var panel = new StackPanel();
            panel.Children.Add(snap);
            panel.Children.Add(tabBorder);
            Content = panel;
        }
    }

    /// <summary>
    /// The properties of the selected elements of the form designer.
    /// </summary>
    public class PropertySheet : UserControl
    {
        public PropertySheet()
        {
            var panel = new StackPanel();
            // Text boxes write back when they lose focus, the default for TextBox.Text. Check
            // boxes write back on each click. Both bind two-way by default.
            AddText(panel, "Label", nameof(DesignerViewModel.LabelText));
            AddText(panel, "Font size", nameof(DesignerViewModel.SelectedFontSize));
            AddText(panel, "Tab order", nameof(DesignerViewModel.TabOrder));
            AddCheck(panel, "Bold", nameof(DesignerViewModel.SelectedFontBold));
            AddCheck(panel, "Italic", nameof(DesignerViewModel.SelectedFontItalic));
            AddCheck(panel, "Tab stop", nameof(DesignerViewModel.CanBeTabbed));
            AddCheck(panel, "Show label", nameof(DesignerViewModel.SelectedFieldShowLabel));
            AddCheck(panel, "Read only", nameof(DesignerViewModel.SelectedFieldReadOnly));
            Content = panel;
        }

        private static void AddText(Panel panel, string label, string path)
        {
            panel.Children.Add(new TextBlock { Text = label });
            var box = new TextBox();
            // The binding has no mode or trigger set, so TextBox.Text's defaults apply.
            box.SetBinding(TextBox.TextProperty, new Binding(path));
            panel.Children.Add(box);
        }

        private static void AddCheck(Panel panel, string label, string path)
        {
            var check = new CheckBox { Content = label };
            // IsChecked binds two-way by default, so a click goes straight to the designer
            // property of the same path.
            check.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding(path));
            panel.Children.Add(check);
        }
    }
}
