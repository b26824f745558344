using System.Windows.Controls;

namespace PRIVARA.Controls
{
    public partial class UcReservoirTemperature
    {
        public UcReservoirTemperature()
        {
            // All content and behavior come from the XAML, with no code-behind logic.
            InitializeComponent();
        }
    }
}
