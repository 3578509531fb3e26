/*
 * Enumerates script kinds, including prerequisite-specific variants, with implicit values counting
 * from 0 in declared order.
 */
using System;

namespace Eldatix.CD.Manager.ModuleScripts
{
    public enum ScriptType
    {
        Backup,
        Cleanup,
        DataRepair,
        Install,
        IsInstalled,
        /// <summary>
        /// Any use of PostInstall raises a build warning, but the member keeps its place, so the
        /// later members keep their numbers.
        /// </summary>
        [Obsolete]
        PostInstall,
        PostRestore,
        PreRestore,
        Reinstall,
        Repair,
        Setup,
        Uninstall,
        Validate,
        Deployment,
        PrereqDetection,
        PrereqInstall,
        PrereqRepair,
        PrereqUninstall,
        PrereqValidation,
        Upgrade
    }
}
