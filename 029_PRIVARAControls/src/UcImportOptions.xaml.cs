using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// The import options dialog's view: one choice per data type, with only the options the type
    /// allows enabled.
    /// </summary>
    public partial class UcImportOptions : UserControl
    {
        public UcImportOptions()
        {
            InitializeComponent();
        }
    }
}
