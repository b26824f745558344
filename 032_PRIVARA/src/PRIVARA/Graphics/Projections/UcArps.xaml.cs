/*
 * Code-behind for a user control whose constructor only loads its markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Graphics.Projections
{
    public partial class UcArps : UserControl
    {
        public UcArps()
        {
            InitializeComponent();
        }
    }
}
