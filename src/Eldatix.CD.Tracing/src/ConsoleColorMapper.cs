/*
 * Picks the console foreground color for each event level, for the console sink set up in
 * CDTraceListener.
 */
using System;
using System.Diagnostics.Tracing;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;

namespace Eldatix.CD.Tracing
{
    internal sealed class ConsoleColorMapper : IConsoleColorMapper
    {
        public ConsoleColor? Map(EventLevel eventLevel)
        {
            switch (eventLevel)
            {
                case EventLevel.Critical:
                    return ConsoleColor.DarkRed;
                case EventLevel.Error:
                    return ConsoleColor.Red;
                case EventLevel.Informational:
                    return ConsoleColor.White;
                case EventLevel.Verbose:
                    return ConsoleColor.Gray;
                case EventLevel.Warning:
                    return ConsoleColor.Magenta;
                // LogAlways and any level not listed return null, so this mapper gives those
                // events no color of their own.
                default:
                    return null;
            }
        }
    }
}
