/*
 * A read-only view of a manifest entry point: its script type, ordering timestamp, host and owning
 * manifest.
 */
using System;

namespace Eldatix.CD.Manager.ModuleScripts
{
    public interface IEntryPoint
    {
        IExecutionHost ExeHost { get; }
        DateTime ExecutionOrder { get; }
        ScriptType Type { get; }
        IManifest Manifest { get; }
    }
}
