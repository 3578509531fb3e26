/*
 * Format patterns for per-instance event names; {0:n} writes a Guid as 32 hex digits.
 */
namespace Eldatix.CD.Environment.Contracts
{
    public static class EventNames
    {
        public const string Started = "CDEnvironmentStarted-{0:n}";
        public const string ModulesStarted = "CDModulesStarted-{0:n}";
        public const string Stop = "CDEnvironmentStop-{0:n}";
    }
}
