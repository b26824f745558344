using System.Windows.Input;

namespace PRIVARA.Graphics
{
    public partial class GraphViewModel
    {
        /// <summary>
        /// A press on the chart makes this graph the active one.
        /// </summary>
        private void OnFlexChartControlMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && GraphManager.ActiveGraph != this)
            {
                GraphManager.OnGraphSelected(this);
            }
        }
    }
}
