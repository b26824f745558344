using System.Windows.Input;

namespace PRIVARA.UiCore
{
    /// <summary>
    /// Holds the command that asks the main window to open a page in its docking workspace; the
    /// window's command binding decides when it can run and what it opens.
    /// </summary>
    public static class DockerWindow
    {
        public static readonly RoutedCommand OpenDockerPageCommand = new RoutedCommand("OpenDockerPage", typeof(DockerWindow));
    }
}
