/*
 * Base type for every client exception, which wraps the raw API error text in a fixed failure
 * prefix.
 */
using System;

namespace Eldatix.TorvaNia.Integration.Apex.Client.Exceptions
{
    public class ApexApiException : Exception
    {
        public ApexApiException(string error)
            : base($"Apex API call failed with error: {error}")
        {
        }
    }
}
