// Stand-in for EnterpriseLibrary.SemanticLogging (not the real library): only the members this program calls.
using System;
using System.Diagnostics.Tracing;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters
{
    public interface IConsoleColorMapper
    {
        /// <summary>
        /// Null keeps the console's current colour.
        /// </summary>
        ConsoleColor? Map(EventLevel eventLevel);
    }
}
