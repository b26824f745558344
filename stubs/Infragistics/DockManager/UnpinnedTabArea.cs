// Stand-in for Infragistics WPF v21.2 DockManager: UnpinnedTabArea, the strip along one edge of
// the dock manager that holds the tabs of unpinned panes.
using System.Windows.Controls;

namespace Infragistics.Windows.DockManager
{
    public class UnpinnedTabArea : ItemsControl
    {
    }
}
