/*
 * Holds the editable state shared by the grid column and row editors: text entries for a fixed
 * size, a percentage and a minimum, the chosen unit, and flags that say which entries to show.
 * Each value is stored through GetValue and SetValue, keyed by a lambda that names the property.
 * Setting FixedValue, PercentValue or Minimum calls UpdateGrid(false), setting Unit calls
 * UpdateGrid(true), and setting IsExpanded calls UpdateStateFlags. Derived classes supply both
 * abstract methods and call SetValue directly when a value must be stored without starting these
 * calls.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Core;

namespace PRIVARA.Controls.Windows.Surface
{
    public abstract class GridLayoutViewModel : ViewModelMember
    {
        #region Public Accessors
        #region RemoveCommand

        /// <summary>
        /// Passed in by the owner through the derived constructors; this class only stores and
        /// exposes it.
        /// </summary>
        public DelegateCommand<int> RemoveCommand
        {
            get { return GetValue(() => RemoveCommand); }
            set { SetValue(() => RemoveCommand, value); }
        }

        #endregion RemoveCommand

        #region ShouldUpdateGridCallback

        /// <summary>
        /// Derived classes call this with Index after a layout pass has been applied; it may be
        /// null, and they check for that before calling.
        /// </summary>
        public Action<int> OnLayoutChanged
        {
            get;
            protected set;
        }

        #endregion ShouldUpdateGridCallback

        #region Title

        /// <summary>
        /// Built by the derived UpdateStateFlags from the index, the unit and, while collapsed, the
        /// current value.
        /// </summary>
        public string Title
        {
            get { return GetValue(() => Title); }
            protected set { SetValue(() => Title, value); }
        }

        #endregion Title

        #region Index

        /// <summary>
        /// Get the associated column/row's index
        /// </summary>
        public int Index
        {
            get { return GetValue(() => Index); }
            protected set { SetValue(() => Index, value); }
        }

        #endregion Index

        #region FixedValue

        /// <summary>
        /// Entry for the fixed height/width of the associated column/row
        /// </summary>
        public string FixedValue
        {
            get { return GetValue(() => FixedValue); }
            set
            {
                // The text is stored before UpdateGrid runs, because UpdateGrid parses the stored
                // text rather than the argument.
                SetValue(() => FixedValue, value);
                UpdateGrid(false);
            }
        }

        #endregion FixedValue

        #region PercentValue

        /// <summary>
        /// Entry for the percent full in the associated column/row
        /// </summary>
        public string PercentValue
        {
            get { return GetValue(() => PercentValue); }
            set
            {
                SetValue(() => PercentValue, value);
                UpdateGrid(false);
            }
        }

        /// <summary>
        /// The percent value as a double. 'null' if not specified.
        /// </summary>
        public double? PercentNumber
        {
            get
            {
                // Zero, negative and unparsable text all give null, so both "0" and "abc" return
                // null.
                double percent;
                if (Double.TryParse(PercentValue, out percent) &&
                    percent > 0)
                {
                    return percent;
                }
                return null;
            }
        }

        #endregion PercentValue

        #region Minimum

        public string Minimum
        {
            get { return GetValue(() => Minimum); }
            set
            {
                SetValue(() => Minimum, value);
                UpdateGrid(false);
            }
        }

        #endregion Minimum

        #region Unit

        public GridUnitType Unit
        {
            get { return GetValue(() => Unit); }
            set
            {
                // UpdateGrid(true) runs even when the same unit is set again, so reselecting a
                // unit reloads its entry from the grid.
                SetValue(() => Unit, value);
                UpdateGrid(true);
            }
        }

        #endregion Unit

        #region UnitIndex

        /// <summary>
        /// Maps list positions 0, 1 and 2 to Pixel, Star and Auto, the same order UpdateStateFlags
        /// uses when it stores this value; any other value is stored but leaves Unit as it was.
        /// </summary>
        public int UnitIndex
        {
            get { return GetValue(() => UnitIndex); }
            set
            {
                SetValue(() => UnitIndex, value);
                switch (value)
                {
                    case 0:
                        Unit = GridUnitType.Pixel;
                        break;
                    case 1:
                        Unit = GridUnitType.Star;
                        break;
                    case 2:
                        Unit = GridUnitType.Auto;
                        break;
                }
            }
        }

        #endregion UnitIndex

        #region ShowFixedValueField

        /// <summary>
        /// Flag that controls whether the FixedValue entry field should be displayed
        /// </summary>
        public bool ShowFixedValueField
        {
            get { return GetValue(() => ShowFixedValueField); }
            protected set { SetValue(() => ShowFixedValueField, value); }
        }

        #endregion ShowFixedValueField

        #region ShowPercentValueField

        /// <summary>
        /// Flag that controls whether the PercentValue entry field should be displayed
        /// </summary>
        public bool ShowPercentValueField
        {
            get { return GetValue(() => ShowPercentValueField); }
            protected set { SetValue(() => ShowPercentValueField, value); }
        }

        #endregion ShowPercentValueField

        #region ShowMinimumField

        /// <summary>
        /// Flag that controls whether the MinimumField entry field should be displayed
        /// </summary>
        public bool ShowMinimumField
        {
            get { return GetValue(() => ShowMinimumField); }
            protected set { SetValue(() => ShowMinimumField, value); }
        }

        #endregion ShowMinimumField

        #region UnitDescription

        public string UnitDescription
        {
            get { return GetValue(() => UnitDescription); }
            protected set { SetValue(() => UnitDescription, value); }
        }

        #endregion UnitDescription

        #region IsExpanded
        /// <summary>
        /// Changing this only rebuilds the title and flags, which put the unit's value into the
        /// title while collapsed.
        /// </summary>
        public bool IsExpanded
        {
            get { return GetValue(()=> IsExpanded); }
            set 
            {
                SetValue(() => IsExpanded, value);
                UpdateStateFlags();
            }
        }
        #endregion IsExpanded
        #endregion Public Accessors

        protected GridLayoutViewModel()
        {
        }
        
        /// <summary>
        /// Recomputes the Show flags, UnitDescription, UnitIndex and Title from Unit, IsExpanded
        /// and the stored text.
        /// </summary>
        protected abstract void UpdateStateFlags();

        /// <summary>
        /// Force an update of the layout
        /// </summary>
        protected abstract void UpdateGrid(bool unitChanged);

    }
}
