using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using Infragistics.DragDrop;
using PRIVARA.Behaviors.DragDropNew;
using PRIVARA.Common;
using PRIVARA.Controls.Controls;
using PRIVARA.Core;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls
{
    /// <summary>
    /// The case a link date is linked to: its name, a button that clears the link, and a case filter
    /// that drops down to pick another case. Its DataContext is the link date. A case dragged from
    /// the case list and dropped on the box becomes the linked case.
    /// </summary>
    public class UcCaseBox : UserControl
    {
        private readonly Button _clearCaseButton;
        private readonly Popup _caseFilterPopup;

        public UcCaseBox()
        {
            var caseName = new TextBox { IsReadOnly = true };
            caseName.SetBinding(TextBox.TextProperty, new Binding(nameof(CorpLinkDateCl.SelectedCaseName)) { Mode = BindingMode.OneWay });
            caseName.PreviewMouseLeftButtonUp += (s, e) => ShowCaseFilter(true);

            _clearCaseButton = new Button { Content = "X", Visibility = Visibility.Collapsed };
            _clearCaseButton.Click += OnClearCaseClick;
            DockPanel.SetDock(_clearCaseButton, Dock.Right);

            _caseFilterPopup = new Popup { PlacementTarget = caseName, StaysOpen = false, Child = new UcCaseFind() };

            var panel = new DockPanel();
            panel.Children.Add(_clearCaseButton);
            panel.Children.Add(caseName);
            panel.Children.Add(_caseFilterPopup);
            Content = panel;

            DropCaseCommand = new DelegateCommand<DropCommandParameterNew>(OnCaseDropped, CanDropCase);
            var dropTarget = new DropTarget();
            Interaction.GetBehaviors(dropTarget).Add(new CaseBoxDropBehavior { DropCommandName = nameof(DropCaseCommand) });
            DragDropManager.SetDropTarget(this, dropTarget);
        }

        /// <summary>
        /// Takes the first case dropped on the box; the link date is the drop's target object.
        /// </summary>
        public ICommand DropCaseCommand { get; }

        public bool HostIsModalDialog
        {
            get { return _caseFilterPopup.StaysOpen; }
            set { _caseFilterPopup.StaysOpen = value; }
        }

        /// <summary>
        /// Shows the clear button only while a case is linked.
        /// </summary>
        public void ShowHideClearCaseButton()
        {
            var linkDate = DataContext as CorpLinkDateCl;
            _clearCaseButton.Visibility = linkDate != null && linkDate.SelectedCaseId > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ShowCaseFilter(bool show)
        {
            _caseFilterPopup.IsOpen = show;
        }

        /// <summary>
        /// The first dropped case row's id; 0 when the drop holds no case row.
        /// </summary>
        private static int DroppedCaseId(DropCommandParameterNew parameter)
        {
            var row = (parameter?.Data as IEnumerable<object>)?.FirstOrDefault() as DataRow;
            return row == null ? 0 : Convert.ToInt32(row["CaseCaseId"]);
        }

        /// <summary>
        /// A link date that disallows it refuses the current case.
        /// </summary>
        private bool CanDropCase(DropCommandParameterNew parameter)
        {
            var caseId = DroppedCaseId(parameter);
            return parameter.TargetObject is CorpLinkDateCl linkDate && caseId > 0
                && !(linkDate.DisallowCurrentCaseDrop && caseId == CurrentUserClass.Instance.CurrentCaseId);
        }

        private void OnCaseDropped(DropCommandParameterNew parameter)
        {
            if (!CanDropCase(parameter))
                return;
            ((CorpLinkDateCl)parameter.TargetObject).SelectedCaseId = DroppedCaseId(parameter);
            ShowHideClearCaseButton();
        }

        private void OnClearCaseClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is CorpLinkDateCl linkDate)
            {
                linkDate.SelectedCaseId = 0;
            }
            ShowHideClearCaseButton();
        }

        /// <summary>
        /// Resolves the drop command on the box itself rather than on its DataContext, the link
        /// date, which stays the drop's target object.
        /// </summary>
        private class CaseBoxDropBehavior : ControlDropBehavior
        {
            protected override object GetDataContext()
            {
                base.GetDataContext();
                return TargetControl;
            }
        }
    }
}
