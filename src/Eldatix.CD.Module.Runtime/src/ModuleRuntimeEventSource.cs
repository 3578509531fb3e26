/*
 * Defines the runtime's event source, published as "Eldatix-CD-ModuleRuntime", with one method per
 * event. ModuleRuntime writes through the shared Log instance, and a trace listener that
 * subscribes to this name receives the events. Each method passes WriteEvent the same id as its
 * attribute and its arguments in declaration order, so message placeholders refer to them by
 * position.
 */
using System.Diagnostics.Tracing;

namespace Eldatix.CD.Module.Runtime
{
	[EventSource(Name = "Eldatix-CD-ModuleRuntime")]
	internal sealed class ModuleRuntimeEventSource : EventSource
	{
		/// <summary>
		/// A single shared instance used by every caller in this assembly.
		/// </summary>
		public static ModuleRuntimeEventSource Log { get; } = new ModuleRuntimeEventSource();

		[Event(
			100,
			Message = "Assembly {0} version {1}",
			Level = EventLevel.Informational)]
		public void AssemblyVersion(string assemblyName, string version, string lastWriteTimeUtc)
		{
			// The last write time is not in the message but is still written as a payload field.
			WriteEvent(100, assemblyName, version, lastWriteTimeUtc);
		}

		[Event(
			1000,
			Message = "{0}: Faulted: {1}",
			Level = EventLevel.Error)]
		public void Faulted(string moduleName, string exception)
		{
			WriteEvent(1000, moduleName, exception);
		}

		[Event(
			1001,
			Message = "{0}: Module runtime initialized",
			Level = EventLevel.Informational)]
		public void RuntimeInitialized(string moduleName)
		{
			WriteEvent(1001, moduleName);
		}

		[Event(
			1002,
			Message = "{0}: Module runtime starting assembly '{1}'",
			Level = EventLevel.Verbose)]
		public void RuntimeStarting(string moduleName, string assemblyFileName, bool developmentMode)
		{
			// developmentMode goes into the payload only, since the message omits it.
			WriteEvent(1002, moduleName, assemblyFileName, developmentMode);
		}

		[Event(
			1003,
			Message = "{0}: Module runtime stopped",
			Level = EventLevel.Verbose)]
		public void RuntimeStopped(string moduleName)
		{
			WriteEvent(1003, moduleName);
		}

		[Event(
			1101,
			Message = "{0}: Status changed to {1}",
			Level = EventLevel.Verbose)]
		public void StatusChanged(string moduleName, string status)
		{
			WriteEvent(1101, moduleName, status);
		}

		[Event(
			1102,
			Message = "{0}: Found module entry point type '{2}'",
			Level = EventLevel.Verbose)]
		public void FoundModuleEntryPoint(string moduleName, string assemblyPath, string typeName)
		{
			// The message shows the module name and type name, placeholders 0 and 2. The assembly
			// path appears only in the payload.
			WriteEvent(1102, moduleName, assemblyPath, typeName);
		}

		[Event(
			1103,
			Message = "{0}: Error loading service '{1}' specified by assembly '{2}': {3}",
			Level = EventLevel.Error)]
		public void ErrorLoadingService(string moduleName, string serviceType, string assemblyName, string exception)
		{
			// Four arguments go through the params object[] overload of WriteEvent.
			WriteEvent(1103, moduleName, serviceType, assemblyName, exception);
		}

		[Event(
			1104,
			Message = "{0}: Services file '{1}' does not exist",
			Level = EventLevel.Warning)]
		public void ServicesFileNotFound(string moduleName, string location)
		{
			WriteEvent(1104, moduleName, location);
		}

		[Event(
			1105,
			Message = "{0}: Service assembly path '{2}' referenced in file '{1}' not found",
			Level = EventLevel.Warning)]
		public void ServiceAssemblyNotFound(string moduleName, string developmentFile, string assemblyPath)
		{
			// The message names the assembly path (2) before the file that refers to it (1).
			WriteEvent(1105, moduleName, developmentFile, assemblyPath);
		}

		[Event(
			1106,
			Message = "{0}: Loading service type '{1}",
			Level = EventLevel.Verbose)]
		public void LoadingService(string moduleName, string typeName)
		{
			WriteEvent(1106, moduleName, typeName);
		}

		[Event(
			1107,
			Message = "{0}: Found service assembly '{1}",
			Level = EventLevel.Informational)]
		public void ServiceAssemblyFound(string moduleName, string assemblyPath)
		{
			WriteEvent(1107, moduleName, assemblyPath);
		}

		[Event(
			1108,
			Message = "{0}: Module entry point instantiated")]
		public void ModuleEntryPointInstantiated(string moduleName, string typeName)
		{
			WriteEvent(1108, moduleName, typeName);
		}
	}
}
