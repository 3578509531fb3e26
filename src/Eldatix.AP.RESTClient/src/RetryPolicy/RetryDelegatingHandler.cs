using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.AP.RESTClient.Client;

namespace Eldatix.AP.RESTClient.RetryPolicy
{
    /// <summary>
    /// Sends each request under the current retry policy. A server error answer counts as a failure of
    /// the attempt; after the last attempt it is returned to the caller as it is.
    /// </summary>
    public class RetryDelegatingHandler : DelegatingHandler
    {
        private readonly Func<Microsoft.Practices.EnterpriseLibrary.TransientFaultHandling.RetryPolicy> _retryPolicy;

        public RetryDelegatingHandler(HttpMessageHandler innerHandler, Func<Microsoft.Practices.EnterpriseLibrary.TransientFaultHandling.RetryPolicy> retryPolicy)
            : base(innerHandler)
        {
            _retryPolicy = retryPolicy ?? throw new ArgumentNullException(nameof(retryPolicy));
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            HttpResponseMessage lastResponse = null;
            try
            {
                return await _retryPolicy().ExecuteAsync(async () =>
                {
                    lastResponse = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                    if ((int)lastResponse.StatusCode >= 500)
                    {
                        throw await lastResponse.GetExceptionAsync(cancellationToken).ConfigureAwait(false);
                    }

                    return lastResponse;
                }, cancellationToken).ConfigureAwait(false);
            }
            catch (RESTException) when (lastResponse != null)
            {
                return lastResponse;
            }
        }
    }
}
