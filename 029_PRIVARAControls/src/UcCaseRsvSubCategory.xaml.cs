/*
 * Reserves subcategory panel that implements the form-builder interfaces itself instead of
 * deriving from FormBuilderClass. It binds to the current case, sets the fiscal qualifier type to
 * reserves, and passes the interface Template through to its own.
 */
using System.ComponentModel;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls {
  public partial class UcCaseRsvSubCategory : UserControl, IFormBuilderComponent, IDisposableComponent, IPhdComponent {
    public UcCaseRsvSubCategory() {
      this.InitializeComponent();
      if (DesignerProperties.GetIsInDesignMode(this))
        return;
      DataContext = CurrentCaseCl.Instance;
      // Same reserves qualifier type as the classifications panel.
      SetValue(FiscalFormEx.QualifierTypeIdProperty, (int)CorpQualifierTypeEnum.HasReserves);
    }
    #region IFormBuilderComponent Members

    ControlTemplate IFormBuilderComponent.Template {
      get {
        return Template;
      }
      set {
        Template = value;
      }
    }
    #endregion
    #region IDisposableComponent Members

    /// <summary>
    /// Releases nothing, and DataContext stays set, unlike in the panels that clear it on dispose.
    /// </summary>
    public void Dispose() {

    }

    #endregion
    #region IClientAction Members
    public void OnFormDeactivated() {
    }
    #endregion
  }
}
