/*
 * Sets up the module's Web API in one pass: attribute routing, an exception filter that logs
 * through the module event source, optional Swagger, and a MEF container acting as dependency
 * resolver. Configure calls GetDependencyResolver, which calls AdjustMefContainerConfiguration.
 * The container exports every controller in this assembly, plus the app containers, the metadata
 * services and the tracking service built from settings. The last step forces initialisation, so
 * configuration errors appear at start-up rather than on the first request.
 */
using System;
using System.Collections.Generic;
using System.Composition.Convention;
using System.Composition.Hosting;
using System.IO;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dependencies;
using Eldatix.AP.RESTServer.Infrastructure.Extensions;
using Eldatix.AP.RESTServer.Infrastructure.Filters;
using Eldatix.AP.RESTServer.Infrastructure.Swagger;
using Eldatix.AP.RESTServer.Mef.Extensions;
using Eldatix.AP.Store.Module.Logging;
using Eldatix.AP.Store.Module.Metadata;
using Eldatix.AP.Store.Module.Storage;
using Eldatix.AP.Store.Module.Tracking.Services;
using Eldatix.CD.Storage;
using Swashbuckle.Application;
using WebApiContrib.IoC.Mef;

namespace Eldatix.AP.Store.Module
{
    /// <summary>
    /// The APStore module configuration
    /// </summary>
    public class APStoreHttpConfiguration
    {
        /// <summary>
        /// Handed to ApsContainers when the MEF container is built.
        /// </summary>
        private readonly ICDStorageManager _cdStorageManager;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public APStoreHttpConfiguration(ICDStorageManager cdStorageManager)
        {
            if (cdStorageManager == null)
            {
                throw new ArgumentNullException(nameof(cdStorageManager));
            }

            _cdStorageManager = cdStorageManager;
        }

        /// <summary>
        /// Configure a web api instance
        /// </summary>
        /// <param name="config"></param>
        /// <param name="requiredSettings"></param>
        /// <param name="settings"></param>
        public void Configure(
            HttpConfiguration config,
            IReadOnlyDictionary<string, string> requiredSettings,
            IReadOnlyDictionary<string, string> settings)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            if (requiredSettings == null)
            {
                throw new ArgumentNullException(nameof(requiredSettings));
            }

            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // Error details are sent only to requests coming from the local machine.
            config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.LocalOnly;
            // Uses the provider that also reads route attributes inherited from base controller
            // actions.
            config.MapHttpAttributeRoutes(new CustomDirectRouteProvider());
            
            config.AddExceptionFilter(new ExceptionFilter(
                msg => APStoreModuleEventSource.Log.Error(msg)));

            // An absent setting means no Swagger, while a present value that is not true or false
            // throws.
            if (GetOptionalBoolSetting(settings, "exposeSwagger", false))
            {
                // Once Swagger is exposed, "uri" must be present, because the dictionary indexer
                // throws KeyNotFoundException for a missing key.
                config.EnableSwagger(settings["uri"], c =>
                {
                    c.OperationFilter<CancellationTokenOperationFilter>();

                    // All operations must support JSON
                    c.OperationFilter<OnlyJsonMimeTypesOperationFilter>();

                    // Add examples
                    c.OperationFilter<ExamplesOperationFilter>();

                    c.SingleApiVersion("v1", "Eldatix.AP.Store.Module");
                    // The XML documentation file is expected beside the assembly, with the same
                    // name and an .xml extension.
                    c.IncludeXmlComments(Path.ChangeExtension(typeof(APStoreHttpConfiguration).Assembly.Location, "xml"));
                    c.DescribeAllEnumsAsStrings(camelCase: false);
                });
            }

            // Building the resolver creates the metadata and tracking services here, so a bad
            // storage type or tracking JSON fails inside Configure.
            config.DependencyResolver = GetDependencyResolver(requiredSettings, settings);

            config.DisableWebApiTrace();

            // Ensure that all initializations are done the moment the web api comes up.
            config.EnsureInitialized();
        }

        private static bool GetOptionalBoolSetting(IReadOnlyDictionary<string, string> settings, string name, bool defaultValue)
        {
            string rawValue;
            // Example: "True" gives true, an absent key gives defaultValue, and "yes" throws
            // FormatException.
            return settings.TryGetValue(name, out rawValue) ? bool.Parse(rawValue) : defaultValue;
        }

        /// <summary>
        /// Each WithExport registers a ready-made instance, so every controller that imports a
        /// service shares that one object.
        /// </summary>
        private void AdjustMefContainerConfiguration(
            ContainerConfiguration containerConfiguration,
            IReadOnlyDictionary<string, string> requiredSettings,
            IReadOnlyDictionary<string, string> settings)
        {
            if (containerConfiguration == null)
            {
                throw new ArgumentNullException(nameof(containerConfiguration));
            }

            if (requiredSettings == null)
            {
                throw new ArgumentNullException(nameof(requiredSettings));
            }
            
            // Apps
            var apsContainers = new ApsContainers(_cdStorageManager);
            // The same apsContainers instance is also given to the metadata factory, so
            // controllers and metadata services see one object.
            containerConfiguration.WithExport(apsContainers);
            
            // Metadata
            string tableStorageConnectionString;
            // TryGetValue leaves the string null when the key is missing, and that null is passed
            // on to the factory. "storageType" and "trackingConfiguration" below are read with the
            // indexer and must be present.
            requiredSettings.TryGetValue("tableStorageConnectionString", out tableStorageConnectionString);
            var autoPublishApplications = GetOptionalBoolSetting(settings, "autoPublishApplications", false);
            var metadataServiceFactory = new MetadataServiceFactory(apsContainers, tableStorageConnectionString, autoPublishApplications);
            var packageService = metadataServiceFactory.CreatePackageService(requiredSettings["storageType"]);
            containerConfiguration.WithExport(packageService);
            var installerService = metadataServiceFactory.CreateInstallerMetadataService(requiredSettings["storageType"]);
            containerConfiguration.WithExport(installerService);
            
            // Tracking
            var trackingService = TrackingServiceFactory.Default.CreateTrackingService(requiredSettings["trackingConfiguration"]);
            containerConfiguration.WithExport(trackingService);
        }

        /// <summary>
        /// Service resolver to meflize the web api controllers
        /// </summary>
        /// <param name="requiredSettings"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        private IDependencyResolver GetDependencyResolver(
            IReadOnlyDictionary<string, string> requiredSettings,
            IReadOnlyDictionary<string, string> settings)
        {
            // Declare that all controllers should be exported.
            var conventions = new ConventionBuilder();
            // Exporting every IHttpController type lets the MEF container construct controllers on
            // request.
            conventions.ForTypesDerivedFrom<IHttpController>().Export();

            var containerConfiguration = new ContainerConfiguration()
                .WithAssemblies(new[] { typeof(APStoreHttpConfiguration).Assembly }, conventions);
            
            AdjustMefContainerConfiguration(containerConfiguration, requiredSettings, settings);

            return new MefDependencyResolver(containerConfiguration.CreateContainer());
        }
    }
}
