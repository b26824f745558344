/*
 * Routes this view's mouse, focus, size and load events to the segment editor view models and to
 * GraphManager. Mouse-down on a segment selects it, switching to forecast mode first. Ctrl+click
 * on a segment header sets every segment's expansion at once, and a double-click on a header
 * toggles only that segment. Size and visibility changes rerun the toolbar layout, which wraps
 * grids onto lower rows when the width runs out. When the list loads, only the selected segment is
 * left expanded.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using PRIVARA.Utilities;
using PRIVARA.Controls;
using PRIVARA.Graphics;
using PRIVARA.Graphics.ViewModels;

namespace PRIVARA.Graphics.Projections {
	/// <summary>
	/// Interaction logic for UcForecastEditor.xaml
	/// </summary>
	public partial class UcForecastEditor {

		public UcForecastEditor() {
			InitializeComponent();
		}

		private void OnEditorListBoxMouseDown(object sender, MouseButtonEventArgs e) {
			FrameworkElement element = sender as FrameworkElement;
			if (element != null && element.DataContext is ISegmentEditor) {
				ISegmentEditor item = (ISegmentEditor)element.DataContext;
				Visual visual = e.OriginalSource as Visual;
				if (visual != null) {
					// Walks up the visual parents from the clicked element to find the
					// "HeaderSite" toggle button; a click on a header returns before the selection
					// code below, so it never changes the selected segment.
					ToggleButton headerButton = visual.GetVisualParent<ToggleButton>();
					if (headerButton != null && headerButton.Name == "HeaderSite") {
						// ctrl + click on segment header toggles expander state for all
						// CTRL requires mouse button down event instead of Click event,
						// but mouse down event interferes with toggling functionality,
						// so handle both events accordingly
						if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) {
							// The target state is the opposite of the clicked segment's state: if
							// it is expanded, all collapse, otherwise all expand.
							bool setExpanded = !item.Segment.IsExpanded;
							foreach (var segment in GraphManager.Editor.Segments) {
								if (segment.Segment != null) {
									segment.Segment.IsExpanded = setExpanded;
								}
							}
							// Only the Ctrl case is marked handled, so a plain header click still
							// reaches the button and toggles it normally.
							e.Handled = true;
						}
						return;
					}
				}

				// Forecast mode and selection are only set when the clicked segment differs from
				// the current selection.
				if (item.Segment != GraphManager.Editor.SelectedSegment) {
					GraphManager.SelectForecastMode();
					GraphManager.SelectSegment(item.Segment);
				}
			}
		}

		private void OnEditorListBoxDoubleClick(object sender, MouseButtonEventArgs e) {
			if (!(sender is ListBox)) { return; }
			Visual visual = e.OriginalSource as Visual;
			if (visual == null) { return; }
			Border headerBorder = visual.GetVisualParent<Border>();
			if (headerBorder != null && headerBorder.Name == "HeaderBorder" && headerBorder.DataContext is ISegmentEditor) {
				ISegmentEditor item = (ISegmentEditor)headerBorder.DataContext;
				// The toggle is driven by the "HeaderBorder" ancestor, so double-clicks elsewhere
				// in the list are ignored.
				item.Segment.IsExpanded = !item.Segment.IsExpanded;
				// scroll selected segment into view
				((ListBox)sender).ScrollIntoView(item);
			}
		}

		private void OnEditorListBoxSelectionChanged(object sender, SelectionChangedEventArgs e) {
			// Returns when nothing was added, as when an item is only deselected; otherwise only
			// the first added item is scrolled to.
			if (e.AddedItems == null || e.AddedItems.Count == 0 || !(sender is ListBox)) { return; }
			// scroll most recently selected segment editor into view
			((ListBox)sender).ScrollIntoView(e.AddedItems[0]);
		}

		private void OnForecastEditorSizeChanged(object sender, SizeChangedEventArgs e) {
			UpdateToolbarLayout();
		}

		private void OnViewStateButtonVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e) {
			UpdateToolbarLayout();
		}

		private void UpdateToolbarLayout() {
			// determine if there is enough space to fit toolbar on a single line
			double width = ActualWidth - ToolbarSpace.Margin.Left - ToolbarSpace.Margin.Right;
			double productWidth = ProductGrid.ActualWidth;
			double segmentWidth = SegmentGrid.ActualWidth;
			double typeWidth = SegmentTypeGrid.ActualWidth - StretchColumn.ActualWidth;

			// move segment type controls to appropriate location
			double margin = productWidth + segmentWidth + 8;
			if (margin + typeWidth <= width) {
				Grid.SetRow(SegmentTypeGrid, 0);
				// A margin is only reassigned when it differs, because setting Margin invalidates
				// layout again even if the value is unchanged.
				if (SegmentTypeGrid.Margin.Left != margin) {
					SegmentTypeGrid.Margin = new Thickness(margin, 0, 0, 0);
				}
			} else {
				Grid.SetRow(SegmentTypeGrid, 2);
				if (SegmentTypeGrid.Margin.Left != 38) {
					SegmentTypeGrid.Margin = new Thickness(38, 0, 0, 4);
				}
			}

			margin = productWidth + 4;

			if (margin + segmentWidth <= width) {
				Grid.SetRow(SegmentGrid, 0);
				// On row 0 the lock column sizes to its content; on the wrapped row 1 it gets a
				// fixed 16-pixel width.
				if (LockColumn.Width.IsAbsolute) {
					LockColumn.Width = new GridLength(0, GridUnitType.Auto);
				}
				if (SegmentGrid.Margin.Left != margin) {
					SegmentGrid.Margin = new Thickness(margin, 0, 0, 2);
				}
			} else {
				Grid.SetRow(SegmentGrid, 1);
				if (LockColumn.Width.IsAuto) {
					LockColumn.Width = new GridLength(16, GridUnitType.Pixel);
				}
				if (SegmentGrid.Margin.Left != 0) {
					SegmentGrid.Margin = new Thickness(0, 0, 0, 2);
				}
			}
		}

		void OnEditorGotFocus(object sender, RoutedEventArgs e) {
			ContentControl container = sender as ContentControl;
			if (container == null) { return; }

			// make sure the event isn't coming from a child editor
			if (container != e.OriginalSource) {
				DependencyObject childEditor = e.OriginalSource as DependencyObject;
				if (childEditor != null && childEditor.TryFindParent<UcForecastEditor>() != null) {
					return;
				}
			}

			ForecastEditorViewModel editor = container.DataContext as ForecastEditorViewModel;
			if (editor == null) { return; }
			
			// multi-editor state determines subelement to focus
			if (editor.MultiEditorViewState == false) {
				IFocusableControl focusableChild = container.GetGenericVisualChild<IFocusableControl>() as IFocusableControl;
				if (focusableChild != null) {
					focusableChild.SetFocus();
				}
			} else {
				ListBox listBox = container.GetDescendantByName("EditorListBox") as ListBox;
				if (listBox != null && listBox.HasItems) {
					UIElement item = listBox.ItemContainerGenerator.ContainerFromIndex(0) as UIElement;
					if (item is ListBoxItem) {
						IFocusableControl focusableChild = item.GetGenericVisualChild<IFocusableControl>() as IFocusableControl;
						if (focusableChild != null) {
							focusableChild.SetFocus();
						}
					}
				}
			}
		}

		private void OnEditorListBoxLoaded(object sender, RoutedEventArgs e) {
			ForecastEditorViewModel viewModel = this.DataContext as ForecastEditorViewModel;
			if (viewModel == null) { return; }

			// load container expander states
			if (viewModel.Segments != null && viewModel.SelectedSegmentIndex >= 0) {
				for (int i = 0; i < viewModel.Segments.Count; i++) {
					SegmentViewModel segment = viewModel.Segments[i].Segment;
					if (segment != null) {
						segment.IsExpanded = (i == viewModel.SelectedSegmentIndex);
					}
				}
			}
		}

	}
}
