using System;
using System.Collections.Generic;
using System.Composition.Hosting;
using System.Composition.Hosting.Core;

namespace Eldatix.AP.RESTServer.Mef.Extensions
{
    public static class ContainerConfigurationExtensions
    {
        /// <summary>
        /// Adds an existing instance to the container as a shared export of its type <typeparamref name="T"/>.
        /// </summary>
        public static ContainerConfiguration WithExport<T>(this ContainerConfiguration configuration, T exportedInstance)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            if (exportedInstance == null)
            {
                throw new ArgumentNullException(nameof(exportedInstance));
            }

            // The contract is typeof(T), not the instance's runtime type, so a derived object can
            // be exported as its base.
            return configuration.WithProvider(new InstanceExportDescriptorProvider(typeof(T), exportedInstance));
        }

        private sealed class InstanceExportDescriptorProvider : ExportDescriptorProvider
        {
            private readonly Type _contractType;
            private readonly object _instance;

            public InstanceExportDescriptorProvider(Type contractType, object instance)
            {
                _contractType = contractType;
                _instance = instance;
            }

            public override IEnumerable<ExportDescriptorPromise> GetExportDescriptors(CompositionContract contract, DependencyAccessor descriptorAccessor)
            {
                // Only the unnamed contract of exactly this type is served; named or other types
                // get nothing.
                if (contract.ContractType != _contractType || contract.ContractName != null)
                {
                    return NoExportDescriptors;
                }

                // Marked shared, so every import receives this same instance.
                return new[]
                {
                    new ExportDescriptorPromise(contract, _contractType.FullName, true, NoDependencies,
                        _ => ExportDescriptor.Create((context, operation) => _instance, NoMetadata))
                };
            }
        }
    }
}
