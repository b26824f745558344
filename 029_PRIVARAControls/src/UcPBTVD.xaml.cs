/*
 * Code-behind for UcPBTVD, whose constructor just calls InitializeComponent to build its XAML
 * content.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;
using PRIVARA.Constants;

namespace PRIVARA.Controls
{
    public partial class UcPBTVD
    {
        public UcPBTVD()
        {
            InitializeComponent();
        }
    }
}
