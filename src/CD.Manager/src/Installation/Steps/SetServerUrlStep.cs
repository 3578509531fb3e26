/*
 * Fixes the host part of the server URL. When the server host is deployed, the host becomes this
 * machine's DNS name for a service or localhost otherwise. When it is not deployed, the whole URL
 * is taken from the first ServerAddress discovery registration among the requested applications.
 * The resulting URL is logged either way.
 */
using System.Linq;
using System.Net;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Manager.Localization;
using Eldatix.CD.Manager.Logging;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class SetServerUrlStep : InstallerStep
    {
        private const string ServerAddressSetting = "ServerAddress";

        public SetServerUrlStep(IInstallerContext installStepsContext) : base(installStepsContext)
        {
        }

        protected override void ExecuteInternal()
        {
            OnProgress(LocalizedStrings.SettingServerUrl);

            if (Context.InstallationPlanner.WillBeServerHostDeployed)
            {
                var host = Context.InstallationPlanner.WillBeServerHostDeployedAsService ? Dns.GetHostName() : "localhost";
                // Cloned so that the configuration changes only through SetServerHost.
                var serverUrl = Context.GlobalConfiguration.InstallerSettings.ServerUrl.Clone();
                serverUrl.Host = host;
                Context.GlobalConfiguration.SetServerHost(serverUrl);
            }
            else
            {
                // The first matching registration across all requested applications wins.
                var discoveryValueOfServerUrl = Context.ApplicationSource.GetRequestedApplications()
                    .SelectMany(x => x.GetDiscoveryRegistrations())
                    .FirstOrDefault(x => x.Key == ServerAddressSetting);
                // A missing or empty ServerAddress leaves the configured URL unchanged.
                if (!string.IsNullOrEmpty(discoveryValueOfServerUrl?.Value))
                {
                    Context.GlobalConfiguration.SetServerHost(ServerUri.Parse(discoveryValueOfServerUrl.Value));
                }
            }

            ManagerEventSource.Log.ConfigurationPrintSetting("ServerHostUrl", Context.GlobalConfiguration.InstallerSettings.ServerUrl.ToString());
        }

        internal override int GetProcessStepsCount()
        {
            return 1;
        }
    }
}
