/*
 * Three elevation choices: run as invoker, elevated, or not elevated.
 */
namespace Eldatix.CD.SystemTools
{
    public enum ElevationMode
    {
        AsInvoker,
        Elevated,
        NotElevated
    }
}
