/*
 * Finds and creates a module's services from a Services.xml manifest in the module host directory.
 * Each /assemblies/add element gives an assembly path, which is looked up in that directory and
 * logged as found or missing. Assemblies that exist are loaded, and each CDModuleServiceAttribute
 * on them names a type to instantiate. The result is a deferred sequence, so loading and
 * instantiation run only when the caller enumerates it, and again on every enumeration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.XPath;
using JetBrains.Annotations;
using Eldatix.CD.IO;
using Eldatix.CD.Module.Context;

namespace Eldatix.CD.Module.Runtime
{
    internal sealed class ServiceLoader
    {
        public string ModuleName { get; }

        public DirectoryInfo ModuleHostLocation { get; }

        private static ModuleRuntimeEventSource Log => ModuleRuntimeEventSource.Log;

        public ServiceLoader([NotNull] string moduleName, [NotNull] string moduleHostLocation)
        {
            if (moduleName == null) { throw new ArgumentNullException(nameof(moduleName)); }
            if (moduleHostLocation == null) { throw new ArgumentNullException(nameof(moduleHostLocation)); }

            ModuleName = moduleName;
            ModuleHostLocation = new DirectoryInfo(moduleHostLocation);
        }

        public IEnumerable<object> LoadServices()
        {
            var servicesFile = ModuleHostLocation.GetFile("Services.xml");
            if (!servicesFile.Exists)
            {
                Log.ServicesFileNotFound(ModuleName, servicesFile.FullName);
                // A missing manifest is not an error; the caller gets an empty sequence.
                return Enumerable.Empty<object>();
            }

            var assemblyFiles = new FileInfo[0];
            using (var stream = servicesFile.OpenText())
            {
                var xmlDoc = XDocument.Load(stream);
                // add elements without a path attribute are silently skipped.
                var assemblyFilePaths = from item in xmlDoc.XPathSelectElements("/assemblies/add")
                                        let pathAttribute = item.Attribute("path")
                                        where pathAttribute != null
                                        select pathAttribute.Value;

                // Materialized so the same FileInfo objects serve both the logging loop and the
                // later existence filter.
                assemblyFiles = (from path in assemblyFilePaths
                                 let file = ModuleHostLocation.GetFile(path)
                                 select file).ToArray();

                foreach (var file in assemblyFiles)
                {
                    if (file.Exists)
                    {
                        Log.ServiceAssemblyFound(ModuleName, file.FullName);
                    }
                    else
                    {
                        Log.ServiceAssemblyNotFound(ModuleName, servicesFile.FullName, file.FullName);
                    }
                }
            }

            var existingFiles = from file in assemblyFiles
                                where file.Exists
                                select file;

            // Assembly.LoadFrom failures are not caught here and surface while the caller
            // enumerates; only instance-creation failures are filtered out via null.
            var services = from file in existingFiles
                           let assembly = Assembly.LoadFrom(file.FullName)
                           from serviceAttribute in assembly.GetCustomAttributes<CDModuleServiceAttribute>()
                           let service = TryCreateInstance(assembly, serviceAttribute.TypeName)
                           where service != null
                           select service;

            return services;
        }

        private object TryCreateInstance(Assembly assembly, string typeName)
        {
            try
            {
                Log.LoadingService(ModuleName, typeName);

                // The name is resolved by Type.GetType, not against the assembly argument, so it
                // must be assembly-qualified unless the type is in the calling assembly or
                // mscorlib.
                var serviceType = Type.GetType(typeName, true);
                // Needs a parameterless constructor; otherwise the exception is logged below and
                // null returned.
                return Activator.CreateInstance(serviceType);
            }
            catch (Exception ex)
            {
                Log.ErrorLoadingService(ModuleName, typeName, assembly.Location, ex.ToString());
                // After logging, the failing service is skipped and the sequence continues.
                return null;
            }
        }
    }
}
