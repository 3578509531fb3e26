using System;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web.Http.Tracing;

namespace Eldatix.AP.RESTServer.Infrastructure.Extensions
{
    public static class HttpConfigurationExtensions
    {
        /// <summary>
        /// Registers the filter for every controller of the configuration.
        /// </summary>
        public static void AddExceptionFilter(this HttpConfiguration config, IExceptionFilter filter)
        {
            if (config == null) throw new ArgumentNullException(nameof(config));
            if (filter == null) throw new ArgumentNullException(nameof(filter));

            config.Filters.Add(filter);
        }

        /// <summary>
        /// Removes any trace writer, so Web API writes no trace records.
        /// </summary>
        public static void DisableWebApiTrace(this HttpConfiguration config)
        {
            if (config == null) throw new ArgumentNullException(nameof(config));

            config.Services.Clear(typeof(ITraceWriter));
        }
    }
}
