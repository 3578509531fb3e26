/*
 * Asks the context's shortcut manager to back up the shortcuts; the step adds no units of
 * progress.
 */
namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class SaveShortcutStateStep : InstallerStep
    {
        public SaveShortcutStateStep(IInstallerContext context) : base(context)
        {
        }

        internal override int GetProcessStepsCount()
        {
            return 0;
        }

        protected override void ExecuteInternal()
        {
            Context.ShortcutManager.Backup();
        }
    }
}
