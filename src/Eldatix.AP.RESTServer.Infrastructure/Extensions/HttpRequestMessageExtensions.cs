using System;
using System.Net.Http;
using System.ServiceModel.Channels;
using System.Web;
using Microsoft.Owin;

namespace Eldatix.AP.RESTServer.Infrastructure.Extensions
{
    public static class HttpRequestMessageExtensions
    {
        private const string HttpContextKey = "MS_HttpContext";
        private const string OwinContextKey = "MS_OwinContext";

        /// <summary>
        /// The caller's IP address as the host reports it: IIS (MS_HttpContext), WCF self-host
        /// (remote endpoint property) or OWIN (MS_OwinContext). Null when the host gives none.
        /// </summary>
        public static string GetClientIp(this HttpRequestMessage request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));

            object value;
            if (request.Properties.TryGetValue(HttpContextKey, out value))
            {
                return (value as HttpContextBase)?.Request.UserHostAddress;
            }

            if (request.Properties.TryGetValue(RemoteEndpointMessageProperty.Name, out value))
            {
                return (value as RemoteEndpointMessageProperty)?.Address;
            }

            if (request.Properties.TryGetValue(OwinContextKey, out value))
            {
                return (value as IOwinContext)?.Request.RemoteIpAddress;
            }

            return null;
        }
    }
}
