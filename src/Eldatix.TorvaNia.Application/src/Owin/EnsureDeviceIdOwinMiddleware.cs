/*
 * OWIN middleware that copies a request's DeviceId header into the logical call context under the
 * key "DeviceId", so code later in the same async flow can read it. Any exception while reading
 * the header is reported to the failure event source and does not stop the request. The next
 * middleware, if there is one, is then invoked.
 */
using System;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using Microsoft.Owin;
using Eldatix.TorvaNia.Domain.Services.EventSource;

namespace Eldatix.TorvaNia.Application.Owin
{
    public sealed class EnsureDeviceIdOwinMiddleware : Microsoft.Owin.OwinMiddleware
    {
        private const string DeviceIdHeaderKey = "DeviceId";
        private readonly IFailureEventSource _eventSource;

        public EnsureDeviceIdOwinMiddleware(Microsoft.Owin.OwinMiddleware next, IFailureEventSource eventSource) : base(next)
        {
            _eventSource = eventSource;
        }

        public override async Task Invoke(IOwinContext context)
        {
            try
            {
                var deviceId = GetDeviceId(context?.Request);

                if (!string.IsNullOrEmpty(deviceId))
                {
                    // LogicalSetData flows with the async execution context, so later middleware
                    // and handlers awaiting in this request still see the value; a missing or
                    // empty header sets nothing.
                    CallContext.LogicalSetData(DeviceIdHeaderKey, deviceId);
                }
            }
            catch (Exception e)
            {
                _eventSource.Failure(e);
            }

            await (Next?.Invoke(context) ?? Task.CompletedTask);
        }

        private static string GetDeviceId(IOwinRequest owinRequest)
        {
            // Header names match case-insensitively. More than one matching header, or more than
            // one value, makes Single throw, and Invoke catches this.
            var header = (owinRequest?.Headers)?.SingleOrDefault(keyValuePair =>
                string.Equals(keyValuePair.Key, DeviceIdHeaderKey, StringComparison.InvariantCultureIgnoreCase));

            return !string.IsNullOrEmpty(header?.Key) && !string.IsNullOrEmpty(header?.Value.Single()) ? header?.Value.Single() : null;
        }
    }
}
