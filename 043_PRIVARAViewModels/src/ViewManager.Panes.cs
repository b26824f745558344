using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DockManager;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Closing, saving, moving and showing the panes of the view, and the single user (database)
    /// mode of the view.
    /// </summary>
    public static partial class ViewManager
    {
        private static readonly List<ContentPane> _sidePanes = new List<ContentPane>();

        /// <summary>
        /// Asks the main window to put the database into single user mode for editing.
        /// </summary>
        public static void EnterSingleUserInputMode()
        {
            PhdEventMgrCl.EventManager.Fire("EnterSingleUser", null, new PhdEventArgs<string>("EnterSingleUser"));
        }

        public static void EnterDatabaseMode(bool closePanes)
        {
            InDatabaseMode = true;
            if (closePanes) ClosePanes();
        }

        public static void ExitDatabaseMode(bool closePanes)
        {
            InDatabaseMode = false;
            if (closePanes) ClosePanes();
        }

        /// <summary>
        /// Closes every document pane of the view.
        /// </summary>
        public static void ClosePanes()
        {
            ClosingAllPanes = true;
            try
            {
                foreach (var viewPane in PanesInView.ToList())
                {
                    viewPane.Pane?.ExecuteCommand(ContentPaneCommands.Close);
                }
                PanesInView.Clear();
            }
            finally
            {
                ClosingAllPanes = false;
            }
        }

        public static void ClosePanesOnShutDown()
        {
            ShuttingDown = true;
            ClosePanes();
        }

        /// <summary>
        /// Asks, form by form, whether to save the changes of the open forms: Yes saves, No drops
        /// them. With allowCancel the user may also cancel, and false is returned.
        /// </summary>
        public static bool PromptToSaveAllForms(bool allowCancel = true)
        {
            foreach (var viewPane in PanesInView.ToList())
            {
                if (!(GetFormFromContentPane(viewPane.Pane) is ISaveableForm form) || !form.HasChanges) continue;

                var result = DialogService.Instance.ShowConfirmationDialog(
                    string.Format("Save the changes to '{0}'?", viewPane.Pane.Header),
                    "Unsaved Changes",
                    allowCancel ? PrivaraMessageBoxButtons.YesNoCancel : PrivaraMessageBoxButtons.YesNo);
                switch (result)
                {
                    case PrivaraDialogResults.Yes:
                        form.SaveChanges();
                        break;
                    case PrivaraDialogResults.No:
                        form.CancelChanges();
                        break;
                    default:
                        if (allowCancel) return false;
                        form.CancelChanges();
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Moves the pane into the container (a split pane or a tab group).
        /// </summary>
        public static void AttachPane(FrameworkElement container, ContentPane pane)
        {
            if (container == null || pane == null) return;
            if (pane.Parent != null && !DetachPane(pane)) return;
            if (container is TabGroupPane tabGroup)
                tabGroup.Items.Add(pane);
            else if (container is SplitPane splitPane)
                splitPane.Panes.Add(pane);
        }

        /// <summary>
        /// Takes the pane out of its container; false when the container is not one the view
        /// knows.
        /// </summary>
        public static bool DetachPane(ContentPane pane)
        {
            switch (pane?.Parent)
            {
                case null:
                    return true;
                case TabGroupPane tabGroup:
                    tabGroup.Items.Remove(pane);
                    return true;
                case SplitPane splitPane:
                    return splitPane.Panes.Remove(pane);
            }
            return false;
        }

        /// <summary>
        /// A pane that is not a document, such as the case list or the forms list.
        /// </summary>
        public static void AddSidePane(ContentPane pane)
        {
            if (pane != null && !_sidePanes.Contains(pane)) _sidePanes.Add(pane);
        }

        /// <summary>
        /// Shows or hides the pane while it floats; docked panes stay as they are.
        /// </summary>
        public static void ShowHideFloatingPane(ContentPane pane, bool show)
        {
            if (pane != null && IsFloating(pane)) pane.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public static void ShowHideFloatingPanes(bool show)
        {
            foreach (var viewPane in PanesInView) ShowHideFloatingPane(viewPane.Pane, show);
        }

        /// <summary>
        /// Enables or disables the pane while it floats; docked panes stay as they are.
        /// </summary>
        public static void EnableDisableFloatingPane(ContentPane pane, bool enable)
        {
            if (pane != null && IsFloating(pane)) pane.IsEnabled = enable;
        }

        public static void EnableDisableFloatingPanes(bool enable)
        {
            foreach (var viewPane in PanesInView) EnableDisableFloatingPane(viewPane.Pane, enable);
        }

        /// <summary>
        /// The content shown in place of a form that can't be shown: its label and a message.
        /// </summary>
        public static UserControl GetEmptyFormControl(string label, string message = null)
        {
            return new EmptyFormContent(label, message);
        }

        public static UserControl GetEmptyGraphControl(int controlId)
        {
            return new EmptyFormContent("Undefined Graph", GraphFromControlId(controlId) == null ? "No graph is defined for this view." : null);
        }

        /// <summary>
        /// Shows the empty graph content in the pane under the given header.
        /// </summary>
        public static void SetEmptyGraph(ContentPane pane, int controlId, string label)
        {
            if (pane == null) return;
            pane.Header = label;
            pane.Content = GetEmptyGraphControl(controlId);
        }

        /// <summary>
        /// Fills a pane's options menu: Rename for a graph pane (the command gets the graph id and
        /// label), then one item per pin command for every place the pane is not already in.
        /// False when the menu stays empty.
        /// </summary>
        public static bool CustomizeOptionsMenu(ContentPane pane, ItemCollection items, Style itemStyle, Style separatorStyle,
                                                ICommand editNameCommand, Dictionary<PaneLocation, ICommand> pinCommands, bool isFormsPane)
        {
            if (pane == null || items == null) return false;
            items.Clear();

            if (!isFormsPane && editNameCommand != null && GetFormIdAndType(pane, out var formType, out var controlId) && formType == FormTypeEnum.Graph)
            {
                items.Add(new MenuItem
                {
                    Header = "Rename",
                    Command = editNameCommand,
                    CommandParameter = Tuple.Create(GraphIdFromControlId(controlId), pane.Header?.ToString()),
                    Style = itemStyle
                });
            }

            var pins = (pinCommands ?? new Dictionary<PaneLocation, ICommand>()).Where(p => p.Key != pane.PaneLocation).ToList();
            if (pins.Count > 0 && items.Count > 0) items.Add(new Separator { Style = separatorStyle });
            foreach (var pin in pins)
            {
                items.Add(new MenuItem { Header = PinLabel(pin.Key), Command = pin.Value, CommandParameter = pane, Style = itemStyle });
            }
            return items.Count > 0;
        }

        private static string PinLabel(PaneLocation location)
        {
            switch (location)
            {
                case PaneLocation.DockedLeft: return "Pin Left";
                case PaneLocation.DockedRight: return "Pin Right";
                case PaneLocation.DockedBottom: return "Pin Bottom";
                case PaneLocation.DockedTop: return "Pin Top";
                case PaneLocation.Document: return "Move to Documents";
                default: return location.ToString();
            }
        }

        private static bool IsFloating(ContentPane pane)
        {
            return pane.PaneLocation == PaneLocation.Floating || pane.PaneLocation == PaneLocation.FloatingOnly;
        }
    }

    /// <summary>
    /// Placeholder content of a pane whose form or graph can't be shown.
    /// </summary>
    public class EmptyFormContent : UserControl
    {
        public EmptyFormContent(string label, string message = null)
        {
            var panel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(new TextBlock { Text = label ?? string.Empty, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center });
            if (!string.IsNullOrEmpty(message))
                panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, HorizontalAlignment = HorizontalAlignment.Center });
            Content = panel;
            Label = label;
        }

        public string Label { get; }
    }
}
