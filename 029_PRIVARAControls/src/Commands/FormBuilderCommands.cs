/*
 * Exposes five static commands for the form builder's tree of forms and graphs. Creating or
 * editing a form configures the shared FormbuilderViewModel singleton and shows it as a dialog,
 * while adding to a view and deleting only fire named events through the event manager. Each open
 * path sets Form and IsCashTemplate first, because CanOpenFiscalForm reads IsCashTemplate to
 * decide whether an empty cash-template list blocks the dialog. In cash-template mode,
 * CheckForSave asks about the current case before the dialog opens: Cancel stops, Yes saves and No
 * refreshes.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using PRIVARA.Core;
using PRIVARA.Core.Extensions;
using PRIVARA.EventManager;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.Controls.Commands
{
    public static class FormBuilderCommands
    {
        /// <summary>
        /// Cached event manager instance; every Fire call in this class goes through it with a null
        /// sender.
        /// </summary>
        private static readonly PhdEventMgrCl EventManager = PhdEventMgrCl.EventManager;

        public static ICommand NewForm { get; }
        public static ICommand NewFiscalForm { get; }
        public static ICommand EditForm { get; }
        public static ICommand AddFormToView { get; }
        public static ICommand DeleteForm { get; }

        public static string DisplayText { get; set; }

        /// <summary>
        /// Only EditForm, AddFormToView and DeleteForm get a can-execute predicate; the two
        /// creation commands are built from an execute handler alone.
        /// </summary>
        static FormBuilderCommands()
        {
            NewFiscalForm = new DelegateCommand<object>(NewFiscalFormExecuted);
            NewForm = new DelegateCommand<object>(NewFormExecuted);
            EditForm = new DelegateCommand<object>(EditFormExecuted, EditFormCanExecute);
            AddFormToView = new DelegateCommand<object>(AddFormToViewExecuted, AddFormToViewCanExecute);
            DeleteForm = new DelegateCommand<object>(DeleteFormExecuted, DeleteFormCanExecute);
        }

        /// <summary>
        /// Adds bindings with no handlers for four of the five commands; NewFiscalForm is not added
        /// here.
        /// </summary>
        public static void BindCommandsToWindow(UserControl userControl)
        {
            userControl.CommandBindings.Add(new CommandBinding(NewForm));
            userControl.CommandBindings.Add(new CommandBinding(EditForm));
            userControl.CommandBindings.Add(new CommandBinding(AddFormToView));
            userControl.CommandBindings.Add(new CommandBinding(DeleteForm));
        }

        /// <summary>
        /// Clears every binding on the control, including any that BindCommandsToWindow did not
        /// add.
        /// </summary>
        public static void ClearBoundCommandsinWindow(UserControl userControl)
        {
            userControl.CommandBindings.Clear();
        }

        private static bool AddFormToViewCanExecute(object node)
        {
            // Null, non-node parameters, and nodes whose model is not a ViewFormsCl all give
            // false.
            return node is TreenodeViewModel && ((TreenodeViewModel)node).Model is ViewFormsCl;
        }

        private static void AddFormToViewExecuted(object node)
        {
            // If the object passed in isnt a treenode of a form, then exit
            var treenodeobject = node as TreenodeViewModel;
            if (treenodeobject == null) return;

            var formtype = treenodeobject.Model as ViewFormsCl;
            if (formtype == null) return;

            // The form model is the event payload; no result comes back, so the node is marked
            // used as soon as the event has fired.
            var args = new PhdEventArgs<string>("Add Form To View", formtype);
            EventManager.Fire("Form_AddingToView", null, args);

            //We need to indicate that the node is used
            treenodeobject.IsUsed = true;
        }

        /// <summary>
        /// The parameter is ignored; this path always starts a new form in cash-template mode.
        /// </summary>
        private static void NewFiscalFormExecuted(object group)
        {
            // A null Form makes the builder start a new form rather than edit an existing one.
            FormbuilderViewModel.Instance.Form = null;


            FormbuilderViewModel.Instance.IsCashTemplate = true;
            if (!CanOpenFiscalForm())
                return;

            if (FormbuilderViewModel.Instance.IsCashTemplate)
                CaseUtilities.Instance.CheckForSave(result =>
                {

                    // Cancel returns from the callback before Show, so the dialog never opens; Yes
                    // saves the case and No calls Refresh before the dialog is shown.
                    switch (result)
                    {
                        case PrivaraDialogResults.Cancel:
                            return;

                        case PrivaraDialogResults.Yes:
                            CurrentCaseCl.Instance.Save(cancelUpdateGrid: true,suspendGraphList:true);
                            break;

                        case PrivaraDialogResults.No:
                            CurrentCaseCl.Instance.Refresh();
                            break;

                    }

                    DialogService.Instance.Show(FormbuilderViewModel.Instance);
                }, true);
            else
                DialogService.Instance.Show(FormbuilderViewModel.Instance);
        }

        private static void NewFormExecuted(object group)
        {
            FormbuilderViewModel.Instance.Form = null;
            // Cash-template mode is chosen only when the parameter is a
            // SearchableCashTemplateViewModel; any other parameter, null included, opens a plain
            // form at once with no save prompt.
            FormbuilderViewModel.Instance.IsCashTemplate = group is SearchableCashTemplateViewModel;
            if (!CanOpenFiscalForm())
                return;

            if (FormbuilderViewModel.Instance.IsCashTemplate)
                CaseUtilities.Instance.CheckForSave(result =>
                {
                    
                    switch (result)
                    {
                        case PrivaraDialogResults.Cancel:
                            return;

                        case PrivaraDialogResults.Yes:
                            CurrentCaseCl.Instance.Save(cancelUpdateGrid: true,suspendGraphList:true);
                            break;

                        case PrivaraDialogResults.No:
                            CurrentCaseCl.Instance.Refresh();
                            break;
                    }

                    DialogService.Instance.Show(FormbuilderViewModel.Instance);
                }, true);
            else
                DialogService.Instance.Show(FormbuilderViewModel.Instance);
        }

        private static bool EditFormCanExecute(object group)
        {
            // Enabled only when GetModelFromParameter resolves a model, from a selected node or
            // from the node passed in.
            return GetModelFromParameter(group) != null;
        }
        private static void EditFormExecuted(object group)
        {
            var model = GetModelFromParameter(group);

            // If the node model is a Graph node, show the graph editing form.
            if (model is GraphStruc)
            {
                var args = new PhdEventArgs<string>("Edit Graph Changing", model);
                EventManager.Fire("Graph_Editing", null, args);
            }
            else
            { 
                // A non-null model is a precondition here, which EditFormCanExecute checks for the
                // command; a Tranche form is then opened in cash-template mode.
                FormbuilderViewModel.Instance.Form = model.As<ViewFormsCl>();
                FormbuilderViewModel.Instance.IsCashTemplate = FormbuilderViewModel.Instance.Form.FormType == Common.FormTypeEnum.Tranche;
                if (!CanOpenFiscalForm())
                    return;

                if (FormbuilderViewModel.Instance.IsCashTemplate)
                    CaseUtilities.Instance.CheckForSave(result =>
                    {

                        switch (result)
                        {
                            case PrivaraDialogResults.Cancel:
                                return;

                            case PrivaraDialogResults.Yes:
                                CurrentCaseCl.Instance.Save(cancelUpdateGrid: true, suspendGraphList: true);
                                break;

                            case PrivaraDialogResults.No:
                                CurrentCaseCl.Instance.Refresh();
                                break;
                        }

                        DialogService.Instance.Show(FormbuilderViewModel.Instance);
                    }, true);
                else
                    DialogService.Instance.Show(FormbuilderViewModel.Instance);
            }
        }

        /// <summary>
        /// Public entry point that takes the same parameter kinds as the EditForm command: a
        /// searchable view model or a tree node.
        /// </summary>
        public static void EditFiscalForm(object form)
        {
            EditFormExecuted(form);
        }

        private static bool CanOpenFiscalForm()
        {
            // The template list is reloaded on every call, even for plain forms, before it is
            // checked.
            MmCaseCashTemplateViewModel.Instance.Load();
            // Blocks only in cash-template mode with an empty WorkList; the user then gets a
            // message and the caller returns without opening the dialog.
            if (FormbuilderViewModel.Instance.IsCashTemplate && !MmCaseCashTemplateViewModel.Instance.WorkList.Any())
            {
                DialogService.Instance.ShowMessage(UIResources.FiscalFormRequiresTemplatesMessage,UIResources.FiscalFormRequiresTemplatesTitle);
                return false;
            }
            return true;
        }
        /// <summary>
        /// For a searchable view model, scans top-level groups and their direct children and
        /// returns the first selected node's model; deeper levels are not searched. A tree node
        /// yields its own model, and anything else yields null.
        /// </summary>
        private static object GetModelFromParameter(object param)
        {

            if (param is ISearchableViewModel)
            {
                var groups = param as ISearchableViewModel;
                if (groups.ToplevelList == null) return null;

                foreach (TreenodeGroupsViewModel group in groups.ToplevelList)
                {
                    foreach (TreenodeViewModel node in group.Children)
                    {
                        if (node.IsSelected)
                            return node.Model;
                    }
                }
            }
            else if (param is TreenodeViewModel)
            {
                return ((TreenodeViewModel)param).Model;
            }

            return null;

        }



        private static bool DeleteFormCanExecute(object node)
        {
            var treenode = node as TreenodeViewModel;
            if (treenode == null)
                return false;

            // Deletion depends only on the node's own CanDelete flag.
            return treenode.CanDelete;
        }
        private static void DeleteFormExecuted(object node)
        {
            var treenode = node as TreenodeViewModel;
            if (treenode == null) return;

            // Empty graph slots are checked first, and the node itself, not its model, is sent
            // with "Graph_Delete".
            if (treenode is GraphnodeViewModel && ((GraphnodeViewModel)treenode).IsEmptySlot)
            {
                var args2 = new PhdEventArgs<string>("Delete Graph", treenode);
                EventManager.Fire("Graph_Delete", null, args2);
                return;
            }

            var item = treenode.Model;
            // Forms and graphs each go to their own event; a node whose model is neither does
            // nothing.
            if (item is ViewFormsCl)
            {
                var form = item.As<ViewFormsCl>();
                var args = new PhdEventArgs<string>("Delete Form", form);
                EventManager.Fire("Form_Delete", null, args);
            }
            else if (item is GraphStruc)
            {
                var graph = (GraphStruc)item;
                var args = new PhdEventArgs<string>("Delete Graph", graph);
                EventManager.Fire("Graph_Delete", null, args);
            }


        }
    }
}
