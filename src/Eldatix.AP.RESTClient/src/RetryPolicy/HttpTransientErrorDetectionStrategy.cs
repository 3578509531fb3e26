using System;
using System.Net;
using System.Net.Http;
using Microsoft.Practices.EnterpriseLibrary.TransientFaultHandling;

namespace Eldatix.AP.RESTClient.RetryPolicy
{
    /// <summary>
    /// Failures to reach the server and server-side errors (5xx, 408) are transient.
    /// </summary>
    public class HttpTransientErrorDetectionStrategy : ITransientErrorDetectionStrategy
    {
        public bool IsTransient(Exception ex)
        {
            switch (ex)
            {
                case RESTException restException:
                    return (int)restException.HttpStatusCode >= 500 || restException.HttpStatusCode == HttpStatusCode.RequestTimeout;
                case HttpRequestException _:
                case WebException _:
                    return true;
                default:
                    return false;
            }
        }
    }
}
