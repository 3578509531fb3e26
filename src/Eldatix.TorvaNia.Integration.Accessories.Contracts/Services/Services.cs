using System;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;

namespace Eldatix.TorvaNia.Integration.Accessories.Contracts.Services
{
    public interface IListeningService
    {
        ListeningMode ListeningMode { get; }

        /// <summary>
        /// The key types of the readers the service listens to.
        /// </summary>
        KeyType[] LoginMethods { get; }

        Task SetListeningModeAsync(ListeningMode mode, CancellationToken cancellationToken = default(CancellationToken));

        void ReceiveData(string data, KeyType keyType);
    }

    public interface IUpdateService
    {
        bool IsUpdateAvailable { get; }

        DateTimeOffset? AutoUpdateFrom { get; }

        bool IsUpdateDownloaded { get; }

        Task StartUpdateCheckAsync();

        void StopUpdateCheck();

        void Update();
    }

    public interface IUpdateValidationService
    {
        Task<EntityValidationResult> ValidateBeforeUpdateAsync(string accessToken, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Requests to the shop-floor server on the terminal's behalf.
    /// </summary>
    public interface IShopFloorInterfaceRequestService
    {
        Task<TimeSpan?> GetAutoUpdateStartTimeAsync();

        Task<TimeZoneInfoView> GetTimeZoneAsync();

        Task<bool> CreateAutoUpdateStartedSystemEventAsync();

        Task<bool> CreateAutoUpdateMissingPrivilegesSystemEventAsync();
    }
}
