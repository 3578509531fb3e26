// Stand-in for WebApiContrib.IoC.Mef (not the real library): a Web API dependency resolver over a
// System.Composition container.
namespace WebApiContrib.IoC.Mef
{
    using System;
    using System.Collections.Generic;
    using System.Composition;
    using System.Web.Http.Dependencies;

    public class MefDependencyResolver : IDependencyResolver
    {
        private readonly CompositionContext _container;

        public MefDependencyResolver(CompositionContext container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public IDependencyScope BeginScope() => this;

        public object GetService(Type serviceType)
        {
            return _container.TryGetExport(serviceType, out var export) ? export : null;
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            return _container.GetExports(serviceType);
        }

        public void Dispose()
        {
        }
    }
}
