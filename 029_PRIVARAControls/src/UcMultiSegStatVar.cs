/*
 * Shows a static variable's segments in a grid inside an expander, with every binding sourced from
 * the control itself rather than from its DataContext. The header, the expanded state and the grid
 * therefore follow the Label, IsExpanded and StatVar properties set on the control. Setting a new
 * StatVar swaps the grid's rows through the StatVar.Segments path.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infragistics.Windows.DataPresenter;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// A multi-segment static variable placed on a form: an expander headed by the variable's label
    /// holding a grid of the case's segments of the variable.
    /// </summary>
    public class UcMultiSegStatVar : UserControl, IFiscalFormComponent
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string),
            typeof(UcMultiSegStatVar), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Starts expanded, and binds two-way by default, so a binding on IsExpanded in the form's
        /// XAML carries the user's expand or collapse back to its source without naming a mode.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool),
            typeof(UcMultiSegStatVar), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ShowExpanderProperty = DependencyProperty.Register("ShowExpander", typeof(bool),
            typeof(UcMultiSegStatVar), new PropertyMetadata(true));
        /// <summary>
        /// Null until set; while it is null the grid's StatVar.Segments binding has no rows to
        /// show.
        /// </summary>
        public static readonly DependencyProperty StatVarProperty = DependencyProperty.Register("StatVar", typeof(CaseOverStaticVarCl),
            typeof(UcMultiSegStatVar), new PropertyMetadata(null));

        public UcMultiSegStatVar()
        {
            var segments = new XamDataGrid();
            // Source = this makes the path start at the control, not at the DataContext the form
            // supplies.
            segments.SetBinding(DataPresenterBase.DataSourceProperty, new Binding("StatVar.Segments") { Source = this });

            var expander = new Expander { Content = segments };
            expander.SetBinding(HeaderedContentControl.HeaderProperty, new Binding(nameof(Label)) { Source = this });
            // Two-way, so toggling the expander writes back into IsExpanded and, through that
            // property's default two-way binding, on to whatever IsExpanded is bound to.
            expander.SetBinding(Expander.IsExpandedProperty, new Binding(nameof(IsExpanded)) { Source = this, Mode = BindingMode.TwoWay });
            Content = expander;
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public bool ShowExpander
        {
            get { return (bool)GetValue(ShowExpanderProperty); }
            set { SetValue(ShowExpanderProperty, value); }
        }

        /// <summary>
        /// The case's value of the static variable.
        /// </summary>
        public CaseOverStaticVarCl StatVar
        {
            get { return (CaseOverStaticVarCl)GetValue(StatVarProperty); }
            set { SetValue(StatVarProperty, value); }
        }

        public int CorpStaticVariableId { get; set; }

        public int ModelTemplateId { get; set; }
    }
}
