/*
 * Builds a single-pass command chain that downloads the matching items for a time range and writes
 * them to the database, timing the run. A request command gets the shared context and the time
 * range. The steps after it read the blob id from that context, download and parse the data,
 * delete the blob, then consume it into the database. The chain's first command returns an empty
 * RecursiveWorkflowResult, so there is no paging, and the stopwatch always runs and is always
 * reported.
 */
using Autofac;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Workflows;
using Eldatix.TorvaNia.Workflows.Commands;
using Eldatix.TorvaNia.Workflows.Commands.CommandPipelineConnectors;
using Eldatix.TorvaNia.Infrastructure.Orchestration;
using System;
using System.Diagnostics;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
    class DownloadMatchingItemsWorkflow : Workflow
    {
        private readonly ISynchronizationHttpClient _client;
        private readonly Range<DateTimeOffset> _timeRange;
        private readonly int _customerId;
        private readonly string _deviceId;
        private readonly string _applicationVersion;
        /// <summary>
        /// Passes a null container, so GetWorkflow falls back to building its own domain container.
        /// </summary>
        public DownloadMatchingItemsWorkflow(ISynchronizationHttpClient client,
            Range<DateTimeOffset> timeRange, int customerId, string deviceId, string applicationVersion)
            : this(client, timeRange, customerId, deviceId, applicationVersion, null)
        {
        }

        public DownloadMatchingItemsWorkflow(ISynchronizationHttpClient client,
            Range<DateTimeOffset> timeRange, int customerId, string deviceId,
            string applicationVersion, IContainer container)
        : base(container)
        {
            _client = client;
            _timeRange = timeRange;
            _customerId = customerId;
            _deviceId = deviceId;
            _applicationVersion = applicationVersion;
        }

        public IExecResultCommand<RecursiveWorkflowResult> GetWorkflow()
        {
            var commandBuilder = new CommandSuccessorConnector();

            // One context per built chain. Commands share it and read its values through lambdas
            // when they run, since it is empty at build time.
            var context = new DownloadMatchingItemsContext();

            var container = Container ?? DomainContainerBuilder.CreateContainer();

            // The stopwatch is captured by the start step, the stop step and the final log, so the
            // elapsed time covers the request, download, deletion and consume steps.
            var stopwatch = new Stopwatch();

            SetLogContext("DownloadMatchingItemsWorkflow", _deviceId, _customerId);

            // Added first so that FirstCommand can be cast to a result command on return; it
            // always gives a new, empty result.
            commandBuilder.Add(new ResultCommand<RecursiveWorkflowResult>(() => new()));

            // Registers TraceException as the chain's exception handler, right after the result
            // command.
            commandBuilder.Add(new OnExceptionCommand(true, TraceException));

            commandBuilder.Add(new LogCommand(() => LoggingContext.Log.MatchingItemsDownloadStarted(_customerId, _deviceId)));

            commandBuilder.Add(new ExecuteActionCommand(_ =>
            {
                stopwatch.Start();
            }));

            commandBuilder.Add(new LogCommand(() => LoggingContext.Log.MatchingItemsRequestedFromTimeRange(_customerId, _deviceId,
                _timeRange.From, _timeRange.To)));

            commandBuilder.Add(new RequestMatchingItemsDataCommand(context, _client,
                _applicationVersion, _timeRange));

            commandBuilder.Add(new LogCommand(() => LoggingContext.Log.MatchingItemsDataPrepared(_customerId, _deviceId, context.MatchingItemsBlobId)));

            // The length and the parsed data are written back into the context through these
            // setters.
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

            // Elapsed is formatted with TimeSpan.ToString, for example 00:01:30.5000000 for ninety
            // and a half seconds.
            commandBuilder.Add(new LogCommand(() =>
            {
                var elapsed = stopwatch.Elapsed.ToString();
                LoggingContext.Log.MatchingItemsSynchronizationCompleted(_customerId, _deviceId, elapsed);
            }));

            return (IExecResultCommand<RecursiveWorkflowResult>)commandBuilder.FirstCommand;
        }
    }
}
