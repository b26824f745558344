/*
 * Code-behind for UcGroundElevation; its constructor only calls InitializeComponent, so the
 * control's content and behaviour come from its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.GlobalEditor;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;
using PRIVARA.Constants;
using Infragistics.Windows.Editors.Events;
using PRIVARA.PhdSql.Tables;
using PRIVARA.UiCore;

namespace PRIVARA.Controls
{
    public partial class UcGroundElevation
    {
        public UcGroundElevation()
        {
            InitializeComponent();
        }
    }
}
