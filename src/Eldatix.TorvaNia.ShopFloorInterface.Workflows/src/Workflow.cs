/*
 * Base class for workflows that holds an optional Autofac container and the LoggingContext through
 * which failures are logged. SetLogContext must run before TraceException has any effect, because
 * LoggingContext stays null until then and the ?. calls silently skip logging.
 */
using System;
using System.Linq;
using Autofac;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure.OData;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows
{
    internal class Workflow
    {
        protected LoggingContext LoggingContext { get; set; }

        protected internal IContainer Container { get; set; }

        protected Workflow()
        {
        }

        protected internal Workflow(IContainer container)
        {
            Container = container;
        }

        protected void TraceException(Exception exception)
        {
            // Only the first inner exception of an AggregateException is examined and logged. For
            // example, an AggregateException wrapping a NotFoundException is logged as that
            // NotFoundException; any other exception is used as it is.
            var rootException = (exception is AggregateException ? (exception as AggregateException)?.InnerExceptions?.First() : null) ?? exception;
            if (rootException is NotFoundException)
                LoggingContext?.Log.AdminPortalNotAvailableForSynchronization();

            LoggingContext?.LogFailureEvent(rootException);
        }

        protected void SetLogContext(string name, string deviceId, int customerId)
        {
            // Without a container, a whole new one is built just to resolve ISystemEventService.
            // It is not stored in Container, so the next call builds another.
            var container = Container ?? (new DailyUseWorkflowContainerBuilder()).CreateContainer();
            LoggingContext = new LoggingContext(name, deviceId, customerId, Stock.Crosscutting.StockEventSource.DailyUseInstanceLog, container.Resolve<ISystemEventService>());
        }
    }
}
