/*
 * Final installer step: it starts the host and client processes when planned, then records in the
 * global installer settings which hosts were deployed and the automatic-start choice, and saves
 * them. Plan must run before the count or the execution, because it caches the elevation need and
 * the two start flags. An option can defer the work, so that a caller runs ExecuteStep itself
 * later.
 */
using Eldatix.CD.Manager.Localization;
using Eldatix.CD.Manager.Logging;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class FinishInstallationStep : InstallerStep
    {
        private bool _shouldStartHost;
        private bool _shouldStartClient;
        /// <summary>
        /// Defaults to true, so a step whose Plan never ran still asks for elevation.
        /// </summary>
        private bool _requiresElevation = true;

        public FinishInstallationStep(IInstallerContext context)
            :base(context)
        {
        }

        public override void Plan()
        {
            _requiresElevation = Context.ProcessesController.ServiceController.IsChangeRequired();
            _shouldStartHost = Context.ProcessesController.ShouldHostStart();
            _shouldStartClient = Context.Options.StartClient;
        }

        public override bool RequiresElevation()
        {
            return _requiresElevation;
        }

        /// <summary>
        /// One progress step for each process started; the host counts only when no Windows restart
        /// is pending, matching the start that ExecuteStep skips in that case.
        /// </summary>
        internal override int GetProcessStepsCount()
        {
            int steps = 0;
            if (_shouldStartHost && !Context.Installer.IsWindowsRestartRequired)
            {
                steps++;
            }
            if(_shouldStartClient)
            {
                steps++;
            }
            return steps;
        }

        protected override void ExecuteInternal()
        {
            if(!Context.Options.DelayedFinishInstallationStep)
            {
                ExecuteStep();
            }
        }

        public void ExecuteStep()
        {
            // Null when no server host is deployed and the host is not started, false when a
            // server host is deployed but not started, and true whenever the host should start,
            // even if a pending restart puts the actual start off.
            bool? automaticStart = null;
            if (Context.InstallationPlanner.WillBeServerHostDeployed)
            {
                automaticStart = false;
            }
            if (_shouldStartHost)
            {
                automaticStart = true;
                if (!Context.Installer.IsWindowsRestartRequired)
                {
                    OnProgress(LocalizedStrings.StartingHosts);
                    Context.ProcessesController.StartHost();
                }

            }

            if (_shouldStartClient)
            {
                OnProgress(LocalizedStrings.StartingHosts);
                Context.ProcessesController.StartClient();
            }
            Context.GlobalConfiguration.InstallerSettings.IsClientInstalled = Context.InstallationPlanner.WillBeClientHostDeployed;
            Context.GlobalConfiguration.InstallerSettings.IsServerInstalled = Context.InstallationPlanner.WillBeServerHostDeployed;
            Context.GlobalConfiguration.InstallerSettings.AutomaticStart = automaticStart;
            Context.GlobalConfiguration.Save();
        }
    }
}
