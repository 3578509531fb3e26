/*
 * Cached completed tasks, so each boolean result returns the same task instance.
 */
namespace Eldatix.CD.Storage
{
    using System.Threading.Tasks;

    internal static class BooleanTask
    {
        public static readonly Task<bool> False = Task.FromResult(false);
        public static readonly Task<bool> True = Task.FromResult(true);
    }
}
