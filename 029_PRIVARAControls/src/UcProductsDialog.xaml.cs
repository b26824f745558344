using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// The new product dialog's view: the product's label and type.
    /// </summary>
    public partial class UcProductsDialog : UserControl
    {
        public UcProductsDialog()
        {
            InitializeComponent();
        }
    }
}
