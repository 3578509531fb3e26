/*
 * Data a module passes to RegisterModule or RegisterModuleDynamic. EndpointId and DebuggerAttached
 * match ModuleServiceClient's constructor arguments.
 */
namespace Eldatix.CD.Environment.Contracts
{
    public sealed class ModuleRegistration
    {
        public string Name { get; set; }
        public string EndpointId { get; set; }
        public int ProcessId { get; set; }
        public string Location { get; set; }
        public string ModuleLogFile { get; set; }
        public string ModuleHostLogFile { get; set; }
        public bool DebuggerAttached { get; set; }
    }
}
