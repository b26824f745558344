/*
 * WPF user control whose constructor just loads its XAML markup.
 */
using System.Windows.Controls;

namespace PRIVARA.Controls
{

    public partial class UcProductToolTip : UserControl
    {
        public UcProductToolTip()
        {
            // Without this call the control shows no content.
            InitializeComponent();
        }
    }

}
