using Microsoft.AspNet.SignalR.Hubs;
using Eldatix.TorvaNia.Domain.Services.EventSource;

namespace Eldatix.TorvaNia.Infrastructure.Notifications
{
    /// <summary>
    /// Logs each failure of a hub method as a failure of the server's event source.
    /// </summary>
    public class LogErrorHubPipelineModule : HubPipelineModule
    {
        private readonly IFailureEventSource _eventSource;

        public LogErrorHubPipelineModule(IFailureEventSource eventSource)
        {
            _eventSource = eventSource;
        }

        protected override void OnIncomingError(ExceptionContext exceptionContext, IHubIncomingInvokerContext invokerContext)
        {
            _eventSource.Failure(exceptionContext.Error);
            base.OnIncomingError(exceptionContext, invokerContext);
        }
    }
}
