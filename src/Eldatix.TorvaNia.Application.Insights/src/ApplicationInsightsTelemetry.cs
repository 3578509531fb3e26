/*
 * Holds shared helpers: exception tracking through the pooled client, which does nothing unless
 * settings are configured, and construction of incoming-request telemetry. CreateRequestTelemetry
 * names and tags the request the way the outgoing handler does. It then reads a Request-Id header
 * and splits it into an operation id and a parent id. A call made through
 * ApplicationInsightTelemetryDelegatingHandler sends the header as "{operation id}.{telemetry
 * id}", so the request continues the caller's operation under the caller's dependency.
 */
namespace Eldatix.TorvaNia.Application.Insights;

using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Configuration;
using Microsoft.ApplicationInsights.DataContracts;

public static class ApplicationInsightsTelemetry
{
    public const string RequestIdHeaderName = "Request-Id";

    public static void TrackException(Exception exception)
    {
        if (!ApplicationInsightsSettings.Instance.IsConfigured) return;
        TelemetryClientPool.GetOrAdd().TrackException(exception);
    }

    public static void TrackException(Exception exception, IDictionary<string, string> properties)
    {
        if (!ApplicationInsightsSettings.Instance.IsConfigured) return;
        TelemetryClientPool.GetOrAdd().TrackException(exception, properties);
    }

    public static RequestTelemetry CreateRequestTelemetry(
        string prefix,
        string requestMethod,
        Uri requestUri,
        IDictionary<string, IEnumerable<string>> requestHeaders)
    {
        var result =
            new RequestTelemetry
            {
                Name = $"[{prefix}] {requestMethod} {requestUri.GetLeftPart(UriPartial.Path).Replace(requestUri.GetLeftPart(UriPartial.Authority), string.Empty)}"
            };

        result.Properties.Add("x-selvovel-telemetry_type", "http-in");
        result.Properties.Add("x-selvovel-http-authority", requestUri.GetLeftPart(UriPartial.Authority));
        result.Properties.Add("x-selvovel-http-query", requestUri.Query);

        // Only the first Request-Id value is used; with no value or an empty one, the operation
        // ids are left unset here.
        if (requestHeaders.ContainsKey(RequestIdHeaderName))
        {
            var id = requestHeaders[RequestIdHeaderName].FirstOrDefault();
            if (!string.IsNullOrEmpty(id))
            {
                result.Context.Operation.Id = GetOperationId(id);
                result.Context.Operation.ParentId = GetParentOperationId(id);
            }
        }

        return result;
    }

    private static string GetOperationId(string id)
    {
        // id MAY start with '|' and contain. hierarchy separated by '.'
        var indexOfFirstPeriod = id.IndexOf('.');
        if (indexOfFirstPeriod < 0)
        {
            indexOfFirstPeriod = id.Length;
        }
        // Example: "|abc.def" gives first period 4, offset 1 and result "abc"; "abc" with no
        // period gives "abc".
        var offset = id[0] == '|' ? 1 : 0;

        return id.Substring(offset, indexOfFirstPeriod - offset);
    }

    private static string GetParentOperationId(string id)
    {
        // id MAY start with '|' and contain. hierarchy separated by '.'
        var lastIndex = id.LastIndexOf('.');
        if (lastIndex < 0)
        {
            // Without a period, the whole id minus a leading '|' is the parent; "|abc.def" instead
            // gives lastIndex 5 and parent "def".
            lastIndex = id[0] == '|' ? 1 : 0;
        }
        else
        {
            lastIndex++; //pass last .
        }

        return id.Substring(lastIndex, id.Length - lastIndex);
    }
}
