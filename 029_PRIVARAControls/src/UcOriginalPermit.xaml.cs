/*
 * Code-behind whose constructor only loads the control's markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    public partial class UcOriginalPermit
    {
        public UcOriginalPermit()
        {
            InitializeComponent();
        }
    }
}
