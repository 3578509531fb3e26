// Stand-in for the Autofac.WebApi2 package (not the real library).
using System;
using System.Reflection;
using System.Web.Http.Controllers;
using Autofac.Builder;
using Autofac.Features.Scanning;

namespace Autofac.Integration.WebApi
{
    public static class RegistrationExtensions
    {
        /// <summary>
        /// Registers every concrete IHttpController whose name ends with "Controller", one instance
        /// per request scope.
        /// </summary>
        public static IRegistrationBuilder<object, ScanningActivatorData, DynamicRegistrationStyle> RegisterApiControllers(this ContainerBuilder builder, params Assembly[] controllerAssemblies)
        {
            return builder.RegisterAssemblyTypes(controllerAssemblies)
                .Where(t => typeof(IHttpController).IsAssignableFrom(t) && !t.IsAbstract && t.Name.EndsWith("Controller", StringComparison.Ordinal))
                .InstancePerRequest();
        }
    }
}
