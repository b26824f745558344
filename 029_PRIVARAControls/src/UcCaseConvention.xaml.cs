using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcCaseConvention.xaml
    /// </summary>
    public partial class UcCaseConvention : FormBuilderClass
    {
        public UcCaseConvention()
        {
            InitializeComponent();
            // Returns before binding in design mode, so the designer never reaches
            // CurrentCaseCl.Instance.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) return; //don't initialize in the designer
            this.DataContext = CurrentCaseCl.Instance;
        }

        public override void Dispose()
        {
            this.DataContext = null;
        }
    }
}
