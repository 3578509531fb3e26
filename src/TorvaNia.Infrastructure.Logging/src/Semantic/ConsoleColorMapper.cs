/*
 * Chooses the console color for each event level: dark red for critical, red for errors, magenta
 * for warnings, white for informational and gray for verbose. Any other level, such as LogAlways,
 * maps to null, and no color is chosen here.
 */
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;
using System;
using System.Diagnostics.Tracing;

namespace TorvaNia.Infrastructure.Logging.Semantic
{
    public sealed class ConsoleColorMapper : IConsoleColorMapper
    {
        public ConsoleColor? Map(EventLevel eventLevel)
        {
            return eventLevel == EventLevel.Critical ? ConsoleColor.DarkRed :
                   eventLevel == EventLevel.Error ? ConsoleColor.Red :
                   eventLevel == EventLevel.Informational ? ConsoleColor.White :
                   eventLevel == EventLevel.Verbose ? ConsoleColor.Gray :
                   eventLevel == EventLevel.Warning ? ConsoleColor.Magenta :
                   (ConsoleColor?)null;
        }
    }
}
