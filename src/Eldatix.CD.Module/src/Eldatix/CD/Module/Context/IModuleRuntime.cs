/*
 * Internal contract for registering event sources, either by name or as an EventSource instance.
 */
using System.Diagnostics.Tracing;

namespace Eldatix.CD.Module.Context
{
    internal interface IModuleRuntime
    {
        void AddEventSource(string eventSourceName);

        void AddEventSource(EventSource eventSource);
    }
}
