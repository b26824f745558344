/*
 * Lets behaviors and triggers be supplied as lists through attached properties. Whenever a
 * property value changes, each list entry is appended to the element's Interaction behaviors or
 * triggers. Entries already attached to another element are cloned first, so one list instance can
 * serve many elements. Nothing is removed when the value changes or becomes null, so earlier
 * entries stay attached.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using TriggerAction = System.Windows.Interactivity.TriggerAction;
using TriggerBase = System.Windows.Interactivity.TriggerBase;

namespace PRIVARA.Behaviors
{
    public static class ExpressionTriggerBehaviorAttacher
    {
        /// <summary>
        /// The default is null. The callback runs only when the value changes, so assigning the
        /// same list instance again adds nothing.
        /// </summary>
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
            // Entries are appended, so behaviors from an earlier list value remain in the
            // collection alongside the new ones.
            BehaviorCollection bc = Interaction.GetBehaviors(d);
            var lNewBehaviors = e.NewValue as BehaviorsList;
            if (lNewBehaviors != null)
            {
                foreach (Behavior b in lNewBehaviors)
                {
                    // The same Behavior instance cannot be attached to two elements, so later
                    // elements sharing a style's list get a copy (Clone keeps only dependency
                    // property values).
                    bc.Add(((IAttachedObject)b).AssociatedObject == null ? b : (Behavior)b.Clone());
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
                    // The first element to receive a trigger uses the original instance. Later
                    // elements get a clone, because by then AssociatedObject is set.
                    var trigger = t;
                    if (((IAttachedObject)t).AssociatedObject != null)
                    {
                        // Clone skips the read-only Actions, so the actions are copied as well.
                        trigger = (TriggerBase)t.Clone();
                        foreach (TriggerAction a in t.Actions)
                            trigger.Actions.Add((TriggerAction)a.Clone());
                    }
                    tc.Add(trigger);
                }
            }
        }
    }

    /// <summary>
    /// This non-generic subclass gives XAML a concrete type to create for the attached property
    /// value.
    /// </summary>
    public class BehaviorsList : List<Behavior>
    {
    }

    public class TriggersList : List<TriggerBase>
    {
    }
}
