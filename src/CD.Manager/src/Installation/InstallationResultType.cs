/*
 * Overall result of an installation: success or failure.
 */
namespace Eldatix.CD.Manager.Installation
{
    public enum InstallationResultType
    {
        Successful,
        Failed
    }
}
