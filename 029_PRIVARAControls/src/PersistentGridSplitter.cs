/*
 * A GridSplitter that waits until it is loaded, then passes itself to
 * PersistenceHelper.LoadPersistenceElement so any stored state can be applied; this class saves
 * nothing itself.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Controls.Persistence;

namespace PRIVARA.Controls
{
    public class PersistentGridSplitter : GridSplitter
    {
        public PersistentGridSplitter()
        {
            Loaded += OnPersistentGridSplitterLoaded;

        }

        private void OnPersistentGridSplitterLoaded(object sender, RoutedEventArgs e)
        {
            var gridSplitter = sender as PersistentGridSplitter;
            if (gridSplitter == null) return;
            PersistenceHelper.LoadPersistenceElement(gridSplitter);
        }
    }
}
