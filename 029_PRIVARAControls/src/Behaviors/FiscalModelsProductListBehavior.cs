/*
 * Shows or hides the ComboBox entry whose CorpProductId is 0 among CorpProductCl items. The entry
 * is visible only when ReportStream is -1; for any other value it is collapsed and, if it is
 * selected, deselected. ShowHideProductAll runs on Loaded, whenever item containers finish
 * generating and whenever ReportStream changes, because the entry's container can only be found
 * once it has been generated.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

using PRIVARA.ViewModels;

namespace PRIVARA.Controls.Behaviors {
  public class FiscalModelsProductListBehavior : Behavior<ComboBox> {
    /// <summary>
    /// Defaults to 0, so the CorpProductId 0 entry starts collapsed.
    /// </summary>
    public static readonly DependencyProperty ReportStreamProperty = DependencyProperty.Register("ReportStream", typeof(int), typeof(FiscalModelsProductListBehavior), new UIPropertyMetadata(0, OnReportStreamPropertyChanged));

    protected override void OnAttached() {
      AssociatedObject.Loaded += OnAssociatedObjectLoaded;
    }

    protected override void OnDetaching() {
      AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
      AssociatedObject.ItemContainerGenerator.StatusChanged -= OnItemContainerGeneratorStatusChanged;
    }

    private void OnAssociatedObjectLoaded(object sender, EventArgs e) {
      // The generator handler is hooked on Loaded and removed in OnDetaching, which covers later
      // regenerations such as an ItemsSource change.
      AssociatedObject.ItemContainerGenerator.StatusChanged += OnItemContainerGeneratorStatusChanged;
      ShowHideProductAll();
    }

    private void OnItemContainerGeneratorStatusChanged(object sender, EventArgs e) {
      //check to see if the combo box items have been generated
      if (AssociatedObject.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated) {
        //initialize the combobox item container visibility
        ShowHideProductAll();
      }
    }

    public int ReportStream {
      get { return (int)GetValue(ReportStreamProperty); }
      set { SetValue(ReportStreamProperty, value); }
    }

    private static void OnReportStreamPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      if (d is FiscalModelsProductListBehavior behavior) {
        behavior.ShowHideProductAll();
      }
    }

    private void ShowHideProductAll() {
      try {
        if (AssociatedObject == null || !AssociatedObject.HasItems) {
          return;
        }
        //the generater status must be containers generated, else getting a container is null and causing crash
        if (AssociatedObject.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated) {
          return;
        }
        //get the source as a collection view
        var collection = AssociatedObject.ItemsSource as ICollectionView;
        if (collection == null) {
          return;
        }
        // Cast throws if any item is not a CorpProductCl, and the catch below then leaves the
        // combo as it was.
        var item = collection.Cast<CorpProductCl>().FirstOrDefault(p => p.CorpProductId == 0);
        if (item == null) {
          return;
        }
        //can be generater again due to ItemsSource changing
        var container = AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
        if (container == null) {
          return;
        }
        if (ReportStream == -1) {
          container.Visibility = Visibility.Visible;
        } else {
          container.Visibility = Visibility.Collapsed;
          // A collapsed entry that is still selected would stay chosen, so the selection is
          // cleared. Example: with ReportStream 3 and the entry at index 0 selected, SelectedIndex
          // becomes -1.
          var itemIndex = AssociatedObject.ItemContainerGenerator.IndexFromContainer(container);
          if (itemIndex >= 0 && AssociatedObject.SelectedIndex == itemIndex) {
            AssociatedObject.SelectedIndex = -1;
          }
        }
      } catch {
      }
    }
  }
}
