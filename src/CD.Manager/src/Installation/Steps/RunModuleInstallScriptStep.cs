/*
 * Runs the module install script through the context's executor, reporting progress as running
 * scripts. Plan disables it in repair mode.
 */
using Eldatix.CD.Manager.Localization;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class RunModuleInstallScriptStep : InstallerStep
    {
        public RunModuleInstallScriptStep(IInstallerContext context) : base(context)
        {
        }

        /// <summary>
        /// Counts as one unit of progress.
        /// </summary>
        internal override int GetProcessStepsCount()
        {
            return 1;
        }

        public override void Plan()
        {
            //CD-595 never run this script during repair
            IsEnabled = !Context.InstallationPlanner.IsRepairMode;
        }

        protected override void ExecuteInternal()
        {
            OnProgress(LocalizedStrings.RunningScripts);
            // When the context has no install script executor, the step does nothing beyond
            // reporting progress.
            Context.ModuleInstallScriptExecutor?.Execute();

       }
    }
}
