/*
 * Installer step that updates shortcuts through the context's ShortcutManager, and only runs when
 * the manager reports that some shortcut will change.
 */
using System;
using Eldatix.CD.Manager.Configuration;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class UpdateShortcutsStep : InstallerStep
    {
        public UpdateShortcutsStep(IInstallerContext context) : base(context) { }

        public override void Plan()
        {
            IsEnabled = ShouldChangeShortcuts();
        }

        /// <summary>
        /// Elevation is needed exactly when the step runs.
        /// </summary>
        public override bool RequiresElevation()
        {
            return IsEnabled;
        }

        internal override int GetProcessStepsCount()
        {
            // Contributes no progress units.
            return 0;
        }

        protected override void ExecuteInternal()
        {
            Context.ShortcutManager.Update();
        }

        private bool ShouldChangeShortcuts()
        {
            try
            {
                return Context.ShortcutManager.AnyShortcutWillBeChanged();
            }
            catch (UnauthorizedAccessException)
            {
                // If access is denied during the check, a change is assumed, so the step runs and
                // asks for elevation.
                return true;
            }
        }
    }
}
