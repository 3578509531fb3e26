/*
 * Runs the module post-install script executor, reporting progress as data migration. It is
 * disabled in repair mode and does nothing when the context supplies no such executor.
 */
using Eldatix.CD.Manager.Localization;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class RunModulePostInstallScriptStep : InstallerStep
    {
        public RunModulePostInstallScriptStep(IInstallerContext context) : base(context)
        {
        }

        public override void Plan()
        {
            //CD-595 never run this script during repair
            IsEnabled = !Context.InstallationPlanner.IsRepairMode;
        }

        protected override void ExecuteInternal()
        {
            OnProgress(LocalizedStrings.MigratingData);
            Context.ModulePostInstallScriptExecutor?.Execute();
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
