// Stands in for the Blend SDK System.Windows.Interactivity library: triggers, actions and Interaction.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace System.Windows.Interactivity
{
    public abstract class TriggerAction : AttachedObjectBase
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(TriggerAction), new FrameworkPropertyMetadata(true));

        internal TriggerAction(Type associatedObjectTypeConstraint) : base(associatedObjectTypeConstraint) { }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        internal void CallInvoke(object parameter)
        {
            if (IsEnabled)
                Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction() : base(typeof(T)) { }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        internal TriggerActionCollection() { }

        protected override void OnAttached()
        {
            foreach (TriggerAction action in this)
                action.Attach(AssociatedObject);
        }

        protected override void OnDetaching()
        {
            foreach (TriggerAction action in this)
                action.Detach();
        }

        /// <summary>
        /// Unlike the Blend SDK, which marks each added action as hosted and throws an
        /// InvalidOperationException if that action is already hosted by another trigger, this stub
        /// keeps no hosted flag. It only attaches the action when the collection is already
        /// attached.
        /// </summary>
        internal override void ItemAdded(TriggerAction item)
        {
            if (AssociatedObject != null)
                item.Attach(AssociatedObject);
        }

        internal override void ItemRemoved(TriggerAction item)
        {
            if (((IAttachedObject)item).AssociatedObject != null)
                item.Detach();
        }

        protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
    }

    [System.Windows.Markup.ContentProperty("Actions")]
    public abstract class TriggerBase : AttachedObjectBase
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        internal TriggerBase(Type associatedObjectTypeConstraint) : base(associatedObjectTypeConstraint)
        {
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

        /// <summary>
        /// Unlike the Blend SDK, where InvokeActions first raises the cancellable PreviewInvoke
        /// event and skips every action if a handler cancels, this stub has no PreviewInvoke event.
        /// It always passes the parameter to each action's CallInvoke, which still honours
        /// IsEnabled.
        /// </summary>
        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions)
                action.CallInvoke(parameter);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            Actions.Attach(AssociatedObject);
        }

        protected override void OnDetaching()
        {
            Actions.Detach();
            base.OnDetaching();
        }
    }

    public abstract class TriggerBase<T> : TriggerBase where T : DependencyObject
    {
        protected TriggerBase() : base(typeof(T)) { }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        internal TriggerCollection() { }

        protected override void OnAttached()
        {
            foreach (TriggerBase trigger in this)
                trigger.Attach(AssociatedObject);
        }

        protected override void OnDetaching()
        {
            foreach (TriggerBase trigger in this)
                trigger.Detach();
        }

        internal override void ItemAdded(TriggerBase item)
        {
            if (AssociatedObject != null)
                item.Attach(AssociatedObject);
        }

        internal override void ItemRemoved(TriggerBase item)
        {
            if (((IAttachedObject)item).AssociatedObject != null)
                item.Detach();
        }

        protected override Freezable CreateInstanceCore() => new TriggerCollection();
    }

    /// <summary>Fires its actions when the named event of the attached element (or SourceObject) is raised.</summary>
    public class EventTrigger : TriggerBase<DependencyObject>
    {
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(EventTrigger), new FrameworkPropertyMetadata("Loaded", OnEventNameChanged));

        public static readonly DependencyProperty SourceObjectProperty =
            DependencyProperty.Register("SourceObject", typeof(object), typeof(EventTrigger), new PropertyMetadata(OnSourceObjectChanged));

        private object source;
        private Delegate handler;

        public EventTrigger() { }

        public EventTrigger(string eventName)
        {
            EventName = eventName;
        }

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public object SourceObject
        {
            get => GetValue(SourceObjectProperty);
            set => SetValue(SourceObjectProperty, value);
        }

        protected virtual void OnEvent(EventArgs eventArgs) => InvokeActions(eventArgs);

        protected override void OnAttached()
        {
            base.OnAttached();
            Hook(SourceObject ?? AssociatedObject);
        }

        protected override void OnDetaching()
        {
            Unhook();
            base.OnDetaching();
        }

        private static void OnEventNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((EventTrigger)d).Rehook();

        private static void OnSourceObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((EventTrigger)d).Rehook();

        private void Rehook()
        {
            if (AssociatedObject == null)
                return;
            Unhook();
            Hook(SourceObject ?? AssociatedObject);
        }

        private void Hook(object target)
        {
            if (target == null || string.IsNullOrEmpty(EventName))
                return;
            EventInfo info = target.GetType().GetEvent(EventName);
            if (info == null)
                throw new ArgumentException("Event '" + EventName + "' was not found on " + target.GetType().Name + ".");
            MethodInfo method = typeof(EventTrigger).GetMethod(nameof(OnEventRaised), BindingFlags.NonPublic | BindingFlags.Instance);
            handler = Delegate.CreateDelegate(info.EventHandlerType, this, method);
            info.AddEventHandler(target, handler);
            source = target;
        }

        private void Unhook()
        {
            if (source == null || handler == null)
                return;
            source.GetType().GetEvent(EventName)?.RemoveEventHandler(source, handler);
            source = null;
            handler = null;
        }

        private void OnEventRaised(object sender, EventArgs eventArgs) => OnEvent(eventArgs);
    }

    /// <summary>Runs a command when its trigger fires.</summary>
    public sealed class InvokeCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction), null);

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandAction), null);

        public string CommandName { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            if (AssociatedObject == null)
                return;
            ICommand command = Command;
            if (command == null && !string.IsNullOrEmpty(CommandName))
                command = AssociatedObject.GetType().GetProperty(CommandName)?.GetValue(AssociatedObject) as ICommand;
            if (command != null && command.CanExecute(CommandParameter))
                command.Execute(CommandParameter);
        }
    }

    /// <summary>Attached properties that hold the behaviours and triggers of an element.</summary>
    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new FrameworkPropertyMetadata(OnCollectionChanged));

        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(OnCollectionChanged));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static void OnCollectionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (args.OldValue == args.NewValue)
                return;
            if (args.OldValue is IAttachedObject oldCollection && oldCollection.AssociatedObject != null)
                oldCollection.Detach();
            if (args.NewValue is IAttachedObject newCollection && obj != null)
            {
                if (newCollection.AssociatedObject != null)
                    throw new InvalidOperationException("The collection is already attached to another element.");
                newCollection.Attach(obj);
            }
        }
    }
}
