// Stands in for Ninject's Ninject.Core kernel and module: a module binds a service type to an
// implementation type, and the kernel resolves a service to a new instance of its bound type.
using System;
using System.Collections.Generic;

namespace Ninject.Core
{
    public interface IKernel
    {
        T Get<T>();
    }

    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, Type> _bindings = new Dictionary<Type, Type>();

        public StandardKernel(params StandardModule[] modules)
        {
            foreach (StandardModule module in modules)
            {
                module.Bindings = _bindings;
                module.Load();
            }
        }

        public T Get<T>()
        {
            Type target;
            if (!_bindings.TryGetValue(typeof(T), out target)) target = typeof(T);
            return (T)Activator.CreateInstance(target);
        }
    }

    public abstract class StandardModule
    {
        internal Dictionary<Type, Type> Bindings;

        public abstract void Load();

        protected BindingBuilder<T> Bind<T>()
        {
            return new BindingBuilder<T>(Bindings);
        }
    }

    public class BindingBuilder<T>
    {
        private readonly Dictionary<Type, Type> _bindings;

        internal BindingBuilder(Dictionary<Type, Type> bindings) { _bindings = bindings; }

        public void To<TImplementation>() where TImplementation : T
        {
            _bindings[typeof(T)] = typeof(TImplementation);
        }
    }
}
