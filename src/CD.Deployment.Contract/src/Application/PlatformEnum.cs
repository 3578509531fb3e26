/*
 * Target processor architecture values that an application manifest can declare.
 */
namespace Eldatix.CD.Deployment.Contract.Application
{
    public enum PlatformEnum
    {
        Any,
        X86,
        X64
    }
}
