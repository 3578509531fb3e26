/*
 * Prerequisite outcomes, telling apart a restart needed after installing from one needed before.
 */
namespace Eldatix.CD.Manager.Installation
{
    internal enum PrerequisiteInstallationResult
    {
        Success,
        SuccessRestartRequired,
        RestartRequiredBeforeInstallation,
        Error
    }
}
