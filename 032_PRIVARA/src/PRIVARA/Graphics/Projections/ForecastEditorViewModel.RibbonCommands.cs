using System;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using CurrentGraphClass = PRIVARA.PhdSql.Tables.CurrentCase.CurrentGraphClass;
using HelpId = PRIVARA.Common.HelpId;

namespace PRIVARA.Graphics.Projections
{
    public partial class ForecastEditorViewModel : PhdBaseViewModel
    {
        private static readonly object StopLock = new object();

        public enum DeleteSegmentMode
        {
            Single = 0,
            ToStart = 1,
            ToEnd = 2,
            All = 3,
        }

        public enum EditorState
        {
            Idle = 0,
            GraphSelected = 1,
            ProductSelected = 2,
            SegmentSelected = 3,
            SegmentEditOnActiveGraph = 4,
        }

        /// <summary>
        /// Formats the three readouts; each switches from two decimals to whole numbers once the
        /// value passes its threshold, so large totals stay within the padded width.
        /// </summary>
        public void UpdateVolumeLabels(double cumDate, double rem, double eur)
        {
            // Values above 99,999,999 drop decimals: 123456789.4 shows as "123,456,789" rather
            // than "123,456,789.40".
            if (cumDate > 99999999.0)
            {
                this.CumDateValueString = cumDate.ToString("n0").PadLeft(13);
            }
            else
            {
                this.CumDateValueString = cumDate.ToString("n2").PadLeft(13);
            }

            // The remaining threshold is ten times lower than the other two, and the two-decimal
            // branch pads to 12 rather than 13.
            if (rem > 9999999.0)
            {
                this.RemValueString = rem.ToString("n0").PadLeft(13);
            }
            else
            {
                this.RemValueString = rem.ToString("n2").PadLeft(12);
            }

            if (eur > 99999999.0)
            {
                this.EurValueString = eur.ToString("n0").PadLeft(13);
            }
            else
            {
                this.EurValueString = eur.ToString("n2").PadLeft(13);
            }
        }

        /// <summary>
        /// Null min, max or increment leave the existing walk bounds untouched; date and enabled
        /// state are always set, after any bounds change.
        /// </summary>
        public void UpdateWalkProperties(DateTime date, bool dateIsEnabled, DateTime? min = null, DateTime? max = null, double? increment = null)
        {
            if (min.HasValue)
            {
                this.WalkMinimum = min.Value;
            }

            if (max.HasValue)
            {
                this.WalkMaximum = max.Value;
            }

            if (increment.HasValue)
            {
                this.WalkIncrement = increment.Value;
            }

            this.WalkDate = date;
            this.WalkDateEnabled = dateIsEnabled;
        }

        /// <summary>
        /// Reacts to a walk date change; returns at once while UpdatingWalkDate is set so
        /// programmatic updates do not redraw or change segments.
        /// </summary>
        private void OnWalkDateChanged()
        {
            if (this.UpdatingWalkDate)
            {
                return;
            }

            // Redraws only when the graph's stored walk date differs and its spin-event
            // suppression flag is off.
            if (this.SelectedGraph != null && this.SelectedGraph.WalkData.WalkDate != this.WalkDate && !this.SelectedGraph.WalkData.DisableWalkPointSpinEvent)
            {
                GraphManager.DrawActiveWalkPoint(this.WalkDate);
            }

            if (this.SelectedSegment != null)
            {
                // Moves the selection at most one segment per change, and never past the first or
                // last index.
                if (this.WalkDate > this.SelectedSegment.SegmentEnd && this.SelectedSegmentIndex < this.SegmentCount - 1)
                {
                    this.SelectedSegmentIndex += 1;
                }
                else if (this.WalkDate < this.SelectedSegment.SegmentDate && this.SelectedSegmentIndex > 0)
                {
                    // This branch writes through Instance rather than this, unlike the branch
                    // above.
                    Instance.SelectedSegmentIndex -= 1;
                }
            }

            // Runs even with no selected segment, so the Q readouts follow every walk date change
            // that is not suppressed.
            this.UpdateQActProj();
        }

        /// <summary>
        /// Copies the walk readout strings from the selected graph; does nothing if there is no
        /// graph or no walk data.
        /// </summary>
        private void UpdateQActProj()
        {
            if (this.SelectedGraph == null || this.SelectedGraph.WalkData == null)
            {
                return;
            }

            this.WalkQAct = this.SelectedGraph.WalkData.QActStr;
            this.WalkQProj = this.SelectedGraph.WalkData.QProjStr;
            this.WalkDProj = this.SelectedGraph.WalkData.DProjStr;
        }

        #region Ribbon Commands

        private bool CanForceVolumes(string action)
        {
            return this.SelectedGraph != null 
                   && !this.ForecastIsReadOnly;
        }

        /// <summary>
        /// Only "rem" and "eur" are acted on; any other action string is ignored.
        /// </summary>
        private void ForceVolumes(string action)
        {
            if (this.SelectedGraph == null)
            {
                return;
            }

            switch (action)
            {
                case "rem":
                    SegmentVolumeUtil.CheckForceVolumes(this.SelectedGraph, SegmentVolumeUtil.ToolbarButtonVolumes.rem);
                    break;
                case "eur":
                    SegmentVolumeUtil.CheckForceVolumes(this.SelectedGraph, SegmentVolumeUtil.ToolbarButtonVolumes.eur);
                    break;
            }
        }

        private void AddNewNote()
        {
            GraphManager.AddNote();
        }

        private void OpenAutofitOptions()
        {
            DialogService.Instance.Show(AutofitOptions, HelpId.Autofit_Projections);
        }

        /// <summary>
        /// Maps the ribbon's action string to an autofit mode; an unknown string does nothing.
        /// </summary>
        private void RunAutofit(string action)
        {
            switch (action)
            {
                case "blind":
                    GraphManager.AutoFit(AutoFitModeEnum.blind);
                    break;
                case "forceQi":
                    GraphManager.AutoFit(AutoFitModeEnum.forceQi);
                    break;
                case "forceExp":
                    GraphManager.AutoFit(AutoFitModeEnum.forceExp);
                    break;
                case "Arps":
                    GraphManager.AutoFit(AutoFitModeEnum.Arps);
                    break;
                case "SEDM":
                    GraphManager.AutoFit(AutoFitModeEnum.SEDM);
                    break;
                case "LinTime":
                    GraphManager.AutoFit(AutoFitModeEnum.LinTime);
                    break;
                case "LinCum":
                    GraphManager.AutoFit(AutoFitModeEnum.LinCum);
                    break;
                case "LogCum":
                    GraphManager.AutoFit(AutoFitModeEnum.LogCum);
                    break;
            }
        }

        private bool CanRunAutofit(string action)
        {
            return this.AutoFitIsEnabled;
        }

        /// <summary>
        /// Toggles cull-data mode: "blind" while already in cull mode returns the graph to Normal,
        /// and every other action turns cull mode on before the fit mode is chosen.
        /// </summary>
        private void RunCullDataAutofit(string action)
        {
            if (GraphManager.ActiveGraph == null)
            {
                return;
            }

            if (GraphManager.ActiveGraph.GraphState == GraphStateEnum.CullDataMode && action == "blind")
            {
                GraphManager.ActiveGraph.CullOrMultiPointModeOn(GraphStateEnum.Normal);
            }
            else
            {
                GraphManager.ActiveGraph.CullOrMultiPointModeOn(GraphStateEnum.CullDataMode);
            }

            // Only sets ForceAutoFitMode; no fit is run here.
            switch (action)
            {
                case "blind":
                    // The graph mode has already been switched above even when this returns early.
                    if (this.SelectedProduct == null)
                    {
                        return;
                    }

                    // Volume-cum products fit against cum: linear Y axis picks LinCum, otherwise
                    // LogCum; all other bases use Arps.
                    if (this.SelectedProduct.ProjectionBasis == ProjectionBasisEnum.CumBased)
                    {
                        // The Volume segments only have Logarithmic, so use that for the blind
                        if (GraphManager.ActiveGraph != null && GraphManager.ActiveGraph.IsYAxisLinear())
                        {
                            GraphManager.ForceAutoFitMode = AutoFitModeEnum.LinCum;
                        }
                        else
                        {
                            GraphManager.ForceAutoFitMode = AutoFitModeEnum.LogCum;
                        }
                    }
                    else
                    {
                        GraphManager.ForceAutoFitMode = AutoFitModeEnum.Arps;
                    }

                    break;
                case "Arps":
                    GraphManager.ForceAutoFitMode = AutoFitModeEnum.Arps;
                    break;
                case "SEDM":
                    GraphManager.ForceAutoFitMode = AutoFitModeEnum.SEDM;
                    break;
                case "LinTime":
                    GraphManager.ForceAutoFitMode = AutoFitModeEnum.LinTime;
                    break;
                case "LinCum":
                    GraphManager.ForceAutoFitMode = AutoFitModeEnum.LinCum;
                    break;
                case "LogCum":
                    GraphManager.ForceAutoFitMode = AutoFitModeEnum.LogCum;
                    break;
            }
        }

        private bool CanRunCullDataAutofit(string action)
        {
            return this.CullDataEnabled;
        }

        /// <summary>
        /// Same as the cull-data flow, but toggles multi-point mode instead.
        /// </summary>
        private void RunMultiPointAutofit(string action)
        {
            if (GraphManager.ActiveGraph == null)
            {
                return;
            }

            if (GraphManager.ActiveGraph.GraphState == GraphStateEnum.MultiPointMode && action == "blind")
            {
                GraphManager.ActiveGraph.CullOrMultiPointModeOn(GraphStateEnum.Normal);
            }
            else
            {
                GraphManager.ActiveGraph.CullOrMultiPointModeOn(GraphStateEnum.MultiPointMode);
            }

            switch (action)
            {
                case "blind":
                    if (this.SelectedProduct == null)
                    {
                        return;
                    }

                    if (this.SelectedProduct.ProjectionBasis == ProjectionBasisEnum.CumBased)
                    {
                        // The Volume segments only have Logarithmic, so use that for the blind
                        if (GraphManager.ActiveGraph != null && GraphManager.ActiveGraph.IsYAxisLinear())
                        {
                            GraphManager.ForceAutoFitMode = AutoFitModeEnum.LinCum;
                        }
                        else
                        {
                            GraphManager.ForceAutoFitMode = AutoFitModeEnum.LogCum;
                        }
                    }
                    else
                    {
                        GraphManager.ForceAutoFitMode = AutoFitModeEnum.Arps;
                    }

                    break;
                case "Arps":
                    GraphManager.ForceAutoFitMode = AutoFitModeEnum.Arps;
                    break;
                case "SEDM":
                    GraphManager.ForceAutoFitMode = AutoFitModeEnum.SEDM;
                    break;
                case "LinTime":
                    GraphManager.ForceAutoFitMode = AutoFitModeEnum.LinTime;
                    break;
                case "LinCum":
                    GraphManager.ForceAutoFitMode = AutoFitModeEnum.LinCum;
                    break;
                case "LogCum":
                    GraphManager.ForceAutoFitMode = AutoFitModeEnum.LogCum;
                    break;
            }
        }

        private bool CanRunMultiPointAutofit(string action)
        {
            return this.MultiPointModeIsEnabled;
        }

        private bool CanToggleZoomMode()
        {
            return this.SelectedGraph != null;
        }

        public void ToggleZoomMode()
        {
            if (this.SelectedGraph != null)
            {
                // Flips FitToWindow on the selected graph.
                this.SelectedGraph.MakeBiggieSize(!this.SelectedGraph.GraphData.FitToWindow, true);
            }
        }

        public void OnZoomModeChanged()
        {
            this.OnPropertyChanged("InZoomMode");
        }

        private bool CanPrintGraph()
        {
            return this.SelectedGraph != null;
        }

        private void PrintActiveGraph()
        {
            if (this.SelectedGraph == null)
            {
                return;
            }

            try
            {
                // Print errors are logged rather than thrown, so the command cannot crash the UI.
                PrintGraphUtils.PrintGraphs(null, this.SelectedGraph);
            }
            catch (Exception ex)
            {
                LogCl.Instance.GraphLogError(ex);
            }
        }

        private void PrintActiveGraphToFile()
        {
            if (GraphManager.ActiveGraph != null)
            {
                PrintGraphUtils.OpenSaveGraphImageToFileDialog();
            }
        }
        private void PrintActiveGraphToClipboard()
        {
            if (this.SelectedGraph != null)
            {
                string message;

                if (PrintGraphUtils.CopyChartToClipboard(this.SelectedGraph))
                {
                    message = $"Graph '{this.SelectedGraph.Label}' copied to clipboard.";
                }
                else
                {
                    message = "There was an error copying the graph to the clipboard.";
                }

                // The toast shows for 10 with either message, so the user always learns the result
                // of the copy.
                NotificationManager.ShowToastMessage(message, 10);
            }
        }

        private void PrintAllGraphsForCurrentCase()
        {
            try
            {
                // Prints every graph in the current case by id.
                PrintGraphUtils.PrintGraphs(CurrentGraphClass.CurrentGraphClassInstance.GraphList.Select(g => g.GraphId).ToList());
            }
            catch (Exception ex)
            {
                LogCl.Instance.GraphLogError(ex);
            }
        }

        private bool CanEditTitles()
        {
            return this.SelectedGraph != null && !this.ForecastIsReadOnly;
        }

        private void EditTitles()
        {
            GraphManager.EditGraphTitles(this.SelectedGraph);
        }

        private void ToggleTitles()
        {
            GraphManager.CurrentUserModel.ShowGraphTitles = !GraphManager.CurrentUserModel.ShowGraphTitles;
            this.OnPropertyChanged("ToggleTitlesString");
        }

        private bool CanOpenGraphProductsDialog()
        {
            return this.SelectedGraph != null && !this.ForecastIsReadOnly;
        }

        private void OpenGraphProductsDialog()
        {
            if (this.SelectedGraph == null)
            {
                return;
            }

            // Ctrl opens the tabbed multi-editor, with Shift passed on to it; without Ctrl the
            // product selection page of the properties dialog opens.
            bool controlIsPressed = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            bool shiftIsPressed = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

            // Show the new tabbed editor
            if (controlIsPressed)
            {
                this.ToggleMultiEditorView(shiftIsPressed);
                return;
            }

            GraphManager.OpenGraphPropertiesDialog(GraphPropertiesViewModelId.SelectProducts);
        }

        #endregion

        #region Model Menu Item Actions

        /// <summary>
        /// Does nothing unless the current segment editor is a SegmentEditorViewModel.
        /// </summary>
        public void ToggleConstDeclineLockIsChecked()
        {
            if (this.SelectedSegmentEditor is SegmentEditorViewModel segmentViewModel)
            {
                segmentViewModel.ConstDeclineLockIsChecked = !segmentViewModel.ConstDeclineLockIsChecked;
                return;
            }
        }

        #endregion
    }
}
