using System;

namespace Eldatix.TorvaNia.Integration.Accessories.Contracts
{
    /// <summary>
    /// The terminal's updater as the update service uses it.
    /// </summary>
    public interface IClientUpdateAgent
    {
        event EventHandler<UpdateEventArgs> UpdatesAvailable;

        event EventHandler UpdatesNotAvailable;

        /// <summary>
        /// Points the updater at the package store of the current settings.
        /// </summary>
        void UpdateAPStoreUrl();

        void StartPeriodicUpdateCheck();

        void StopPeriodicUpdateCheck();

        /// <summary>
        /// Starts the install; the updater ends this program.
        /// </summary>
        void ExecuteUpdate();

        /// <summary>
        /// Downloads the update packages; throws ClientUpdateException when the updater fails.
        /// </summary>
        void DownloadUpdate();
    }
}
