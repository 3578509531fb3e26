/*
 * Raises the OWIN HttpListener's concurrent request limit and its request queue limit using
 * processor count and a configured scale. It then logs the resulting limits for the given module.
 */
using System;
using Microsoft.Owin.Host.HttpListener;
using Owin;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Application;

namespace Eldatix.TorvaNia.Application.Owin
{
    public static class OwinHttpListenerConfigurationExtensions
    {
        public static IAppBuilder ConfigureOwinHttpListener(this IAppBuilder appBuilder, string module)
        {
            // Expects the app to be hosted on the OWIN HttpListener; otherwise the property lookup
            // or the cast fails.
            var listener = (OwinHttpListener)appBuilder.Properties[typeof(OwinHttpListener).FullName];

            listener.GetRequestProcessingLimits(out var initialLimit, out var minLimit);

            // The current limit is only raised, never lowered: 8 processors at scale 2 give a
            // floor of 160.
            initialLimit = Math.Max(initialLimit, Environment.ProcessorCount * 10 * ScalabilitySettings.Instance.ConnectionsLimitScale);
            listener.SetRequestProcessingLimits(initialLimit, minLimit);

            // The queue limit is at least 1,000: 8 processors at scale 2 give 160, so 1,000 is
            // used.
            var queueLimit = Math.Max(1_000, Environment.ProcessorCount * 10 * ScalabilitySettings.Instance.ConnectionsLimitScale);
            listener.SetRequestQueueLimit(queueLimit);
            
            TorvaNiaEventSource.Log.OwinHttpListenerConfigured(module, initialLimit, minLimit, queueLimit);

            return appBuilder;
        }
    }
}
