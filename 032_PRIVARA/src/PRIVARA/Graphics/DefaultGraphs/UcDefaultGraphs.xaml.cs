using System.Windows.Controls;

namespace PRIVARA.Graphics.DefaultGraphs
{
    /// <summary>
    /// The default graphs dialog's view: the stored graph templates, the graphs that open in the
    /// slots and those that open without a slot, with remove, apply and cancel.
    /// </summary>
    public partial class UcDefaultGraphs : UserControl
    {
        public UcDefaultGraphs()
        {
            InitializeComponent();
        }
    }
}
