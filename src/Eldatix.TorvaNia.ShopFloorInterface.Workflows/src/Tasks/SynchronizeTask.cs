/*
 * Runs a standard synchronization for one device of the current customer and decides whether and
 * when to run it again. The constructor takes the customer id from the current principal and the
 * device id and the Force and ChangesOnly flags from the JSON parameter. DoWorkAsync calls
 * SynchronizeDeviceAsync. That method verifies the device and runs the synchronization worker only
 * when verification succeeds; in forced runs it also talks to the administration client.
 * DoWorkAsync turns the outcome into a status line and a value for _nextSync, and DoCleanUpAsync
 * books a new task only when _nextSync is set. Progress is gathered as timestamped lines in
 * _resultBuilder, which becomes the task's result text.
 */
using Autofac;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Application.Workflows.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Parameters;
using Eldatix.TorvaNia.Stock.Administration.Client;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Synchronization;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse.Synchronization;
using Eldatix.TorvaNia.Tasks.Contracts;
using RunnableTasks = Eldatix.TorvaNia.Domain.Model.Lookups.RunnableTasks;
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Tasks
{
    internal sealed class SynchronizeTask : AsyncWorkflowTask
    {
        private readonly int _customerId;
        private readonly SynchronizeTaskParameters _parameters;
        private readonly Func<ILifetimeScope> _lifetimeScopeFactory;
        private readonly ISynchronizationWorkerFactory _workerFactory;
        private readonly IDateTimeService _dateTimeService;
        private readonly IDeviceVerificationService _deviceVerificationService;
        private readonly Lazy<IStockAdministrationClient> _stockAdministrationClientLazy;

        /// <summary>
        /// Null means no further synchronization. DoWorkAsync writes it and DoCleanUpAsync reads
        /// it.
        /// </summary>
        private DateTimeOffset? _nextSync;

        public override string Name => RunnableTasks.SynchronizeTask.ToString();

        /// <summary>
        /// Starts with a newline, so the first logged line begins on a line of its own in the
        /// result text.
        /// </summary>
        private readonly StringBuilder _resultBuilder = new StringBuilder(Environment.NewLine);

        /// <summary>
        /// Created on first access, so no administration client is built unless a forced run needs
        /// one.
        /// </summary>
        private IStockAdministrationClient StockAdministrationClient => _stockAdministrationClientLazy.Value;

        public SynchronizeTask(
            Guid id,
            string userName,
            string parameter,
            Func<ILifetimeScope> lifetimeScopeFactory,
            ISynchronizationWorkerFactory workerFactory,
            IDateTimeService dateTimeService,
            IDeviceVerificationService deviceVerificationService,
            IStockAdministrationClientFactory stockAdministrationClientFactory)
            : base(id, userName, parameter)
        {
            // Read from the principal of the thread that builds the task, and kept for the task's
            // whole lifetime.
            _customerId = Thread.CurrentPrincipal.GetCustomerId();
            _parameters = JsonConvert.DeserializeObject<SynchronizeTaskParameters>(parameter);
            _lifetimeScopeFactory = lifetimeScopeFactory;
            _workerFactory = workerFactory;
            _dateTimeService = dateTimeService;
            _deviceVerificationService = deviceVerificationService;
            // The factory call is deferred into the Lazy, so construction never creates a client.
            _stockAdministrationClientLazy = new Lazy<IStockAdministrationClient>(() => stockAdministrationClientFactory.Create());
        }

        protected override async Task<WorkflowTaskResult> DoWorkAsync(CancellationToken cancellationToken)
        {
            _resultBuilder.AppendLineWithTime($"Standard synchronization for device '{_customerId}/{_parameters.DeviceId}' started with {nameof(_parameters.Force)}={_parameters.Force} and {nameof(_parameters.ChangesOnly)}={_parameters.ChangesOnly}");

            DeviceSynchronizationResult? verificationResult;
            try
            {
                var (synchronizationResult, deviceVerificationResult) = await SynchronizeDeviceAsync(cancellationToken).ConfigureAwait(false);
                verificationResult = deviceVerificationResult;

                // Precedence: canceled, then failed, then the verification Reason if it has one,
                // then SUCCESS or NOT VERIFIED by status code. For example, a run that is neither
                // canceled nor failed, with a null Reason and a success code, reports SUCCESS.
                var synchronizationResultStatus =
                    synchronizationResult?.IsCanceled == true
                    ? "CANCELED"
                    : (synchronizationResult?.IsFailed == true
                        ? "FAILED"
                        : deviceVerificationResult.Reason ?? (deviceVerificationResult.IsSuccessStatusCode ? "SUCCESS" : "NOT VERIFIED"));

                _resultBuilder.AppendLineWithTime($"Standard synchronization result for device '{_customerId}/{_parameters.DeviceId}' is {synchronizationResultStatus}");

                if (!verificationResult.IsDeviceDeletedStatusCode)
                {
                    if (verificationResult is not null && verificationResult.IsNotFoundStatusCode)
                    {
                        // Worked example: with a retry delay setting of 10, a device not found at
                        // 12:00 UTC is retried at 12:10 UTC.
                        _nextSync = _dateTimeService.GetUtcNow().AddMinutes(ScalabilitySettings.Instance.FailedSynchronizationRetryDelayInMinutes);
                        _resultBuilder.AppendLineWithTime($"Next synchronization of 'not found' device will be scheduled to {_nextSync:yyyy-MM-dd HH:mm:ss.fffffff}");
                    }
                    else if (verificationResult is not null && verificationResult.IsCustomerDisabledStatusCode)
                    {
                        // _nextSync stays null here, so DoCleanUpAsync books nothing.
                        _resultBuilder.AppendLineWithTime($"Customer is disabled. Standard synchronization is not rescheduled");
                    }
                    else if (verificationResult is not null && verificationResult.IsDeviceDoesNotExistStatusCode)
                    {
                        _resultBuilder.AppendLineWithTime($"Device does not exist. Standard synchronization is not rescheduled");
                    }
                    else
                    {
                        // Every remaining verification outcome uses the delay chosen by the
                        // synchronization result itself.
                        _nextSync = _dateTimeService.GetUtcNow().Add(synchronizationResult!.NextSynchronization.Delay);
                        _resultBuilder.AppendLineWithTime($"Next synchronization will be scheduled to {_nextSync:yyyy-MM-dd HH:mm:ss.fffffff}");

                        // The stored failure count is reset only after a fully clean run:
                        // verified, not failed and not canceled.
                        if (verificationResult.IsSuccessStatusCode && !synchronizationResult.IsFailed && !synchronizationResult.IsCanceled)
                        {
                            // Stores this verification with a count of 0 for the customer and
                            // device. If an entry already exists, it is replaced, and a positive
                            // old count is written to the result. The return value is discarded.
                            _ = _deviceVerificationService.AddOrUpdate(
                                _customerId,
                                _parameters.DeviceId,
                                (verificationResult, 0),
                                (_, existing) =>
                                {
                                    if (existing.Item2 > 0)
                                    {
                                        _resultBuilder.AppendLineWithTime($"Reseting changes synchronization failure (count: {existing.Item2}) after successful standard synchronization");
                                    }
                                    return (verificationResult, 0);
                                }
                                );
                        }
                    }
                }
                else
                {
                    // A device deleted on both sides is never rescheduled; _nextSync stays null.
                    _resultBuilder.AppendLineWithTime($"Device deleted on both AP and SFI. Standard synchronization is not rescheduled");
                }
            }
            catch (Exception exception)
            {
                // Any exception above, including one from the failure notification in
                // SynchronizeDeviceAsync, leads to a retry after the configured delay.
                _nextSync = _dateTimeService.GetUtcNow().AddMinutes(ScalabilitySettings.Instance.FailedSynchronizationRetryDelayInMinutes);
                _resultBuilder.AppendLineWithTime($"Unexpected failure. Synchronization will be rescheduled to {_nextSync:yyyy-MM-dd HH:mm:ss.fffffff}.{Environment.NewLine}{exception}");
            }

            // IsSuccess is always true. The real outcome is reported only in the result text.
            return new WorkflowTaskResult { Result = _resultBuilder.ToString(), IsSuccess = true };
        }

        protected override Task DoCleanUpAsync(CancellationToken cancellationToken)
        {
            // Nothing is booked unless DoWorkAsync chose a time.
            if (_nextSync != null)
            {
                try
                {
                    using var scope = _lifetimeScopeFactory.Invoke();
                    // The null third argument is passed as it stands; the time comes from
                    // _nextSync.
                    scope.Resolve<ITasksService>().AddSynchronizeTask(_customerId, _parameters.DeviceId, null, _nextSync);
                    StockEventSource.DailyUseInstanceLog.DeviceSynchronizationScheduled(_customerId, _parameters.DeviceId, _nextSync.ToString());
                }
                catch (Exception exception) when (exception.IsPrimaryKeyConstraintsValidationException())
                {
                    // A primary key violation means this device already has a queued
                    // synchronization task.
                    StockEventSource.DailyUseInstanceLog.DeviceSynchronizationAlreadyScheduled(_customerId, _parameters.DeviceId);
                }
                catch (Exception exception)
                {
                    // Other failures are only logged. Cleanup never throws, and no further retry
                    // is booked.
                    StockEventSource.DailyUseInstanceLog.DeviceSynchronizationSchedulingFailed(_customerId, _parameters.DeviceId, exception.ToString());
                }
            }

            return Task.CompletedTask;
        }

        private async Task<(SynchronizationResult? Result, DeviceSynchronizationResult Verification)> SynchronizeDeviceAsync(CancellationToken cancellationToken)
        {
            // The worker is fetched before verification, because the failure path below also needs
            // it to build a result.
            var worker = _workerFactory.Get(_customerId, _parameters.DeviceId);
            var deviceVerificationResult = await _deviceVerificationService.VerifyDeviceAsync(_parameters.DeviceId).ConfigureAwait(false);

            _resultBuilder.AppendLineWithTime($"Device verification result: {deviceVerificationResult}");

            if (deviceVerificationResult?.IsSuccessStatusCode == true)
            {
                StockEventSource.DailyUseInstanceLog.SynchronizingDeviceForCustomer(_customerId, _parameters.DeviceId, true);

                // A changes-only run passes null as the start date. Otherwise
                // DateTimeOffset.MinValue is passed, so the run starts from the earliest possible
                // date.
                var result = worker.RunImmediatelly(_parameters.DeviceId, _parameters.ChangesOnly ? null : DateTimeOffset.MinValue);

                if (_parameters.Force)
                {
                    try
                    {
                        // Lock confirmation is skipped for deleted devices and canceled runs.
                        if (deviceVerificationResult.IsDeviceDeletedStatusCode != true && result?.IsCanceled != true)
                        {
                            _resultBuilder.AppendLineWithTime($"Stating confirmation of device lock status because of forced synchronization to complete (un)lock process if necessary.");
                            // A failure here is logged by the catch below and does not change the
                            // returned synchronization result.
                            await StockAdministrationClient.ConfirmDeviceLockStatusAsync(UserName, _parameters.DeviceId).ConfigureAwait(false);
                        }
                    }
                    catch (Exception exception)
                    {
                        // log but don't reschedule normal synchronization task
                        _resultBuilder.AppendLineWithTime($"Confirmation of device lock status failed: {exception}");
                        StockEventSource.DailyUseInstanceLog.ConfirmationOfDeviceLockStatusFailed(_parameters.DeviceId, exception);
                    }
                }

                return (result, deviceVerificationResult);
            }

            // Reached when verification did not succeed or returned null. Only forced runs notify
            // the administration client, with the verification reason if there is one. An
            // exception from that call propagates to DoWorkAsync, which schedules a retry.
            if (_parameters.Force)
            {
                _resultBuilder.AppendLineWithTime($"Device verification failed, sending synchronization failure notification to Admin Portal (because synchronization was forced).");
                await StockAdministrationClient.SynchronizationFailed(UserName, _parameters.DeviceId, deviceVerificationResult?.Reason).ConfigureAwait(false);
            }

            // The worker builds a result without running a synchronization. The caller then bases
            // its status mainly on the verification result.
            return (worker.CreateSynchronizationResult(), deviceVerificationResult!);
        }
    }
}
