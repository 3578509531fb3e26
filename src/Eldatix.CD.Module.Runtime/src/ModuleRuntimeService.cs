/*
 * Lets module code add its own event sources, by name or by instance, to the runtime's trace
 * listener through IModuleRuntime. ModuleRuntime adds this service to the module context before
 * Freeze.
 */
using System;
using System.Diagnostics.Tracing;
using JetBrains.Annotations;
using Eldatix.CD.Environment.Contracts;
using Eldatix.CD.Module.Context;

namespace Eldatix.CD.Module.Runtime
{
	internal sealed class ModuleRuntimeService : IModuleRuntime
	{
		private readonly ModuleRuntime _runtime;

		public ModuleRuntimeService([NotNull] ModuleRuntime runtime)
		{
			if (runtime == null) throw new ArgumentNullException(nameof(runtime));
			_runtime = runtime;
		}

		public void AddEventSource(string eventSourceName)
		{
			_runtime.TraceListener.AddEventSource(eventSourceName);
		}

		public void AddEventSource(EventSource eventSource)
		{
			_runtime.TraceListener.AddEventSource(eventSource);
		}
	}
}
