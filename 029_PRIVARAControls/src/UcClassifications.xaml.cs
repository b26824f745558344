using System.ComponentModel;
using System.Windows.Controls;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls {
  
  public partial class UcClassifications : FormBuilderClass {
    public UcClassifications() {
      
      this.InitializeComponent();
      if (DesignerProperties.GetIsInDesignMode(this))
        return;
      this.DataContext = CurrentCaseCl.Instance;
      // Fixes the qualifier type to the obligor entity so the attached FiscalFormEx logic offers
      // obligor classifications.
      SetValue(FiscalFormEx.QualifierTypeIdProperty, (int) PRIVARA.PhdSql.Tables.Qualifiers.EntityType.Obligor);
    }
    public override void Dispose() {
      DataContext = null;
    }
  }
}
