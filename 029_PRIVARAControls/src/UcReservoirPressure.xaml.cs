using System.Windows.Controls;

namespace PRIVARA.Controls
{
    public partial class UcReservoirPressure
    {
        public UcReservoirPressure()
        {
            // All content and behavior come from the XAML, with no code-behind logic.
            InitializeComponent();
        }
    }
}
