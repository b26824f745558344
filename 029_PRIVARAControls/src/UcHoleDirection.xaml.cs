/*
 * Code-behind for UcHoleDirection; its constructor only calls InitializeComponent, so the
 * control's content and behaviour come from its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;
using PRIVARA.Constants;
using Infragistics.Windows.Editors.Events;
using PRIVARA.PhdSql.Tables;
using PRIVARA.UiCore;

namespace PRIVARA.Controls
{
    public partial class UcHoleDirection
    {
        public UcHoleDirection()
        {
            InitializeComponent();
        }
    }
}
