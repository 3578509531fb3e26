/*
 * Counterpart to the install script steps: enabled only in repair mode, it runs the repair script
 * executor if the context supplies one.
 */
using Eldatix.CD.Manager.Localization;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class RunModuleRepairScriptStep : InstallerStep
    {
        public RunModuleRepairScriptStep(IInstallerContext context) : base(context)
        {
        }

        public override void Plan()
        {
            // Enabled by exactly the condition that disables the install and post-install script
            // steps.
            IsEnabled = Context.InstallationPlanner.IsRepairMode;
        }

        protected override void ExecuteInternal()
        {
            OnProgress(LocalizedStrings.RunningScripts);
            Context.ModuleRepairScriptExecutor?.Execute();
        }

        internal override int GetProcessStepsCount()
        {
            return 1;
        }
    }
}
