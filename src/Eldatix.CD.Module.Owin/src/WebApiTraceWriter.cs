/*
 * Web API trace writer that creates a TraceRecord, lets the caller fill it in, then forwards it to
 * the event source.
 */
namespace Eldatix.CD.Module.Owin;

using System;
using System.Net.Http;
using System.Web.Http.Tracing;

internal sealed class WebApiTraceWriter : ITraceWriter
{
    public void Trace(HttpRequestMessage request, string category, TraceLevel level, Action<TraceRecord> traceAction)
    {
        var record = new TraceRecord(request, category, level);

        // The callback must run first so the record holds its message and details before it is
        // written.
        traceAction(record);
        CDOwinModuleEventSource.Log.WebApiTrace(record);
    }
}
