using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using TriggerBase = System.Windows.Interactivity.TriggerBase;

namespace PRIVARA.Behaviors
{
    /// <summary>
    /// Lets styles, which cannot set Interaction.Behaviors directly, add behaviours and triggers
    /// through attached properties.
    /// </summary>
    public static class ExpressionTriggerBehaviorAttacher
    {
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached("Behaviors", typeof(BehaviorsList), typeof(ExpressionTriggerBehaviorAttacher), new UIPropertyMetadata(null, OnPropertyBehaviorsChanged));
        public static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached("Triggers", typeof(TriggersList), typeof(ExpressionTriggerBehaviorAttacher), new UIPropertyMetadata(null, OnPropertyTriggersChanged));
        
        private const string BEHAVIORS_PROPERTY_NAME = "Behaviors";
        private const string TRIGGERS_PROPERTY_NAME = "Triggers";

        public static BehaviorsList GetBehaviors(DependencyObject obj)
        {
            return (BehaviorsList)obj.GetValue(BehaviorsProperty);
        }

        public static void SetBehaviors(DependencyObject obj, BehaviorsList value)
        {
            obj.SetValue(BehaviorsProperty, value);
        }

        public static TriggersList GetTriggers(DependencyObject obj)
        {
            return (TriggersList)obj.GetValue(TriggersProperty);
        }

        public static void SetTriggers(DependencyObject obj,TriggersList value)
        {
            obj.SetValue(TriggersProperty, value);
        }

        private static void OnPropertyBehaviorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Items are added to the existing collections; earlier items are kept and nothing is
            // removed when the value changes or is cleared.
            BehaviorCollection bc = Interaction.GetBehaviors(d);
            var lNewBehaviors = e.NewValue as BehaviorsList;
            if (lNewBehaviors != null)
            {
                foreach (Behavior b in lNewBehaviors)
                {
                    // The same Behavior instance cannot be attached to two elements, so a list
                    // shared by a style used on several elements fails on the second.
                    bc.Add(b);
                }
            }
        }

        private static void OnPropertyTriggersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tc = Interaction.GetTriggers(d);
            var lNewTriggers = e.NewValue as TriggersList;
            if (lNewTriggers != null)
            {
                foreach (TriggerBase t in lNewTriggers)
                {
                    tc.Add(t);
                }
            }
        }
    }

    public class BehaviorsList : List<Behavior>
    {
    }

    public class TriggersList : List<TriggerBase>
    {
    }
}
