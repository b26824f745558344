/*
 * Code-behind for UcLongLatDatum that only runs InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    public partial class UcLongLatDatum
    {
        public UcLongLatDatum()
        {
            InitializeComponent();
        }
    }
}
