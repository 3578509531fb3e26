/*
 * Defines the module's EventSource. It has start and stop events for the web app, plus five Web
 * API trace events, one per level, all using the same message format. WebApiTrace maps a Web API
 * TraceRecord's level to one of those five methods and turns its fields into strings. The private
 * constructor makes the static Log the only instance.
 */
namespace Eldatix.CD.Module.Owin;

using System;
using System.Diagnostics.Tracing;
using System.Web.Http.Tracing;

/// <summary>
/// Listeners enable these events by this provider name.
/// </summary>
[EventSource(Name = "Eldatix-CD-Module-Owin")]
internal sealed class CDOwinModuleEventSource : EventSource
{
    [Event(100, Message = "Web app started on '{0}'", Level = EventLevel.Informational)]
    public void WebAppStarted(string uri)
    {
        this.WriteEvent(100, uri);
    }

    [Event(101, Message = "Web app stopped", Level = EventLevel.Informational)]
    public void WebAppStopped()
    {
        this.WriteEvent(101);
    }

    /// <summary>
    /// The placeholders index the parameters: {1} category, {4} operator, {5} operation, {0}
    /// message, {2} status. Exception and requestId are recorded in the payload but left out of the
    /// message text.
    /// </summary>
    [Event(1001, Message = "WebApi: {1}: {4} {5} {0} {2}", Level = EventLevel.Verbose)]
    public void WebApiVerbose(string message, string category, string status, string exception, string @operator, string operation, string requestId)
    {
        this.WriteEvent(1001, message, category, status, exception, @operator, operation, requestId);
    }

    [Event(1002, Message = "WebApi: {1}: {4} {5} {0} {2}", Level = EventLevel.Informational)]
    public void WebApiInformational(string message, string category, string status, string exception, string @operator, string operation, string requestId)
    {
        this.WriteEvent(1002, message, category, status, exception, @operator, operation, requestId);
    }

    [Event(1003, Message = "WebApi: {1}: {4} {5} {0} {2}", Level = EventLevel.Warning)]
    public void WebApiWarning(string message, string category, string status, string exception, string @operator, string operation, string requestId)
    {
        this.WriteEvent(1003, message, category, status, exception, @operator, operation, requestId);
    }

    [Event(1004, Message = "WebApi: {1}: {4} {5} {0} {2}", Level = EventLevel.Error)]
    public void WebApiError(string message, string category, string status, string exception, string @operator, string operation, string requestId)
    {
        this.WriteEvent(1004, message, category, status, exception, @operator, operation, requestId);
    }

    [Event(1005, Message = "WebApi: {1}: {4} {5} {0} {2}", Level = EventLevel.Critical)]
    public void WebApiCritical(string message, string category, string status, string exception, string @operator, string operation, string requestId)
    {
        this.WriteEvent(1005, message, category, status, exception, @operator, operation, requestId);
    }

    /// <summary>
    /// NonEvent keeps this method out of the event manifest, because its TraceRecord parameter is
    /// not a type EventSource can write.
    /// </summary>
    [NonEvent]
    public void WebApiTrace(TraceRecord traceRecord)
    {
        if (traceRecord == null)
        {
            throw new ArgumentNullException(nameof(traceRecord));
        }

        var func = this.GetWebApiTraceFunc(traceRecord.Level);
        // A status of 0 means none was set and becomes an empty string; any other value prints its
        // enum name, for example NotFound.
        var status = traceRecord.Status == 0 ? string.Empty : traceRecord.Status.ToString();
        func(
            traceRecord.Message,
            traceRecord.Category,
            status,
            traceRecord.Exception?.ToString(),
            traceRecord.Operator,
            traceRecord.Operation,
            traceRecord.RequestId.ToString()
        );
    }

    /// <summary>
    /// Debug goes to Verbose, Info to Informational, Warn to Warning, Error to Error and Fatal to
    /// Critical; any other level, such as Off, falls back to Informational.
    /// </summary>
    private WebApiTraceFunc GetWebApiTraceFunc(TraceLevel level) => level switch
    {
        TraceLevel.Debug => this.WebApiVerbose,
        TraceLevel.Info => this.WebApiInformational,
        TraceLevel.Warn => this.WebApiWarning,
        TraceLevel.Error => this.WebApiError,
        TraceLevel.Fatal => this.WebApiCritical,
        _ => this.WebApiInformational
    };

    /// <summary>
    /// Matches the signature of the five WebApi event methods so GetWebApiTraceFunc can return them
    /// as values.
    /// </summary>
    private delegate void WebApiTraceFunc(string message, string category, string status, string exception, string @operator, string operation, string requestId);

    private CDOwinModuleEventSource()
    {
    }

    public static CDOwinModuleEventSource Log { get; } = new();
}
