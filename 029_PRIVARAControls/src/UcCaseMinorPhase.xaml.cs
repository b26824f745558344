/*
 * Minor-phase panel that binds to the shared current-case instance at runtime, skips that in the
 * designer, and clears it on dispose.
 */
using System.ComponentModel;
using System.Windows.Controls;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls {
  
  public partial class UcCaseMinorPhase : FormBuilderClass  {
    public UcCaseMinorPhase() {

      this.InitializeComponent();
      if (DesignerProperties.GetIsInDesignMode(this))
        return;
      this.DataContext = CurrentCaseCl.Instance;
    }
    

    public override void Dispose() {
      DataContext = null;
    }
  }
}
