/*
 * Hosts the recompletions grid and exposes its search, dirty check, save, cancel and teardown to
 * the enclosing form. The view model is kept only in DataContext: the constructor gets it from
 * RecompletionsViewModel.OnFormOpened, and Dispose pairs that with OnFormClosed. Grid handlers
 * commit or discard row edits on Tab or Escape and focus a numeric editor when a template cell
 * enters edit mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.IncRec;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;

namespace PRIVARA.Controls
{
    public partial class UcRecompletionsOld : UserControl, ISearchableFormComponent, IFormBuilderComponent
    {
        public UcRecompletionsOld()
        {
            InitializeComponent();
            // The setter writes DataContext, so bindings created by InitializeComponent see the
            // model.
            ViewModel = RecompletionsViewModel.OnFormOpened();
        }
        public RecompletionsViewModel ViewModel { get => DataContext as RecompletionsViewModel; set => DataContext = value; }

        public void Dispose()
        {
            // ViewModel is DataContext cast with "as", so it is null for any other DataContext
            // type. Clearing it makes a repeated Dispose skip this block, while the grid cleanup
            // and OnFormClosed still run.
            var model = ViewModel;
            if (model != null)
            {
                InteractionService.RemoveBehavior(model.InteractionKey);
                ViewModel.Dispose();
                ViewModel = null;
            }
            DialogWindow.DetachBehaviors(RecompletionsGrid);
            DialogWindow.RemoveCustomCellValuePresenterStyles(RecompletionsGrid);
            RecompletionsViewModel.OnFormClosed();
        }
        public void OnFormDeactivated()
        {
            // Commits a pending cell edit so it is not left open when the form is deactivated.
            RecompletionsGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
        }
        public bool ActivateSearch()
        {
            return SearchBox.ActivateSearch();
        }

        public bool HasChanges => ViewModel != null && ViewModel.IsDirty;
        public void SaveChanges(bool reloadCase = true)
        {
            var model = ViewModel;
            model?.ApplyChanges(reloadCase);
        }
        public void CancelChanges()
        {
            var model = ViewModel;
            model?.CancelChanges();
        }
        private void OnDataGridEditModeStarted(object sender, EditModeStartedEventArgs e)
        {
            // Only template editors are searched; the first XamNumericEditor under the host gets
            // focus and full selection so typing replaces the value.
            if (e.Editor is TemplateEditor editor)
                if (Infragistics.Windows.Utilities.GetDescendantFromType(editor.Host, typeof(XamNumericEditor), true) is XamNumericEditor numericEditor)
                {
                    numericEditor.Focus();
                    numericEditor.SelectAll();
                }
        }
        private void OnDataGridPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The event is not marked handled, so the grid still processes Tab and Escape after
            // the commit or discard.
            switch (e.Key)
            {
                case Key.Tab:
                    RecompletionsGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
                    break;
                case Key.Escape:
                    RecompletionsGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndDiscardChanges);
                    break;
            }
        }
    }
}
