using System.ComponentModel;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls {
  
  public partial class UcClassifications : FormBuilderClass {
    public UcClassifications() {
      
      this.InitializeComponent();
      if (DesignerProperties.GetIsInDesignMode(this))
        return;
      this.DataContext = CurrentCaseCl.Instance;
      // Fixes the qualifier type to reserves, like the category and subcategory panels.
      SetValue(FiscalFormEx.QualifierTypeIdProperty, (int) CorpQualifierTypeEnum.HasReserves);
    }
    public override void Dispose() {
      DataContext = null;
    }
  }
}
