/*
 * Supplies the state behind the graph's right-click menus and runs the segment edits that those
 * menus trigger. UpdateHotPointContextMenu records which hot point was clicked, refreshes the
 * reference-line texts, raises change notifications so bound items re-read their getters, and
 * rebuilds the add-segment submenu. Several getters also write shared state as they are read:
 * AddItem1Text sets _addSegmentActionEnum1, which the rebuilt submenu commands carry, and
 * ToEOPText sets _truncateSegment, which MoveToEOP later reads. The truncate and EOP actions turn
 * the clicked chart position or the product's last history date into a date and hand it to
 * GraphManager.Editor.
 */
using C1.WPF.Chart;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PRIVARA.Common;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.Graphics.Projections;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels;
using BralaNor;
using Res = PRIVARA.Resources.Properties.UIResources;

namespace PRIVARA.Graphics
{
    public partial class GraphViewModel : NotifiableDataViewModel
    {
        #region Properties
        /// <summary>
        /// When there is no editor, the menu shows the unlock-segments text, the same text it shows
        /// while points are locked.
        /// </summary>
        public string HotEventContextMenuLockPointsText
        {
            get
            {
                return GraphManager.Editor != null ?
                    (GraphManager.Editor.LockPoints == true ?
                        Res.HotPointContextMenuUnlockSegments :
                        Res.HotPointContextMenuLockSegments) :
                        Res.HotPointContextMenuUnlockSegments;
            }
        }

        /// <summary>
        /// The icon is looked up again by resource name on each read, so raising a change for this
        /// property is enough to refresh it. The "horizontal" lock icon reflects VertMoveOnly, the
        /// flag that ToggleLock flips.
        /// </summary>
        public ImageSource HorizLockImageSource
        {
            get
            {
                return GraphManager.Editor.VertMoveOnly == true ?
                        GetImageFromResource("LockHorizontalIconImage") :
                        GetImageFromResource("UnlockHorizontalIconImage");
            }
        }

        /// <summary>
        /// Mirrors HorizLockImageSource, but reflects HorzMoveOnly, the flag that
        /// ToggleVerticalLock flips.
        /// </summary>
        public ImageSource VertLockImageSource
        {
            get
            {
                return GraphManager.Editor.HorzMoveOnly == true ?
                        GetImageFromResource("LockVerticalIconImage") :
                        GetImageFromResource("UnlockVerticalIconImage");
            }
        }

        public ImageSource LockPointsImageSource
        {
            get
            {
                return GraphManager.Editor.LockPoints == true ?
                        GetImageFromResource("LockHorizontalVerticalIconImage") :
                        GetImageFromResource("UnlockHorizontalVerticalIconImage");
            }
        }

        public ImageSource SelectPreviousSegmentImageSource
        {
            get
            {
                return GetImageFromResource("LeftArrowIconImage");
            }
        }

        public ImageSource SelectNextSegmentImageSource
        {
            get
            {
                return GetImageFromResource("RightArrowIconImage");
            }
        }

        public ImageSource DeleteSegmentImageSource
        {
            get
            {
                return GetImageFromResource("DeleteMenuIconImage");
            }
        }

        /// <summary>
        /// An SEDM segment gets the N-factor icon. Any other segment, and the case with no
        /// selection, gets the B-factor icon, matching the SEDM split in BetaBendText.
        /// </summary>
        public ImageSource BetaBendImageSource
        {
            get
            {
                return GraphManager.Editor.SelectedSegment != null &&
                    GraphManager.Editor.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_SEDM ?
                        GetImageFromResource("NFactorIconImage") : GetImageFromResource("BFactorIconImage");
            }
        }

        public ImageSource QRefLineImageSource
        {
            get
            {
                return GetImageFromResource("QRefLineIconImage");
            }
        }

        public ImageSource HRefLineImageSource
        {
            get
            {
                return GetImageFromResource("HRefLineIconImage");
            }
        }

        public ImageSource URefLineImageSource
        {
            get
            {
                return GetImageFromResource("URefLineIconImage");
            }
        }
        #endregion Properties
        /// <summary>
        /// Every image property goes through this helper, so changing the lookup here changes every
        /// icon in the menu.
        /// </summary>
        private ImageSource GetImageFromResource(string name)
        {
            return Utilities.PHDWinWPFHelper.GetIconImageFromResource(name);
        }

        #region Methods
        #region Menu Text Methods
        /// <summary>
        /// Reading this getter also resets _addSegmentActionEnum1 to Cancel and sets it from the
        /// hot point (Left → Before, Right → After). That field is written only when the getter
        /// runs. The submenu commands that UpdateHotPointContextMenu builds later carry whatever
        /// action the most recent read produced.
        /// </summary>
        public string AddItem1Text
        {
            get
            {
                string text = string.Empty;
                _addSegmentActionEnum1 = AddSegmentActionEnum.Cancel;
                switch (CurrentContextMenuHotPoint)
                {
                    case HotPointPosition.Left:
                        _addSegmentActionEnum1 = AddSegmentActionEnum.Before;
                        text = Res.AddSegmentBefore;
                        break;

                    case HotPointPosition.Right:
                        _addSegmentActionEnum1 = AddSegmentActionEnum.After;
                        text = Res.AddSegmentAfter;
                        break;

                    default:
                        break;
                }

                return text;
            }
        }

        /// <summary>
        /// Four outcomes, each of which also sets EOPTextVisibility. If there is no product or
        /// segment, or the history date is invalid, the item is hidden. If the first projection
        /// date equals the last history date, it is hidden. If projection starts after history and
        /// the B-factor is non-zero, it is hidden. Otherwise the item is shown, and
        /// _truncateSegment is set for MoveToEOP.
        /// </summary>
        public string ToEOPText
        {
            get
            {
                string toEOPString = string.Empty;
                if (GraphManager.Editor.SelectedProduct != null
                   && GraphManager.Editor.SelectedSegment != null
                   && GraphUtil.DateIsValid(GraphManager.Editor.SelectedProduct.MaxHistoryDate))
                {
                    if(GraphManager.Editor.SelectedProduct.MinProjectionDate == GraphManager.Editor.SelectedProduct.MaxHistoryDate)
                    {
                        EOPTextVisibility = Visibility.Collapsed;
                        return toEOPString;
                    }
                    else if (GraphManager.Editor.SelectedProduct.MinProjectionDate > GraphManager.Editor.SelectedProduct.MaxHistoryDate
                        && Math.Abs(GraphManager.Editor.SelectedSegment.BFactor) > double.Epsilon)
                    {
                        EOPTextVisibility = Visibility.Collapsed;
                        return toEOPString;
                    }
                    else
                    {
                        EOPTextVisibility = Visibility.Visible;
                        // Example: history ends on the 1st and projection starts on the 10th with
                        // a B-factor of 0, so the segment can be extended back. If projection
                        // starts before history ends, the segment overlaps history and has to be
                        // truncated.
                        if (GraphManager.Editor.SelectedProduct.MinProjectionDate > GraphManager.Editor.SelectedProduct.MaxHistoryDate)
                        {
                            toEOPString = "Extend to EOP";
                            // _truncateSegment is assigned only here and just below, so MoveToEOP
                            // relies on this getter having been read since the hot point changed.
                            _truncateSegment = false;
                        }
                        else
                        {
                            toEOPString = "Truncate at EOP";
                            _truncateSegment = true;
                        }
                    }
                }
                else
                {
                    EOPTextVisibility = Visibility.Collapsed;
                }

                return toEOPString;
            }
        }

        /// <summary>
        /// The Left and Right hot points show the add item. The Middle hot point hides it, because
        /// adding before or after needs an end of the segment.
        /// </summary>
        public Visibility AddItem1Visibility
        {
            get
            {
                if (CurrentContextMenuHotPoint == HotPointPosition.Middle)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility EOPTextVisibility
        {
            get
            {
                return _eOPTextVisibility;
            }
            set
            {
                // Notification is raised only on an actual change, so the repeated writes from the
                // ToEOPText getter do not cause extra binding updates.
                if (_eOPTextVisibility != value)
                {
                    _eOPTextVisibility = value;
                    RaisePropertyChanged("EOPTextVisibility");
                }
            }
        }

        /// <summary>
        /// The checks run in this order: no selected segment; a material-balance segment once one
        /// segment exists; the per-projection segment limit reached. Only after those does the hot
        /// point decide.
        /// </summary>
        public bool AddItem1Enabled
        {
            get
            {
                if (SelectedSegment == null)
                {
                    return false;
                }
                else if (SelectedSegment.SegmentType == Projection_TypesEnum.Proj_MatBal && GraphManager.Editor.SegmentCount >= 1)
                {
                    return false;
                }
                else if (GraphManager.Editor.SegmentCount >= GraphConst.maxSegmentsPerProjection)
                {
                    return false;
                }

                switch (CurrentContextMenuHotPoint)
                {
                    case HotPointPosition.Middle:
                        return false;
                    case HotPointPosition.Left:
                        return true;
                    case HotPointPosition.Right:
                        // At the Right hot point, adding is blocked when the selected index equals
                        // SegmentCount and the EUR flag is checked. For example, SegmentCount 3
                        // with SelectedSegmentIndex 3.
                        if (GraphManager.Editor.SelectedSegmentIndex == GraphManager.Editor.SegmentCount &&
                            GraphManager.Editor.EurFlagIsChecked)
                        {
                            return false;
                        }
                        return true;
            
                    default:
                        break;
                }

                return false;
            }
        }

        public Visibility AddSeparatorVisibility
        {
            get
            {
                if(CurrentContextMenuHotPoint == HotPointPosition.Middle)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }
       
        /// <summary>
        /// Shown only for ARPS or SEDM segments clicked at the Middle hot point, with at least one
        /// segment present. BegQ and EndQ must also differ by more than double.Epsilon, so a flat
        /// segment never offers the bend.
        /// </summary>
        public Visibility BetaBendVisibility
        {
            get
            {
                if (GraphManager.Editor.SelectedSegment != null &&
                    (GraphManager.Editor.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ARPS ||
                     GraphManager.Editor.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_SEDM))
                {
                    if (CurrentContextMenuHotPoint == HotPointPosition.Middle &&
                        GraphManager.Editor.SegmentCount > 0 && Math.Abs(GraphManager.Editor.SelectedSegment.BegQ - GraphManager.Editor.SelectedSegment.EndQ) > double.Epsilon)
                    {
                        return Visibility.Visible;
                    }
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// When BetaBendMode is on, the text offers to turn it off, with SEDM wording for SEDM
        /// segments. When it is off, SEDM segments get SEDM wording. Every other case, including no
        /// selected segment, falls through to the generic "on" text.
        /// </summary>
        public string BetaBendText
        {
            get
            {
                if (GraphManager.Editor.SelectedSegment != null)
                {
                    if (BetaBendMode == true)
                    {
                        if (GraphManager.Editor.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_SEDM)
                        {
                            return Res.BetaBendOffMenuTextSEDM;
                        }
                        return Res.BetaBendOffMenuText;
                    }
                    else
                    {
                        if (GraphManager.Editor.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_SEDM)
                        {
                            return Res.BetaBendOnMenuTextSEDM;
                        }
                    }
                }
                return Res.BetaBendOnMenuText;
            }
        }

        /// <summary>
        /// Decides whether the truncate-start and truncate-end items apply to the clicked end of
        /// the series. The items apply only when the product needs a surrogate and a chart control
        /// exists; otherwise both are collapsed.
        /// </summary>
        private void UpdateTruncateSegmentVisibility(HotPointPosition hotPoint)
        {
            if (
                SelectedSegment == null ||
                SelectedSegment.GraphProduct == null ||
                SelectedSegment.GraphProduct.NeedsSurrogate == false ||
                this.FlexChartControl == null)
            {
                TruncateSegmentStartVisibility = Visibility.Collapsed;
                TruncateSegmentEndVisibility = Visibility.Collapsed;
                // TruncateSegmentSeparatorVisibility has no setter and is computed from the other
                // two values, so it has to be raised by hand after they change.
                RaisePropertyChanged("TruncateSegmentSeparatorVisibility");
                return;
            }

            var selectedSeries = this.FlexChartControl.GetSelectedSeries();
            // Without exactly one selected series, this returns before touching anything. The
            // previous visibilities stay as they were, and no separator notification is raised.
            if (selectedSeries == null || selectedSeries.Count != 1)
            {
                return;
            }

            // Get selected series. Should only be one.
            Series currentSeries = selectedSeries.First();

            // Get selected series data source.
            GraphSegmentData itemsSource = currentSeries.ItemsSource as GraphSegmentData;

            // Update visibilities for menu and menu item separators.
            switch (hotPoint)
            {
                case HotPointPosition.Left:
                    // Truncating the start only makes sense when points exist before the left hot
                    // point. An index of 0 or less means the clicked point is already the first
                    // point.
                    if (!itemsSource.Any() || FlexChartControl.CachedHotPointIndices.LeftIndex <= 0)
                    {
                        TruncateSegmentStartVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        TruncateSegmentStartVisibility = Visibility.Visible;
                    }
                    TruncateSegmentEndVisibility = Visibility.Collapsed;
                    break;
                case HotPointPosition.Right:
                    TruncateSegmentStartVisibility = Visibility.Collapsed;
                    // Example: with 10 points, RightIndex 9 is the last point and collapses the
                    // item, while RightIndex 5 leaves points after it and shows the item.
                    if (!itemsSource.Any() || FlexChartControl.CachedHotPointIndices.RightIndex >= itemsSource.Count - 1)
                    {
                        TruncateSegmentEndVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        TruncateSegmentEndVisibility = Visibility.Visible;
                    }
                    break;
                default:
                    TruncateSegmentStartVisibility = Visibility.Collapsed;
                    TruncateSegmentEndVisibility = Visibility.Collapsed;
                    break;
            }
            RaisePropertyChanged("TruncateSegmentSeparatorVisibility");
        }

        public string TruncateSegmentStartText
        {
            get
            {
                return Res.TruncateSegmentStart;
            }
        }

        public Visibility TruncateSegmentStartVisibility
        {
            get
            {
                return _truncateSegmentStartVisibility;
            }
            // Unlike the text setters below, this setter raises a notification on every
            // assignment, even when the value is unchanged.
            set
            {
                _truncateSegmentStartVisibility = value;
                RaisePropertyChanged("TruncateSegmentStartVisibility");
            }
        }

        public string TruncateSegmentEndText
        {
            get
            {
                return Res.TruncateSegmentEnd;
            }
        }

        public Visibility TruncateSegmentEndVisibility
        {
            get
            {
                return _truncateSegmentEndVisibility;
            }
            set
            {
                _truncateSegmentEndVisibility = value;
                RaisePropertyChanged("TruncateSegmentEndVisibility");
            }
        }

        /// <summary>
        /// Collapsed only when neither truncate item is visible, so a lone separator never shows.
        /// </summary>
        public Visibility TruncateSegmentSeparatorVisibility
        {
            get
            {
                return TruncateSegmentEndVisibility != Visibility.Visible &&
                       TruncateSegmentStartVisibility != Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// These texts are filled by UpdateReferenceLineMenus with the Show or Hide word
        /// substituted for "{0}". The setter raises a notification only when the text changes.
        /// </summary>
        public string ShowHideQRefLineText
        {
            get
            {
                return _showHideQRefLineText;
            }
            set
            {
                if (_showHideQRefLineText != value)
                {
                    _showHideQRefLineText = value;
                    RaisePropertyChanged("ShowHideQRefLineText");
                }
            }
        }

        public string ShowHideHRefLineText
        {
            get
            {
                return _showHideHRefLineText;
            }
            set
            {
                if (_showHideHRefLineText != value)
                {
                    _showHideHRefLineText = value;
                    RaisePropertyChanged("ShowHideHRefLineText");
                }
            }
        }

        public string ShowHideURefLineText
        {
            get
            {
                return _showHideURefLineText;
            }
            set
            {
                if (_showHideURefLineText != value)
                {
                    _showHideURefLineText = value;
                    RaisePropertyChanged("ShowHideURefLineText");
                }
            }
        }

        public string ShowHideQIndicatorText
        {
            get
            {
                return _showHideQIndicatorText;
            }
            set
            {
                if (_showHideQIndicatorText != value)
                {
                    _showHideQIndicatorText = value;
                    RaisePropertyChanged("ShowHideQIndicatorText");
                }
            }
        }

        public string ShowHideHIndicatorText
        {
            get
            {
                return _showHideHIndicatorText;
            }
            set
            {
                if (_showHideHIndicatorText != value)
                {
                    _showHideHIndicatorText = value;
                    RaisePropertyChanged("ShowHideHIndicatorText");
                }
            }
        }

        public string ShowHideUIndicatorText
        {
            get
            {
                return _showHideUIndicatorText;
            }
            set
            {
                if (_showHideUIndicatorText != value)
                {
                    _showHideUIndicatorText = value;
                    RaisePropertyChanged("ShowHideUIndicatorText");
                }
            }
        }

        /// <summary>
        /// The three check flags below (DeltaDaysIsChecked, MBTIsChecked and NoneIsChecked) are
        /// independent auto-notifying fields. Nothing in these setters clears the other two when
        /// one is set.
        /// </summary>
        public bool DeltaDaysIsChecked
        {
            get
            {
                return _deltaDaysIsChecked;
            }
            set
            {
                if (_deltaDaysIsChecked != value)
                {
                    _deltaDaysIsChecked = value;
                    RaisePropertyChanged("DeltaDaysIsChecked");
                }
            }
        }

        public bool MBTIsChecked
        {
            get
            {
                return _mbtIsChecked;
            }
            set
            {
                if (_mbtIsChecked != value)
                {
                    _mbtIsChecked = value;
                    RaisePropertyChanged("MBTIsChecked");
                }
            }
        }

        public bool NoneIsChecked
        {
            get
            {
                return _noneIsChecked;
            }
            set
            {
                if (_noneIsChecked != value)
                {
                    _noneIsChecked = value;
                    RaisePropertyChanged("NoneIsChecked");
                }
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// The command slots are plain auto-properties, so assigning a new instance raises no
        /// change notification to bindings that already read the old one.
        /// </summary>
        public ICommand ShowHideQRefLineCmd
        {
            get;
            set;
        }

        public ICommand ShowHideHRefLineCmd
        {
            get;
            set;
        }

        public ICommand ShowHideURefLineCmd
        {
            get;
            set;
        }

        public ICommand ShowHideQIndicatorCmd
        {
            get;
            set;
        }

        public ICommand ShowHideHIndicatorCmd
        {
            get;
            set;
        }

        public ICommand ShowHideUIndicatorCmd
        {
            get;
            set;
        }

        public ICommand ClearQRefLineCmd
        {
            get;
            set;
        }

        public ICommand ClearHRefLineCmd
        {
            get;
            set;
        }

        public ICommand ClearURefLineCmd
        {
            get;
            set;
        }

        public ICommand ChangeIndicatorSourceCmd
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Set at the start of UpdateHotPointContextMenu and read by the text, visibility and
        /// enabled getters above. Until the first menu opens it holds the enum's default value.
        /// </summary>
        private HotPointPosition CurrentContextMenuHotPoint
        {
            get;
            set;
        }

        /// <summary>
        /// Reference-line texts take priority. Indicator texts are refreshed only when reference
        /// lines cannot be drawn. If lines can be drawn but no check state exists yet, the line
        /// texts keep their previous values.
        /// </summary>
        private void UpdateReferenceLineMenus()
        {
            if (CanDrawReferenceLines)
            {
                if (ReferenceLineCheckState != null)
                {
                    ShowHideQRefLineText = Res.ShowHideQRefLineText.Replace("{0}", GetShowHideString(ReferenceLineType.Quarter, false));
                    ShowHideHRefLineText = Res.ShowHideHRefLineText.Replace("{0}", GetShowHideString(ReferenceLineType.Half, false));
                    ShowHideURefLineText = Res.ShowHideURefLineText.Replace("{0}", GetShowHideString(ReferenceLineType.Unit, false));
                }
            }
            else if (CanDrawReferenceLineIndicators)
            {
                ShowHideQIndicatorText = Res.ShowHideQIndicatorText.Replace("{0}", GetShowHideString(ReferenceLineType.Quarter, true));
                ShowHideHIndicatorText = Res.ShowHideHIndicatorText.Replace("{0}", GetShowHideString(ReferenceLineType.Half, true));
                ShowHideUIndicatorText = Res.ShowHideUIndicatorText.Replace("{0}", GetShowHideString(ReferenceLineType.Unit, true));
            }
        }

        /// <summary>
        /// A checked line or indicator yields the Hide word and an unchecked one the Show word, so
        /// the menu offers the opposite of the current state. A missing check state yields an empty
        /// string.
        /// </summary>
        private string GetShowHideString(ReferenceLineType refLineType, bool isIndicator)
        {
            if (ReferenceLineCheckState == null)
            {
                return string.Empty;
            }

            if (isIndicator)
            {
                switch (refLineType)
                {
                    case ReferenceLineType.Quarter:
                        return ReferenceLineCheckState.QuarterSlopeShadeIsChecked ? Res.Hide : Res.Show;
                    case ReferenceLineType.Half:
                        return ReferenceLineCheckState.HalfSlopeShadeIsChecked ? Res.Hide : Res.Show;
                    case ReferenceLineType.Unit:
                        return ReferenceLineCheckState.UnitSlopeShadeIsChecked ? Res.Hide : Res.Show;
                    default:
                        return string.Empty;
                }
            }
            else
            {
                switch (refLineType)
                {
                    case ReferenceLineType.Quarter:
                        return ReferenceLineCheckState.QuarterSlopeIsChecked ? Res.Hide : Res.Show;
                    case ReferenceLineType.Half:
                        return ReferenceLineCheckState.HalfSlopeIsChecked ? Res.Hide : Res.Show;
                    case ReferenceLineType.Unit:
                        return ReferenceLineCheckState.UnitSlopeIsChecked ? Res.Hide : Res.Show;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Moves the segment covering the product's last history date so that it starts at that
        /// date, then deletes the segment before it. Any guard that fails returns early, which also
        /// skips the deletion at the end.
        /// </summary>
        public void MoveToEOP()
        {
            if (GraphManager.Editor.SelectedGraph != null &&
                GraphManager.Editor.SelectedProduct != null &&
                GraphManager.Editor.Segments != null &&
                GraphManager.Editor.SelectedSegment != null &&
                GraphUtil.DateIsValid(GraphManager.Editor.SelectedProduct.MaxHistoryDate))
            {
                SegmentViewModel segment;
                if (!GetEOPSegment(GraphManager.Editor.SelectedProduct.MaxHistoryDate, out segment))
                {
                    return;
                }
                // The found segment becomes the selection before the editor is read, so the editor
                // view model belongs to that segment.
                GraphManager.Editor.SelectedSegment = segment;
                var product = GraphManager.Editor.SelectedProduct;
                SegmentEditorViewModel editorViewModel = GraphManager.Editor.SelectedSegmentEditor
                    as SegmentEditorViewModel;

                if (editorViewModel == null)
                {
                    return;
                }

                if (Math.Abs(segment.BFactor) < Double.Epsilon)
                {
                    // Calculate qi of the segment at the EOP date.
                    double forecastEopDays = (segment.SegmentEnd - product.MaxHistoryDate).TotalDays / 365.25;
                    double newBegQ = segment.EndQ * Math.Exp(segment.Decline * forecastEopDays);
                    if (newBegQ < 0)
                    {
                        return;
                    }
                    // When the segment is the editor's current segment, the change goes through
                    // the editor's BegDate and QiValue. Otherwise the segment's own rate and dates
                    // are written directly and the graph is marked dirty.
                    if (segment.SegmentIndex == GraphManager.Editor.SelectedSegment.SegmentIndex)
                    {
                        editorViewModel.BegDate = product.MaxHistoryDate;
                        editorViewModel.QiValue = newBegQ;
                    }
                    else
                    {
                        // Start the segment at the EOP date.
                        segment.BegQ = newBegQ;
                        segment.SetSegmentDates(product.MaxHistoryDate, segment.SegmentEnd);
                        GraphManager.IsDirty = true;
                    }
                }
                else
                {
                    // Non-zero B-factor: only the truncate case is handled. When ToEOPText chose
                    // "Extend", this branch changes nothing and only the deletion below runs.
                    double eopQ = -1;
                    // calcDecline starts at Double.Epsilon as a marker. The decline is applied
                    // only when GetArpsIDecl has replaced that value.
                    double calcDecline = Double.Epsilon;

                    if (_truncateSegment)
                    {
                        // Evaluates the Arps rate one second before the last history date,
                        // starting from the segment's own start date, rate, decline, B-factor and
                        // minimum decline. A negative result stops the edit.
                        ParametricFunctions.GetArpsQt(
                                             product.MaxHistoryDate.AddSeconds(-1.0),  // Get QI at the last second of the EOP date.
                                             segment.SegmentDate,
                                             segment.BegQ,
                                             segment.Decline,
                                             segment.BFactor,
                                             segment.MinDecline,
                                             ref eopQ);

                        if (eopQ < 0)
                        {
                            return;
                        }
                        ParametricFunctions.GetArpsIDecl(eopQ, segment.Decline, segment.BegQ, segment.BFactor, ref calcDecline);
                        // The derived initial decline has to fall within GlobalConst's valid
                        // range, or the segment is left untouched.
                        if (calcDecline > GlobalConst.MAX_VALID_DECL || calcDecline < GlobalConst.MIN_VALID_DECL)
                        {
                            return;
                        }
                        if (segment.SegmentIndex == GraphManager.Editor.SelectedSegment.SegmentIndex)
                        {
                            editorViewModel.BegDate = product.MaxHistoryDate;
                            editorViewModel.QiValue = eopQ;

                            if (Math.Abs(calcDecline - Double.Epsilon) > double.Epsilon)
                            {
                                editorViewModel.DeclineValue = calcDecline;
                            }
                        }
                    }
                }

                // Always delete the previous segment in the product, if any.
                if (segment.SegmentIndex > 0)
                {
                    // The previous segment is looked up in GraphManager.ActiveProduct's list by
                    // SegmentIndex − 1. Nothing is deleted when the moved segment is the first
                    // one.
                    ForecastEditorViewModel.Instance.DeleteSegment(
                        GraphManager.ActiveProduct.Segments[segment.SegmentIndex - 1],
                        ForecastEditorViewModel.DeleteSegmentMode.ToStart,
                        false);
                }
            }
        }

        /// <summary>
        /// Linear scan for the first segment whose inclusive [SegmentDate, SegmentEnd] range
        /// contains the date. When the date is both one segment's end and the next segment's start,
        /// the earlier segment wins. On a miss the out value is the last segment examined, and the
        /// caller discards it.
        /// </summary>
        private bool GetEOPSegment(DateTime maxHistoryDate, out SegmentViewModel segment)
        {
            segment = GraphManager.Editor.SelectedSegment;
            for (int i = 0; i < GraphManager.Editor.SelectedProduct.Segments.Count; i++)
            {
                segment = GraphManager.Editor.SelectedProduct.Segments[i];
                if (maxHistoryDate >= segment.SegmentDate && maxHistoryDate <= segment.SegmentEnd)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Converts the left hot point's chart X value into a cut point and trims the selected
        /// segment's start to it.
        /// </summary>
        public void TruncateSegmentStart()
        {            
            // Get the indices of the hot points.
            FlexChartControl.HotPointIndices hotPointIndices = this.FlexChartControl.CachedHotPointIndices;

            // Get the left hotpoint index.
            var leftIndex = hotPointIndices.LeftIndex;

            if (leftIndex < 0)
            {
                // No left hot point
                return;
            }

            if (SelectedProduct == null || SelectedSegment == null || SelectedProduct.GraphSegmentDataPoints.Any() == false ||
                SelectedSegmentIndex > SelectedProduct.GraphSegmentDataPoints.Count - 1)
            {
                return;
            }

            // Use X value in data points along with graph style to determine start date.
            double xValue = this.SelectedProduct.GraphSegmentDataPoints[SelectedSegmentIndex][leftIndex].X;

            // On a rate-versus-cumulative graph the X axis is cumulative volume scaled by
            // 1000^GraphXUnits. Example: xValue 2.5 with GraphXUnits 2 becomes 2,500,000, and that
            // volume is passed on without any date conversion.
            if (GraphStyle == GraphStyleEnum.rateCum)
            {
                GraphManager.Editor.TruncateSegmentStartCum(xValue * Math.Pow(1000d, this.GraphXUnits));
                return;
            }

            // For a deck projection, the X value is taken from the clicked series' own points
            // instead of the product's segment data, so the cut follows the deck the user pointed
            // at.
            if (SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection && SelectedSegment.SelectedDeckIndex >= 0)
            {
                // Get the selected data deck. We can only truncate on the deck that was clicked on since it is the new origin.
                var selectedSeries = this.FlexChartControl.GetSelectedSeries();
                if (selectedSeries == null || selectedSeries.Count != 1)
                {
                    return;
                }
                // Get selected series. Should only be one.
                Series currentSeries = selectedSeries.First();

                // Get selected series data source.
                GraphSegmentData itemsSource = currentSeries.ItemsSource as GraphSegmentData;
                xValue = itemsSource[leftIndex].X;
            }

            DateTime startDate;
            if (!GraphData.GetGraphStartDate(out startDate)) // Get the graph start date.
            {
                return;
            }

            // The xvalue will need to be udpated to include the graph start date for the conversion to possible succeed.
            // NOTE: xValue is in this.GraphXUnits. Also, the GraphStartDate is used to correctly offset xValue to the desired date.
            var translatedDate = RTXPosToDate(xValue, startDate, GraphData.RtAxisStyle, IsXAxisLinear());

            if (!GraphUtil.DateIsValid(translatedDate))
            {
                return;
            }

            GraphManager.Editor.TruncateSegmentStart(translatedDate);
        }

        /// <summary>
        /// Same flow as TruncateSegmentStart, using the right hot point. In addition, the index is
        /// checked against the segment's point count before it is read, and the result goes to
        /// TruncateSegment or TruncateSegmentEndCum.
        /// </summary>
        public void TruncateSegmentEnd()
        {            
            // Get the indices of the hot points.
            FlexChartControl.HotPointIndices hotPointIndices = this.FlexChartControl.CachedHotPointIndices;

            // Get the right hotpoint index.
            var rightIndex = hotPointIndices.RightIndex;

            if (rightIndex < 0)
            {
                // No right hot point
                return;
            }

            if (SelectedProduct == null || SelectedSegment == null || SelectedProduct.GraphSegmentDataPoints.Any() == false ||
                SelectedSegmentIndex > SelectedProduct.GraphSegmentDataPoints.Count - 1)
            {
                return;
            }

            var segmentData = SelectedProduct.GraphSegmentDataPoints[SelectedSegmentIndex];
            if (rightIndex > segmentData.Count - 1)
            {
                return;
            }

            // Use X value in data points along with graph style to determine start date.
            double xValue = segmentData[rightIndex].X;

            if (GraphStyle == GraphStyleEnum.rateCum)
            {
                GraphManager.Editor.TruncateSegmentEndCum(xValue * Math.Pow(1000d, this.GraphXUnits));
                return;
            }

            if (SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection && SelectedSegment.SelectedDeckIndex >= 0)
            {
                // Get the selected data deck. We can only truncate on the deck that was clicked on since it is the new origin.
                var selectedSeries = this.FlexChartControl.GetSelectedSeries();
                if (selectedSeries == null || selectedSeries.Count != 1)
                {
                    return;
                }
                // Get selected series. Should only be one.
                Series currentSeries = selectedSeries.First();

                // Get selected series data source.
                GraphSegmentData itemsSource = currentSeries.ItemsSource as GraphSegmentData;
                xValue = itemsSource[rightIndex].X;
            }

            DateTime startDate;
            if (!GraphData.GetGraphStartDate(out startDate)) // Get graph start date.
            {
                return;
            }

            // The xvalue will need to be updated to include the graph start date for the conversion to possible succeed.
            // NOTE: xValue is in this.GraphXUnits. Also, the GraphStartDate is used to correctly offset xValue to the desired date.
            var translatedDate = RTXPosToDate(xValue, startDate, GraphData.RtAxisStyle, IsXAxisLinear());

            if (!GraphUtil.DateIsValid(translatedDate))
            {
                return;
            }

            GraphManager.Editor.TruncateSegment(translatedDate);
        }

        /// <summary>
        /// Flips VertMoveOnly and raises both the horizontal and the vertical texts and icons, so
        /// the whole lock group in the menu is redrawn together.
        /// </summary>
        public void ToggleLock()
        {
            if (GraphManager.Editor.VertMoveOnly)
            {
                GraphManager.Editor.VertMoveOnly = false;
            }
            else
            {
                GraphManager.Editor.VertMoveOnly = true;
            }

            RaisePropertyChanged("HorizLockImageSource");                      
            RaisePropertyChanged("HotEventContextMenuHorizText");

            RaisePropertyChanged("VertLockImageSource");
            RaisePropertyChanged("HotEventContextMenuVertText");
        }

        /// <summary>
        /// Flips HorzMoveOnly, the flag that VertLockImageSource reads, and raises the same four
        /// notifications as ToggleLock.
        /// </summary>
        public void ToggleVerticalLock()
        {
            if (GraphManager.Editor.HorzMoveOnly)
            {
                GraphManager.Editor.HorzMoveOnly = false;
            }
            else
            {
                GraphManager.Editor.HorzMoveOnly = true;
            }

            RaisePropertyChanged("HorizLockImageSource");
            RaisePropertyChanged("HotEventContextMenuHorizText");

            RaisePropertyChanged("VertLockImageSource");
            RaisePropertyChanged("HotEventContextMenuVertText");
        }

        /// <summary>
        /// After the flip, the icon and the menu text are raised together so they stay in
        /// agreement.
        /// </summary>
        public void ToggleLockPoints()
        {
            if (GraphManager.Editor.LockPoints)
            {
                GraphManager.Editor.LockPoints = false;
            }
            else
            {
                GraphManager.Editor.LockPoints = true;
            }
            RaisePropertyChanged("LockPointsImageSource");
            RaisePropertyChanged("HotEventContextMenuLockPointsText");
        }

        private void ToggleBetaBendMode()
        {
            GraphManager.ToggleBFactorMode();
        }

        private bool CanToggleBFactorMode()
        {
            return GraphManager.CanToggleBFactorMode();
        }

        /// <summary>
        /// For the plain chart menu only the reference-line texts and indicator checks are
        /// refreshed. The hot-point state is left as it was.
        /// </summary>
        public void OnDefaultContextMenuOpening()
        {
            UpdateReferenceLineMenus();
            SetIndicatorMenuItemCheckStates();
        }

        /// <summary>
        /// Returns false, without refreshing anything, when the click was not on a hot point. The
        /// caller can use that result to skip showing the hot-point menu.
        /// </summary>
        public bool UpdateHotPointContextMenu(ContextMenu cm, HotPointPosition hotPoint)
        {
            CurrentContextMenuHotPoint = hotPoint;

            if (CurrentContextMenuHotPoint == HotPointPosition.None)
            {
                return false;
            }

            UpdateReferenceLineMenus();
            SetIndicatorMenuItemCheckStates();

            // Raising ToEOPText makes its getter run again, which in turn refreshes
            // EOPTextVisibility and _truncateSegment for the MoveToEOP that may follow.
            RaisePropertyChanged("ToEOPText");

            // AddItem1Text is raised before the submenu loop below so that its getter can update
            // _addSegmentActionEnum1 for the new hot point first.
            RaisePropertyChanged("AddItem1Text");
            RaisePropertyChanged("AddItem1Visibility");
            RaisePropertyChanged("AddItem1Enabled");
            RaisePropertyChanged("AddSeparatorVisibility");

            RaisePropertyChanged("BetaBendVisibility");
            RaisePropertyChanged("BetaBendText");
            RaisePropertyChanged("BetaBendImageSource");

            RaisePropertyChanged("DeleteCurrentToLastSegmentsVisibility");
            RaisePropertyChanged("DeleteStartToCurrentSegmentVisibility");
            RaisePropertyChanged("DeleteAllSegmentsOnProductVisibility");
            RaisePropertyChanged("DeleteSegmentsOnAllProductsVisibility");

            UpdateTruncateSegmentVisibility(hotPoint);

            for (int i = 0; i < cm.Items.Count; i++)
            {
                MenuItem item = cm.Items[i] as MenuItem;
                if (item == null) { continue; }
                // The submenu is cleared before it is filled, so reopening the menu does not stack
                // duplicate entries. Time-based projections get five segment types,
                // cumulative-based ones get two, and any other basis leaves the submenu empty.
                if (item.Uid == "add1")
                {
                    item.Items.Clear();

                    if (GraphManager.Editor.ProjectionBasis == ProjectionBasisEnum.TimeBased)
                    {
                        AddSubMenu(item, Projection_TypesEnum.Proj_ARPS, "1", _addSegmentActionEnum1);
                        AddSubMenu(item, Projection_TypesEnum.Proj_LinTim, "1", _addSegmentActionEnum1);
                        AddSubMenu(item, Projection_TypesEnum.Proj_ProjSched, "1", _addSegmentActionEnum1);
                        AddSubMenu(item, Projection_TypesEnum.Proj_SEDM, "1", _addSegmentActionEnum1);
                        AddSubMenu(item, Projection_TypesEnum.Proj_DeckProjection, "1", _addSegmentActionEnum1);
                    }
                    else if (GraphManager.Editor.ProjectionBasis == ProjectionBasisEnum.CumBased)
                    {
                        AddSubMenu(item, Projection_TypesEnum.Proj_LinCum, "1", _addSegmentActionEnum1);
                        AddSubMenu(item, Projection_TypesEnum.Proj_LogCum, "1", _addSegmentActionEnum1);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Each entry gets a new AddSegmentCommand bound to its curve type and the current add
        /// action. The label is built with no product type.
        /// </summary>
        private void AddSubMenu(MenuItem mi, Projection_TypesEnum typeCurve, string commandParameter, AddSegmentActionEnum addSegmentActionEnum)
        {
            MenuItem mi1 = new MenuItem
            {
                Header = SegmentUtils.GetSegmentLabel(typeCurve,
                                                      GraphProdTypeEnum.None,
                                                      false),
                Command = new AddSegmentCommand(typeCurve, addSegmentActionEnum),
                CommandParameter = commandParameter
            };
            mi.Items.Add(mi1);
        }

        /// <summary>
        /// Raises every lock text and icon without changing a flag, for use when the flags were
        /// changed outside these toggle methods.
        /// </summary>
        public void UpdateLockStateMenus()
        {
            RaisePropertyChanged("HotEventContextMenuHorizText");
            RaisePropertyChanged("HorizLockImageSource");

            RaisePropertyChanged("HotEventContextMenuVertText");
            RaisePropertyChanged("VertLockImageSource");

            RaisePropertyChanged("HotEventContextMenuLockPointsText");
            RaisePropertyChanged("LockPointsImageSource");
        }

        /// <summary>
        /// The chart is told about the theme change first. The icon properties are then raised so
        /// that their getters look the images up again by name.
        /// </summary>
        public void UpdateOnThemeChange()
        {
            FlexChartControl.OnThemeChanged();

            RaisePropertyChanged("HorizLockImageSource");
            RaisePropertyChanged("VertLockImageSource");
            RaisePropertyChanged("LockPointsImageSource");
            RaisePropertyChanged("SelectPreviousSegmentImageSource");
            RaisePropertyChanged("SelectNextSegmentImageSource");
            RaisePropertyChanged("DeleteSegmentImageSource");
            RaisePropertyChanged("BetaBendImageSource");
            RaisePropertyChanged("QRefLineImageSource");
            RaisePropertyChanged("HRefLineImageSource");
            RaisePropertyChanged("URefLineImageSource");
        }
        #endregion

    }
}
