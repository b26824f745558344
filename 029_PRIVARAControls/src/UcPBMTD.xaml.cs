/*
 * Code-behind for UcPBMTD that only runs InitializeComponent.
 */
namespace PRIVARA.Controls
{
    public partial class UcPBMTD
    {
        public UcPBMTD()
        {
            InitializeComponent();
        }
    }
}
