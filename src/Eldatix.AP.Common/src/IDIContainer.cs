/*
 * Dependency-injection container contract: resolving by type and optional name, passing extra
 * parameters as name–value pairs, registering instances, types and singletons, and creating child
 * containers.
 */
namespace Eldatix.AP.Common
{
    using System;

    /// <summary>
    /// Inversion of Control interface.
    /// </summary>
    public interface IDIContainer : IDisposable
    {
        T Resolve<T>(string name = null);

        T ResolveWithParams<T>(string name = null, params Tuple<string, object>[] parameters);

        IDIContainer RegisterInstance<T>(T instance);
        IDIContainer CreateChildContainer();

        T RegisterAsSingleton<T>(string name = null);

        bool IsRegistered<T>();

        void RegisterType<TFrom, TTo>();
    }
}
