/*
 * Creates install UI objects from plug-in types that implement one of three versions of the
 * install UI contract, and wraps each in an adapter exposing ILatestInstallUi. For each contract
 * interface, the constructor registers a builder that asks the subclass's CreateInstallUiInstance
 * for an object, casts it to that interface and wraps it in the matching adapter. The order in
 * _installUiTypes decides which version counts as newest. CreateUiInstance uses the builder keyed
 * by the newest interface the type implements. Lookup and creation failures surface as
 * InstallUiException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Manager.Common.Extensions;
using Eldatix.CD.Manager.Applications;

namespace Eldatix.CD.Manager.IInstallUI
{
    public abstract class AbstractInstallUiFactory : IInstallUiFactory
    {
        /// <summary>
        /// Maps a contract interface type to a function that builds the object and wraps it in its
        /// adapter.
        /// </summary>
        private readonly Dictionary<Type, Func<Type, ILatestInstallUi>> _installUiBuilders;
        /// <summary>
        /// Registered interfaces in registration order, oldest first.
        /// </summary>
        private readonly List<Type> _installUiTypes;
        /// <summary>
        /// Subclasses construct the object for the given type; the result must implement the
        /// interface whose builder called this.
        /// </summary>
        protected abstract object CreateInstallUiInstance(Type installUiType);

        protected AbstractInstallUiFactory()
        {
            _installUiBuilders = new Dictionary<Type, Func<Type, ILatestInstallUi>>();
            _installUiTypes = new List<Type>();

            // Registration order is V1, V2, V3; GetInterfaceType tries the interfaces in the
            // reverse order.
            AddInstallUiBuilder<global::Eldatix.CD.Deployment.Contract.IInstallUi>(installUi => new InstallUiV1Adapter(installUi));
            AddInstallUiBuilder<IInstallUiv2>(installUi => new InstallUiV2Adapter(installUi));
            AddInstallUiBuilder<IInstallUiv3>(installUi => new InstallUiV3Adapter(installUi));
        }

        /// <summary>
        /// Explicit implementation, so it is reachable only through an IInstallUiFactory reference.
        /// </summary>
        ILatestInstallUi IInstallUiFactory.CreateUiInstance(Type installUiType)
        {
            var installUiBuilder = FindInstallUiBuilder(installUiType);
            return installUiBuilder(installUiType);
        }

        private Func<Type, ILatestInstallUi> FindInstallUiBuilder(Type installUiType)
        {
            // Use the most derived type from IInstallUi as dictionary key, since
            // GetInterfaces() returns them in no particular order.
            var interfaceType = GetInterfaceType(installUiType);
            // GetInterfaceType can return a base interface found during its search; such a type
            // has no builder unless it was registered itself, and ends at the throw below.
            if (_installUiBuilders.TryGetValue(interfaceType, out var installUiBuilder))
            {
                return installUiBuilder;
            }

            // For most installers implement some specific installer class but don't implement IInstallUi interfaces
            // directly or via inheritance. That's why throwing the exception here.
            throw new InstallUiException(installUiType.FullName ?? "");
        }

        /// <summary>
        /// Tries the registered interfaces newest first and returns the first one the type matches,
        /// directly or through a base interface. For example, a type implementing both the V2 and
        /// V3 interfaces resolves to the V3 one. Throws when nothing matches.
        /// </summary>
        private Type GetInterfaceType(Type implementationType)
        {
            foreach (var latestInterfaceType in _installUiTypes.AsEnumerable().Reverse())
            {
                var interfaceType = FindInterfaceType(implementationType, latestInterfaceType);
                if (interfaceType != null)
                {
                    return interfaceType;
                }
            }

            throw new InstallUiException($"Cannot find IInstallUi interface in {implementationType.FullName}");
        }

        /// <summary>
        /// Returns true as soon as the type equals or is assignable to any registered interface;
        /// the result does not depend on the order in which they are checked.
        /// </summary>
        public bool ImplementsIInstallUi(Type typeToCheck)
        {
            // Reverse list so that the most derived class is checked first.
            foreach (var installUiType in _installUiTypes.AsEnumerable().Reverse().ToList())
            {
                if (typeToCheck == installUiType || installUiType.IsAssignableFrom(typeToCheck))
                {
                    return true;
                }
            }
            return false;
        }

        // Searches interfaces recursively.
        // Returns null if the searched interface is not implemented.
        private static Type FindInterfaceType(Type implementationType, Type interfaceType)
        {
            // Found the interface.
            if (implementationType.Is(interfaceType))
            {
                return interfaceType;
            }

            // Check all base interfaces recursively.
            foreach (var baseType in interfaceType.GetBaseTypes())
            {
                var foundType = FindInterfaceType(implementationType, baseType);
                if (foundType != null)
                {
                    return foundType;
                }
            }

            // Not found.
            return null;
        }

        /// <summary>
        /// Stores the builder under typeof(TInstallUi) and appends that type to the order list.
        /// Dictionary.Add throws if the same interface is registered twice.
        /// </summary>
        private void AddInstallUiBuilder<TInstallUi>(Func<TInstallUi, ILatestInstallUi> installUiWrapperFactory)
        {
            _installUiBuilders.Add(typeof(TInstallUi), type =>
                {
                    var installUi = CreateInstallUiInstance<TInstallUi>(type);
                    return installUiWrapperFactory(installUi);
                });
            _installUiTypes.Add(typeof(TInstallUi));
        }

        /// <summary>
        /// A null type throws ArgumentNullException before the try, so it is not wrapped. Inside
        /// the try, a failing subclass call, a null result or a result of the wrong type all end up
        /// as an InstallUiException titled "Failed to create", with the cast error nested as its
        /// inner exception.
        /// </summary>
        private T CreateInstallUiInstance<T>(Type installUiType)
        {
            if (installUiType == null)
            {
                throw new ArgumentNullException(nameof(installUiType));
            }

            try
            {
                var installUi = CreateInstallUiInstance(installUiType);
                if (installUi is T tValue)
                {
                    return tValue;
                }

                throw new InstallUiException("Cannot cast " + installUiType.FullName + " to T");
            }
            catch (Exception ex)
            {
                throw new InstallUiException("Failed to create " + installUiType.FullName + " instance", ex);
            }
        }
    }

    /// <summary>
    /// Raised when an install UI type can't be resolved or instantiated; the protected constructor
    /// supports serialization.
    /// </summary>
    [Serializable]
    public class InstallUiException : Exception
    {
        public InstallUiException() { }
        public InstallUiException(string message) : base(message) { }
        public InstallUiException(string message, Exception inner) : base(message, inner) { }
        protected InstallUiException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
