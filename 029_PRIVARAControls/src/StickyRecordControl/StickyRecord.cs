/*
 * Keeps the parent of a nested record pinned as a sticky row at the top of an Infragistics
 * XamDataGrid while the user scrolls through that parent's children. OnApplyTemplate must run
 * first: it finds the template's expansion indicator, the ancestor grid, its flat record panel and
 * its scroll viewer, then subscribes to check and scroll events that Dispose detaches again. Each
 * scroll change records the direction and calls UpdateHeader, which looks at the topmost record in
 * view and either binds the sticky row to that record's parent or hides it. Showing also shifts
 * and raises the grid's nested header presenter, and two lists remember those presenters so hiding
 * can undo both changes. The _updatingHeader flag stops events raised during an update from
 * re-entering it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Virtualization;
using PRIVARA.Utilities;

namespace PRIVARA.Controls.StickyRecordControl
{
    /// <summary>
    /// A control which pulls a header record into view such that the user can continue
    /// scrolling through the child records of the header.
    /// </summary>
    [TemplatePart(Name = ExpansionIndicatorPartName, Type = typeof (ExpansionIndicator))]
    public class StickyRecord : ContentControl, IDisposable
    {
        /// <summary>
        /// Vertical offset given to the nested header presenter's TranslateTransform while the
        /// sticky row is shown; the default 0 leaves the header where the panel placed it.
        /// </summary>
        public static readonly DependencyProperty HeaderTransformDistanceProperty =
            DependencyProperty.Register("HeaderTransformDistance", typeof (double), typeof (StickyRecord),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty NavigateDownOnEnterProperty = DependencyProperty.Register(
            "NavigateDownOnEnter", typeof (bool), typeof (StickyRecord), new PropertyMetadata(true));

        private const string ExpansionIndicatorPartName = "PART_StickyExpansionIndicator";

        /// <summary>
        /// Presenters whose RenderTransform was replaced; HideStickyRow sets each transform back to
        /// null and empties the list.
        /// </summary>
        private readonly IList<RecordPresenter> _transformedPresenters;
        /// <summary>
        /// Presenters whose ZIndex was changed; HideStickyRow resets each to 0 and empties the
        /// list.
        /// </summary>
        private readonly IList<RecordPresenter> _raisedPresenters;
        private ExpansionIndicator _expansionIndicator;
        private XamDataGrid _grid;
        private ScrollViewer _scrollViewer;
        private GridViewPanelFlat _recordPanel;
        /// <summary>
        /// Set on every ScrollChanged and read by UpdateHeader to decide which way to nudge the
        /// panel offset.
        /// </summary>
        private ScrollDirection _scrollDirection;
        private bool _updatingHeader;

        public StickyRecord()
        {
            _transformedPresenters = new List<RecordPresenter>();
            _raisedPresenters = new List<RecordPresenter>();

            // Starts unbound, so expansion toggles are ignored until ShowStickyRow binds a parent
            // record.
            DataContext = null;
        }

        /// <summary>
        /// Points the default style key at this type so the theme style supplies the template
        /// holding PART_StickyExpansionIndicator.
        /// </summary>
        static StickyRecord()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (StickyRecord),
                new FrameworkPropertyMetadata(typeof (StickyRecord)));
        }

        public double HeaderTransformDistance
        {
            get { return (double) GetValue(HeaderTransformDistanceProperty); }
            set { SetValue(HeaderTransformDistanceProperty, value); }
        }

        public bool NavigateDownOnEnter
        {
            get { return (bool) GetValue(NavigateDownOnEnterProperty); }
            set { SetValue(NavigateDownOnEnterProperty, value); }
        }

        public DataRecord FirstVisibleDataRecord { get; private set; }

        public StickyRecordEditingProvider EditingProvider { get; private set; }

        /// <summary>
        /// Detaches the handlers attached in OnApplyTemplate; fields still null because no template
        /// was applied are skipped.
        /// </summary>
        public void Dispose()
        {
            if (_expansionIndicator != null)
            {
                _expansionIndicator.Checked -= OnExpansionIndicatorCheckChanged;
                _expansionIndicator.Unchecked -= OnExpansionIndicatorCheckChanged;
            }

            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged -= OnScrollViewerScrollChanged;
            }
        }

        /// <summary>
        /// Each lookup depends on the one before it, and any missing piece throws
        /// InvalidOperationException instead of leaving the control half wired.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _expansionIndicator = Template.FindName(ExpansionIndicatorPartName, this) as ExpansionIndicator;
            if (_expansionIndicator == null)
            {
                throw new InvalidOperationException("Expansion indicator missing from template");
            }

            _grid = this.GetAncestorByType<XamDataGrid>();
            if (_grid == null)
            {
                throw new InvalidOperationException("Cannot locate XamDataGrid");
            }

            // Only a GridViewPanelFlat scroll host is accepted, because the record and header
            // presenters are read from its ChildElements.
            _recordPanel = _grid.ScrollInfo as GridViewPanelFlat;
            if (_recordPanel == null)
            {
                throw new InvalidOperationException("Cannot locate record panel");
            }

            _scrollViewer = _grid.ScrollInfo.ScrollOwner;
            if (_scrollViewer == null)
            {
                throw new InvalidOperationException("Cannot locate ScrollViewer");
            }

            EditingProvider = new StickyRecordEditingProvider(this, _grid);

            _expansionIndicator.Checked += OnExpansionIndicatorCheckChanged;
            _expansionIndicator.Unchecked += OnExpansionIndicatorCheckChanged;

            _scrollViewer.ScrollChanged += OnScrollViewerScrollChanged;
        }

        private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // A zero vertical change, such as a horizontal-only scroll, gives None, so
            // UpdateHeader will not nudge the offset.
            if (e.VerticalChange > 0)
            {
                _scrollDirection = ScrollDirection.Down;
            }
            else if (e.VerticalChange < 0)
            {
                _scrollDirection = ScrollDirection.Up;
            }
            else
            {
                _scrollDirection = ScrollDirection.None;
            }

            // The direction is still recorded before this guard, so scroll events raised while an
            // update runs keep it current without re-entering UpdateHeader.
            if (_updatingHeader)
            {
                return;
            }

            UpdateHeader();
        }

        private void OnExpansionIndicatorCheckChanged(object sender, RoutedEventArgs e)
        {
            if (_updatingHeader)
            {
                return;
            }

            // DataContext is the parent DataRecord bound by ShowStickyRow, and null while the row
            // is hidden.
            Record record = DataContext as Record;
            if (record == null)
            {
                return;
            }

            // Toggles the real grid record, not the copy, then scrolls it into view so the user
            // sees the expanded or collapsed result.
            _grid.ExecuteCommand(DataPresenterCommands.ToggleRecordIsExpanded, record);
            _grid.BringRecordIntoView(record);
        }

        private void UpdateHeader()
        {
            Record[] records = _grid.GetRecordsInView(false);
            // With nothing in view the sticky row keeps whatever state it had.
            if (!records.Any())
            {
                return;
            }

            Record firstRecord = records.First();
            if (firstRecord == null)
            {
                HideStickyRow();
                return;
            }

            _updatingHeader = true;

            // A nesting depth of 0 means a top-level record sits at the top, so no parent needs
            // pinning.
            bool firstRecordVisible = firstRecord.NestingDepth == 0;

            // If the row is already collapsed, this branch does nothing and FirstVisibleDataRecord
            // keeps its old value.
            if (firstRecordVisible && Visibility == Visibility.Visible)
            {
                HideStickyRow();
                FirstVisibleDataRecord = firstRecord as DataRecord;
            }
            else if (!firstRecordVisible)
            {
                // When the top record is the last viewable child under the parent's first viewable
                // child, the panel offset moves one step in the scroll direction, e.g. offset 10
                // scrolling down becomes 11; with direction None it stays.
                if (firstRecord ==
                    ((Record) firstRecord.ParentDataRecord).ViewableChildRecords[0].ViewableChildRecords.Last())
                {
                    double offset = _recordPanel.VerticalOffset;
                    switch (_scrollDirection)
                    {
                        case ScrollDirection.Up:
                            _recordPanel.SetVerticalOffset(offset - 1);
                            break;
                        case ScrollDirection.Down:
                            _recordPanel.SetVerticalOffset(offset + 1);
                            break;
                    }
                }

                ShowStickyRow(firstRecord);
                // The first row in view is covered by the sticky header, so the second one counts
                // as the first visible data record; with only one record in view there is none.
                FirstVisibleDataRecord = records.Length > 1 ? records[1] as DataRecord : null;
            }

            // Cleared only at the normal end of the method, so scroll and check events raised by
            // the steps above were ignored.
            _updatingHeader = false;
        }

        private void ShowStickyRow(Record record)
        {
            if (record == null)
            {
                return;
            }

            // A record with no parent data record leaves the sticky row unchanged.
            DataRecord parentDataRecord = record.ParentDataRecord;
            if (parentDataRecord == null)
            {
                return;
            }

            DataContext = parentDataRecord;

            // Editors are refreshed and the indicator synced only when the row turns visible;
            // setting IsChecked raises Checked or Unchecked, which the _updatingHeader guard
            // ignores when called from UpdateHeader.
            if (Visibility == Visibility.Collapsed)
            {
                Visibility = Visibility.Visible;

                EditingProvider.UpdateEditors();

                _expansionIndicator.IsChecked = parentDataRecord.IsExpanded;
            }

            RecordPresenter headerPresenter = GetRecordHeader(record);
            if (headerPresenter == null)
            {
                return;
            }
            // The transform is set once per presenter and kept until HideStickyRow clears it.
            if (!_transformedPresenters.Contains(headerPresenter))
            {
                headerPresenter.RenderTransform = new TranslateTransform(0, HeaderTransformDistance);
                _transformedPresenters.Add(headerPresenter);
            }

            // Called on every show, so the ZIndex flips between 1 and 2 each time: 0 gives 1, then
            // 1 gives 2, then 2 gives 1.
            int newZIndex = GetNewHeaderZIndex(headerPresenter);
            Panel.SetZIndex(headerPresenter, newZIndex);
            if (!_raisedPresenters.Contains(headerPresenter))
            {
                _raisedPresenters.Add(headerPresenter);
            }
        }

        private void HideStickyRow()
        {
            // Ends any open editor before the row loses its DataContext.
            if (EditingProvider != null)
            {
                EditingProvider.EndEditingModeOnActiveEditor();
            }

            foreach (RecordPresenter recordPresenter in _transformedPresenters)
            {
                recordPresenter.RenderTransform = null;
            }

            _transformedPresenters.Clear();

            foreach (RecordPresenter recordPresso in _raisedPresenters)
            {
                Panel.SetZIndex(recordPresso, 0);
            }
            _raisedPresenters.Clear();

            // A null DataContext makes expansion toggles no-ops, and Collapsed is what
            // ShowStickyRow tests to refresh editors next time.
            DataContext = null;
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Returns the header presenter whose header record is attached to a record whose parent
        /// ExpandableFieldRecord directly contains the given record, or null when none is in the
        /// panel.
        /// </summary>
        private RecordPresenter GetRecordHeader(Record record)
        {
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            return
                _recordPanel.ChildElements.OfType<RecordPresenter>()
                    .FirstOrDefault(
                        presenter =>
                        {
                            if (!presenter.IsHeaderRecord)
                            {
                                return false;
                            }

                            var headerRecord = presenter.Record as HeaderRecord;
                            if (headerRecord == null)
                            {
                                return false;
                            }

                            var expandableFieldRecord = headerRecord.AttachedToRecord.ParentRecord as ExpandableFieldRecord;

                            return expandableFieldRecord != null
                                   && expandableFieldRecord.ChildRecords.Contains(record);
                        });
        }

        /// <summary>
        /// A null presenter gives 0; otherwise odd indexes map to 2 and even ones, including 0, to
        /// 1.
        /// </summary>
        private int GetNewHeaderZIndex(UIElement headerPresenter)
        {
            if (headerPresenter == null)
            {
                return 0;
            }

            return Panel.GetZIndex(headerPresenter)%2 != 0 ? 2 : 1;
        }

        /// <summary>
        /// None marks a scroll with no vertical change.
        /// </summary>
        private enum ScrollDirection
        {
            Up,
            Down,
            None
        }
    }
}
