using System;
using System.Linq;
using System.Web.Http.Filters;
using Autofac;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services.Filters
{
    /// <summary>
    /// Writes an action's unhandled exception as a system error event of the module (category
    /// UnhandledException, the controller as sub-category, the calling device from the DeviceId header),
    /// through the system event service of the container it is given. The answer is left to the other filters.
    /// </summary>
    public class SystemEventExceptionFilterAttribute : ExceptionFilterAttribute
    {
        private readonly IContainer _container;
        private readonly string _module;

        public SystemEventExceptionFilterAttribute(IContainer container, string module)
        {
            _container = container;
            _module = module;
        }

        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            var exception = actionExecutedContext.Exception;
            if (exception is OperationCanceledException)
                return;

            var request = actionExecutedContext.Request;
            var deviceId = request.Headers.TryGetValues("DeviceId", out var values) ? values.FirstOrDefault() : null;
            var controller = actionExecutedContext.ActionContext.ControllerContext.ControllerDescriptor?.ControllerName;

            try
            {
                using (var scope = _container.BeginLifetimeScope())
                {
                    scope.Resolve<ISystemEventService>().Insert(
                        SystemEvent.CreateSystemErrorEvent(EventCategory.UnhandledException, _module, controller, deviceId, exception.Message));
                }
            }
            catch (Exception)
            {
                // The event store failing too (no database) must not replace the action's own failure.
            }
        }
    }
}
