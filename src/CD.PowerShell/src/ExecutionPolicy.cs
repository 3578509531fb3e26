/*
 * Lists the execution policy names a caller can request, though the executor accepts only Bypass
 * and throws InvalidOperationException for any other value.
 */
namespace Eldatix.CD.PowerShell
{
    public enum ExecutionPolicy
    {
        Unrestricted = 0,
        RemoteSigned = 1,
        AllSigned = 2,
        Default = 3,
        Restricted = 4,
        Bypass = 5,
        Undefined = 6
    }
}
