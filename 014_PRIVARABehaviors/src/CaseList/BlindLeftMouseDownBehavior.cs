/*
 * Turns a left mouse press on a XamDataGrid record into a group-selection command. The record's
 * DataRowView is wrapped in a SelectGroupParameter, whose selection type comes from the modifier
 * key being held. The bound LeftMouseDownCommand then runs with that parameter if it can execute.
 * The mouse handler is hooked on attach and unhooked on detach.
 */
using System.Data;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using System.Windows.Interactivity;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Reports;

namespace PRIVARA.Behaviors.CaseList
{
    public class BlindLeftMouseDownBehavior : Behavior<DataRecordPresenter>
    {
        public static readonly DependencyProperty LeftMouseDownCommandProperty = DependencyProperty.Register("LeftMouseDownCommand", typeof (ICommand), typeof (BlindLeftMouseDownBehavior), new PropertyMetadata(default(ICommand)));

        public ICommand LeftMouseDownCommand
        {
            get { return (ICommand) GetValue(LeftMouseDownCommandProperty); }
            set { SetValue(LeftMouseDownCommandProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += AssociatedObjectMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeftButtonDown -= AssociatedObjectMouseLeftButtonDown;
        }

        private void AssociatedObjectMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only data records are handled; any other kind of record returns before the event is
            // touched.
            var record = AssociatedObject.Record as DataRecord;
            if (record == null) return;

            var parameter = new SelectGroupParameter
            {
                BlindRowView = record.DataItem as DataRowView
            };

            // The modifiers must match exactly: Control alone adds, Shift alone adds a range, and
            // no key selects. Any combination, such as Control+Shift, returns without handling the
            // event or running the command.
            switch (Keyboard.Modifiers)
            {
                case ModifierKeys.Control:
                    parameter.SelectionType = GroupSelectionType.Add;
                    break;
                case ModifierKeys.Shift:
                    parameter.SelectionType = GroupSelectionType.AddRange;
                    break;
                case ModifierKeys.None:
                    parameter.SelectionType = GroupSelectionType.Select;
                    break;
                default:
                    return;
            }

            // The press is marked handled before CanExecute is checked, so it is consumed even
            // when the command refuses it.
            e.Handled = true;

            if (LeftMouseDownCommand.CanExecute(parameter))
            {
                // The shared ReportViewModel is flagged as a manual selection before Execute, so
                // the flag is already set while the command runs.
                ReportViewModel.Instance.ManualSelection = true;
                LeftMouseDownCommand.Execute(parameter);
            }
        }
    }
}
