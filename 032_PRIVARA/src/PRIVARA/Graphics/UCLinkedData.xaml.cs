namespace PRIVARA.Graphics
{
    /// <summary>
    /// Linked data tab of the graph properties dialog.
    /// </summary>
    public partial class UCLinkedData
    {
        public UCLinkedData()
        {
            InitializeComponent();
            DataContext = LinkedDataViewModel.Instance;
        }

        public void Dispose()
        {
            DataContext = null;
        }
    }
}
