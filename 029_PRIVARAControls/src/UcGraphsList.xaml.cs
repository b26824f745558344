/*
 * Hosts the graphs list, binding it to the shared GraphsListViewModel and adapting the searchable
 * view's flat list. Each selection change rebuilds the context menu's edit-name item from the
 * selected graph, and width changes toggle whether graph types are shown. The selection handler is
 * attached on load and detached on unload, so a load and unload cycle leaves no subscription
 * behind.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
  /// <summary>
  /// Interaction logic for UcGraphsList.xaml
  /// </summary>
  public partial class UcGraphsList
  {
    public UcGraphsList()
    {
      InitializeComponent();

      DataContext = GraphsListViewModel.Instance;
      // Tags this control with the projection qualifier type (1), the one the graph views use.
      SetValue(FiscalFormEx.QualifierTypeIdProperty, (int)CorpQualifierTypeEnum.Primary);
    }

    public UcSearchableView SearchableView => SearchableViewControl;

    public SearchableGraphsViewModel SearchableViewModel => SearchableView.DataContext as SearchableGraphsViewModel;

    private void OnGraphsListLoaded(object sender, RoutedEventArgs e)
    {
      InitializeContextMenu();

      SearchableView.FlatListBox.SelectionChanged += OnFlatListSelectionChanged;
    }

    private void OnGraphsListUnloaded(object sender, RoutedEventArgs e)
    {
      EditGraphNameMenuItem.Command = null;

      SearchableView.FlatListBox.SelectionChanged -= OnFlatListSelectionChanged;
    }

    private void OnFlatListSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      InitializeContextMenu();
    }

    private void InitializeContextMenu()
    {
      // The item is reset first so a command from the previous selection never remains. With no
      // selection, or with a selection that is not a GraphnodeViewModel, the item stays disabled.
      EditGraphNameMenuItem.IsEnabled = false;
      EditGraphNameMenuItem.Command = null;

      if (SearchableView.FlatListBox.SelectedIndex < 0)
      {
        return;
      }

      if (SearchableView.FlatListBox.SelectedValue is GraphnodeViewModel selectedGraph)
      {
        EditGraphNameMenuItem.IsEnabled = true;
        EditGraphNameMenuItem.Command = selectedGraph.EditGraphNameCommand;

        var editIcon = PHDWinWPFHelper.GetIconImageFromResource("EditIconImage");
        if (editIcon != null)
        {
          EditGraphNameMenuItem.Icon = new Image { Source = editIcon };
        }
      }
    }

    private void OnGraphsListSizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (!e.WidthChanged)
      {
        return;
      }

      // Graph types are shown only when the width is over 220: a width of 300 shows them and 220
      // hides them. Only GraphnodeViewModel items are updated.
      var showGraphType = e.NewSize.Width > 220;
      foreach (var item in SearchableView.FlatListBox.Items)
      {
        if (item is GraphnodeViewModel graph)
        {
          graph.ShowGraphType = showGraphType;
        }
      }
    }
  }
}
