/*
 * Builds a command chain that downloads the full set of matching items one page at a time and
 * writes each page to the database. GetWorkflow builds every command around one shared context,
 * which is handed to the request command; later steps read the blob id and synchronization ids
 * from it to download and parse the data, delete the blob, then consume the data into the
 * database. The chain's first command yields a RecursiveWorkflowResult that, while synchronization
 * ids remain, carries a chain built by GetWorkflow for the next page. Start logging and the
 * stopwatch start depend on the FirstPage flag, so only the entry call does them.
 */
using Autofac;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Workflows;
using Eldatix.TorvaNia.Workflows.Commands;
using Eldatix.TorvaNia.Workflows.Commands.CommandPipelineConnectors;
using Eldatix.TorvaNia.Infrastructure.Orchestration;
using System.Diagnostics;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
    class DownloadFullMatchingItemsWorkflow : Workflow
    {
        private readonly ISynchronizationHttpClient _client;
        private readonly int _customerId;
        private readonly string _deviceId;
        private readonly string _applicationVersion;
        /// <summary>
        /// Passes a null container, so GetWorkflow falls back to building its own domain container.
        /// </summary>
        public DownloadFullMatchingItemsWorkflow(ISynchronizationHttpClient client, int customerId,
            string deviceId, string applicationVersion)
            : this(client, customerId, deviceId, applicationVersion, null)
        {
        }

        public DownloadFullMatchingItemsWorkflow(ISynchronizationHttpClient client, int customerId,
            string deviceId,
            string applicationVersion, IContainer container)
            : base(container)
        {
            _client = client;
            _customerId = customerId;
            _deviceId = deviceId;
            _applicationVersion = applicationVersion;
        }

        public IExecResultCommand<RecursiveWorkflowResult> GetWorkflow()
        {
            // Only this entry point sets FirstPage; the follow-up contexts built in the result
            // command leave it unset.
            return GetWorkflow(new DownloadFullMatchingItemsContext()
            {
                FirstPage = true
            });
        }

        public IExecResultCommand<RecursiveWorkflowResult> GetWorkflow(DownloadFullMatchingItemsContext context)
        {
            // Commands run in the order they are added, and the cast on the return value relies on
            // the result command being added first.
            var commandBuilder = new CommandSuccessorConnector();

            // Without an injected container, each call, and so each page's chain, builds a new
            // one.
            var container = Container ?? DomainContainerBuilder.CreateContainer();

            // Each call has its own stopwatch, captured by the start, stop and completion steps
            // below.
            var stopwatch = new Stopwatch();

            SetLogContext("DownloadMatchingItemsWorkflow", _deviceId, _customerId);

            commandBuilder.Add(new ResultCommand<RecursiveWorkflowResult>(() =>
            {
                // The context is read when this result is produced, not when the chain is built.
                // Any remaining ids mean more pages, so it returns the chain for a fresh context
                // that carries those ids and the total page count.
                if (context.SynchronizationIds is not null && context.SynchronizationIds.Length > 0)
                    return new(GetWorkflow(new() { SynchronizationIds = context.SynchronizationIds, SynchronizationPagesCount = context.SynchronizationPagesCount }));

                return new();
            }));

            commandBuilder.Add(new OnExceptionCommand(true, TraceException));

            if (context.FirstPage)
            {
                commandBuilder.Add(new LogCommand(() => LoggingContext.Log.MatchingItemsDownloadStarted(_customerId, _deviceId)));
            }

            // The flag is checked when the action runs, so later pages add this step but do
            // nothing in it.
            commandBuilder.Add(new ExecuteActionCommand(_ =>
            {
                if (context.FirstPage)
                {
                    stopwatch.Start();
                }
            }));

            if (context.FirstPage)
            {
                commandBuilder.Add(new LogCommand(() => LoggingContext.FullMatchingItemsRequested(_customerId, _deviceId)));
            }

            // The context is filled in at run time, which is why the steps below take lambdas
            // instead of values read at build time.
            commandBuilder.Add(new RequestFullMatchingItemsDataCommand(context, _client,
                _applicationVersion));

            // Pages done is the total minus the ids still left: with 5 pages in total and 3 ids
            // left, it logs 2 of 5.
            commandBuilder.Add(new LogCommand(() =>
                LoggingContext.LogSynchronizationPageProgress(_customerId, _deviceId, context.SynchronizationPagesCount - context.SynchronizationIds.Length, context.SynchronizationPagesCount)));

            commandBuilder.Add(new LogCommand(() =>
                LoggingContext.Log.MatchingItemsDataPrepared(_customerId, _deviceId, context.MatchingItemsBlobId)));

            commandBuilder.Add(new DownloadAndParseMatchingItemsDataCommand(_client,
                () => context.MatchingItemsBlobId,
                len => context.MatchingItemsDataLength = len,
                data => context.MatchingItemsData = data));

            commandBuilder.Add(new LogCommand(() => LoggingContext.Log.MatchingItemsDataDownloaded(_customerId,
                _deviceId,
                (long)(context.MatchingItemsData).Length)));

            // The blob is deleted before the consume step, which works from the parsed data
            // already stored in the context.
            commandBuilder.Add(new DeleteSynchronizationDataCommand(
                () => context.MatchingItemsBlobId, _client));

            commandBuilder.Add(new LogCommand(() => LoggingContext.Log.MatchingItemsDataDeleted(_customerId, _deviceId,
                context.MatchingItemsBlobId)));

            // The lambda lets the command resolve IDbContext from the container when it needs one,
            // rather than at build time.
            commandBuilder.Add(new ConsumeMatchingItemsDataToDatabaseCommand(context,
                () => container.Resolve<IDbContext>(), _customerId,
                _deviceId, LoggingContext));

            commandBuilder.Add(new ExecuteActionCommand(_ =>
            {
                stopwatch.Stop();
            }));

            commandBuilder.Add(new LogCommand(() =>
            {
                // Completion is logged only when no ids remain, which is the page whose result
                // carries no follow-up chain.
                if (context.SynchronizationIds.Length == 0)
                {
                    var elapsed = stopwatch.Elapsed.ToString();
                    LoggingContext.Log.MatchingItemsSynchronizationCompleted(_customerId, _deviceId, elapsed);
                }
            }));

            return (IExecResultCommand<RecursiveWorkflowResult>)commandBuilder.FirstCommand;
        }

    }
}
