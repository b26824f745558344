/*
 * Hosts the bookmark management grid and turns off the grid's built-in confirmation prompt, so
 * record deletions go through without asking.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;

// ReSharper disable once CheckNamespace
namespace PRIVARA.Controls;

public partial class UcManageBookmarks
{
    public UcManageBookmarks()
    {
        InitializeComponent();
    }

    private void XamDataGridRecordsDeleting(object sender, RecordsDeletingEventArgs e)
    {
        e.DisplayPromptMessage = false;
    }
}
