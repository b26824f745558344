/*
 * Turns the case field layout into a flat list of rows that can be selected, with a stretching
 * filler column and a narrow delete column pinned to the right. CustomizeCaseLayout sets the
 * layout's selection and click rules. It then appends an unbound star-width buttons field, and
 * finally the delete field built by CreateDeleteField from the optional DeleteCellStyle and
 * DeleteLabelStyle.
 */
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using System.Windows;

namespace PRIVARA.Behaviors.IGGrid
{
    public class FlatCaseGridLayoutBehavior : CaseLayoutBehavior
    {
        protected override void CustomizeCaseLayout(FieldLayout caseLayout)
        {
            // Only whole records can be selected, several at once through extended selection; cell
            // and field selection are switched off.
            caseLayout.Settings.SelectionTypeCell = SelectionType.None;
            caseLayout.Settings.SelectionTypeField = SelectionType.None;
            caseLayout.Settings.SelectionTypeRecord = SelectionType.Extended;
            caseLayout.Settings.LabelLocation = LabelLocation.Default;
            caseLayout.Settings.HighlightAlternateRecords = true;
            caseLayout.FieldSettings.CellClickAction = CellClickAction.SelectCell;
            //Buttons
            Field buttonsField = new Field()
            {
                Width = new FieldLength(1, FieldLengthUnitType.Star),
                BindingType = BindingType.Unbound,
            };
            // The unbound star-width field fills whatever width the data fields leave. It is
            // read-only, and its label has zero height and does nothing on click, so it shows no
            // header content.
            buttonsField.Settings.AllowEdit = false;
            buttonsField.Settings.LabelMaxHeight = 0;
            buttonsField.Settings.LabelClickAction = LabelClickAction.Nothing;
            buttonsField.Settings.CellClickAction = CellClickAction.SelectCell;

            caseLayout.Fields.Add(buttonsField);

            //Delete button
            var deleteField = CreateDeleteField();
            if (deleteField == null)
                return;
            caseLayout.Fields.Add(deleteField);
        }

        public static readonly DependencyProperty DeleteCellStyleProperty =
            DependencyProperty.Register("DeleteCellStyle", typeof(Style), typeof(FlatCaseGridLayoutBehavior), new PropertyMetadata(null));

        public Style DeleteCellStyle
        {
            get { return (Style)GetValue(DeleteCellStyleProperty); }
            set { SetValue(DeleteCellStyleProperty, value); }
        }

        public static readonly DependencyProperty DeleteLabelStyleProperty =
            DependencyProperty.Register("DeleteLabelStyle", typeof(Style), typeof(FlatCaseGridLayoutBehavior), new PropertyMetadata(null));

        public Style DeleteLabelStyle
        {
            get { return (Style)GetValue(DeleteLabelStyleProperty); }
            set { SetValue(DeleteLabelStyleProperty, value); }
        }

        private Field CreateDeleteField()
        {
            // Pinned to the far edge, so it stays in view when the grid scrolls sideways. It is
            // fixed at 25 pixels, with resizing off and a label width of zero.
            var field = new Field()
            {
                FixedLocation = FixedFieldLocation.FixedToFarEdge,
                Width = new FieldLength(25, FieldLengthUnitType.Pixel),
                BindingType = BindingType.Unbound,
                Name = "DeleteField",
            };
            field.Settings.AllowResize = false;
            field.Settings.LabelWidth = 0;
            field.Settings.CellMinWidth = 25;
            // Each style is assigned only when set, so leaving either property null keeps the
            // grid's default presenter for that part.
            if (DeleteCellStyle != null)
                field.Settings.CellValuePresenterStyle = DeleteCellStyle;
            if (DeleteLabelStyle != null)
                field.Settings.LabelPresenterStyle = DeleteLabelStyle;
            return field;
        }
    }
}
