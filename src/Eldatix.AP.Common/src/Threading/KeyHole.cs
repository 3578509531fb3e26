/*
 * An empty type whose instances serve only as objects to lock on.
 */
namespace Eldatix.AP.Common.Threading
{
    internal class KeyHole
    {
    }
}
