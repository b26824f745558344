/*
 * Exposes three integer dependency properties, StreamType, CaseId and QualifierId, and routes each
 * change to its own protected virtual hook. The hooks are empty here, so derived controls can
 * override them. They are reached through DependencyPropertyDescriptor value-changed
 * subscriptions, not property metadata callbacks. The constructor subscribes all three, Loaded
 * drops and re-adds them, and Unloaded drops them, so the subscriptions exist only after
 * construction or loading and until the next unload.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls
{
  public partial class QualifiedControl : UserControl
  {
    /// <summary>
    /// Registered without PropertyMetadata, so each value starts at default(int), which is 0, and
    /// has no change callback of its own; the DefaultValue attributes below only inform designers
    /// and serializers.
    /// </summary>
    public static readonly DependencyProperty StreamTypeProperty = DependencyProperty.Register(nameof (StreamType), typeof (int), typeof (QualifiedControl));
    public static readonly DependencyProperty CaseIdProperty = DependencyProperty.Register(nameof (CaseId), typeof (int), typeof (QualifiedControl));
    public static readonly DependencyProperty QualifierIdProperty = DependencyProperty.Register(nameof (QualifierId), typeof (int), typeof (QualifiedControl));

    [Description("The Stream Type edited in this control .")]
    [Category("Qualifier Data")]
    [DefaultValue(1)]
    public int StreamType
    {
      get => (int) this.GetValue(QualifiedControl.StreamTypeProperty);
      set => this.SetValue(QualifiedControl.StreamTypeProperty, value);
    }

    /// <summary>
    /// Empty hook that the descriptor subscription calls whenever StreamType changes, with this
    /// control as sender.
    /// </summary>
    protected virtual void OnStreamTypeChanged(object sender, EventArgs e)
    {
    }

    private void RegisterStreamTypeChangeNotification()
    {
      // AddValueChanged holds a strong reference to this control, so the subscription is removed
      // when the control is unloaded and restored when it is loaded again.
      DependencyPropertyDescriptor.FromProperty(QualifiedControl.StreamTypeProperty, typeof (QualifiedControl)).AddValueChanged(this, new EventHandler(this.OnStreamTypeChanged));
    }

    [Category("Qualifier Data")]
    [DefaultValue(1)]
    [Description("The CaseID of the data edited in this control .")]
    public int CaseId
    {
      get => (int) this.GetValue(QualifiedControl.CaseIdProperty);
      set => this.SetValue(QualifiedControl.CaseIdProperty, value);
    }

    protected virtual void OnCaseIdChanged(object sender, EventArgs e)
    {
    }

    private void RegisterCaseIdChangeNotification()
    {
      DependencyPropertyDescriptor.FromProperty(QualifiedControl.CaseIdProperty, typeof (QualifiedControl)).AddValueChanged(this, new EventHandler(this.OnCaseIdChanged));
    }

    [Description("The QualifierId of the data edited in this control .")]
    [Category("Qualifier Data")]
    [DefaultValue(1)]
    public int QualifierId
    {
      get => (int) this.GetValue(QualifiedControl.QualifierIdProperty);
      set => this.SetValue(QualifiedControl.QualifierIdProperty, value);
    }

    protected virtual void OnQualifierIdChanged(object sender, EventArgs e)
    {
    }

    private void RegisterQualifierIdChangeNotification()
    {
      DependencyPropertyDescriptor.FromProperty(QualifiedControl.QualifierIdProperty, typeof (QualifiedControl)).AddValueChanged(this, new EventHandler(this.OnQualifierIdChanged));
    }

    public QualifiedControl()
    {
      this.InitializeComponent();
      this.RegisterStreamTypeChangeNotification();
      this.RegisterCaseIdChangeNotification();
      this.RegisterQualifierIdChangeNotification();
      // Loaded can follow the constructor's subscriptions or an earlier Unloaded, and can fire
      // more than once, so it removes before adding; without the removal the first load would
      // leave each hook subscribed twice and run it twice per change.
      this.Loaded += (s, e) =>
      {
        this.UnregisterChangeNotifications();
        this.RegisterStreamTypeChangeNotification();
        this.RegisterCaseIdChangeNotification();
        this.RegisterQualifierIdChangeNotification();
      };
      this.Unloaded += (s, e) => this.UnregisterChangeNotifications();
    }

    private void UnregisterChangeNotifications()
    {
      // A freshly created delegate still removes the right handler because delegates compare equal
      // when their target and method match, so this matches what the Register methods added.
      DependencyPropertyDescriptor.FromProperty(QualifiedControl.StreamTypeProperty, typeof (QualifiedControl)).RemoveValueChanged(this, new EventHandler(this.OnStreamTypeChanged));
      DependencyPropertyDescriptor.FromProperty(QualifiedControl.CaseIdProperty, typeof (QualifiedControl)).RemoveValueChanged(this, new EventHandler(this.OnCaseIdChanged));
      DependencyPropertyDescriptor.FromProperty(QualifiedControl.QualifierIdProperty, typeof (QualifiedControl)).RemoveValueChanged(this, new EventHandler(this.OnQualifierIdChanged));
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      int streamType = this.StreamType;
    }
  }
}
