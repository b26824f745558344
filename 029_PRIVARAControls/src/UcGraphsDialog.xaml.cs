using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// The add-graph dialog's view: the templates (or, for normalized curve graphs, the products)
    /// to start from, the new graph's name and type.
    /// </summary>
    public partial class UcGraphsDialog : UserControl
    {
        public UcGraphsDialog()
        {
            InitializeComponent();
        }
    }
}
