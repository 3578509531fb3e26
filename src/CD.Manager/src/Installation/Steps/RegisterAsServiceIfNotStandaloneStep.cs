/*
 * Installs, reconfigures or removes the Windows service for the server host, depending on two
 * things: whether the planner deploys the host as a service, and whether the service controller
 * reports the service as installed. Plan sets IsEnabled. ExecuteInternal then takes exactly one
 * branch: install and set the logon account, set the logon account only, or uninstall. All service
 * work goes through Context.ProcessesController.ServiceController.
 */
using Eldatix.CD.Manager.Logging;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class RegisterAsServiceIfNotStandaloneStep : InstallerStep
    {
        public RegisterAsServiceIfNotStandaloneStep(IInstallerContext context) : base(context)
        {
        }

        /// <summary>
        /// Both properties are evaluated on every read, so IsInstalled is queried again when
        /// ExecuteInternal runs rather than reusing what it returned during Plan.
        /// </summary>
        private bool NeedsToBeInstalled => !Context.ProcessesController.ServiceController.IsInstalled()
                                           && Context.InstallationPlanner.WillBeServerHostDeployedAsService;

        private bool NeedsToBeUninstalled => Context.ProcessesController.ServiceController.IsInstalled()
                                             && !Context.InstallationPlanner.WillBeServerHostDeployedAsService;

        public override void Plan()
        {
            // Enabled whenever the host is deployed as a service, even if the service already
            // exists, so the logon account is applied again; also enabled to remove a service that
            // is no longer wanted. Windows services do not exist on Unix.
            IsEnabled = (NeedsToBeInstalled || NeedsToBeUninstalled || Context.InstallationPlanner.WillBeServerHostDeployedAsService)
                && System.Environment.OSVersion.Platform != System.PlatformID.Unix;
        }

        public override bool RequiresElevation() => true;

        protected override void ExecuteInternal()
        {
            // NeedsToBeInstalled implies WillBeServerHostDeployedAsService, so it must be tested
            // first. Otherwise the second branch would catch that case and Install would never be
            // called.
            if (NeedsToBeInstalled)
            {
                Context.ProcessesController.ServiceController.Install();
                ChangeLogOnAccount(Context.GlobalConfiguration.InstallerSettings.UserName, Context.GlobalConfiguration.InstallerSettings.Password);
            }
            else if (Context.InstallationPlanner.WillBeServerHostDeployedAsService)
            {
                ChangeLogOnAccount(Context.GlobalConfiguration.InstallerSettings.UserName, Context.GlobalConfiguration.InstallerSettings.Password);
            }
            else if (NeedsToBeUninstalled)
            {
                Context.ProcessesController.ServiceController.Uninstall();
            }
        }

        private void ChangeLogOnAccount(string username, string password)
        {
            // The logon account is changed only when both the user name and the password are
            // non-empty; otherwise the service keeps its current account.
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                Context.ProcessesController.ServiceController.ChangeLogOnAccount(Context.GlobalConfiguration.InstallerSettings.UserName, Context.GlobalConfiguration.InstallerSettings.Password);
            }
        }

        /// <summary>
        /// Counts as one unit of progress.
        /// </summary>
        internal override int GetProcessStepsCount()
        {
            return 1;
        }
    }
}
