using System;
using System.IO;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Integration.Accessories.Contracts;
using Eldatix.TorvaNia.Integration.Accessories.Crosscutting;
using Newtonsoft.Json.Linq;
using Agent = Eldatix.TorvaNia.Integration.Accessories.Infrastructure.UpdateAgent.UpdateAgent;

namespace Eldatix.TorvaNia.Integration.Accessories.Infrastructure
{
    /// <summary>
    /// The terminal's updater (the CD manager's commands of the AutoUpdate settings) behind the update
    /// agent's exit-code rules.
    /// </summary>
    public class ClientUpdateAgent : IClientUpdateAgent
    {
        private readonly Agent _agent;
        private bool _isElevationRequired;

        public ClientUpdateAgent()
        {
            var settings = AutoUpdateSettings.Instance;
            _agent = new Agent(settings.CheckForUpdatesCmd ?? string.Empty, settings.InstallUpdatesCmd ?? string.Empty,
                settings.DownloadUpdatesCmd ?? string.Empty, TimeSpan.FromSeconds(Math.Max(1, settings.CheckUpdatesIntervalSeconds)));
            _agent.UpdatesAvailable += (sender, e) =>
            {
                _isElevationRequired = e.IsElevationRequired;
                UpdatesAvailable?.Invoke(this, e);
            };
            _agent.UpdatesNotAvailable += (sender, e) => UpdatesNotAvailable?.Invoke(this, e);
        }

        public event EventHandler<UpdateEventArgs> UpdatesAvailable;

        public event EventHandler UpdatesNotAvailable;

        /// <summary>
        /// Writes the administration address into the CD manager's installer state (APStoreConfigPath),
        /// where the CD manager takes its package store from.
        /// </summary>
        public void UpdateAPStoreUrl()
        {
            var settings = AutoUpdateSettings.Instance;
            if (string.IsNullOrEmpty(settings.APStoreConfigPath) || string.IsNullOrEmpty(settings.AdministrationBaseUri) || !File.Exists(settings.APStoreConfigPath))
            {
                return;
            }

            var state = JObject.Parse(File.ReadAllText(settings.APStoreConfigPath));
            var serverUrl = JObject.FromObject(ServerUri.Parse(settings.AdministrationBaseUri));
            if (!JToken.DeepEquals(state["ServerUrl"], serverUrl))
            {
                state["ServerUrl"] = serverUrl;
                File.WriteAllText(settings.APStoreConfigPath, state.ToString());
            }
        }

        public void StartPeriodicUpdateCheck() => _agent.StartPeriodicUpdateCheck();

        public void StopPeriodicUpdateCheck() => _agent.StopPeriodicUpdateCheck();

        public void ExecuteUpdate() => _agent.ExecuteAutoUpdate(_isElevationRequired);

        public void DownloadUpdate()
        {
            var exitCode = _agent.ExecuteDownloadPackages();
            if (exitCode != 0)
            {
                throw new ClientUpdateException($"Downloading the update failed (exit code {exitCode}).");
            }
        }
    }
}
