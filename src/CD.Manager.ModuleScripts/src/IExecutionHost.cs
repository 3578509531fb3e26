/*
 * A read-only view of a host's program, arguments and entry point. The returned argument list
 * itself can still be changed.
 */
using System.Collections.Generic;

namespace Eldatix.CD.Manager.ModuleScripts
{
    public interface IExecutionHost
    {
        IList<IArgument> Arguments { get; }
        string Program { get; }
        IEntryPoint EntryPoint { get; }
    }
}
