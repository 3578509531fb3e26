/*
 * Repeatable assembly-level attribute that names a service type. The constructor rejects a null
 * type and stores the type's assembly-qualified name as a string rather than keeping the Type
 * itself.
 */
using System;
using JetBrains.Annotations;

namespace Eldatix.CD.Module.Context
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class CDModuleServiceAttribute : Attribute
    {
        public CDModuleServiceAttribute([NotNull] Type serviceType)
        {
            if (serviceType == null)
                throw new ArgumentNullException(nameof(serviceType));

            TypeName = serviceType.AssemblyQualifiedName;
        }

        public String TypeName { get; }
    }
}
