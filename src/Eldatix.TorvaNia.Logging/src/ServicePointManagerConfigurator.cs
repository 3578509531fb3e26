/*
 * Tunes ServicePointManager for many short HTTP requests by turning off Nagle and Expect:
 * 100-continue and raising connection limits, either globally or per endpoint. Endpoints are
 * tracked by their upper-cased URI text, so an endpoint that is already recorded is skipped.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Eldatix.TorvaNia.Logging;

public static class ServicePointManagerConfigurator
{
    private static readonly object _lock = new object();
    private static readonly Dictionary<string, object> _endpoints = new Dictionary<string, object>();

    public static void OptimizeEndpointsPerformance(params Uri[] endpoints)
    {
        // An empty array is rejected with the same ArgumentNullException as a null one.
        if (endpoints == null || endpoints.Length == 0)
        {
            throw new ArgumentNullException(nameof(endpoints));
        }

        foreach (var endpoint in endpoints)
        {
            var endpointUpper = endpoint.ToString().ToUpperInvariant();
            if (!_endpoints.ContainsKey(endpointUpper))
            {
                var servicePoint = ServicePointManager.FindServicePoint(endpoint);
                servicePoint.UseNagleAlgorithm = false;
                servicePoint.ConnectionLimit = 256;
                servicePoint.Expect100Continue = false;

                // The lock guards only the dictionary insert. The second ContainsKey stops a
                // duplicate-key Add when two threads have both passed the first check.
                lock (_lock)
                {
                    if (!_endpoints.ContainsKey(endpointUpper))
                    {
                        _endpoints.Add(endpointUpper, null);
                    }
                }
            }
        }
    }

    public static void OptimizeServicePointsPerformance()
    {
        ServicePointManager.UseNagleAlgorithm = false;
        ServicePointManager.Expect100Continue = false;
        ServicePointManager.DefaultConnectionLimit = int.MaxValue;
        ServicePointManager.EnableDnsRoundRobin = true;
        ServicePointManager.ReusePort = true;
    }
}
