/*
 * Defines the event source the module host uses to report startup, assembly versions, module
 * status changes, faults and settings reloads. The single instance is created lazily on first
 * access to Log. Its constructor registers it with the storage listener singleton, so touching Log
 * also creates that listener and routes these events to table storage when a connection string is
 * set. Each method writes its event id and its arguments in parameter order, and the Message
 * templates index into those arguments.
 */
using System;
using System.Diagnostics.Tracing;

namespace TorvaNia.Infrastructure.Logging.Semantic
{
    /// <summary>
    /// The attribute name and the base constructor name are the same string; the listener strips
    /// "TorvaNia-" when storing it.
    /// </summary>
    [EventSource(Name = "TorvaNia-ModuleHost")]
    public sealed class ModuleHostEventSource : EventSource
    {
        /// <summary>
        /// The Lazy is thread-safe, so concurrent first calls to Log create only one instance.
        /// </summary>
        static readonly Lazy<ModuleHostEventSource> Instance = new Lazy<ModuleHostEventSource>(() => { return new ModuleHostEventSource(); }, true);

        public static ModuleHostEventSource Log
        {
            get
            {
                return Instance.Value;
            }
        }

        private ModuleHostEventSource() : base("TorvaNia-ModuleHost")
        {
            // Registration happens here because the listener's OnEventSourceCreated only registers
            // one other source by its exact name.
            StorageEventListener.LogListener.RegisterEvents(this);
        }

        [Event(100, Message = "Assembly {0} version {1}", Level = EventLevel.Informational)]
        public void AssemblyVersion(string assemblyName, string version, string lastWriteTimeUtc)
        {
            this.WriteEvent(100, assemblyName, version, lastWriteTimeUtc);
        }

        [Event(1001, Message = "{0}: Module runtime initialized", Level = EventLevel.Informational)]
        public void RuntimeInitialized(string moduleName)
        {
            this.WriteEvent(1001, moduleName);
        }

        [Event(1002, Message = "{0}: Module runtime starting assembly '{1}'", Level = EventLevel.Verbose)]
        public void RuntimeStarting(string moduleName, string assemblyFileName, bool developmentMode)
        {
            this.WriteEvent(1002, moduleName, assemblyFileName, developmentMode);
        }

        /// <summary>
        /// The message shows the module and the type name; assemblyPath is carried only in the
        /// payload.
        /// </summary>
        [Event(1102, Message = "{0}: Found module entry point type '{2}'", Level = EventLevel.Verbose)]
        public void FoundModuleEntryPoint(string moduleName, string assemblyPath, string typeName)
        {
            this.WriteEvent(1102, moduleName, assemblyPath, typeName);
        }

        [Event(1101, Message = "{0}: Status changed to {1}", Level = EventLevel.Verbose)]
        public void StatusChanged(string moduleName, string status)
        {
            this.WriteEvent(1101, moduleName, status);
        }

        [Event(1000, Message = "{0}: Faulted: {1}", Level = EventLevel.Error)]
        public void Faulted(string moduleName, string exception)
        {
            this.WriteEvent(1000, moduleName, exception);
        }

        /// <summary>
        /// Only moduleDirectory appears in the message; hostDirectory is payload only.
        /// </summary>
        [Event(216, Message = "Starting in directory '{1}'", Level = EventLevel.Informational)]
        public void Initializing(string hostDirectory, string moduleDirectory)
        {
            this.WriteEvent(216, hostDirectory, moduleDirectory);
        }

        [Event(1108, Message = "{0}: Module entry point instantiated")]
        public void ModuleEntryPointInstantiated(string moduleName, string typeName)
        {
            this.WriteEvent(1108, moduleName, typeName);
        }

        [Event(2000, Message = "'{0}' reloaded with values: {1}", Level = EventLevel.Verbose)]
        public void SettingsReloaded(string settingsName, string settings)
        {
            this.WriteEvent(2000, settingsName, settings);
        }
    }
}
