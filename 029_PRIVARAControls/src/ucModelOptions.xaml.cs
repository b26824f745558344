/*
 * Model options control whose code-behind only loads its XAML in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Design;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for ucModelOptions.xaml
    /// </summary>
    public partial class ucModelOptions : UserControl
    {
        public ucModelOptions()
        {
            InitializeComponent();
        }
    }
}
