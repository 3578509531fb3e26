/*
 * Decides the AutomaticStart setting for the server host; Plan always enables the step. Service
 * deployment forces true. A tray application gets true on first installation or when no value is
 * stored, and otherwise keeps the stored value. The setting is cleared to null when no server host
 * is deployed.
 */
using System.ServiceProcess;
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Manager.Localization;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class SetAutomaticHostStartStep : InstallerStep
    {
        public SetAutomaticHostStartStep(IInstallerContext context) : base(context)
        {
        }

        internal override int GetProcessStepsCount()
        {
            return 0;
        }

        public override void Plan()
        {
            IsEnabled = true;
        }

        protected override void ExecuteInternal()
        {
            // Null means no preference has been stored yet.
            bool? automaticStart = Context.GlobalConfiguration.InstallerSettings.AutomaticStart;

            if (Context.InstallationPlanner.WillBeServerHostDeployed)
            {
                if (Context.InstallationPlanner.WillBeServerHostDeployedAsService)
                {
                    automaticStart = true;
                }
                // For example, an upgrade with a tray application and a stored false keeps false,
                // while a stored null becomes true.
                if (Context.InstallationPlanner.WillBeServerHostDeployedAsTrayApplication)
                {
                    if (Context.InstallationPlanner.IsFirstInstallation)
                    {
                        automaticStart = true;
                    }
                    else if (!automaticStart.HasValue)
                    {
                        automaticStart = true;
                    }
                }
            }
            else
            {
                // Clears the setting so that no host start preference remains when the host is not
                // deployed.
                automaticStart = null;
            }

            Context.GlobalConfiguration.InstallerSettings.AutomaticStart = automaticStart;
        }
    }
}
