/*
 * Code-behind for UcPluggedDate; the constructor only calls InitializeComponent on its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    public partial class UcPluggedDate
    {
        public UcPluggedDate()
        {
            InitializeComponent();
        }
    }
}
