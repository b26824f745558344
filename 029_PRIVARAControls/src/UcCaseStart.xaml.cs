/*
 * Case-start panel. At runtime, outside the designer, it takes the shared current case as its data
 * context and drops it on dispose.
 */
using System.ComponentModel;
using System.Windows.Controls;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
  public partial class UcCaseStart : FormBuilderClass
  {
    public UcCaseStart()
    {
      this.InitializeComponent();
      if (DesignerProperties.GetIsInDesignMode(this))
        return;
      this.DataContext = CurrentCaseCl.Instance;
    }

    public override void Dispose()
    {
      DataContext = null;
    }
  }
}
