using System;

using IdentityModel.Client;

namespace Eldatix.TorvaNia.Security
{
    using System.Net;

    /// <summary>
    /// Wraps a failed token response. The message combines the protocol error, the HTTP reason and
    /// the status code; a request that got no HTTP reply (e.g. connection refused) gives its error only.
    /// </summary>
    public class TokenProviderException : Exception
    {
        private readonly TokenResponse _response;

        public HttpStatusCode HttpStatusCode => _response.HttpStatusCode;

        public TokenProviderException(TokenResponse response)
            : base(response.ErrorType == ResponseErrorType.Exception ? $"Error: {response.Error}"
                : $"Error: {response.Error}, Error reason: {response.HttpErrorReason}, Error status code: {response.HttpStatusCode}")
        {
            _response = response;
        }
    }
}
