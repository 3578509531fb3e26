/*
 * Per-module record that GetModules returns. It carries status and a dynamic flag alongside
 * identity, process and log-file fields.
 */
namespace Eldatix.CD.Environment.Contracts
{
    public sealed class ModuleInstance
    {
        public string EndpointId { get; set; }
        public bool IsDynamic { get; set; }
        public string Name { get; set; }
        public ModuleStatus Status { get; set; }
        public int ProcessId { get; set; }
        public string ModuleLogFile { get; set; }
        public string ModuleHostLogFile { get; set; }
        public string Location { get; set; }
    }
}
