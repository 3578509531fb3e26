/*
 * Stores, in Manager.state in a given folder, the state that lets a restarted manager resume. This
 * covers each application's installation state, a repair flag and an encrypted service password.
 * Add replaces the stored application list from the info providers, and Remove drops entries by
 * application name.
 */
using Newtonsoft.Json;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Deployment.Metadata.Repositories;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.Extensions;
using Eldatix.CD.Manager.Helpers;
using System.Collections.Generic;
using System.IO;

namespace Eldatix.CD.Manager.Repositories
{
    public class RestartApplicationState
    {
        public InstalledApplication InstalledApplication { get; set; }

        public ApplicationInstallationState InstallationState { get; set; }

        /// <summary>
        /// True for every state except Installed and Staged, so only applications still needing
        /// work are processed after the restart.
        /// </summary>
        public bool IsMarkedForProcessing()
        {
            return InstallationState != ApplicationInstallationState.Installed &&
                InstallationState != ApplicationInstallationState.Staged;
        }
    }

    public class RestartManagerState
    {
        public RestartManagerState()
        {
            RestartApplicationStates = new List<RestartApplicationState>();
        }

        /// <summary>
        /// Only this encrypted form is serialized. The plain-text WindowsServicePassword below is
        /// marked JsonIgnore and encrypts or decrypts on each access.
        /// </summary>
        [JsonProperty]
        private string WindowsServicePasswordEncrypted { get; set; }
        [JsonProperty]
        public bool IsRepair { get; set; }

        [JsonIgnore]
        public string WindowsServicePassword
        {
            get { return StringEncryptor.Decrypt(WindowsServicePasswordEncrypted); }
            set { WindowsServicePasswordEncrypted = StringEncryptor.Encrypt(value); }
        }

        public List<RestartApplicationState> RestartApplicationStates { get; private set; }
    }

    public class RestartManagerStateRepository : JsonRepositorySingle<RestartManagerState>
    {
        const string FileName = "Manager.state";

        public RestartManagerStateRepository(string folderPath)
            : base(Path.Combine(folderPath, FileName))
        {
        }

        public void Add(IEnumerable<ApplicationInfoProvider> applicationInfoProviders)
        {
            // Clears the list first, so each call replaces the stored application states instead
            // of adding to them.
            this.Instance.RestartApplicationStates.Clear();

            foreach (var applicationInfoProvider in applicationInfoProviders)
            {
                var applicationState = new RestartApplicationState
                {
                    InstalledApplication = applicationInfoProvider.ToInstalledApplication(),
                    InstallationState = applicationInfoProvider.InstallationState
                };

                this.Instance.RestartApplicationStates.Add(applicationState);
            }
        }

        /// <summary>
        /// Matches by installed application name only, so every entry with that name is removed,
        /// including duplicates.
        /// </summary>
        public void Remove(RestartApplicationState application)
        {
            this.Instance.RestartApplicationStates.RemoveAll(x =>
                x.InstalledApplication.Name == application.InstalledApplication.Name);
        }
    }
}
