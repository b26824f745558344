/*
 * Container control pairing a saved sort or filter list with a content area. On load, the menu and
 * the add and copy items receive the container view model. When no editor is open but saved items
 * exist, the item selected in the matching manager singleton becomes active. Dispose reverses
 * this: it releases the saved list, clears those data contexts, disposes the hosted content if it
 * supports disposal, then clears its own data context.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.SortFilter;
using PRIVARA.ViewModels.SortFilter.Shared;

namespace PRIVARA.Controls.SortFilter
{
    /// <summary>
    /// Interaction logic for ucSortFilterContainer.xaml
    /// </summary>
    public partial class ucSortFilterContainer : UserControl, Common.IDisposableComponent
    {
        public ucSortFilterContainer()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            this.SavedItemsList.Dispose();

            this.AddItem.DataContext = null;
            this.CopyItem.DataContext = null;

            // Only the UserControl found inside the main content is disposed, and its data context
            // is cleared after disposal.
            if (Utilities.PHDWinWPFHelper.FindVisualChild<UserControl>(this.MainContentControl) is Common.IDisposableComponent disposableContent)
            {
                disposableContent.Dispose();
                ((UserControl)disposableContent).DataContext = null;
            }

            this.DataContext = null;
        }

        private void OnSortFilterMenuLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement menu)
            {
                menu.DataContext = this.DataContext;
            }
        }

        private void OnMainContentControlLoaded(object sender, RoutedEventArgs e)
        {
            // Without a container view model, the add and copy items keep whatever data context
            // they already had.
            if (this.DataContext is not SortFilterContainerViewModel container)
            {
                return;
            }

            this.AddItem.DataContext = container;
            this.CopyItem.DataContext = container;

            try
            {
                bool isEditor = container.Editor != null;
                bool hasSavedItems = container.SavedItems.Any();
                if (!isEditor && hasSavedItems)
                {
                    int value = container.IsFiltersDialog ? FilterManagerViewModel.Instance.SelectedItem.Value : SortManagerViewModel.Instance.SelectedItem.Value;

                    // Values of zero or below fall back to the first item, so a selected value of
                    // 0 becomes SetActiveItem(1).
                    if (value <= 0)
                    {
                        value = 1;
                    }

                    container.SetActiveItem(value);
                }
            }
            catch (Exception ex)
            {
                // Failures from the manager lookup or from SetActiveItem are logged and not
                // rethrown, so the Loaded handler finishes normally.
                Constants.LogCl.Instance.GuiLogError(ex);
            }
        }
    }
}
