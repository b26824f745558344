/*
 * Loads the StaticVariables control for the template in ModelTemplateId, both at attach time and
 * on every later change, as long as the id is positive.
 */
using System.Windows;
using System.Windows.Interactivity;

using PRIVARA.Controls.Windows.Surface;

namespace PRIVARA.Controls.Behaviors {
  public class StaticVariableListBehavior : Behavior<StaticVariables> {
    /// <summary>
    /// The default is 0, which loads nothing.
    /// </summary>
    public static DependencyProperty ModelTemplateIdProperty = DependencyProperty.Register("ModelTemplateId", typeof(int), typeof(StaticVariableListBehavior), new PropertyMetadata(OnTemplateIdChanged));

    public int ModelTemplateId {
      get { return (int)GetValue(ModelTemplateIdProperty); }
      set { SetValue(ModelTemplateIdProperty, value); }
    }

    protected override void OnAttached() {
      base.OnAttached();
      if (AssociatedObject == null) {
        return;
      }
      // An id set before attaching is skipped by the change callback, which finds no
      // AssociatedObject, so it is loaded here. For example, 12 set in markup leads to Load(12) on
      // attach.
      if (ModelTemplateId > 0) {
        AssociatedObject.Load(ModelTemplateId);
      }
    }

    protected static void OnTemplateIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      // Changing to 0 or a negative id returns without loading or clearing the control.
      if (!(d is StaticVariableListBehavior behavior) || behavior.AssociatedObject == null || behavior.ModelTemplateId <= 0) {
        return;
      }
      behavior.AssociatedObject.Load(behavior.ModelTemplateId);
    }
  }
}
