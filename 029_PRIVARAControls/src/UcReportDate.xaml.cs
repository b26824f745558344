/*
 * Report-date panel. It binds to the current-case instance, except in design mode, and releases
 * that data context when disposed.
 */
using System.ComponentModel;
using System.Windows.Controls;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
  public partial class UcReportDate : FormBuilderClass
  {
    public UcReportDate()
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
