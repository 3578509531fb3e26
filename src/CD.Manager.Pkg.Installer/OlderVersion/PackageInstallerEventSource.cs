/*
 * Writes installer log messages as ETW events under one named source. Three instance methods emit
 * verbose, warning and error events, and the static helpers, some of which format with
 * string.Format, route every message through the shared Logger instance.
 */
using System.Diagnostics.Tracing;

namespace Eldatix.CD.Manager.Pkg.Installer
{
    [EventSource(Name = EventSourceName)]
    public class PackageInstallerEventSource : EventSource
    {
        /// <summary>
        /// Every static helper writes through this one instance.
        /// </summary>
        internal static PackageInstallerEventSource Logger = new PackageInstallerEventSource();

        public const string EventSourceName = "Eldatix-CD-Installer";

        /// <summary>
        /// Each Event attribute ID matches the ID its method passes to WriteEvent, as EventSource
        /// requires.
        /// </summary>
        [Event(1, Level = EventLevel.Verbose)]
        internal void Verbose(string message)
        {
            WriteEvent(1, message);
        }

        [Event(2, Level = EventLevel.Warning)]
        internal void Warning(string message)
        {
            WriteEvent(2, message);
        }

        [Event(3, Level = EventLevel.Error)]
        internal void Error(string message)
        {
            WriteEvent(3, message);
        }

        internal static void LogWarning(string message)
        {
            Logger.Warning(message);
        }

        internal static void LogWarning(string format, params object[] arg)
        {
            var message = string.Format(format, arg);
            Logger.Warning(message);
        }

        internal static void LogError(string message)
        {
            Logger.Error(message);
        }

        internal static void LogError(string format, params object[] arg)
        {
            var message = string.Format(format, arg);
            Logger.Error(message);
        }

        /// <summary>
        /// Log writes at Verbose level, so a listener must enable Verbose to receive these
        /// messages.
        /// </summary>
        internal static void Log(string message)
        {
            Logger.Verbose(message);
        }

        internal static void Log(string format, params object[] arg)
        {
            var message = string.Format(format, arg);
            Logger.Verbose(message);
        }
    }
}
