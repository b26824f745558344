// Stands in for the Blend SDK System.Windows.Interactivity library: behaviours and their collections.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]
[assembly: XmlnsPrefix("http://schemas.microsoft.com/expression/2010/interactivity", "i")]

namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }
        void Attach(DependencyObject dependencyObject);
        void Detach();
    }

    /// <summary>An object attached to one element at a time.</summary>
    public abstract class AttachedObjectBase : Animatable, IAttachedObject
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal AttachedObjectBase(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        protected virtual Type AssociatedType => associatedType;

        protected DependencyObject AssociatedObject
        {
            get { ReadPreamble(); return associatedObject; }
        }

        DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

        internal event EventHandler AssociatedObjectChanged;

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObject)
                return;
            if (AssociatedObject != null)
                throw new InvalidOperationException(GetType().Name + " is already attached to another element.");
            if (dependencyObject != null && !AssociatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException(GetType().Name + " cannot be attached to " + dependencyObject.GetType().Name + ".");
            WritePreamble();
            associatedObject = dependencyObject;
            WritePostscript();
            AssociatedObjectChanged?.Invoke(this, EventArgs.Empty);
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            WritePreamble();
            associatedObject = null;
            WritePostscript();
            AssociatedObjectChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public abstract class Behavior : AttachedObjectBase
    {
        internal Behavior(Type associatedType) : base(associatedType) { }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T)) { }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>A collection whose items follow the element the collection is attached to.</summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject where T : DependencyObject, IAttachedObject
    {
        private readonly List<T> snapshot = new List<T>();
        private DependencyObject associatedObject;

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        protected DependencyObject AssociatedObject
        {
            get { ReadPreamble(); return associatedObject; }
        }

        DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

        internal abstract void ItemAdded(T item);

        internal abstract void ItemRemoved(T item);

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObject)
                return;
            if (AssociatedObject != null)
                throw new InvalidOperationException("The collection is already attached to another element.");
            WritePreamble();
            associatedObject = dependencyObject;
            WritePostscript();
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            WritePreamble();
            associatedObject = null;
            WritePostscript();
        }

        /// <summary>
        /// Unlike the Blend SDK, whose collections throw an InvalidOperationException when the same
        /// instance is added twice, this stub has no duplicate check. A repeated item is handed to
        /// ItemAdded again and recorded twice in snapshot.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (T item in snapshot)
                    ItemRemoved(item);
                snapshot.Clear();
                foreach (T item in this)
                {
                    ItemAdded(item);
                    snapshot.Add(item);
                }
                return;
            }
            if (e.OldItems != null)
                foreach (T item in e.OldItems)
                {
                    ItemRemoved(item);
                    snapshot.Remove(item);
                }
            if (e.NewItems != null)
                foreach (T item in e.NewItems)
                {
                    ItemAdded(item);
                    snapshot.Add(item);
                }
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        internal BehaviorCollection() { }

        protected override void OnAttached()
        {
            foreach (Behavior behavior in this)
                behavior.Attach(AssociatedObject);
        }

        protected override void OnDetaching()
        {
            foreach (Behavior behavior in this)
                behavior.Detach();
        }

        internal override void ItemAdded(Behavior item)
        {
            if (AssociatedObject != null)
                item.Attach(AssociatedObject);
        }

        internal override void ItemRemoved(Behavior item)
        {
            if (((IAttachedObject)item).AssociatedObject != null)
                item.Detach();
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }
}
