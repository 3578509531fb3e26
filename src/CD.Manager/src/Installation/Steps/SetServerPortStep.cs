/*
 * On a first installation that deploys the server host, asks the port checker for an available
 * port starting from the configured one and writes it back into ServerUrl, then logs the settings.
 * Later installations keep the configured port.
 */
using Eldatix.CD.Manager.Logging;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class SetServerPortStep : InstallerStep
    {
        public SetServerPortStep(IInstallerContext context) : base(context)
        {
        }

        internal override int GetProcessStepsCount()
        {
            return 0;
        }

        public override void Plan()
        {
            IsEnabled = Context.InstallationPlanner.IsFirstInstallation && Context.InstallationPlanner.WillBeServerHostDeployed;
        }

        protected override void ExecuteInternal()
        {
            var port = Context.PortChecker.GetAvailablePort(Context.GlobalConfiguration.InstallerSettings.ServerUrl.Port, Context.GlobalConfiguration.InstallerSettings.ServerUrl.ToString(), true);
            // The returned port replaces the configured one, even when the two are equal.
            Context.GlobalConfiguration.InstallerSettings.ServerUrl.Port = port;
            ManagerEventSource.Log.ConfigurationPrintSetting("ServerHostPort", Context.GlobalConfiguration.InstallerSettings.ServerUrl.Port.ToString());
            Context.GlobalConfiguration.LogSettings();
        }
    }
}
