/*
 * Decides whether a changes-only (dynamic) synchronization may run for one device and, if so,
 * returns that device's synchronization state. It loads the device named by `_deviceId` or, when
 * none is set, picks one non-deleted cloud device and stores its id in `_deviceId`. The checks
 * then run in order: the device exists, is set to dynamic, has synchronized before, runs the
 * current application version, and is under the failure limit. Each failed check writes a
 * timestamped line to `_resultBuilder` and returns false with a default tuple. The
 * never-synchronized and version-mismatch cases also schedule a standard synchronization.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Eldatix.TorvaNia.Application.Workflows.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Stock.DailyUse.Synchronization;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Tasks
{
    internal sealed partial class SynchronizeChangesTask : AsyncWorkflowTask
    {
        /// <summary>
        /// The second tuple element holds data only when the first is true; on every false return
        /// it is `default`, so callers should read it only after checking the flag.
        /// </summary>
        private async Task<(bool, (string id, Stock.Lookups.SynchronizationType synchronizationType, DateTimeOffset? sfiChangesLastSynchronizedOn, DateTimeOffset? apChangesLastSynchronizedOn, DateTimeOffset? lastSynchronizedOn, string applicationVersion))> ShouldSynchronizeAsync(IDailyUseSynchronizationDbContext dbContext, CancellationToken cancellationToken)
        {
            // Without an id, all non-deleted cloud devices are read into memory and then ordered
            // there: highest `SynchronizationType` first, ties broken by ascending `Id`. For
            // example, two devices of equal type with ids "b" and "a" yield "a". With an id,
            // `SingleOrDefaultAsync` throws if more than one non-deleted row has that id.
            var device = _deviceId == null ?
                    (await dbContext.Set<Stock.Device>()
                                   .Where(x => x.IsCloud && !x.IsDeleted)
                                   .Select(x => new
                                   {
                                       Id = x.Id,
                                       SynchronizationType = x.DeviceSettings.SynchronizationType,
                                       SfiChangesLastSynchronizedOn = x.DeviceInformation.SfiChangesLastSynchronizedOn,
                                       ApChangesLastSynchronizedOn = x.DeviceInformation.ApChangesLastSynchronizedOn,
                                       LastSynchronizedOn = x.DeviceInformation.LastSynchronizedOn,
                                       ApplicationVersion = x.DeviceInformation.ApplicationVersion
                                   })
                                   .ToArrayAsync(cancellationToken))
                                   .OrderByDescending(x => x.SynchronizationType).ThenBy(x => x.Id)
                                   .FirstOrDefault()
                                                                    :
                    await dbContext.Set<Stock.Device>()
                                   .Where(x => x.Id == _deviceId && !x.IsDeleted)
                                   .Select(x => new
                                   {
                                       Id = x.Id,
                                       SynchronizationType = x.DeviceSettings.SynchronizationType,
                                       SfiChangesLastSynchronizedOn = x.DeviceInformation.SfiChangesLastSynchronizedOn,
                                       ApChangesLastSynchronizedOn = x.DeviceInformation.ApChangesLastSynchronizedOn,
                                       LastSynchronizedOn = x.DeviceInformation.LastSynchronizedOn,
                                       ApplicationVersion = x.DeviceInformation.ApplicationVersion
                                   })
                                   .SingleOrDefaultAsync(cancellationToken)
                                   .ConfigureAwait(false);

            if (device == null)
            {
                // `_deviceId` is still null only when the cloud lookup found nothing, so the
                // placeholder text is shown instead.
                _resultBuilder.AppendLineWithTime($"Device with id {_deviceId ?? "<any cloud device>"} not found");

                return (false, default);
            }

            if (_deviceId == null)
            {
                // Storing the chosen id on the task means the later messages, the verification
                // lookup and any later call on this instance all use the same device.
                _deviceId = device.Id;
                _resultBuilder.AppendLineWithTime($"Device {_deviceId} was selected for cloud device non specific dynamic synchronization.");
            }

            // Selection only prefers the highest type, so a chosen cloud device can still be
            // rejected here.
            if (device.SynchronizationType != Stock.Lookups.SynchronizationType.Dynamic)
            {
                _resultBuilder.AppendLineWithTime($"Device with id {_deviceId} is not set to dynamic synchronization");

                return (false, default);
            }

            // A null last-synchronized time means there is no baseline to compute changes from.
            if (device.LastSynchronizedOn == null)
            {
                _resultBuilder.AppendLineWithTime($"Device with id {_deviceId} has never been synchronized, forcing standard synchronization");

                ScheduleStandardSynchronization();

                return (false, default);
            }

            // The versions are compared as strings, so any textual difference, formatting
            // included, forces a standard synchronization.
            if (device.ApplicationVersion != ApplicationConfiguration.GetApplicationVersion().ToString())
            {
                _resultBuilder.AppendLineWithTime($"Device with id {_deviceId} has different application version {device.ApplicationVersion} than current application {ApplicationConfiguration.GetApplicationVersion()}, forcing standard synchronization to align versions");

                ScheduleStandardSynchronization();

                return (false, default);
            }

            // A device with no verification record counts as having no failures. Because the test
            // is `>=`, a limit of 3 stops dynamic synchronization once the third failure is
            // recorded.
            if (_deviceVerificationService.TryGet(_customerId, _deviceId, out var verificationResult) && verificationResult.failuresCount >= SynchronizationSettings.Instance.MaxFailedDynamicSynchronizationCount)
            {
                _resultBuilder.AppendLineWithTime($"Device reached maximum ({SynchronizationSettings.Instance.MaxFailedDynamicSynchronizationCount}) consequent failures (last failure: {verificationResult.failure.Reason}) of changes synchronization. Changes synchronization is stopped and will be resumed after successful standard synchronization");

                return (false, default);
            }

            // `device.Id` equals `_deviceId` at this point, whether the id was given or was just
            // selected.
            return (true, (device.Id, device.SynchronizationType, device.SfiChangesLastSynchronizedOn, device.ApChangesLastSynchronizedOn, device.LastSynchronizedOn, device.ApplicationVersion));
        }
    }
}
