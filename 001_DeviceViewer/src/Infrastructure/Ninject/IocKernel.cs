/*
 * Static wrapper around a single Ninject kernel that is also set up as the dependency resolver for
 * Splat and ReactiveUI.
 */
using Ninject;
using Ninject.Parameters;
using ReactiveUI;
using Splat;
using Splat.Ninject;

namespace DeviceViewer.Infrastructure.Ninject
{
	public static class IocKernel
	{
		private static StandardKernel _kernel;

		public static T Get<T>(params IParameter[] parm)
		{
			return _kernel.Get<T>(parm);
		}

		public static void Bind<T>(T element)
        {
            // Each later Get<T> returns this same instance.
            _kernel.Bind<T>().ToMethod(o=>element);
        }

		public static void Initialize(params global::Ninject.Modules.INinjectModule[] modules)
		{
            // Calls after the first are ignored, along with their modules. Splat and ReactiveUI
            // are registered before the kernel replaces the resolver.
            if (_kernel == null)
            {
                Splat.ServiceLocationInitialization.InitializeSplat(Splat.Locator.CurrentMutable);
                ReactiveUI.DependencyResolverMixins.InitializeReactiveUI(Locator.CurrentMutable);

                _kernel = new StandardKernel(modules);
                _kernel.UseNinjectDependencyResolver();
            }
		}
	}
}
