/*
 * Runs an action and, when it throws anything but a cancellation exception, logs the failure,
 * waits a randomized delay that grows with the attempt number, then calls itself for the next
 * attempt. Once the attempt number equals the maximum, the exception is rethrown. Cancellation is
 * checked before each attempt and after each wait.
 */
using System;
using System.Threading;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
using Eldatix.TorvaNia.Infrastructure.Orchestration;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse.Data;
using Eldatix.TorvaNia.Synchronization.DailyUse.Data;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal partial class CreateSfiSynchronizationDataCommand : RetrySuccessorHandlerCommand
    {
        private void ExecuteInRetryMode(Action method, int tryNumber, int maximumNumberOfTries, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            try
            {
                method.Invoke();
            }
            catch (Exception e) when (e.IsOperationCanceledException() == false)
            {
                if (tryNumber == maximumNumberOfTries)
                {
                    throw;
                }
                // Random.Next excludes 1500, so try 3 waits 1500 to 4497 ms.
                var time = TimeSpan.FromMilliseconds(new Random().Next(500, 1500) * tryNumber);
                StockEventSource.DailyUseInstanceLog.MethodExecutionFailed(_customerId, _deviceId, e, tryNumber, maximumNumberOfTries, time);
                // The wait ends early if the token is cancelled, and the next line then throws.
                token.WaitHandle.WaitOne(time);
                token.ThrowIfCancellationRequested();
                ExecuteInRetryMode(method, ++tryNumber, maximumNumberOfTries, token);
            }
        }
    }
}
