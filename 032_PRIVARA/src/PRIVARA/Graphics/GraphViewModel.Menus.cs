/*
 * Handles the graph menu actions for three slope reference lines (Quarter, Half, Unit): showing or
 * hiding each line, toggling its shaded indicator, choosing the indicator source, and clearing a
 * line's stored points. Line toggles and clears first test the resulting check state and refuse
 * one combination, showing a message instead. After any accepted change,
 * RebuildGraphOnRefLineChanges saves the shared ReferenceLineCheckState and rebuilds every graph
 * held by GraphManager. SetFocus keeps focus on the lines that belong to the current x-axis style.
 * Two nested types complete the file: a holder for as-of and ECL label layout values, and a
 * command that inserts a projection segment through GraphManager.Editor.
 */
using System;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using static PRIVARA.Utilities.Extensions.LogClExtension;

namespace PRIVARA.Graphics
{
    public partial class GraphViewModel : NotifiableDataViewModel
    {
        #region Link Actions

        /// <summary>
        /// Toggles the Quarter line. Validation judges the state as it would be after the toggle,
        /// so a refused toggle changes nothing and skips the save and rebuild. SetFocus must run
        /// after the flag flips because it reads the new flag values.
        /// </summary>
        private void ShowHideQRefLine()
        {
            if (ReferenceLineCheckState == null
                || !ValidateActiveReferences(Common.ReferenceLineType.Quarter))
                return;
            ReferenceLineCheckState.QuarterSlopeIsChecked = !ReferenceLineCheckState.QuarterSlopeIsChecked;
            SetFocus(Common.ReferenceLineType.Quarter, ReferenceLineCheckState.QuarterSlopeIsChecked);
            RebuildGraphOnRefLineChanges();
        }

        /// <summary>
        /// Same steps as the Quarter toggle. Turning Half off while Quarter and Unit are both on is
        /// the case the validation refuses.
        /// </summary>
        private void ShowHideHRefLine()
        {
            if (ReferenceLineCheckState == null
                || !ValidateActiveReferences(Common.ReferenceLineType.Half))
                return;
            ReferenceLineCheckState.HalfSlopeIsChecked = !ReferenceLineCheckState.HalfSlopeIsChecked;
            SetFocus(Common.ReferenceLineType.Half, ReferenceLineCheckState.HalfSlopeIsChecked);
            RebuildGraphOnRefLineChanges();
        }

        /// <summary>
        /// Same steps as the Quarter toggle, applied to the Unit flag.
        /// </summary>
        private void ShowHideURefLine()
        {
            if (ReferenceLineCheckState == null
                || !ValidateActiveReferences(Common.ReferenceLineType.Unit))
                return;
            ReferenceLineCheckState.UnitSlopeIsChecked = !ReferenceLineCheckState.UnitSlopeIsChecked;
            SetFocus(Common.ReferenceLineType.Unit, ReferenceLineCheckState.UnitSlopeIsChecked);
            RebuildGraphOnRefLineChanges();
        }

        /// <summary>
        /// Flips the given line on local copies of the three flags and rejects only the result
        /// Quarter on, Half off, Unit on, after showing the contiguous-lines message. Example:
        /// Quarter on, Half off, Unit off; toggling Unit gives q=true, h=false, u=true, so it
        /// returns false. All three on, none on, or any other mix is accepted.
        /// </summary>
        private bool ValidateActiveReferences(Common.ReferenceLineType referenceLine)
        {
            if (ReferenceLineCheckState == null) return false;
            var q = ReferenceLineCheckState.QuarterSlopeIsChecked;
            var h = ReferenceLineCheckState.HalfSlopeIsChecked;
            var u = ReferenceLineCheckState.UnitSlopeIsChecked;

            switch (referenceLine)
            {
                case Common.ReferenceLineType.Quarter: q = !q; break;
                case Common.ReferenceLineType.Half: h = !h; break;
                case Common.ReferenceLineType.Unit: u = !u; break;
            }

            if (q && !h && u)
            {
                DialogService.Instance.ShowMessage(UIResources.GraphReferenceLinesContiguousErrorMessage, UIResources.GraphReferenceLines);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Works only on lines whose XAxisType equals the graph's RtAxisStyle. Lines for other axis
        /// styles keep their focus flags.
        /// </summary>
        private void SetFocus(ReferenceLineType refLineType, bool isVisible)
        {
            var xAxisToUse = GraphData.RtAxisStyle;
            var refLinesToUse = ReferenceLines.Where(r => r.XAxisType == xAxisToUse).ToList();

            // A shown line of the toggled type takes focus and becomes
            // GraphManager.SelectedReferenceLine as its enum value cast to int. Every line of
            // another type loses focus.
            foreach (var line in refLinesToUse)
            {
                if (line.LineType == refLineType)
                {
                    if (isVisible)
                    {
                        line.HasFocus = true;
                        GraphManager.SelectedReferenceLine = (int)refLineType;
                    }
                    else
                    {
                        line.HasFocus = false;
                    }
                }
                else
                {
                    line.HasFocus = false;
                }
            }

            // Runs when the toggled line was hidden and no line kept focus. Because of the else-if
            // chain, only the first checked flag in Quarter, Half, Unit order is tried. If that
            // type has no line for this axis, the later types are not tried.
            if (!refLinesToUse.Any(r => r.HasFocus) && ReferenceLineCheckState != null)
            {
                if (ReferenceLineCheckState.QuarterSlopeIsChecked)
                {
                    var q = refLinesToUse.FirstOrDefault(l => l.LineType == Common.ReferenceLineType.Quarter);
                    if (q != null)
                    {
                        q.HasFocus = true;
                        return;
                    }
                }
                else if (ReferenceLineCheckState.HalfSlopeIsChecked)
                {
                    var h = refLinesToUse.FirstOrDefault(l => l.LineType == Common.ReferenceLineType.Half);
                    if (h != null)
                    {
                        h.HasFocus = true;
                        return;
                    }
                }
                else if (ReferenceLineCheckState.UnitSlopeIsChecked)
                {
                    var u = refLinesToUse.FirstOrDefault(l => l.LineType == Common.ReferenceLineType.Unit);
                    if (u != null)
                    {
                        u.HasFocus = true;
                    }
                }
            }
        }

        /// <summary>
        /// Turns the Quarter line off and erases its points. Validation runs only when the line is
        /// currently on, since clearing a line that is already off cannot produce the refused
        /// combination. The flag is saved and the graphs rebuilt even when ClearRefLine returns
        /// early.
        /// </summary>
        private void ClearQRefLine()
        {
            if (ReferenceLineCheckState == null
                || (ReferenceLineCheckState.QuarterSlopeIsChecked && !ValidateActiveReferences(Common.ReferenceLineType.Quarter)))
                return;

            ClearRefLine(Common.ReferenceLineType.Quarter);
            ReferenceLineCheckState.QuarterSlopeIsChecked = false;
            RebuildGraphOnRefLineChanges();
        }

        /// <summary>
        /// Same steps as the Quarter clear, applied to the Half line.
        /// </summary>
        private void ClearHRefLine()
        {
            if (ReferenceLineCheckState == null
                || (ReferenceLineCheckState.HalfSlopeIsChecked && !ValidateActiveReferences(Common.ReferenceLineType.Half)))
                return;

            ClearRefLine(Common.ReferenceLineType.Half);
            ReferenceLineCheckState.HalfSlopeIsChecked = false;
            RebuildGraphOnRefLineChanges();
        }

        /// <summary>
        /// Same steps as the Quarter clear, applied to the Unit line.
        /// </summary>
        private void ClearURefLine()
        {
            if (ReferenceLineCheckState == null
                || (ReferenceLineCheckState.UnitSlopeIsChecked && !ValidateActiveReferences(Common.ReferenceLineType.Unit)))
                return;

            ClearRefLine(Common.ReferenceLineType.Unit);
            ReferenceLineCheckState.UnitSlopeIsChecked = false;
            RebuildGraphOnRefLineChanges();
        }

        /// <summary>
        /// Empties the stored X and Y values of the matching line and saves it through
        /// GraphManager. It does nothing when there are no reference lines, when the axis style is
        /// neither DaysOfs nor MatBalTime, when no line matches both the type and the axis, or when
        /// both value lists are already empty.
        /// </summary>
        private void ClearRefLine(ReferenceLineType refLineType)
        {
            if (GraphManager.GraphReferenceLines.Count == 0)
                return;

            var xAxisToUse = GraphData.RtAxisStyle;

            if (xAxisToUse != Common.RTXAxisStyleEnum.DaysOfs && xAxisToUse != Common.RTXAxisStyleEnum.MatBalTime)
                return;

            var refLineToUse = GraphManager.GraphReferenceLines.FirstOrDefault(r => r.LineType == refLineType && r.XAxisType == xAxisToUse);

            if (refLineToUse == null || (refLineToUse.XValues.Count == 0 && refLineToUse.YValues.Count == 0))
                return;

            ClearXandYValues(refLineToUse);
            GraphManager.SaveReferenceLineDataToDAL(refLineToUse, xAxisToUse, true);
        }

        private void ClearXandYValues(ReferenceLine refLine)
        {
            refLine.XValues.Clear();
            refLine.YValues.Clear();
        }

        /// <summary>
        /// Shade toggles skip validation because they change only the shading flags. They are still
        /// saved and trigger a rebuild.
        /// </summary>
        private void ShowHideQIndicator()
        {
            if (ReferenceLineCheckState == null) return;
            ReferenceLineCheckState.QuarterSlopeShadeIsChecked = !ReferenceLineCheckState.QuarterSlopeShadeIsChecked;
            RebuildGraphOnRefLineChanges();
        }

        private void ShowHideHIndicator()
        {
            if (ReferenceLineCheckState == null) return;
            ReferenceLineCheckState.HalfSlopeShadeIsChecked = !ReferenceLineCheckState.HalfSlopeShadeIsChecked;
            RebuildGraphOnRefLineChanges();
        }

        private void ShowHideUIndicator()
        {
            if (ReferenceLineCheckState == null) return;
            ReferenceLineCheckState.UnitSlopeShadeIsChecked = !ReferenceLineCheckState.UnitSlopeShadeIsChecked;
            RebuildGraphOnRefLineChanges();
        }

        /// <summary>
        /// The menu passes the source as a string. Text that does not parse as an int, or a value
        /// equal to the current source, leaves the state untouched and skips the rebuild. The menu
        /// checks are refreshed before the rebuild.
        /// </summary>
        private void ChangeIndicatorSource(string indicator)
        {
            if (ReferenceLineCheckState == null) return;
            var result = int.TryParse(indicator, out var value);
            if (result && ReferenceLineCheckState.IndicatorSource != value)
            {
                ReferenceLineCheckState.IndicatorSource = value;
                SetIndicatorMenuItemCheckStates();
                RebuildGraphOnRefLineChanges();
            }
        }

        /// <summary>
        /// Sets the three menu check flags so that exactly one of them is true. Any source other
        /// than DeltaDays or MBT, including unknown numbers, checks None.
        /// </summary>
        private void SetIndicatorMenuItemCheckStates()
        {
            if (ReferenceLineCheckState == null) return;
            switch (ReferenceLineCheckState.IndicatorSource)
            {
                case (int)ReferenceLineViewModel.IndicatorSourceEnum.DeltaDays:
                    MBTIsChecked = false;
                    DeltaDaysIsChecked = true;
                    NoneIsChecked = false;
                    break;
                case (int)ReferenceLineViewModel.IndicatorSourceEnum.MBT:
                    MBTIsChecked = true;
                    DeltaDaysIsChecked = false;
                    NoneIsChecked = false;
                    break;
                default:
                    MBTIsChecked = false;
                    DeltaDaysIsChecked = false;
                    NoneIsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Saves all six check flags and the indicator source, marks GraphManager dirty, and then
        /// rebuilds each graph. Graphs are visited in descending RtAxisStyle order.
        /// </summary>
        private void RebuildGraphOnRefLineChanges()
        {
            if (ReferenceLineCheckState == null) return;
            SaveReferenceLineCheckStatesToDAL(
                    ReferenceLineCheckState.QuarterSlopeIsChecked,
                    ReferenceLineCheckState.HalfSlopeIsChecked,
                    ReferenceLineCheckState.UnitSlopeIsChecked,
                    ReferenceLineCheckState.QuarterSlopeShadeIsChecked,
                    ReferenceLineCheckState.HalfSlopeShadeIsChecked,
                    ReferenceLineCheckState.UnitSlopeShadeIsChecked,
                    ReferenceLineCheckState.IndicatorSource);

            GraphManager.IsDirty = true;

            var graphs = GraphManager.Graphs.OrderByDescending(g => g.GraphData.RtAxisStyle).ToList();

            foreach (var graph in graphs)
            {
                // RebuildIfDirty is called with ignoreDirtyflag false, so marking each graph dirty
                // first is what makes the rebuild actually happen. Data is not reloaded.
                graph.MakeDirty();
                graph.RebuildIfDirty(forceDataReload: false, ignoreDirtyflag: false);
            }
        }

        #endregion

        #region AsOfEclLineData

        /// <summary>
        /// Carries positions, distances, texts, visibility and left/right alignment flags for the
        /// as-of and ECL labels. IsInitialized can be set only by Clear, so it stays false until
        /// Clear is first called.
        /// </summary>
        public class AsOfEclLineData
        {
            #region Public Properties

            public DateTime AbandonDay { get; set; }
            public double AsofXDist { get; set; }
            public double AsofRxDist { get; set; }
            public double AsEclXDist { get; set; }
            public double EclXPos { get; set; }
            public string PadStr { get; set; }
            public double AsofXPos { get; set; }
            public double AsofStringXDist { get; set; }
            public double EclRxDist { get; set; }
            public string EclText { get; set; }
            public bool EclIsVisible { get; set; }
            public string AsofText { get; set; }
            public bool AsofIsVisible { get; set; }
            public double EclLength { get; set; }
            public double AsofLength { get; set; }
            public bool EclSetRight { get; set; }
            public bool EclSetLeft { get; set; }
            public bool AsofSetRight { get; set; }
            public bool AsofSetLeft { get; set; }
            public bool IsInitialized { get; private set; }

            #endregion Public Properties

            #region Public Methods

            /// <summary>
            /// Marks the object initialized and sets PadStr to a fixed two-character string.
            /// AbandonDay takes CurrentUser.DefaultDate. The distance and position fields become
            /// zero, the texts become empty, and every flag becomes false. EclLength and AsofLength
            /// are not reset here.
            /// </summary>
            public void Clear()
            {
                IsInitialized = true;
                PadStr = "WW";
                AbandonDay = CurrentUser.DefaultDate;
                AsofXDist = 0;
                AsofRxDist = 0;
                AsEclXDist = 0;
                EclXPos = 0;
                AsofXPos = 0;
                AsofStringXDist = 0;
                EclRxDist = 0;
                EclText = string.Empty;
                AsofText = string.Empty;
                EclIsVisible = false;
                AsofIsVisible = false;
                EclSetRight = false;
                EclSetLeft = false;
                AsofSetRight = false;
                AsofSetLeft = false;
            }

            #endregion Public Methods
        }

        #endregion AsOfEclLineData

        #region AddSegmentCommand

        /// <summary>
        /// WPF command that adds a segment of one curve type, chosen at construction along with
        /// where to insert it. The command parameter is ignored.
        /// </summary>
        public class AddSegmentCommand : ICommand
        {
            private readonly Projection_TypesEnum _typeCurve;
            private readonly Projections.AddSegmentActionEnum _addSegmentActionEnum;

            public AddSegmentCommand(Projection_TypesEnum typeCurve, Projections.AddSegmentActionEnum addSegmentActionEnum)
            {
                _typeCurve = typeCurve;
                _addSegmentActionEnum = addSegmentActionEnum;
            }

            /// <summary>
            /// The command is always enabled.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return true;
            }

            /// <summary>
            /// Forwards subscriptions to CommandManager.RequerySuggested, so WPF re-queries
            /// CanExecute on its usual triggers.
            /// </summary>
            public event EventHandler CanExecuteChanged
            {
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }

            /// <summary>
            /// Chooses the insert index from the editor's selected segment. AtEnd uses
            /// SegmentCount, After uses the selected index plus one, and any other action inserts
            /// at the selected index. Example: with segment 2 selected and 5 segments, After
            /// inserts at 3 and AtEnd at 5.
            /// </summary>
            public void Execute(object parameter)
            {
                try
                {
                    var selectedSegmentIndex = GraphManager.Editor.SelectedSegmentIndex;
                    switch (_addSegmentActionEnum)
                    {
                        case Projections.AddSegmentActionEnum.AtEnd:
                            selectedSegmentIndex = GraphManager.Editor.SegmentCount;
                            break;
                        case Projections.AddSegmentActionEnum.After:
                            selectedSegmentIndex += 1;
                            break;
                    }
                    GraphManager.Editor.AddSegment(_typeCurve, selectedSegmentIndex);
                }
                catch (Exception ex)
                {
                    LogCl.Instance.GraphLogError(ex);
                }
            }
        }

        #endregion AddSegmentCommand
    }
}
