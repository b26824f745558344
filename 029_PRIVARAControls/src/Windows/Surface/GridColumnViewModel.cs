/*
 * Keeps an editable, text-based view of one WPF grid column in sync with its ColumnDefinition.
 * Attaching the column copies its minimum, unit and width into the base-class fields without
 * starting a layout pass. Later edits to those fields call UpdateGrid, which writes the parsed
 * values back to the column, refreshes the display flags and title, and reports the column's index
 * through OnLayoutChanged. A reentrancy flag stops nested property sets made during UpdateGrid
 * from starting another pass.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Core;

namespace PRIVARA.Controls.Windows.Surface
{
    public class GridColumnViewModel : GridLayoutViewModel
    {
        #region Public Accessors
        #region OriginalColumn

        /// <summary>
        /// Minimum and Unit are stored with SetValue instead of their setters, because those
        /// setters call UpdateGrid and would write back to the column, for instance replacing a
        /// fixed width with the rendered width.
        /// </summary>
        public ColumnDefinition OriginalColumn
        {
            get { return GetValue(() => OriginalColumn); }
            set
            {
                SetValue(() => OriginalColumn, value);
                SetValue(() => Minimum, OriginalColumn.MinWidth.ToString("n1"));
                SetValue(() => Unit, OriginalColumn.Width.GridUnitType);
                CopyWidthFromColumn();
                UpdateStateFlags();
            }
        }

        #endregion OriginalColumn

        #endregion Public Accessors

        #region Private Accessors

        private bool _updatingGridSettings;
        private readonly ColumnDefinitionCollection _collection;

        #endregion Private Accessors

        /// <summary>
        /// Index is set first because the title built by UpdateStateFlags uses it, and IsExpanded
        /// bypasses its setter so UpdateStateFlags does not run before OriginalColumn is attached.
        /// </summary>
        public GridColumnViewModel(ColumnDefinitionCollection collection, ColumnDefinition columnDefinition,
            DelegateCommand<int> removeColumnCommand, Action<int> updateCallback, bool isExpanded)
        {
            _collection = collection;
            Index = collection.IndexOf(columnDefinition);
            OnLayoutChanged = updateCallback;
            SetValue(() => IsExpanded, isExpanded);
            OriginalColumn = columnDefinition;

            RemoveCommand = removeColumnCommand;
        }

        protected override void UpdateStateFlags()
        {
            ShowFixedValueField = (Unit == GridUnitType.Pixel);
            ShowPercentValueField = (Unit == GridUnitType.Star);
            ShowMinimumField = (Unit != GridUnitType.Pixel);

            string description;
            int unitIndex;
            switch (Unit)
            {
                case GridUnitType.Pixel:
                    unitIndex = 0;
                    description = "Fixed Width";
                    // While collapsed the value goes into the title, so column 0 at Pixel with
                    // FixedValue "120.0" is titled "Column 1: Fixed Width (120.0)".
                    if (!IsExpanded)
                    {
                        description = description + " (" + FixedValue + ")";
                    }
                    UnitDescription = "The column is set to a fixed width.";
                    break;
                case GridUnitType.Star:
                    unitIndex = 1;
                    description = "Percentage";
                    if(!IsExpanded)
                    {
                        description = description + " (" + PercentValue + "%)";
                    }
                    UnitDescription = "The grid will size to its container's width, " +
                                      "where each column takes a percentage of the width.";
                    break;
                case GridUnitType.Auto:
                    unitIndex = 2;
                    description = "Auto Width";
                    UnitDescription = "The column width will size to the combined width of items " +
                                      "placed into the column.";
                    break;
                default:
                    unitIndex = -1;
                    description = String.Empty;
                    UnitDescription = String.Empty;
                    break;
            }

            // Stored directly because the UnitIndex setter would set Unit and start
            // UpdateGrid(true).
            SetValue(() => UnitIndex, unitIndex);
            Title = String.Format("Column {0}: {1}", (Index + 1), description);
        }

        /// <summary>
        /// Force an update of the layout
        /// </summary>
        protected override void UpdateGrid(bool unitChanged)
        {
            // Setting FixedValue or Minimum below re-enters this method through their setters; the
            // flag makes those calls return at once, and the finally block clears it even after an
            // early return.
            if (_updatingGridSettings) { return; }
            _updatingGridSettings = true;

            try
            {
                // On a unit change ShowMinimumField still reflects the previous unit, so this
                // check uses the old flags; negative or unparsable text leaves MinWidth as it was.
                if (ShowMinimumField)
                {
                    double min;
                    if (Double.TryParse(Minimum, out min) &&
                        (min >= 0))
                    {
                        OriginalColumn.MinWidth = min;
                    }
                }
                
                switch (Unit)
                {
                    case GridUnitType.Pixel:
                        // On a unit change the rendered width, at least 1, becomes the fixed
                        // value, so a column rendered 0 wide gets 1.0. Otherwise the typed text is
                        // used, and text below 1 or not a number, such as "0.5", returns without
                        // setting the width, the flags or the callback.
                        double width = Math.Max(1, OriginalColumn.ActualWidth);
                        if (unitChanged)
                        {
                            FixedValue = width.ToString("n1");
                        }
                        else if (!Double.TryParse(FixedValue, out width) || (width < 1))
                        {
                            return;
                        }
                        OriginalColumn.Width = new GridLength(width, GridUnitType.Pixel);
                        break;

                    case GridUnitType.Auto:
                        if (unitChanged)
                        {
                            // Raising MinWidth to the rendered width keeps the column from
                            // shrinking when it becomes Auto; MinWidth 0 and ActualWidth 85 give a
                            // minimum of 85.0.
                            if (OriginalColumn.MinWidth < OriginalColumn.ActualWidth)
                            {
                                OriginalColumn.MinWidth = OriginalColumn.ActualWidth;
                                Minimum = OriginalColumn.MinWidth.ToString("n1");
                            }
                            OriginalColumn.Width = new GridLength(1, GridUnitType.Auto);
                        }
                        break;

                    case GridUnitType.Star:
                        // The column's weight is not changed here; a unit change only recomputes
                        // the shown percentage from the current width.
                        if (unitChanged)
                        {
                            CopyWidthFromColumn();
                        }
                        break;
                }
                UpdateStateFlags();
                if (OnLayoutChanged != null)
                {
                    OnLayoutChanged(Index);
                }
            }
            finally
            {
                _updatingGridSettings = false;
            }
        }

        /// <summary>
        /// Fills the entry for the current unit with SetValue, so no layout pass starts; Auto has
        /// no entry to fill.
        /// </summary>
        private void CopyWidthFromColumn()
        {
            switch (Unit)
            {
                case GridUnitType.Pixel:
                    SetValue(() => FixedValue, OriginalColumn.Width.Value.ToString("n1"));
                    break;
                case GridUnitType.Star:
                    double total = 0;
                    foreach (ColumnDefinition column in _collection.Where(c => c.Width.IsStar))
                    {
                        total += column.Width.Value;
                    }
                    // The percentage is this column's weight out of the sum over all Star columns,
                    // so weights 1, 1 and 2 give 25.0 for a weight of 1.
                    double percent = (OriginalColumn.Width.Value * 100) / total;
                    SetValue(() => PercentValue, percent.ToString("n1"));
                    break;
            }
        }
    }
}
