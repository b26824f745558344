/*
 * Declares two contracts: a host exposing ribbon-tab, pane-pinning and fatal-error operations, and
 * a grid exposing its selected rows keyed by integer.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows;
using Infragistics.Windows.DockManager;

namespace PRIVARA.UiCore.Interfaces
{
    public interface IDockParent
    {
        XamDockManager Dm { get; }
        void SetRibbonTabItem(string tabName);
        void PinPaneFlyout(ContentPane pane);
        void ShowFatalError(string message);
    }

    public interface IDragDropDataRowGrid
    {
        Dictionary<int, DataRow> SelectedItems { get; }
    }
}
