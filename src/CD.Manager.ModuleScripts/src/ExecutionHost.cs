/*
 * Describes the program an entry point runs and its argument list. Adding an argument sets its
 * ExecutionHost to this host, and removing it clears that link.
 */
using System.Collections.Generic;

namespace Eldatix.CD.Manager.ModuleScripts
{
    internal class ExecutionHost : IExecutionHost
    {
        public ExecutionHost()
        {
            // The cast means only Argument instances can be added to Arguments.
            Arguments = new Collection<IExecutionHost, IArgument>(this, (a, eh) => ((Argument)a).ExecutionHost = eh);
        }

        public string Program { get; set; }

        public IList<IArgument> Arguments { get; set; }

        public IEntryPoint EntryPoint { get; set; }
    }
}
