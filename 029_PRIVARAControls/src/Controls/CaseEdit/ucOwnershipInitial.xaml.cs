/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML
 * through InitializeComponent, adding no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using GongSolutions.Wpf.DragDrop;
using Infragistics.Calculations;
using Infragistics.Calculations.Engine;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Events;
using PRIVARA.Common;
using PRIVARA.Utilities;

namespace PRIVARA.Controls.Controls.CaseEdit
{
    /// <summary>
    /// Interaction logic for ucOwnershipInitial.xaml
    /// </summary>
    public partial class ucOwnershipInitial : UserControl
    {
        public ucOwnershipInitial()
        {
            InitializeComponent();
        }
    }
}
