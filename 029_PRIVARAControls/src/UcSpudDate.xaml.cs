/*
 * Code-behind for UcSpudDate; the constructor only calls InitializeComponent on its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    public partial class UcSpudDate
    {
        public UcSpudDate()
        {
            InitializeComponent();
        }
    }
}
