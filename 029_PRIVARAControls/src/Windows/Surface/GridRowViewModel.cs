/*
 * Keeps an editable, text-based view of one WPF grid row in sync with its RowDefinition. Attaching
 * the row copies its minimum, unit and height into the base-class fields without starting a layout
 * pass. Later edits call UpdateGrid, which writes parsed values back to the row, including a star
 * weight derived from a typed percentage, then refreshes flags and title and reports the row's
 * index through OnLayoutChanged. A reentrancy flag stops nested property sets during UpdateGrid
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
    public class GridRowViewModel : GridLayoutViewModel
    {
        #region Public Accessors

        #region OriginalRow

        /// <summary>
        /// Minimum and Unit are stored with SetValue instead of their setters, which call
        /// UpdateGrid and would write back to the row, for instance replacing a fixed height with
        /// the rendered height.
        /// </summary>
        public RowDefinition OriginalRow
        {
            get { return GetValue(() => OriginalRow); }
            set
            {
                SetValue(() => OriginalRow, value);

                SetValue(() => Minimum, OriginalRow.MinHeight.ToString("n1"));
                SetValue(() => Unit, OriginalRow.Height.GridUnitType);
                CopyHeightFromRow();
                UpdateStateFlags();
            }
        }

        #endregion OriginalRow

        #endregion Public Accessors

        #region Private Accessors

        private bool _updatingGridSettings;
        private readonly RowDefinitionCollection _collection;

        #endregion Private Accessors

        /// <summary>
        /// Index comes first because the title uses it, and IsExpanded bypasses its setter so
        /// UpdateStateFlags does not run before OriginalRow is attached.
        /// </summary>
        public GridRowViewModel(RowDefinitionCollection collection, RowDefinition rowDefinition,
            DelegateCommand<int> removeRowCommand, Action<int> updateCallback, bool isExpanded)
        {
            _collection = collection;
            Index = collection.IndexOf(rowDefinition);
            OnLayoutChanged = updateCallback;
            SetValue(() => IsExpanded, isExpanded);
            OriginalRow = rowDefinition;

            RemoveCommand = removeRowCommand;
        }

        protected override void UpdateStateFlags()
        {
            ShowFixedValueField = (Unit == GridUnitType.Pixel);
            ShowPercentValueField = (Unit == GridUnitType.Star);
            ShowMinimumField = (Unit != GridUnitType.Pixel);

            int unitIndex;
            string description;
            switch (Unit)
            {
                case GridUnitType.Pixel:
                    unitIndex = 0;
                    description = "Fixed Height";
                    // While collapsed, row 0 at Pixel with FixedValue "40.0" is titled "Row 1:
                    // Fixed Height (40.0)".
                    if (!IsExpanded)
                    {
                        description = description + " (" + FixedValue + ")";
                    }
                    UnitDescription = "The row is set to a fixed height.";
                    break;
                case GridUnitType.Star:
                    unitIndex = 1;
                    description = "Percentage";
                    if(!IsExpanded)
                    {
                        description = description + " (" + PercentValue +"%)";
                    }
                    UnitDescription = "The grid will size to its container's height, " +
                                      "where each row takes a percentage of the height.";
                    break;
                case GridUnitType.Auto:
                    unitIndex = 2;
                    description = "Auto Height";
                    UnitDescription = "The row height will size to the combined height of items " +
                                      "placed into the row.";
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
            Title = String.Format("Row {0}: {1}", (Index + 1), description);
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
                // check uses the old flags; negative or unparsable text leaves MinHeight as it
                // was.
                if (ShowMinimumField)
                {
                    double min;
                    if (Double.TryParse(Minimum, out min) &&
                        (min >= 0))
                    {
                        OriginalRow.MinHeight = min;
                    }
                }

                switch (Unit)
                {
                    case GridUnitType.Pixel:
                        // On a unit change the rendered height, at least 1, becomes the fixed
                        // value. Otherwise the typed text is used, and text below 1 or not a
                        // number returns without setting the height, the flags or the callback.
                        double height = Math.Max(1, OriginalRow.ActualHeight);
                        if (unitChanged)
                        {
                            FixedValue = height.ToString("n1");
                        }
                        else if (!Double.TryParse(FixedValue, out height) || (height < 1))
                        {
                            return;
                        }
                        OriginalRow.Height = new GridLength(height, GridUnitType.Pixel);
                        break;

                    case GridUnitType.Auto:
                        if (unitChanged)
                        {
                            // Raising MinHeight to the rendered height keeps the row from
                            // shrinking when it becomes Auto; MinHeight 0 and ActualHeight 30 give
                            // a minimum of 30.0.
                            if (OriginalRow.MinHeight < OriginalRow.ActualHeight)
                            {
                                OriginalRow.MinHeight = OriginalRow.ActualHeight;
                                Minimum = OriginalRow.MinHeight.ToString("n1");
                            }
                            OriginalRow.Height = new GridLength(1, GridUnitType.Auto);
                        }
                        break;

                    case GridUnitType.Star:
                        if (unitChanged)
                        {
                            // A fresh switch to Star gives the row a weight of 1 and recomputes
                            // the displayed percentage.
                            OriginalRow.Height = new GridLength(1, GridUnitType.Star);
                            CopyHeightFromRow();
                        }
                        else
                        {
                            double percent;
                            // Empty, unparsable, zero or negative text returns before the flags
                            // and callback run.
                            if (!Double.TryParse(PercentValue, out percent) || (percent <= 0))
                            {
                                return;
                            }
                            // Rows are compared by reference, so only this row's own weight is
                            // left out of the sum.
                            double others = _collection.Where(c => c != OriginalRow && c.Height.IsStar)
                                                       .Sum(c => c.Height.Value);
                            // The weight is chosen so this row takes the given percentage of all
                            // star rows. A lone star row always takes the whole height.
                            if ((others > 0) && (percent < 100))
                            {
                                // With two other star rows of weight 1, others is 2, and typing 25
                                // gives 25 * 2 / 75, about 0.667, which is 0.667 out of 2.667, or
                                // 25%. At 100 or more, or with no other star rows, the weight is
                                // kept but the flags and callback still run.
                                OriginalRow.Height = new GridLength(percent * others / (100 - percent),
                                    GridUnitType.Star);
                            }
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
        /// Fills the entry for the current unit straight from Height with SetValue, so no layout
        /// pass starts; Auto has no entry to fill.
        /// </summary>
        private void CopyHeightFromRow()
        {
            switch (Unit)
            {
                case GridUnitType.Pixel:
                    SetValue(() => FixedValue, OriginalRow.Height.Value.ToString("n1"));
                    break;
                case GridUnitType.Star:
                    double total = 0;
                    foreach (RowDefinition row in _collection.Where(c => c.Height.IsStar))
                    {
                        total += row.Height.Value;
                    }
                    // The percentage is this row's star weight out of the sum of all star rows.
                    // For example, weights 1, 1 and 2 give 25.0 for a weight of 1. If the star
                    // weights sum to 0, the percentage shown is 0.
                    double percent = (total > 0) ? (OriginalRow.Height.Value * 100) / total : 0;
                    SetValue(() => PercentValue, percent.ToString("n1"));
                    break;
            }
        }
    }
}
