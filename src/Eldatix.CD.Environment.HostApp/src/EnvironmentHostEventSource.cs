/*
 * Declares the host's EventSource provider, "Eldatix-CD-EnvironmentHost", reached through the
 * single Log instance that the host program, modules and watchdog write to. Each public method
 * writes one event whose WriteEvent ID matches the ID in its Event attribute, and passes the
 * arguments in declaration order, so message placeholders such as {0} and {1} index into the
 * method's parameters. Events fall into two tasks: Host for configuration, service and
 * registration steps, and Module for per-module failures, hosting mode and lifecycle. IDs are
 * grouped in ranges: 1–8 for host startup, 20–24 for registration, 111–117 for module host
 * start-up and 501–507 for status changes.
 */
using System;
using System.Diagnostics.Tracing;

namespace Eldatix.CD.Environment.HostApp
{
    [EventSource(Name = "Eldatix-CD-EnvironmentHost")]
    internal sealed class EnvironmentHostEventSource : EventSource
    {
        /// <summary>
        /// The one shared instance; the constructor is private, so every event goes through this
        /// provider object.
        /// </summary>
        public static EnvironmentHostEventSource Log { get; } = new EnvironmentHostEventSource();

        /// <summary>
        /// Task values tag each event so a trace consumer can separate host-level events from
        /// per-module ones.
        /// </summary>
        public static class Tasks
        {
            public const EventTask Module = (EventTask)1;
            public const EventTask Host = (EventTask)2;
        }

        private EnvironmentHostEventSource()
        {
        }

        /// <summary>
        /// Written with the directory path before the configuration is parsed, so the location is
        /// traced even if loading then fails.
        /// </summary>
        [Event(1, Message = "Loading environment configuration from '{0}.", Task = Tasks.Host, Level = EventLevel.Informational)]
        public void LoadingConfiguration(String location)
        {
            WriteEvent(1, location);
        }

        /// <summary>
        /// The message shows only the warning text ({1}), but the location is still recorded as the
        /// first payload field; event 3 follows the same pattern for errors.
        /// </summary>
        [Event(2, Message = "Environment configuration warning: {1}", Task = Tasks.Host, Level = EventLevel.Warning)]
        public void LoadingConfigurationWarning(String location, String warning)
        {
            WriteEvent(2, location, warning);
        }

        [Event(3, Message = "Environment configuration error: {1}", Task = Tasks.Host, Level = EventLevel.Error)]
        public void LoadingConfigurationError(String location, String error)
        {
            WriteEvent(3, location, error);
        }

        /// <summary>
        /// Events 4 and 5 share the Host task with Start and Stop opcodes, so trace tools can pair
        /// service initialization with the moment it starts listening.
        /// </summary>
        [Event(4, Message = "Initializing WCF Named Pipe service, instance id {0}", Task = Tasks.Host, Opcode = EventOpcode.Start, Level = EventLevel.Verbose)]
        public void InitializingService(String instanceId)
        {
            WriteEvent(4, instanceId);
        }

        [Event(5, Message = "WCF Named Pipe service listening at {0}", Task = Tasks.Host, Opcode = EventOpcode.Stop, Level = EventLevel.Informational)]
        public void InitializedService(String url)
        {
            WriteEvent(5, url);
        }

        [Event(6, Message = "Setting event {0}", Task = Tasks.Host, Level = EventLevel.Verbose)]
        public void SettingEvent(String name)
        {
            WriteEvent(6, name);
        }

        [Event(7, Message = "Waiting for event {0}", Task = Tasks.Host, Level = EventLevel.Verbose)]
        public void WaitingForEvent(String name)
        {
            WriteEvent(7, name);
        }

        /// <summary>
        /// The message shows name and version; the last write time is carried only in the payload,
        /// as a round-trip string or "(unknown)".
        /// </summary>
        [Event(8, Message = "Assembly {0} version {1}", Task = Tasks.Host, Level = EventLevel.Informational)]
        public void AssemblyVersion(String assemblyName, String version, String lastWriteTimeUtc)
        {
            WriteEvent(8, assemblyName, version, lastWriteTimeUtc);
        }

        [Event(20, Message = "Found module '{0}'.", Task = Tasks.Host, Level = EventLevel.Informational)]
        public void ModuleFound(String location)
        {
            WriteEvent(20, location);
        }

        [Event(22, Message = "Module {0} registered endpoint {1}.", Task = Tasks.Host, Level = EventLevel.Informational)]
        public void ModuleRegistered(String moduleName, String endpointId)
        {
            WriteEvent(22, moduleName, endpointId);
        }

        [Event(23, Message = "Dynamic module {0} registered endpoint {1}.", Task = Tasks.Host, Level = EventLevel.Informational)]
        public void ModuleRegisteredDynamic(String moduleName, String endpointId)
        {
            WriteEvent(23, moduleName, endpointId);
        }

        [Event(24, Message = "{1}: Module {0} is not defined for this host.", Task = Tasks.Host, Level = EventLevel.Error)]
        public void InvalidModuleName(String moduleName, String action)
        {
            WriteEvent(24, moduleName, action);
        }

        /// <summary>
        /// The exception argument is plain text, so callers format it first; only the module name
        /// appears in the message.
        /// </summary>
        [Event(111, Message = "Module {0}: Failed to start", Task = Tasks.Module, Level = EventLevel.Error)]
        public void ModuleStartingFailed(String moduleName, String exception)
        {
            WriteEvent(111, moduleName, exception);
        }

        [Event(112, Message = "Module {0}: Failed to stop", Task = Tasks.Module, Level = EventLevel.Error)]
        public void ModuleStoppingFailed(String moduleName, String exception)
        {
            WriteEvent(112, moduleName, exception);
        }

        /// <summary>
        /// Raised by the hosted module's console copy task when opening the log file or copying
        /// fails; the module itself keeps running.
        /// </summary>
        [Event(113, Message = "Module {0}: Failed to redirect module host console to {1}", Task = Tasks.Module, Level = EventLevel.Error)]
        public void ModuleOutputRedirectionFailed(String moduleName, String logFilePath, String exception)
        {
            WriteEvent(113, moduleName, logFilePath, exception);
        }

        [Event(114, Message = "Module {0}: SingleProcessMode supported", Task = Tasks.Module, Level = EventLevel.Informational)]
        public void ModuleHostInProcess(String moduleName)
        {
            WriteEvent(114, moduleName);
        }

        [Event(115, Message = "Module {0}: SingleProcessMode not available, requires 32-bit process", Task = Tasks.Module, Level = EventLevel.Informational)]
        public void ModuleHost32BitProcess(String moduleName)
        {
            WriteEvent(115, moduleName);
        }

        [Event(116, Message = "Module {0}: SingleProcessMode not supported", Task = Tasks.Module, Level = EventLevel.Informational)]
        public void ModuleHostForceHostProcess(String moduleName)
        {
            WriteEvent(116, moduleName);
        }

        /// <summary>
        /// Events 114 to 117 report the single-process mode decision for a module; this one also
        /// records Force32BitProcess as a Boolean payload.
        /// </summary>
        [Event(117, Message = "Module {0}: SingleProcessMode not enabled (Force32BitProcess={1})", Task = Tasks.Module, Level = EventLevel.Informational)]
        public void ModuleHostHosted(String moduleName, Boolean force32Bit)
        {
            WriteEvent(117, moduleName, force32Bit);
        }

        [Event(501, Message = "Module {0}: Status change from {1} to {2}", Task = Tasks.Module, Level = EventLevel.Informational)]
        public void ModuleStateChanged(String moduleName, String fromStatus, String toStatus)
        {
            WriteEvent(501, moduleName, fromStatus, toStatus);
        }

        /// <summary>
        /// Restart and fault counts are Int32 payloads so tools can compare them as numbers; the
        /// delay arrives as preformatted text.
        /// </summary>
        [Event(502, Message = "Module {0}: Restart #{1} scheduled in {2}", Task = Tasks.Module, Level = EventLevel.Informational)]
        public void ModuleRestartScheduled(String moduleName, Int32 restartNumber, String delay)
        {
            WriteEvent(502, moduleName, restartNumber, delay);
        }

        [Event(503, Message = "Module {0}: Fault #{1} exceeded maximum restart count {2}", Task = Tasks.Module, Level = EventLevel.Warning)]
        public void ModuleRestartMaxCountExceeded(String moduleName, Int32 restartCount, Int32 maxRestartCount)
        {
            WriteEvent(503, moduleName, restartCount, maxRestartCount);
        }

        /// <summary>
        /// The message leaves out {1}, so the current status is kept only in the payload; the
        /// deadline is the round-trip string the watchdog builds from UtcNow plus the timeout.
        /// </summary>
        [Event(504, Message = "Module {0}: Waiting for status change to {2} until {3}", Task = Tasks.Module, Level = EventLevel.Verbose)]
        public void ModuleStatusExpected(String moduleName, String currentStatus, String expectedStatus, String expectedTime)
        {
            WriteEvent(504, moduleName, currentStatus, expectedStatus, expectedTime);
        }

        [Event(505, Message = "Module {0}: {1}", Task = Tasks.Module, Level = EventLevel.Error)]
        public void ModuleFaulted(String moduleName, String exception)
        {
            WriteEvent(505, moduleName, exception);
        }

        [Event(506, Message = "Module {0}: Start requested", Task = Tasks.Module, Level = EventLevel.Verbose)]
        public void ModuleStartRequesting(String moduleName)
        {
            WriteEvent(506, moduleName);
        }

        [Event(507, Message = "Module {0}: Start request completed", Task = Tasks.Module, Level = EventLevel.Verbose)]
        public void ModuleStartRequested(String moduleName)
        {
            WriteEvent(507, moduleName);
        }
    }
}
