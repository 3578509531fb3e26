/*
 * Possible results of checking or requesting elevation, including an unknown state.
 */
namespace Eldatix.CD.Manager.Extensions
{
    public enum ElevationStatus
    {
        Unknown,
        UnableToElevate,
        Elevated,
        NotElevated
    }
}
