/*
 * Base user control for form-builder panels. It exposes a ShowLabel flag, true by default, and a
 * ComboBoxStyle property whose default comes from application resources. It forwards the
 * interface's Template to the control's own Template and gives subclasses virtual no-op
 * deactivation and disposal hooks. Subclasses can attach OnScenarioValueUpdated to binding source
 * updates so that edits flag the case's scenario row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PRIVARA.Common;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls {
  public class FormBuilderClass : UserControl, IFormBuilderComponent, IDisposableComponent, IPhdComponent {
    #region Constructor
    public FormBuilderClass() {
      
    }

    #endregion

    public static readonly DependencyProperty ShowLabelProperty = DependencyProperty.Register("ShowLabel", typeof(Boolean), typeof(FormBuilderClass), new UIPropertyMetadata(true));

  
    public Boolean ShowLabel {
      get {
        return (Boolean)GetValue(ShowLabelProperty);
      }
      set {
        SetValue(ShowLabelProperty, value);
      }
    }
    /// <summary>
    /// Looked up once, when the type is initialized. Without a running Application, or when the
    /// resource is missing or is not a Style, the value is null, and that null becomes
    /// ComboBoxStyleProperty's default.
    /// </summary>
    public static Style DefaultComboBoxStyle = Application.Current != null ? Application.Current.TryFindResource("MainComboBoxStyle") as Style : null;
    public static readonly DependencyProperty ComboBoxStyleProperty = DependencyProperty.Register("ComboBoxStyle", typeof(Style), typeof(FormBuilderClass), new UIPropertyMetadata(DefaultComboBoxStyle));
    public Style ComboBoxStyle {
      get {
        return (Style)GetValue(ComboBoxStyleProperty);
      }
      set {
        SetValue(ComboBoxStyleProperty, value);
      }
    }

    /// <summary>
    /// For boxes bound straight to the current case's scenario row (NotifyOnSourceUpdated): an
    /// edit marks the row and the case changed, so the next save writes the row.
    /// </summary>
    protected void OnScenarioValueUpdated(object sender, DataTransferEventArgs e) {
      var scenario = CurrentCaseCl.Instance.CaseScenarioStruc;
      // With no scenario row loaded there is nothing to flag, so the edit is dropped without
      // notifying the case.
      if (scenario == null) return;
      scenario.Status = RecordStatus.Change;
      CurrentCaseCl.Instance.ListChanged(sender, null);
    }

    #region IFormBuilderComponent Members

    /// <summary>
    /// Explicit implementation, so callers using the interface set the same Template that WPF
    /// renders.
    /// </summary>
    ControlTemplate IFormBuilderComponent.Template {
      get {
        return Template;
      }
      set {
        Template = value;
      }
    }

    public virtual void OnFormDeactivated() { }

    public virtual void Dispose() { }

    #endregion
  }
}
