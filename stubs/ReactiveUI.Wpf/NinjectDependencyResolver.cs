// Stand-in for Splat.Ninject: it lets 001_DeviceViewer compile where the real package is not served
// (Linux). UseNinjectDependencyResolver makes a Ninject kernel Splat's dependency resolver through
// the small resolver below; on Windows the viewer uses the real package.

using System;
using System.Collections.Generic;
using System.Linq;
using Ninject;
using Ninject.Planning.Bindings;

namespace Splat.Ninject
{
    public static class SplatNinjectExtensions
    {
        /// <summary>
        /// Registers the kernel as Splat's resolver (Locator.Current / Locator.CurrentMutable).
        /// </summary>
        public static void UseNinjectDependencyResolver(this IKernel kernel)
        {
            Locator.SetLocator(new NinjectDependencyResolver(kernel));
        }
    }

    /// <summary>
    /// Splat resolver over a Ninject kernel. A Splat contract is a Ninject binding name, no contract
    /// is an unnamed binding; as in Splat, GetService returns the last registration. The kernel stays
    /// with its owner: Dispose does not dispose it.
    /// </summary>
    public class NinjectDependencyResolver : IDependencyResolver
    {
        private readonly IKernel _kernel;
        private readonly List<(Type Type, string Contract, Action<IDisposable> Callback)> _callbacks =
            new List<(Type, string, Action<IDisposable>)>();

        public NinjectDependencyResolver(IKernel kernel)
        {
            _kernel = kernel ?? throw new ArgumentNullException(nameof(kernel));
        }

        public object GetService(Type serviceType, string contract = null)
        {
            var binding = GetBindings(serviceType, contract).LastOrDefault();
            if (binding == null)
            {
                return null;
            }

            return _kernel.Get(serviceType ?? typeof(NullServiceType), m => m == binding.Metadata);
        }

        public IEnumerable<object> GetServices(Type serviceType, string contract = null)
        {
            if (!GetBindings(serviceType, contract).Any())
            {
                return Enumerable.Empty<object>();
            }

            return _kernel.GetAll(serviceType ?? typeof(NullServiceType), m => IsContract(m.Name, contract)).ToList();
        }

        public bool HasRegistration(Type serviceType, string contract = null)
        {
            return GetBindings(serviceType, contract).Any();
        }

        public void Register(Func<object> factory, Type serviceType, string contract = null)
        {
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            var type = serviceType ?? typeof(NullServiceType);
            var binding = _kernel.Bind(type).ToMethod(_ => factory());
            if (!string.IsNullOrEmpty(contract))
            {
                binding.Named(contract);
            }

            foreach (var entry in _callbacks.Where(c => c.Type == type && c.Contract == (contract ?? string.Empty)).ToList())
            {
                entry.Callback(new ActionDisposable(() => _callbacks.Remove(entry)));
            }
        }

        public void UnregisterCurrent(Type serviceType, string contract = null)
        {
            var binding = GetBindings(serviceType, contract).LastOrDefault();
            if (binding != null)
            {
                _kernel.RemoveBinding(binding);
            }
        }

        public void UnregisterAll(Type serviceType, string contract = null)
        {
            foreach (var binding in GetBindings(serviceType, contract).ToList())
            {
                _kernel.RemoveBinding(binding);
            }
        }

        /// <summary>
        /// The callback runs once for each existing registration and then for each new one, until
        /// the disposable it is given is disposed.
        /// </summary>
        public IDisposable ServiceRegistrationCallback(Type serviceType, string contract, Action<IDisposable> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            var entry = (serviceType ?? typeof(NullServiceType), contract ?? string.Empty, callback);
            var disposable = new ActionDisposable(() => _callbacks.Remove(entry));
            _callbacks.Add(entry);
            foreach (var unused in GetBindings(serviceType, contract).ToList())
            {
                callback(disposable);
            }

            return disposable;
        }

        public void Dispose()
        {
            _callbacks.Clear();
        }

        private IEnumerable<IBinding> GetBindings(Type serviceType, string contract)
        {
            return _kernel.GetBindings(serviceType ?? typeof(NullServiceType)).Where(b => IsContract(b.Metadata.Name, contract));
        }

        private static bool IsContract(string name, string contract)
        {
            return string.IsNullOrEmpty(contract) ? string.IsNullOrEmpty(name) : name == contract;
        }

        private sealed class ActionDisposable : IDisposable
        {
            private Action _action;

            public ActionDisposable(Action action)
            {
                _action = action;
            }

            public void Dispose()
            {
                _action?.Invoke();
                _action = null;
            }
        }
    }
}
