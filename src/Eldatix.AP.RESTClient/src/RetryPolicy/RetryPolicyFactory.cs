using System;
using Microsoft.Practices.EnterpriseLibrary.TransientFaultHandling;

namespace Eldatix.AP.RESTClient.RetryPolicy
{
    public static class RetryPolicyFactory
    {
        /// <summary>
        /// An exponential back-off policy; without a strategy, failures of the HTTP transport are retried.
        /// </summary>
        public static Microsoft.Practices.EnterpriseLibrary.TransientFaultHandling.RetryPolicy Exponential(int retryCount,
            TimeSpan minBackoff,
            TimeSpan maxBackoff,
            TimeSpan deltaBackoff,
            ITransientErrorDetectionStrategy errorDetectionStrategy = null)
        {
            return new Microsoft.Practices.EnterpriseLibrary.TransientFaultHandling.RetryPolicy(
                errorDetectionStrategy ?? new HttpTransientErrorDetectionStrategy(),
                new ExponentialBackoff(retryCount, minBackoff, maxBackoff, deltaBackoff));
        }
    }
}
