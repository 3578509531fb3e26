using System.Collections.Generic;

namespace TorvaNia.VendingMachines.Adapters.ModulaLift
{
    /// <summary>
    /// The shared lift TCP base with the Modula command builder; Responses are the reply lines.
    /// </summary>
    internal abstract class TCPBase : TCPBase<CommandBuilder>
    {
        public IEnumerable<string> Responses => TcpResponses;
    }
}
