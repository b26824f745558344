using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// A grid placed on a form in the form designer: a wrapper whose Content is the Grid the
    /// designer adds rows, columns and controls to.
    /// </summary>
    public class PRIVARAGrid : UserControl
    {
        public PRIVARAGrid()
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            Content = grid;
        }
    }
}
