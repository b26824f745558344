/*
 * Code-behind for UcFracProppant that only runs InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    public partial class UcFracProppant
    {
        public UcFracProppant()
        {
            InitializeComponent();
        }
    }
}
