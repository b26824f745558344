/*
 * Code-behind for UcTubingDiameter that only runs InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    public partial class UcTubingDiameter
    {
        public UcTubingDiameter()
        {
            InitializeComponent();
        }
    }
}
