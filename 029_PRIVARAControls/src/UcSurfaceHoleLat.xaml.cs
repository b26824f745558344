/*
 * Code-behind for the UcSurfaceHoleLat control; its constructor only calls InitializeComponent, so
 * the control's content and behaviour come from its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.GlobalEditor;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;
using PRIVARA.Constants;
using Infragistics.Windows.Editors.Events;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.Controls
{
    public partial class UcSurfaceHoleLat
    {
        public UcSurfaceHoleLat()
        {
            InitializeComponent();
        }
    }
}
