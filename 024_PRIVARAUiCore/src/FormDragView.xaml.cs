using System.Windows.Controls;

namespace PRIVARA.UiCore
{
    /// <summary>
    /// Interaction logic for FormDragView.xaml
    /// </summary>
    public partial class FormDragView : UserControl
    {
        /// <summary>
        /// Content of each dropped document. Its DataContext is the dragged record.
        /// </summary>
        public FormDragView()
        {
            InitializeComponent();
        }
    }
}
