using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace PRIVARA.Core
{
    /// <summary>
    /// Base of the notifying objects: raises PropertyChanged and holds the values that
    /// GetValue/SetValue keep per property name.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : Caliburn.Micro.PropertyChangedBase
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>
        /// Every notification of this class goes through here, so a derived class that keeps its
        /// own event overrides this one method.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(GetPropertyName(property));
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(GetPropertyName(property));
        }

        protected T GetValue<T>(Expression<Func<T>> property)
        {
            object value;
            return _values.TryGetValue(GetPropertyName(property), out value) && value is T ? (T)value : default(T);
        }

        /// <summary>
        /// Stores the value and notifies only when it differs from the one held; the callback runs
        /// after the notification.
        /// </summary>
        protected void SetValue<T>(Expression<Func<T>> property, T value, Action onChanged = null)
        {
            string name = GetPropertyName(property);
            object old;
            if (_values.TryGetValue(name, out old) && Equals(old, value)) return;
            _values[name] = value;
            OnPropertyChanged(name);
            onChanged?.Invoke();
        }

        protected static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            Expression body = property.Body;
            if (body is UnaryExpression unary) body = unary.Operand;
            return (body as MemberExpression)?.Member.Name;
        }
    }
}
