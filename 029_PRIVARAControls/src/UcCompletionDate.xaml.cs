/*
 * Code-behind for UcCompletionDate, whose constructor just calls InitializeComponent to build the
 * content declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    public partial class UcCompletionDate
    {
        public UcCompletionDate()
        {
            InitializeComponent();
        }
    }
}
