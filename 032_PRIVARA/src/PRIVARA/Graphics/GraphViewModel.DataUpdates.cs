namespace PRIVARA.Graphics
{
    public partial class GraphViewModel
    {
        /// <summary>
        /// Pushes the graph definition's display values to the chart and the bound properties once
        /// the start/end rules of a build have been evaluated.
        /// </summary>
        private void GraphDataUpdates()
        {
            FlexChartControl?.UpdateGridAxisLineColors();
            RaisePropertyChanged("Label");
            RaisePropertyChanged("ZoomedOut");
            RaisePropertyChanged("IsModelApplied");
            RaisePropertyChanged("GraphStyle");
            RaisePropertyChanged("GraphType");
        }

        /// <summary>
        /// A click on the label of a shaded reference line region autofits the selected product in
        /// the mode that suits the flow regime of the region: boundary dominated flow ("BDF") with
        /// Arps, linear ("L") and bilinear ("B") flow with SEDM. Other regions are not fitted.
        /// </summary>
        private void AutoFitOnShadedReferenceLineLabelClick(string regionLabel)
        {
            switch (regionLabel)
            {
                case "BDF":
                    GraphManager.AutoFit(AutoFitModeEnum.Arps);
                    break;
                case "L":
                case "B":
                    GraphManager.AutoFit(AutoFitModeEnum.SEDM);
                    break;
            }
        }
    }
}
