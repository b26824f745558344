using System.Linq;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.Ribbon;

namespace PRIVARA.PHDWin
{
    /// <summary>
    /// Commands and handlers named by MainWindow.xaml.
    /// </summary>
    public partial class MainWindow
    {
        public static RoutedCommand EditPropertiesCommand { get; } = new RoutedCommand("EditProperties", typeof(MainWindow));
        public static RoutedCommand EndEditCommand { get; } = new RoutedCommand("EndEdit", typeof(MainWindow));
        public static RoutedCommand SingleUserModeCommand { get; } = new RoutedCommand("SingleUserMode", typeof(MainWindow));
        public static RoutedCommand EventSpyCommand { get; } = new RoutedCommand("EventSpy", typeof(MainWindow));
        public static RoutedCommand CompileGroupCommand { get; } = new RoutedCommand("CompileGroup", typeof(MainWindow));

        private void EditPropertiesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Dm?.ActivePane != null;
        }

        /// <summary>
        /// Brings the active form forward for editing.
        /// </summary>
        private void EditProperties(object sender, ExecutedRoutedEventArgs e)
        {
            Dm.ActivePane?.Activate();
        }

        private void EndEditCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Dm?.ActivePane != null;
        }

        /// <summary>
        /// Ends the edits in progress on the active form, pushing typed values to their sources.
        /// </summary>
        private void EndPropertyEdit(object sender, ExecutedRoutedEventArgs e)
        {
            EndEditModeOnActiveForm(Dm.ActivePane);
        }

        /// <summary>
        /// Single user mode can be toggled once a user is logged in.
        /// </summary>
        private void SingleUserCommandOnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CurrentUser != null && CurrentUser.Initialized;
        }

        private void SingleUserModeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OnToggleDatabaseModeButtonClick(sender, e);
        }

        /// <summary>
        /// The parameter names the side pane (or is the pane itself) to bring into view.
        /// </summary>
        private void OpenDockerPageCommandOnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetDockerPage(e.Parameter) != null;
        }

        private void OpenDockerPageCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var pane = GetDockerPage(e.Parameter);
            if (pane == null) return;
            pane.Visibility = Visibility.Visible;
            pane.Activate();
        }

        private ContentPane GetDockerPage(object parameter)
        {
            if (parameter is ContentPane pane) return pane;
            var name = parameter as string;
            return new[] { CaseListDock, FormsDock, GraphsDock, ForecastPaneDock }.FirstOrDefault(p => p != null && p.Name == name);
        }

        /// <summary>
        /// The quick access toolbar of the window template offers the same customize menu as the
        /// main one.
        /// </summary>
        private void QuickAccessToolbar_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is not QuickAccessToolbar toolbar || ReferenceEquals(toolbar, QuickAccess)) return;
            toolbar.QuickCustomizeMenuOpening -= OnQuickCustomizeMenuOpening;
            toolbar.QuickCustomizeMenuOpening += OnQuickCustomizeMenuOpening;
        }
    }
}
