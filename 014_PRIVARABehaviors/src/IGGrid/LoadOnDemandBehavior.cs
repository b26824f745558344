/*
 * Drives the expansion of a grid record from a ToggleButton inside its DataRecordPresenter, so
 * that child data can be loaded before the record expands. Checking the button passes the record's
 * DataItem and a completion callback to LoadDataCommand. The presenter's IsExpanded is then set
 * either by that callback or, when the command is missing or cannot execute, by a direct fallback.
 * Unchecking collapses the presenter. The grid's RecordExpanding and RecordCollapsing events for
 * this record set IsChecked back, so the button follows expansion made elsewhere, and
 * _updatingExternal marks those grid-driven updates.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Windows.Interactivity;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.IGGrid
{
    /// <summary>
    /// Custom behavior allowing an igGrid to utilize lazy loading using a toggle button and command
    /// </summary>
    public class LoadOnDemandBehavior : Behavior<ToggleButton>
    {
        public static readonly DependencyProperty LoadDataCommandProperty =
            DependencyProperty.Register("LoadDataCommand", typeof (ICommand), typeof (LoadOnDemandBehavior),
                new PropertyMetadata(null));

        /// <summary>
        /// True while IsChecked is set from a grid expand or collapse event. It stops the Unchecked
        /// handler from collapsing again and stops ExpandPresenter from expanding. The Checked
        /// handler does not read it, so an expansion started elsewhere still runs LoadDataCommand
        /// and only the immediate expansion is suppressed.
        /// </summary>
        private bool _updatingExternal;
        private DataRecordPresenter _presenter;
        private DataPresenterBase _grid;

        #region Properties

        /// <summary>
        /// Gets or sets the command to execute when loading data
        /// It will send two values to the command: record.DataItem and the completedCall back
        /// </summary>
        /// <value>The command to execute when loading child records.</value>
        public ICommand LoadDataCommand
        {
            get { return (ICommand) GetValue(LoadDataCommandProperty); }
            set { SetValue(LoadDataCommandProperty, value); }
        }

        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();

            // Finds the enclosing DataRecordPresenter through GetAncestorByType; without one, no
            // handlers are hooked up and the behavior does nothing.
            _presenter = AssociatedObject.GetAncestorByType<DataRecordPresenter, RecordListControl>();
            if (_presenter == null) return;
            _grid = _presenter.DataPresenter;
            _grid.RecordCollapsing += GridRecordCollapsing;
            _grid.RecordExpanding += GridRecordExpanding;

            AssociatedObject.Checked += AssociatedObjectChecked;
            AssociatedObject.Unchecked += AssociatedObjectUnchecked;

            // Matches the button to a record that is already expanded at attach time; the change
            // to IsChecked raises Checked, so LoadData runs here too.
            if (_presenter.IsExpanded)
            {
                AssociatedObject.IsChecked = true;
            }
        }

        protected override void OnDetaching()
        {
            base.OnChanged();

            if (_grid == null) return;
            _grid.RecordCollapsing -= GridRecordCollapsing;
            _grid.RecordExpanding -= GridRecordExpanding;

            AssociatedObject.Checked -= AssociatedObjectChecked;
            AssociatedObject.Unchecked -= AssociatedObjectUnchecked;
        }

        private void GridRecordExpanding(object sender, RecordExpandingEventArgs e)
        {
            // The grid raises these events for every record, so only the record shown by this
            // presenter is mirrored.
            if (_presenter.Record != e.Record)
                return;

            _updatingExternal = true;
            AssociatedObject.IsChecked = true;
            _updatingExternal = false;
        }

        private void GridRecordCollapsing(object sender, RecordCollapsingEventArgs e)
        {
            if (_presenter.Record != e.Record)
                return;

            _updatingExternal = true;
            AssociatedObject.IsChecked = false;
            _updatingExternal = false;
        }

        private void AssociatedObjectChecked(object sender, RoutedEventArgs e)
        {
            
            var r = _presenter.DataRecord;
            if (r == null)
                return;
            LoadData(r);
        }

        private void AssociatedObjectUnchecked(object sender, RoutedEventArgs e)
        {
            if (_updatingExternal)
                return;
            _presenter.IsExpanded = false;
        }

        /// <summary>
        /// Passed to the command as the Value of the KeyValuePair, so the command can expand this
        /// record once loading is done.
        /// </summary>
        private void CompletedCallback()
        {
            ExpandPresenter(_presenter);
        }

        private void ExpandPresenter(DataRecordPresenter presenter)
        {
            if (_updatingExternal)
                return;
            presenter.IsExpanded = true;
        }

        private void LoadData(DataRecord record)
        {
            if (record == null)
                return;

            var commandParam = new KeyValuePair<object, System.Action>(record.DataItem, CompletedCallback);

            // Without a usable command the record expands at once, so the toggle still works when
            // no lazy loading is set up.
            if (LoadDataCommand != null && LoadDataCommand.CanExecute(commandParam))
            {
                LoadDataCommand.Execute(commandParam);
            }
            else
            {
                ExpandPresenter(_presenter);
            }
        }
    }
}
