using Infragistics.DragDrop;
using Infragistics.Windows.DockManager;
using PRIVARA.UiCore;

namespace PRIVARA.Extensions
{
    /// <summary>
    /// The main window's document tab groups and side split panes, where new documents go.
    /// </summary>
    public class DefaultDocumentLocations
    {
        public DefaultDocumentLocations(TabGroupPane mainTabGroup, TabGroupPane secondTabGroup, TabGroupPane thirdTabGroup, TabGroupPane fourthTabGroup,
            SplitPane left, SplitPane top, SplitPane right, SplitPane bottom)
        {
            MainTabGroup = mainTabGroup;
            SecondTabGroup = secondTabGroup;
            ThirdTabGroup = thirdTabGroup;
            FourthTabGroup = fourthTabGroup;
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public TabGroupPane MainTabGroup { get; }
        public TabGroupPane SecondTabGroup { get; }
        public TabGroupPane ThirdTabGroup { get; }
        public TabGroupPane FourthTabGroup { get; }
        public SplitPane Left { get; }
        public SplitPane Top { get; }
        public SplitPane Right { get; }
        public SplitPane Bottom { get; }
    }

    public static class DockManagerExtensions
    {
        /// <summary>
        /// Places a new document pane, showing the placeholder until its view loads, where a form
        /// was dropped; a drop the dock manager cannot place goes to the main tab group. Null
        /// without a drop. The pane gets no name here (the view names it once it loads).
        /// </summary>
        public static ContentPane CreateDocumentFromDrag(this XamDockManager dockManager, string header, string placeholder, DragDropEventArgs e, DefaultDocumentLocations locations)
        {
            if (e is not DropEventArgs drop || dockManager is not XamDockManagerEx dockManagerEx) return null;
            // A drop off the docking indicators floats a new pane, which is activated but not handed back.
            if (dockManagerEx.CreateDocumentFromDrag(header, string.Empty, null, drop, out var pane)) pane ??= dockManagerEx.ActivePane;
            if (pane == null)
            {
                if (locations?.MainTabGroup == null) return null;
                pane = new ContentPane { Header = header, CloseAction = PaneCloseAction.RemovePane };
                locations.MainTabGroup.Items.Add(pane);
            }
            pane.Content = placeholder;
            return pane;
        }
    }
}
