namespace PRIVARA.Controls
{
    public partial class UcBottomHoleLong
    {
        /// <summary>
        /// Field control for bottom hole longitude; all content is supplied by the XAML and its
        /// FormBuilderClass base.
        /// </summary>
        public UcBottomHoleLong()
        {
            InitializeComponent();
        }
    }
}
